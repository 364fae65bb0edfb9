/*
 * Keeps one refresh tick in an ObscuredLong under key "1" of the "new_refresh" table. When the key
 * is missing, the constructor stores GameUtil.NowTick() plus 7200 and persists it. The accessors
 * read or overwrite that tick, and getRefreshObj gives null if the key is absent.
 */
using BribeTo;
using BribeTo.DB;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// 刷新数据缓存
/// </summary>
public class MRefresh : DBObj<MRefresh>
{
    private ObscuredLong _tick;

    /// <summary>
    /// 刷新时间
    /// </summary>
    public long Tick
    {
        set
        {
            _tick = value;
        }
        get
        {
            return _tick;
        }
    }
}

public class CacheRefresh : DBCache
{
    public CacheRefresh() : base()
    {
        Init("new_refresh");
        LoadFromDB<MRefresh>();
        if (!dbObjs.ContainsKey("1"))
        {
            addRefreshObj();
            FastPersist<MRefresh>();
        }
    }

    //添加刷新数据缓存
    private void addRefreshObj()
    {
        MRefresh refresh = new MRefresh();
        // The first refresh is 7200 ticks ahead, so a NowTick of 1000 gives 8200.
        refresh.Tick = GameUtil.NowTick() + 7200;

        DBObj<MRefresh> dbObj = NewObjFromTable("1", refresh);
        AddObj(dbObj);
    }

    //获取刷新数据缓存
    private DBObj<MRefresh> getRefreshObj()
    {
        object resultObj = null;
        dbObjs.TryGetValue("1", out resultObj);

        return (DBObj<MRefresh>)(resultObj);
    }

    //获取刷新数据
    public MRefresh GetRefreshData()
    {
        return getRefreshObj().Data;
    }

    //设置刷新时间
    public void SetRefreshTick(long tick)
    {
        getRefreshObj().Data.Tick = tick;
    }
    //获取刷新时间
    public long GetRefreshTick()
    {
        return getRefreshObj().Data.Tick;
    }
}
