/// <summary>
/// Adds nothing to AIGhost; AIManager.Init creates it for level 2.
/// </summary>
public class Level2AI: AIGhost
{
    public Level2AI()
    {
    }
}
