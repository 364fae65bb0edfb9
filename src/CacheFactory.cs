/*
 * Keeps the four factory records of the "new_factory" table in memory. MFactory holds one
 * factory's id, level, output and countdown timer, and CacheFactory loads those records, seeds
 * them on first run and offers per-id reads and writes. Level, output and timer are stored as
 * strings made by BCEngine.EToString and turned back into ints by BCEngine.DToInt on every read,
 * while the id sits in an ObscuredInt. Records are keyed by the id's decimal string, so every
 * accessor converts its int id into that key. The setters change only the in-memory Data, and none
 * of them calls FastPersist.
 */
using BribeTo;
using BribeTo.DB;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

/// <summary>
/// 工厂数据缓存
/// </summary>
public class MFactory : DBObj<MFactory>
{
    /// <summary>
    /// ObscuredInt converts implicitly to and from int, so Id reads and writes like a plain int.
    /// </summary>
    private ObscuredInt _id;
    private string _level;
    private string _output;
    private string _timer;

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
    /// 产量
    /// </summary>
    public int Output
    {
        set
        {
            _output = BCEngine.EToString(value);
        }
        get
        {
            return BCEngine.DToInt(_output);
        }
    }

    /// <summary>
    /// 运作时间
    /// </summary>
    public int Timer
    {
        set
        {
            _timer = BCEngine.EToString(value);
        }
        get
        {
            return BCEngine.DToInt(_timer);
        }
    }
}

public class CacheFactory : DBCache
{
    public CacheFactory() : base()
    {
        // The order is Init, then LoadFromDB, then seeding. A null or empty load adds ids 1 to 4,
        // and FastPersist saves them at once.
        Init("new_factory");
        LoadFromDB<MFactory>();
        if (dbObjs == null || dbObjs.Count <= 0)
        {
            for (int i = 1; i <= 4; i++)
            {
                addFactoryObj(i);
            }
            FastPersist<MFactory>();
        }
    }

    //添加工厂数据缓存
    private void addFactoryObj(int id)
    {
        MFactory factory = new MFactory();
        factory.Id = id;
        factory.Level = 1;
        factory.Output = 0;
        // New factories start at level 1 with no output and a timer of 60, the value that
        // SetTimeById counts down from.
        factory.Timer = 60;

        // The key is the id as a string, so id 3 becomes "3", which is the key getFactoryObj looks
        // up.
        DBObj<MFactory> dbObj = NewObjFromTable(id.ToString(), factory);
        AddObj(dbObj);
    }

    //通过ID获取工厂
    private DBObj<MFactory> getFactoryObj(int id)
    {
        // This uses the indexer rather than TryGetValue, so an id outside the seeded set does not
        // come back as null.
        return (DBObj<MFactory>)dbObjs[id.ToString()];
    }

    //获取所有工厂数据
    public List<MFactory> GetAllFactorys()
    {
        List<MFactory> mFactorys = new List<MFactory> { };
        foreach (var item in dbObjs)
        {
            MFactory mFactory = new MFactory();
            mFactory = ((DBObj<MFactory>)item.Value).Data;
            mFactorys.Add(mFactory);
        }
        return mFactorys;
    }

    //获取产出量
    public int GetOutputCount(int id)
    {
        DBObj<MFactory> dBObj = getFactoryObj(id);
        return dBObj.Data.Output;
    }

    //设置等级
    public void SetLevelUp(int id, long count)
    {
        DBObj<MFactory> factory = getFactoryObj(id);
        // count is narrowed to int and then added, so level 2 with count 3 becomes 5. The result
        // is not clamped.
        factory.Data.Level = factory.Data.Level + (int)count;
    }

    //通过ID获取工厂时间
    public int GetTimeById(int id)
    {
        return getFactoryObj(id).Data.Timer;
    }

    //设置时间
    public void SetTimeById(int id)
    {
        DBObj<MFactory> factory = getFactoryObj(id);
        int time = factory.Data.Timer - 1;
        // The timer counts down and wraps: 60 gives 59, 1 gives 0, and 0 gives -1, which is
        // replaced by 59. After the first pass it cycles from 59 to 0 and never returns to 60.
        if (time == -1)
        {
            time = 59;
        }
        factory.Data.Timer = time;
    }

    //通过ID获取产出量
    public int GetOutputById(int id)
    {
        return getFactoryObj(id).Data.Output;
    }

    //通过ID设置产出量
    public void SetOutputById(int id, int output)
    {
        getFactoryObj(id).Data.Output = output;
    }

    //通过ID获取等级
    public int GetLevelById(int id)
    {
        return getFactoryObj(id).Data.Level;
    }
}
