/// <summary>
/// Adds nothing to AIGhost; AIManager.Init creates it for level 3.
/// </summary>
public class Level3AI: AIGhost
{
    public Level3AI()
    {
    }
}
