/*
 * Keeps the endless-mode record in table "new_endless" under key "1", created and persisted when
 * missing. It holds current and highest wave, energy, gear, double time, the summed reset bonus
 * and the reset history. Setters clamp values. Only construction and ResetEndless persist; other
 * changes stay in memory.
 */
using System;
using BribeTo.DB;
using UnityEngine;

/// <summary>
/// 无尽的缓存
/// </summary>
public class CacheEndless : DBCache
{
    public CacheEndless()
    {
        Init("new_endless");
        
        this.LoadFromDB<MEndless>();
        if (!dbObjs.ContainsKey("1"))
        {
            addEndlessObj();
            this.FastPersist<MEndless>();
        }
    }

    private void addEndlessObj()
    {
        MEndless tEndless = new MEndless();
        tEndless.CurPass = 1;
        tEndless.MaxPass = 1;
        tEndless.Energy = 0;
        tEndless.Gear = 0;
        tEndless.DoubleTime = 0;
        var dbObj = NewObjFromTable<MEndless>("1", tEndless);
        AddObj<MEndless>(dbObj);
    }

    private DBObj<MEndless> getEndlessObj()
    {
        object obj = null;
        dbObjs.TryGetValue("1", out obj);
        return (DBObj<MEndless>) obj;
    }

    public MEndless GetEndless()
    {
        return getEndlessObj().Data;
    }

    public void AddEndlessGear(double add)
    {
        var db = getEndlessObj();
        db.Data.Gear += add;
        // Adding to a value near the top gives Infinity, which is pulled back to Double.MaxValue.
        // Negative adds are not clamped here.
        if (db.Data.Gear >= Double.MaxValue)
        {
            db.Data.Gear = Double.MaxValue;
        }
    }

    public void AddEndlessEnergy(double add)
    {
        var db = getEndlessObj();
        double e = db.Data.Energy + add;
        // Energy stays within 0 and Double.MaxValue; adding -5 to 3 stores 0.
        if (e <= 0)
            e = 0;
        if (e >= Double.MaxValue)
            e = Double.MaxValue;
        db.Data.Energy = e;
    }

    public void NextPass()
    {
        var db = getEndlessObj();
        db.Data.CurPass += 1;
        // Current 5, highest 5 becomes 6 and 6. After a reset, current 1, highest 6 becomes 2, and
        // highest stays 6.
        if (db.Data.CurPass > db.Data.MaxPass)
        {
            db.Data.MaxPass = db.Data.CurPass;
        }
        db.Data.Gear = 0;
    }
    
    public long GetDoubleTime()
    {
        return getEndlessObj().Data.DoubleTime;
    }

    public void SetDoubleTime(long time)
    {
        var db = getEndlessObj();
        if (time <= 0)
            time = 0;
        db.Data.DoubleTime = time;
    }

    /// <summary>
    /// 重置无尽的数据
    /// </summary>
    public void ResetEndless()
    {
        var db = getEndlessObj();
        int curPass = db.Data.CurPass;

        // The bonus from EndlessManager for the wave being left is added to the running total
        // before the wave returns to 1. The highest wave is kept.
        float r = Singleton<EndlessManager>.Instance.CalResetAdd(curPass);
        db.Data.ResetAdd = db.Data.ResetAdd + r;
        db.Data.CurPass = 1;
        db.Data.Energy = 0;
        db.Data.Gear = 0;
        this.FastPersist<MEndless>();
    }

    public void AddResetPass(int curPass)
    {
        var db = getEndlessObj();
        var re = db.Data.ResetPass;
        // Builds an underscore-joined list: null plus 3 gives "3", then adding 7 gives "3_7".
        if (!String.IsNullOrEmpty(re))
        {
            re += "_";
        }

        re = re + curPass;
        Debug.Log(re);
        db.Data.ResetPass = re;
    }

    /// <summary>
    /// 重置无敌节波次
    /// </summary>
    /// <returns></returns>
    public string GetResetPass()
    {
        return getEndlessObj().Data.ResetPass;
    }

    public float GetResetAdd()
    {
        return getEndlessObj().Data.ResetAdd;
    }
}
