/*
 * Keeps one designer-table index in table "new_business" under key "1". When the table loads with
 * no records, one is added with an index from GameUtil.RandomNumber(8, 21). It is not persisted
 * here.
 */
using System;
using BribeTo.DB;

/// <summary>
/// 生意的缓存
/// </summary>
public class CacheBusiness : DBCache
{
    public CacheBusiness()
    {
        Init("new_business");
        
        this.LoadFromDB<MBusiness>();
        if (dbObjs == null || dbObjs.Count <= 0)
        {
            int index = GameUtil.RandomNumber(8, 21);
            addBusinessObj(index);
        }
    }

    private void addBusinessObj(int random)
    {
        GetGuid();
        MBusiness tBusiness = new MBusiness();
        tBusiness.Index = random;
        var dbObj = NewObjFromTable<MBusiness>("1", tBusiness);
        AddObj<MBusiness>(dbObj);
    }
    
    private DBObj<MBusiness> getBusinessObj()
    {
        // Throws if records exist but none has key "1".
        return (DBObj<MBusiness>) dbObjs["1"];
    }

    /// designer表的索引
    /// <returns></returns>
    public int GetIndex()
    {
        return getBusinessObj().Data.Index;
    }

    public void SetIndex(int index)
    {
        getBusinessObj().Data.Index = index;
    }
}
