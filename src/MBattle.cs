/*
 * Cached battle record whose speed lives in an ObscuredInt behind a plain int property.
 */
using BribeTo.DB;
using CodeStage.AntiCheat.ObscuredTypes;

public class MBattle: DBObj<MBattle>
{
    private ObscuredInt _speed;

    public int Speed
    {
        get => _speed;
        set => _speed = value;
    }
}
