/*
 * Keeps three on/off settings (recruit, upgrade and voice) in one record under key "1" of the
 * "new_set" table. When the key is missing, the constructor creates and persists the record with
 * all three on. Afterwards each Get/Set pair reads or writes one flag in memory through getSetObj,
 * which uses the indexer on key "1".
 */
using BribeTo;
using BribeTo.DB;

/// <summary>
/// 系统设置数据缓存
/// </summary>
public class MSet : DBObj<MSet>
{
    /// <summary>
    /// These are plain bools, not obscured or converted like the counters in other caches.
    /// </summary>
    private bool _recruitOpen;
    private bool _upgradeOpen;
    private bool _voiceOpen;

    /// <summary>
    /// 系统设置数据缓存
    /// </summary>
    public bool RecruitOpen
    {
        set
        {
            _recruitOpen = value;
        }
        get
        {
            return _recruitOpen;
        }
    }
    /// <summary>
    /// 系统设置数据缓存
    /// </summary>
    public bool UpgradeOpen
    {
        set
        {
            _upgradeOpen = value;
        }
        get
        {
            return _upgradeOpen;
        }
    }
    /// <summary>
    /// 系统设置数据缓存
    /// </summary>
    public bool VoiceOpen
    {
        set
        {
            _voiceOpen = value;
        }
        get
        {
            return _voiceOpen;
        }
    }
}

public class CacheSet : DBCache
{
    public CacheSet() : base()
    {
        Init("new_set");
        LoadFromDB<MSet>();
        if (!dbObjs.ContainsKey("1"))
        {
            addSetObj();
            FastPersist<MSet>();
        }
    }
    
    //获取设置数据
    private DBObj<MSet> getSetObj()
    {
        return (DBObj<MSet>)dbObjs["1"];
    }

    /// <summary>
    /// All three settings default to true on a new record.
    /// </summary>
    private void addSetObj()
    {
        MSet mSet = new MSet();
        mSet.RecruitOpen = true;
        mSet.UpgradeOpen = true;
        mSet.VoiceOpen = true;

        DBObj<MSet> dbObj = NewObjFromTable("1", mSet);
        AddObj(dbObj);
    }

    /// <summary>
    /// The change is in memory only, and no FastPersist call follows.
    /// </summary>
    public void SetRecruitOpen(bool isOpen)
    {
        getSetObj().Data.RecruitOpen = isOpen;
    }

    public bool GetRecruitOpen()
    {
        return getSetObj().Data.RecruitOpen;
    }

    public void SetUpgradeOpen(bool isOpen)
    {
        getSetObj().Data.UpgradeOpen = isOpen;
    }

    public bool GetUpgradeOpen()
    {
        return getSetObj().Data.UpgradeOpen;
    }

    public void SetVoiceOpen(bool isOpen)
    {
        getSetObj().Data.VoiceOpen = isOpen;
    }

    public bool GetVoiceOpen()
    {
        return getSetObj().Data.VoiceOpen;
    }
}
