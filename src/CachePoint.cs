/*
 * Keeps a single points record of the "new_point" table under key "1", holding a point count, a
 * remaining-claims count and a tick, each in an Obscured field. The constructor seeds the record
 * when it is missing and persists it. The getters and setters then read or change those three
 * fields in memory, and ResetTimes puts the claim count back to 3.
 */
using BribeTo;
using BribeTo.DB;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// 特工点数据缓存
/// </summary>
public class MPoint : DBObj<MPoint>
{
    private ObscuredInt _count;
    private ObscuredInt _times;
    private ObscuredLong _tick;

    /// <summary>
    /// 特工点数量
    /// </summary>
    public int Count
    {
        set
        {
            _count = value;
        }
        get
        {
            return _count;
        }
    }

    /// <summary>
    /// 领取特工点次数
    /// </summary>
    public int Times
    {
        set
        {
            _times = value;
        }
        get
        {
            return _times;
        }
    }
    /// <summary>
    /// 领取特工点的时间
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

public class CachePoint : DBCache
{
    public CachePoint() : base()
    {
        Init("new_point");
        LoadFromDB<MPoint>();
        if (!dbObjs.ContainsKey("1"))
        {
            addPointObj();
            FastPersist<MPoint>();
        }
    }

    //添加特工点数据缓存
    private void addPointObj()
    {
        MPoint point = new MPoint();
        point.Count = 30;
        point.Times = 3;
        // A new record starts with 30 points, 3 claims and a tick 600 ahead of GameUtil.NowTick(),
        // so a NowTick of 1000 gives 1600.
        point.Tick = GameUtil.NowTick() + 600;

        DBObj<MPoint> dbObj = NewObjFromTable("1", point);
        AddObj(dbObj);
    }

    //获取特工点数据缓存
    private DBObj<MPoint> getPointObj()
    {
        // getPointObj returns null when key "1" is absent, and every public accessor here then
        // throws NullReferenceException on .Data.
        object resultObj = null;
        dbObjs.TryGetValue("1", out resultObj);

        return (DBObj<MPoint>)(resultObj);
    }

    //获取特工点
    public MPoint GetPointData()
    {
        return getPointObj().Data;
    }

    //设置领取次数
    public void SetPointTimes(int times)
    {
        getPointObj().Data.Times = times;
    }

    //获取领取次数
    public int GetPointTimes()
    {
        return getPointObj().Data.Times;
    }

    //设置特工点数量
    public void SetPointCount(int count)
    {
        getPointObj().Data.Count = count;
    }

    //获取特工点数量
    public int GetPointCount()
    {
        return getPointObj().Data.Count;
    }

    //设置领取时间
    public void SetPointTick(long tick)
    {
        getPointObj().Data.Tick = tick;
    }
    //获取领取时间
    public long GetPointTick()
    {
        return getPointObj().Data.Tick;
    }
    //重置领取次数
    public void ResetTimes()
    {
        // The value 3 matches the claim count used when seeding in addPointObj.
        getPointObj().Data.Times = 3;
    }
}
