/*
 * Holds ranking rows of the "new_rank" table, where each MRank gives a ranking, username, role
 * name and two data strings, all kept as plain strings. Rows are keyed by username. AddRank
 * replaces the whole in-memory set with the supplied list, and GetRankData returns the Data of
 * every row. No rows are seeded on load, and nothing here calls FastPersist.
 */
using System.Collections.Generic;
using BribeTo;
using BribeTo.DB;

/// <summary>
/// 排行榜数据缓存
/// </summary>
public class MRank : DBObj<MRank>
{
    private string _ranking;
    private string _username;
    private string _roleName;
    private string _data1;
    private string _data2;

    /// <summary>
    /// 排名
    /// </summary>
    public string Ranking
    {
        set
        {
            _ranking = value;
        }
        get
        {
            return _ranking;
        }
    }

    /// <summary>
    /// 用户名
    /// </summary>
    public string Username
    {
        set
        {
            _username = value;
        }
        get
        {
            return _username;
        }
    }

    /// <summary>
    /// 角色名
    /// </summary>
    public string Role_Name
    {
        set
        {
            _roleName = value;
        }
        get
        {
            return _roleName;
        }
    }

    /// <summary>
    /// data1
    /// </summary>
    public string Data1
    {
        set
        {
            _data1 = value;
        }
        get
        {
            return _data1;
        }
    }

    /// <summary>
    /// data2
    /// </summary>
    public string Data2
    {
        set
        {
            _data2 = value;
        }
        get
        {
            return _data2;
        }
    }
}

public class CacheRank : DBCache
{
    //构造函数
    public CacheRank() : base()
    {
        Init("new_rank");
        LoadFromDB<MRank>();
    }

    //获取排行榜数据缓存
    private DBObj<MRank> getRankObj(string username)
    {
        return (DBObj<MRank>)dbObjs[username];
    }

    //添加排行榜数据缓存
    private void addRankObj(MRank mRank)
    {
        // Username is the key, so each row in a list passed to AddRank needs a distinct username.
        DBObj<MRank> dbObj = NewObjFromTable(mRank.Username, mRank);
        AddObj(dbObj);
    }

    //获取排行榜数据
    public List<MRank> GetRankData()
    {
        List<MRank> mRanks = new List<MRank> { };
        // Rows come back in dictionary enumeration order; nothing here sorts them by Ranking.
        foreach (var item in dbObjs)
        {
            MRank mRank = new MRank();
            mRank = ((DBObj<MRank>)item.Value).Data;
            mRanks.Add(mRank);
        }
        return mRanks;
    }

    public void AddRank(List<MRank> mRanks)
    {
        // The set is replaced before adding, so the result holds only mRanks, and an empty list
        // leaves it empty.
        dbObjs = new Dictionary<string, object> { };
        for (int i = 0; i < mRanks.Count; i++)
        {
            addRankObj(mRanks[i]);
        }
    }
}
