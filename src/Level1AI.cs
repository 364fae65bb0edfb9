/// <summary>
/// Overrides both think steps only to call AIGhost's, so it plays exactly like the base.
/// </summary>
public class Level1AI: AIGhost
{
    public Level1AI()
    {
    }

    protected override void thinkAttack()
    {
        base.thinkAttack();
    }

    protected override void thinkDefense()
    {
        base.thinkDefense();
    }
}
