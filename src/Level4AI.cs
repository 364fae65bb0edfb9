/// <summary>
/// Adds nothing to AIGhost; AIManager.Init creates it for level 4.
/// </summary>
public class Level4AI: AIGhost
{
    public Level4AI()
    {
    }
}
