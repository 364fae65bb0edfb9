/*
 * MSkill holds one skill's id in an ObscuredInt, plus its level and cooldown as strings made by
 * BCEngine.EToString. On every read, the level goes back through BCEngine.DToInt. Cold is a long,
 * so it is read back through BCEngine.DToLong instead.
 */
using BribeTo;
using BribeTo.DB;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// 技能数据缓存
/// </summary>
public class MSkill : DBObj<MSkill>
{
    private ObscuredInt _id;
    private string _level;
    private string _cold;

    /// <summary>
    /// ID
    /// </summary>
    public int Id
    {
        set
        {
            _id = value;
        }
        get
        {
            return _id;
        }
    }
    /// <summary>
    /// 等级
    /// </summary>
    public int Level
    {
        set
        {
            _level = BCEngine.EToString(value);
        }
        get
        {
            return BCEngine.DToInt(_level);
        }
    }
    /// <summary>
    /// 冷却时间
    /// </summary>
    public long Cold
    {
        set
        {
            _cold = BCEngine.EToString(value);
        }
        get
        {
            return BCEngine.DToLong(_cold);
        }
    }
}
