/*
 * Holds the single player record of the "new_player" table under key "1". The record has a
 * username, role name, date string, integer tick, CDK string, guid and check flag. The constructor
 * creates and persists the record when key "1" is missing, so every accessor can fetch it straight
 * through the indexer. Getters and setters only read or write the in-memory Data fields. These
 * fields are plain values, not ObscuredInt or BCEngine strings as in the other caches.
 */
using System;
using BribeTo;
using BribeTo.DB;

/// <summary>
/// 玩家数据缓存
/// </summary>
public class MPlayer : DBObj<MPlayer>
{
    private string _username;
    private string _role_name;
    private string _date;
    /// <summary>
    /// This is a plain int, while GetTick returns a long. A stored value of 0 is treated by GetTick
    /// as no tick having been set.
    /// </summary>
    private int _tick;
    private string _cdk;
    private string _guid;
    private bool _isCheck;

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
            _role_name = value;
        }
        get
        {
            return _role_name;
        }
    }

    /// <summary>
    /// 当前日期
    /// </summary>
    public string Date
    {
        set
        {
            _date = value;
        }
        get
        {
            return _date;
        }
    }

    /// <summary>
    /// 期数
    /// </summary>
    public int Tick
    {
        set
        {
            _tick = value;
        }
        get
        {
            return _tick;
        }
    }

    /// <summary>
    /// CDK
    /// </summary>
    public string Cdk
    {
        set
        {
            _cdk = value;
        }
        get
        {
            return _cdk;
        }
    }
    /// <summary>
    /// 保存玩家唯一guid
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
    /// 是否领取
    /// </summary>
    public bool IsCheck
    {
        set
        {
            _isCheck = value;
        }
        get
        {
            return _isCheck;
        }
    }
}

public class CachePlayer : DBCache
{
    //构造函数
    public CachePlayer() : base()
    {
        Init("new_player");
        LoadFromDB<MPlayer>();
        // This tests key "1" directly because getPlayerObj reads exactly that key through the
        // indexer.
        if (!dbObjs.ContainsKey("1"))
        {
            addPlayerObj();
            FastPersist<MPlayer>();
        }
    }

    //获取玩家数据
    private DBObj<MPlayer> getPlayerObj()
    {
        return (DBObj<MPlayer>)dbObjs["1"];
    }

    //添加玩家数据
    private void addPlayerObj()
    {
        MPlayer mPlayer = new MPlayer();
        // Username and role name start empty. Tick, Cdk, Guid and IsCheck keep their defaults of
        // 0, null, null and false.
        mPlayer.Username = "";
        mPlayer.Role_Name = "";
        
        DateTime dateTime = DateTime.Today;
        // Month and day are not zero-padded: month 3 and day 5 give a string ending "-3-5", so any
        // string compared with Date must use the same format.
        mPlayer.Date = dateTime.Year + "-" + dateTime.Month + "-" + dateTime.Day;

        DBObj<MPlayer> dbObj = NewObjFromTable("1", mPlayer);
        AddObj(dbObj);
    }

    //设置用户名
    public void SetUsername(string username)
    {
        getPlayerObj().Data.Username = username;
    }

    //获取用户名
    public string GetUsername()
    {
        return getPlayerObj().Data.Username;
    }

    //设置角色名
    public void SetRolename(string rolename)
    {
        getPlayerObj().Data.Role_Name = rolename;
    }

    //获取角色名
    public string GetRoleName()
    {
        return getPlayerObj().Data.Role_Name;
    }

    //获取日期
    public string GetDate()
    {
        return getPlayerObj().Data.Date;
    }

    //设置日期
    public void SetDate(string date)
    {
        getPlayerObj().Data.Date = date;
    }

    //获取期数
    public long GetTick()
    {
        DBObj<MPlayer> dBObj = getPlayerObj();
        // A stored 0 means no tick has been set, so the current GameUtil.NowTick() is returned
        // instead. That value is not written back.
        if (dBObj.Data.Tick == 0)
        {
            return GameUtil.NowTick();
        }
        return dBObj.Data.Tick;
    }

    //设置期数
    public void SetTick(int tick)
    {
        getPlayerObj().Data.Tick = tick;
    }

    //获取CDK
    public string GetCdk()
    {
        return getPlayerObj().Data.Cdk;
    }

    //设置CDK
    public void SetCdk(string cdk)
    {
        getPlayerObj().Data.Cdk = cdk;
    }

    //获取玩家guid
    public string GetPlayerGuid()
    {
        return getPlayerObj().Data.Guid;
    }

    //设置玩家guid
    public void SetPlayerGuid(string guid)
    {
        getPlayerObj().Data.Guid = guid;
    }

    //判断是否领取
    public bool IsCheck()
    {
        return getPlayerObj().Data.IsCheck;
    }

    //设置领取状态
    public void SetCheck(bool isCheck)
    {
        getPlayerObj().Data.IsCheck = isCheck;
    }

}
