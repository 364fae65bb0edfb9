/*
 * Tracks shop records of the "new_shop" table by id, each with a remaining count and a countdown
 * time. All three fields are stored as BCEngine.EToString strings. Ids 1 and 2 are seeded on first
 * run with count 5 and time 0, and every public method creates a missing id the same way before
 * using it. SetEatData spends one use and adds 1800 to the time, ReduceTime lowers the time toward
 * 0, and ResetTimes restores the count to 5.
 */
using BribeTo;
using BribeTo.DB;

/// <summary>
/// 商店缓存
/// </summary>
public class MShop : DBObj<MShop>
{
    private string _id;
    private string _count;
    private string _time;

    /// <summary>
    /// ID
    /// </summary>
    public int Id
    {
        set
        {
            _id = BCEngine.EToString(value);
        }
        get
        {
            return BCEngine.DToInt(_id);
        }
    }
    /// <summary>
    /// 饮完可再次饮用的数量
    /// </summary>
    public int Count
    {
        set
        {
            _count = BCEngine.EToString(value);
        }
        get
        {
            return BCEngine.DToInt(_count);
        }
    }
    /// <summary>
    /// 刷新时刻倒计时
    /// </summary>
    public int Time
    {
        set
        {
            _time = BCEngine.EToString(value);
        }
        get
        {
            return BCEngine.DToInt(_time);
        }
    }
}

public class CacheShop : DBCache
{
    public CacheShop() : base()
    {
        Init("new_shop");
        LoadFromDB<MShop>();
        if (!dbObjs.ContainsKey("1"))
        {
            addShopObj(1);
            addShopObj(2);
            FastPersist<MShop>();
        }
    }

    //添加商铺商店数据缓存
    private void addShopObj(int id)
    {
        MShop mShop = new MShop();
        mShop.Id = id;
        mShop.Count = 5;
        mShop.Time = 0;

        DBObj<MShop> dbObj = NewObjFromTable(id.ToString(), mShop);
        AddObj(dbObj);
    }

    //获取商铺商店数据
    private DBObj<MShop> getShopObj(int id)
    {
        object resultObj = null;
        dbObjs.TryGetValue(id.ToString(), out resultObj);
        return (DBObj<MShop>)(resultObj);
    }

    //获取已经领取的商店数据
    public MShop GetShopData(int id)
    {
        DBObj<MShop> dBObj = getShopObj(id);
        if (dBObj == null)
        {
            addShopObj(id);
            // The record is looked up again after adding so that dBObj refers to the one just
            // stored.
            dBObj = getShopObj(id);
        }
        return dBObj.Data;
    }

    //设置已饮用的商铺数据
    public void SetEatData(int id)
    {
        DBObj<MShop> dBObj = getShopObj(id);
        if (dBObj == null)
        {
            addShopObj(id);
            dBObj = getShopObj(id);
        }
        // Count drops by one with no floor here, so 0 becomes -1. Time adds up, so two uses
        // starting from 0 give 3600.
        dBObj.Data.Count = dBObj.Data.Count - 1;
        dBObj.Data.Time = dBObj.Data.Time + 1800;
    }

    //更新时间
    public void ReduceTime(int id, int reduce)
    {
        DBObj<MShop> dBObj = getShopObj(id);
        if (dBObj == null)
        {
            addShopObj(id);
            dBObj = getShopObj(id);
        }
        int time = dBObj.Data.Time;
        time -= reduce;
        // For example, 1800 minus 2000 is clamped to 0.
        if (time <= 0)
        {
            time = 0;
        }
        dBObj.Data.Time = time;
    }

    //重置次数
    public void ResetTimes(int id)
    {
        DBObj<MShop> dBObj = getShopObj(id);
        if (dBObj == null)
        {
            addShopObj(id);
            dBObj = getShopObj(id);
        }
        // Only the count resets, and the remaining time is kept.
        dBObj.Data.Count = 5;
    }
}
