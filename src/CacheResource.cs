/*
 * Stores resource counts of the "new_resource" table, keyed by resource id. Each count is kept as
 * a BCEngine.EToString string and read back as a long. When key "1" is missing, ids 1 to 5 are
 * seeded with 40, 10, 1000, 0 and 10. AddResourceCount creates unknown ids, clamps totals at zero
 * and mirrors positive Gear gains into Baoshi. GetResourceCount gives 0 for unknown ids.
 */
using BribeTo;
using BribeTo.DB;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// 资源数据缓存
/// </summary>
public class MResource : DBObj<MResource>
{
    private ObscuredInt _id;
    private string _count;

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
    public long Count
    {
        set
        {
            _count = BCEngine.EToString(value);
        }
        get
        {
            return BCEngine.DToLong(_count);
        }
    }
}

public class CacheResource : DBCache
{
    public CacheResource() : base()
    {
        Init("new_resource");
        LoadFromDB<MResource>();
        if (!dbObjs.ContainsKey("1"))
        {
            addResourceObj(1, 40);
            addResourceObj(2, 10);
            addResourceObj(3, 1000);
            addResourceObj(4, 0);
            addResourceObj(5, 10);
            FastPersist<MResource>();
        }
    }

    //添加资源数据缓存
    private void addResourceObj(int id, long count)
    {
        MResource mResource = new MResource();
        mResource.Id = id;
        mResource.Count = count;

        DBObj<MResource> dbObj = NewObjFromTable(id.ToString(), mResource);
        AddObj(dbObj);
    }

    //通过ID获取资源数据缓存
    private DBObj<MResource> getResourceObj(int id)
    {
        object resultObj = null;
        dbObjs.TryGetValue(id.ToString(), out resultObj);

        return (DBObj<MResource>)(resultObj);
    }

    //获取资源数量
    public long GetResourceCount(int id)
    {
        DBObj<MResource> dBObj = getResourceObj(id);
        if (dBObj == null)
        {
            return 0;
        }
        // When Baoshi has no record yet, reading Gear creates it with the current Gear count, so
        // Baoshi starts level with Gear.
        if (id == (int)RESOURCETYPE.Gear && getResourceObj((int)RESOURCETYPE.Baoshi) == null)
        {
            AddResourceCount((int)RESOURCETYPE.Baoshi, dBObj.Data.Count);
        }
        return dBObj.Data.Count;
    }

    //添加资源数量
    public void AddResourceCount(int id, long count)
    {
        DBObj<MResource> dBObj = getResourceObj(id);
        if (dBObj == null)
        {
            // A new id is created with count as given, without the zero clamp or the Gear
            // mirroring below.
            addResourceObj(id, count);
            return;
        }
        long result = dBObj.Data.Count + count;
        // For example, 10 plus -15 gives -5, which is stored as 0.
        if (result <= 0)
        {
            result = 0;
        }
        dBObj.Data.Count = result;

        // Only gains are mirrored, so spending Gear does not lower Baoshi.
        if (id == (int)RESOURCETYPE.Gear && count > 0)
        {
            AddResourceCount((int)RESOURCETYPE.Baoshi, count);
        }
    }

    //资源是否足够
    public bool HasEnough(int id, long need)
    {
        if (GetResourceCount(id) >= need)
        {
            return true;
        }
        return false;
    }
}
