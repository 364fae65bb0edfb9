/*
 * Tracks power records of the "new_power" table, keyed by id, each with a use count and a state
 * stored as BCEngine.EToString strings. On an empty load, id 1 is seeded with state 0 and ids 2 to
 * 12 with -1, then persisted. SetUnlock sets state 0 and SetPowerKinds sets the POWERSTATE.INUSE
 * value. GetUnlock reads the state and gives -1 for an unknown id.
 */
using BribeTo;
using BribeTo.DB;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

/// <summary>
/// 权力缓存
/// </summary>
public class MPower : DBObj<MPower>
{
    private ObscuredInt _id;
    private string _count;
    private string _state;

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
    /// 权力使用次数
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
    /// 解锁状态
    /// </summary>
    public int State
    {
        set
        {
            _state = BCEngine.EToString(value);
        }
        get
        {
            return BCEngine.DToInt(_state);
        }
    }
}

public class CachePower : DBCache
{
    public CachePower() : base()
    {
        Init("new_power");
        LoadFromDB<MPower>();
        if (dbObjs == null || dbObjs.Count <= 0)
        {
            // i runs from 1 to 12. Only id 1 gets state 0, and the rest start at -1, the same
            // value GetUnlock returns for a missing id.
            for (int i = 1; i < 13; i++)
            {
                if (i == 1)
                {
                    addPowerObj(i, 0);
                }
                else
                {
                    addPowerObj(i, -1);
                }
            }
            FastPersist<MPower>();
        }
    }

    //添加权力数据
    private void addPowerObj(int id, int state)
    {
        MPower mPower = new MPower();
        mPower.Id = id;
        mPower.Count = 0;
        mPower.State = state;
        
        DBObj<MPower> dbObj = NewObjFromTable(id.ToString(), mPower);
        AddObj(dbObj);
    }

    //获取权力数据
    private DBObj<MPower> getPowerObj(int id)
    {
        // ContainsKey guards the indexer, so a missing id yields null instead of a lookup.
        if(!dbObjs.ContainsKey(id.ToString()))
        {
            return null;
        }
        return (DBObj<MPower>)dbObjs[id.ToString()];
    }

    //获取所有的权力并存入权力列表
    public List<MPower> GetAllPowers()
    {
        List<MPower> mPowers = new List<MPower> { };
        foreach (var item in dbObjs)
        {
            MPower mPower = new MPower();
            mPower = ((DBObj<MPower>)item.Value).Data;
            mPowers.Add(mPower);
        }
        return mPowers;
    }

    //权力类型
    public void SetPowerKinds(int id)
    {
        getPowerObj(id).Data.State = (int)POWERSTATE.INUSE;
    }

    //设置为解锁状态
    public void SetUnlock(int id)
    {
        // An id above the record count is treated as new. With 12 records, id 13 is added with
        // state 0 instead of being looked up. This only holds while ids run from 1 to Count
        // without gaps.
        if (id > dbObjs.Count)
        {
            addPowerObj(id, 0);
            return;
        }
        getPowerObj(id).Data.State = 0;
    }

    //获取到解锁状态
    public int GetUnlock(int id)
    {
        DBObj<MPower> dBObj = getPowerObj(id);
        if (dBObj == null)
        {
            return -1;
        }
        return dBObj.Data.State;
    }
}
