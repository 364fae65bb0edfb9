/*
 * Keeps the shop list of the "new_material_shop" table, where each MMaterialShop has a generated
 * guid, a business id and a state. UpdateSixBusinesses builds the set: it takes the GetSixDatas
 * list from DalBusiness through DataManager and adds one record per entry with state 2. The
 * constructor runs it only when the loaded set is null or empty, then persists the result. Records
 * are keyed by guid, and state is read and written by guid.
 */
using BribeTo;
using BribeTo.DB;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

/// <summary>
/// 商铺数据缓存
/// </summary>
public class MMaterialShop : DBObj<MMaterialShop>
{
    private string _guid;
    private ObscuredInt _id;
    private ObscuredInt _state;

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

public class CacheMaterialShop : DBCache
{
    public CacheMaterialShop() : base()
    {
        Init("new_material_shop");
        LoadFromDB<MMaterialShop>();
        if (dbObjs == null || dbObjs.Count <= 0)
        {
            UpdateSixBusinesses();
            FastPersist<MMaterialShop>();
        }
    }

    //获取所有商铺对象
    public List<MMaterialShop> GetAllBusinesses()
    {
        List<MMaterialShop> mMaterials = new List<MMaterialShop> { };
        foreach (var item in dbObjs)
        {
            MMaterialShop mMaterial = new MMaterialShop();
            mMaterial = ((DBObj<MMaterialShop>)item.Value).Data;
            mMaterials.Add(mMaterial);
        }
        return mMaterials;
    }

    //更新六个商铺数据
    public void UpdateSixBusinesses()
    {
        if (dbObjs != null && dbObjs.Count > 0)
        {
            // Existing records are dropped before the refill, so entries are replaced rather than
            // appended. When dbObjs is null or empty it is left as it is.
            dbObjs = new Dictionary<string, object>();
        }
        // Each call issues fresh guids, so guids handed out before a refresh no longer resolve
        // afterwards.
        List<DataBusiness> mdatas = ((DalBusiness)DataManager.Instance.GetDal("DalBusiness")).GetSixDatas();
        foreach (var item in mdatas)
        {
            addBusinessObj(item.Id);
        }
    }

    //添加商铺数据缓存
    private void addBusinessObj(int id)
    {
        //1. 产生一个guid
        string guid = GetGuid();
        MMaterialShop mMaterialShop = new MMaterialShop();
        mMaterialShop.Guid = guid;
        mMaterialShop.Id = id;
        // Every new shop record starts in state 2.
        mMaterialShop.State = 2;

        DBObj<MMaterialShop> dbObj = NewObjFromTable(guid, mMaterialShop);
        AddObj(dbObj);
    }

    //获取商铺数据缓存
    private DBObj<MMaterialShop> getBusinessObj(string guid)
    {
        return (DBObj<MMaterialShop>)dbObjs[guid];
    }

    //通过guid获取状态
    public int GetStateByGuid(string guid)
    {
        return getBusinessObj(guid).Data.State;
    }

    //通过guid设置状态
    public void SetStateById(string guid, int state)
    {
        getBusinessObj(guid).Data.State = state;
    }
}
