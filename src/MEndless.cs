/*
 * Endless-mode record whose numbers are kept as text. Each setter wraps the value with
 * BCEngine.EToString, and each getter parses it back, so a field never set reads as 0. ResetPass
 * is stored as given.
 */
using BribeTo.DB;
using CodeStage.AntiCheat.ObscuredTypes;

public class MEndless : DBObj<MEndless>
{
    //当前波次
    private string _curPass;
    public int CurPass
    {
        get => BCEngine.DToInt(_curPass);
        // Setting 3 stores "enc3"; reading parses the "3" back.
        set => _curPass = BCEngine.EToString(value);
    }
    
    //最高波次
    private string _maxPass;
    public int MaxPass
    {
        get => BCEngine.DToInt(_maxPass);
        set => _maxPass = BCEngine.EToString(value);
    }

    //能量
    private string _energy;
    public double Energy
    {
        get => BCEngine.DToDouble(_energy);
        set => _energy = BCEngine.EToString(value);
    }
    
    //杠杆
    private string _gear;
    public double Gear
    {
        get => BCEngine.DToDouble(_gear);
        set => _gear = BCEngine.EToString(value);
    }

    //双倍时间
    private string _doubleTime;
    public long DoubleTime
    {
        get => BCEngine.DToLong(_doubleTime);
        set => _doubleTime = BCEngine.EToString(value);
    }
    
    //重置无敌节增加比列
    private string _resetAdd;
    public float ResetAdd
    {
        get => BCEngine.DToFloat(_resetAdd);
        set => _resetAdd = BCEngine.EToString(value);
    }
    
    //重置无敌节波次
    private string _resetPass;
    public string ResetPass
    {
        get => _resetPass;
        set => _resetPass = value;
    }
}
