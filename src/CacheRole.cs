/*
 * Holds the six role records of the "new_role" table, ids 1 to 6, each with experience and level
 * stored as BCEngine.EToString strings behind int properties. When key "1" is missing, the
 * constructor seeds all six at level 1 with 0 experience and persists them. Per-id getters and
 * setters read or write those fields in memory, and GetAllBodys returns the Data of every record.
 */
using BribeTo;
using BribeTo.DB;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

/// <summary>
/// 角色数据缓存
/// </summary>
public class MRole : DBObj<MRole>
{
    private ObscuredInt _id;
    private string _exp;
    private string _level;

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
    /// 经验值
    /// </summary>
    public int Exp
    {
        set
        {
            _exp = BCEngine.EToString(value);
        }
        get
        {
            return BCEngine.DToInt(_exp);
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
}

public class CacheRole : DBCache
{
    public CacheRole() : base()
    {
        Init("new_role");
        LoadFromDB<MRole>();
        // Only key "1" is tested, so a set that has id 1 but lacks other ids is not refilled.
        if (!dbObjs.ContainsKey("1"))
        {
            InitSixBody();
            FastPersist<MRole>();
        }
    }

    //添加角色数据缓存
    private void addBodyObj(int id)
    {
        MRole mRole = new MRole();
        mRole.Id = id;
        mRole.Exp = 0;
        mRole.Level = 1;

        DBObj<MRole> dbObj = NewObjFromTable(id.ToString(), mRole);
        AddObj(dbObj);
    }

    //通过ID获取角色经验数据缓存
    private DBObj<MRole> getBodyObj(int id)
    {
        // This is an indexer lookup, so ids outside the seeded 1 to 6 are not returned as null the
        // way the TryGetValue-based caches do.
        return (DBObj<MRole>)dbObjs[id.ToString()];
    }

    //添加初始的6个角色
    private void InitSixBody()
    {
        for (int i = 1; i <= 6; i++)
        {
            addBodyObj(i);
        }
    }

    //设置角色经验值
    public void SetExp(int id, int exp)
    {
        // SetExp and SetLevel are independent, and nothing here raises the level when experience
        // grows.
        getBodyObj(id).Data.Exp = exp;
    }

    //通过ID获取角色经验值
    public int GetExp(int id)
    {
        return getBodyObj(id).Data.Exp;
    }

    //设置角色等级
    public void SetLevel(int id, int level)
    {
        getBodyObj(id).Data.Level = level;
    }

    //通过ID获取角色等级
    public int GetLevel(int id)
    {
        return getBodyObj(id).Data.Level;
    }

    //获取所有角色对象
    public List<MRole> GetAllBodys()
    {
        List<MRole> mRoles = new List<MRole> { };
        foreach (var item in dbObjs)
        {
            MRole mRole = new MRole();
            mRole = ((DBObj<MRole>)item.Value).Data;
            mRoles.Add(mRole);
        }
        return mRoles;
    }

    //通过ID获取角色对象
    public MRole GetBodyData(int id)
    {
        return getBodyObj(id).Data;
    }


}
