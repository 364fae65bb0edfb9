/// <summary>
/// Adds nothing to AIGhost; AIManager.Init creates it for level 5.
/// </summary>
public class Level5AI: AIGhost
{
    public Level5AI()
    {
    }
}
