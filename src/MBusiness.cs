/*
 * Cached business record holding one index in an ObscuredInt behind a plain int property.
 */
using BribeTo.DB;
using CodeStage.AntiCheat.ObscuredTypes;

public class MBusiness : DBObj<MBusiness>
{
    private ObscuredInt _index;    
    
    public int Index
    {
        get => _index;
        set => _index = value;
    }
}
