/*
 * Holds map records from the "new_map" table, each an id with an integer state, both kept in
 * ObscuredInt fields. Nothing is seeded on load. Records appear only through AddMap, which starts
 * each one in state 1, and GetMap returns null for an id that was never added.
 */
using BribeTo;
using BribeTo.DB;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// 地图数据缓存
/// </summary>
public class MMap : DBObj<MMap>
{
    private ObscuredInt _id;
    private ObscuredInt _state;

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
    /// 状态
    /// </summary>
    public int State
    {
        set
        {
            _state = value;
        }
        get
        {
            return _state;
        }
    }
}

public class CacheMap : DBCache
{
    public CacheMap()
    {
        Init("new_map");
        LoadFromDB<MMap>();
    }

    //添加地图数据缓存
    private void addMapObj(int id)
    {
        MMap mMap = new MMap();
        mMap.Id = id;
        mMap.State = 1;

        DBObj<MMap> dbObj = NewObjFromTable(id.ToString(), mMap);
        AddObj(dbObj);
    }

    //通过ID获取地图数据缓存
    private DBObj<MMap> getMapObj(int id)
    {
        object resultObj = null;
        // TryGetValue leaves resultObj null on a miss, so the cast yields null rather than
        // throwing.
        dbObjs.TryGetValue(id.ToString(), out resultObj);

        return (DBObj<MMap>)(resultObj);
    }

    //添加地图对象
    public void AddMap(int id)
    {
        addMapObj(id);
    }

    //获取地图对象数据
    public MMap GetMap(int id)
    {
        if (getMapObj(id) == null)
        {
            return null;
        }
        return getMapObj(id).Data;
    }
}
