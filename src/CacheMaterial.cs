/*
 * Stores material records of the "new_material" table, each a generated guid plus an integer id.
 * Records are keyed by that guid, so adding the same id twice gives two separate records.
 * GetAllMaterials returns the Data of every record, and DeleteAllMaterials replaces the whole set
 * with a single id-5 record and persists it.
 */
using BribeTo;
using BribeTo.DB;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

/// <summary>
/// 商铺数据缓存
/// </summary>
public class MMaterial : DBObj<MMaterial>
{
    private string _guid;
    private ObscuredInt _id;

    /// <summary>
    /// Guid
    /// </summary>
    public string Guid
    {
        set
        {
            _guid = value;
        }
        get
        {
            return _guid;
        }
    }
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
}

public class CacheMaterial : DBCache
{
    public CacheMaterial() : base()
    {
        Init("new_material");
        LoadFromDB<MMaterial>();
    }

    //添加商铺数据缓存
    private void addMaterialObj(int id)
    {
        //1. 产生一个guid
        string guid = GetGuid();
        MMaterial material = new MMaterial();
        material.Guid = guid;
        material.Id = id;

        // The guid is both the dictionary key and the stored Guid, so GetMaterial needs the guid,
        // not the id.
        DBObj<MMaterial> dbObj = NewObjFromTable(guid, material);
        AddObj(dbObj);
    }

    //获取商铺数据缓存
    private DBObj<MMaterial> getMaterialObj(string guid)
    {
        object resultObj = null;
        dbObjs.TryGetValue(guid, out resultObj);
        
        return (DBObj<MMaterial>)(resultObj);
    }

    //添加商铺对象
    public void AddMaterial(int id)
    {
        addMaterialObj(id);
    }

    //获取商铺对象
    public MMaterial GetMaterial(string guid)
    {
        // For a guid that is not in the set, getMaterialObj returns null and reading Data throws
        // NullReferenceException.
        return getMaterialObj(guid).Data;
    }

    //获取所有商铺对象
    public List<MMaterial> GetAllMaterials()
    {
        List<MMaterial> mMaterials = new List<MMaterial> { };
        foreach (var item in dbObjs)
        {
            MMaterial mMaterial = new MMaterial();
            mMaterial = ((DBObj<MMaterial>)item.Value).Data;
            mMaterials.Add(mMaterial);
        }
        return mMaterials;
    }

    //重置所有商铺数据
    public void DeleteAllMaterials()
    {
        // Swapping in a new dictionary drops every loaded record before the single id-5 record is
        // added. FastPersist then writes that one-record state.
        dbObjs = new Dictionary<string, object>();
        addMaterialObj(5);
        FastPersist<MMaterial>();
    }
}
