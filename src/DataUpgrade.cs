/*
 * Holds one row of upgrade stats as plain get/set properties, which JSON deserialization fills
 * through the parameterless constructor. The battle code looks a row up by role Id and computes a
 * stat at level L as the initial value plus (L − 1) times the matching Add value.
 */
using UnityEngine;

/// <summary>
/// 升级相关数据
/// </summary>
public class DataUpgrade
{
    /// <summary>
    /// Matches the role Id passed to GetDataById when player stats are summed.
    /// </summary>
    private int id;            //Id
    private int initAtk;      //初始攻击力
    private int initHp;       //初始HP
    private int initExp;     //初始所需经验
    private int addExp;       //需要增加的经验
    /// <summary>
    /// Added once for each level above 1, so a role at level 1 gets only InitAtk.
    /// </summary>
    private int addAtk;       //每次升级需要增加的攻击力
    private int addHp;        //每次升级需要增加的HP
    public DataUpgrade()
    {

    }
    public int Id
    {
        get
        {
            return id;
        }

        set
        {
            id = value;
        }
    }

    public int InitAtk
    {
        get
        {
            return initAtk;
        }

        set
        {
            initAtk = value;
        }
    }

    public int InitHp
    {
        get
        {
            return initHp;
        }

        set
        {
            initHp = value;
        }
    }

    public int InitExp
    {
        get
        {
            return initExp;
        }

        set
        {
            initExp = value;
        }
    }

    public int AddExp
    {
        get
        {
            return addExp;
        }

        set
        {
            addExp = value;
        }
    }

    public int AddAtk
    {
        get
        {
            return addAtk;
        }

        set
        {
            addAtk = value;
        }
    }

    public int AddHp
    {
        get
        {
            return addHp;
        }

        set
        {
            addHp = value;
        }
    }
}
