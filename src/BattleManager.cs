/*
 * Runs an automatic turn-based battle and records it as a list of log entries. Init sums the
 * player's stats over all roles, reads the enemy's stats from the map, clears the log and tick,
 * and registers SetUp with a timer. Each SetUp call plays one tick: on even ticks the player
 * strikes, on odd ticks the enemy strikes. Once either side's HP drops to zero or below, the timer
 * is cancelled and a Win or Fail entry is appended. GetLogs hands out the same list that the
 * battle fills.
 */
using BribeTo.Timer;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 日志类
/// </summary>
public class Log
{
    public LogType Type;
    public ObscuredInt Damage;
    public ObscuredInt Tick;
    /// <summary>
    /// Damage is 0 for Win and Fail entries. Tick is the turn number the entry belongs to.
    /// </summary>
    public Log(LogType type,int damage,int tick)
    {
        Type = type;
        Damage = damage;
        Tick =tick;
    }
}

public class BattleManager : Singleton<BattleManager>
{
    //战斗进行时间tick
    private ObscuredInt curTick = 0;

    private ObscuredInt playerHp = 0;
    private ObscuredInt playAtk = 0;

    private ObscuredInt enemyHp = 0;
    private ObscuredInt enemyAtk = 0;

    private Timer timer;

    private List<Log> logList =new List<Log>();

    /// <summary>
    /// 初始化战斗
    /// </summary>
    /// <param name="mapId">地图ID</param>
    public void Init(int mapId)
    {
        InitPlayer();
        InitEnemy(mapId);
        // A new list is created rather than cleared, so a list returned by an earlier GetLogs
        // keeps the previous battle.
        logList = new List<Log>();
        curTick = 0;
        timer = Timer.Register(0f, null, SetUp, true, false, null);
        
    }

    /// <summary>
    /// 初始化玩家属性
    /// </summary>
    public void InitPlayer()
    {
       int[] attrs=  GetPlayerAttr();
        playerHp = attrs[0];
        playAtk = attrs[1];
    }

    /// <summary>
    /// 初始化敌方属性
    /// </summary>
    public void InitEnemy(int mapId)
    {
        int[] attrs = GetEnemyAttr(mapId);
        enemyHp = attrs[0];
        enemyAtk = attrs[1];
    }

    /// <summary>
    /// 获取当前玩家总攻击力
    /// </summary>
    /// <returns></returns>
    public int[] GetPlayerAttr()
    {
        CacheRole cacheRole = Singleton<CacheManager>.Instance.GetCache("CacheRole") as CacheRole;
        DalUpgrade dalUpgrade = Singleton<DataManager>.Instance.GetDal("DalUpgrade") as DalUpgrade;
        List<MRole> allRole = cacheRole.GetAllBodys();
        int playerHp = 0;
        int playerAtk = 0;
        foreach (var role in allRole)
        {
            DataUpgrade dataUpgrade = dalUpgrade.GetDataById(role.Id);
            // The stat grows linearly from level 1. For example, level 3 with InitHp 100 and AddHp
            // 20 gives 100 + 2 × 20 = 140, which is added to the total.
            playerHp += dataUpgrade.InitHp + (role.Level - 1) * dataUpgrade.AddHp;
            playerAtk += dataUpgrade.InitAtk + (role.Level - 1) * dataUpgrade.AddAtk;
        }
        return new int[] { playerHp, playerAtk };
    }

    /// <summary>
    /// 获取敌方总攻击力
    /// </summary>
    /// <returns></returns>
    public int[] GetEnemyAttr(int mapId)
    {
        int[] attrs = new int[2];
        DalMap dalMap = Singleton<DataManager>.Instance.GetDal("DalMap") as DalMap;
        DataMap map= dalMap.GetDataById(mapId);
        // Attr is a comma-separated list of type_number pairs. HP goes to slot 0 and attack to
        // slot 1. Other types are ignored, and a missing type leaves its slot at 0.
        string[] attrArr= map.Attr.Split(',');
        foreach (var attrStr in attrArr)
        {
            string[] temps=attrStr.Split('_');
            int type=int.Parse(temps[0]);
            int num=int.Parse(temps[1]);
            if(type ==(int)ConstDefine.AttrType.Hp)
            {
                attrs[0] = num;
            }else if(type ==(int)ConstDefine.AttrType.Attack)
            {
                attrs[1] = num;
            }
        }
        return attrs;
    }
    /// <summary>
    /// 战斗逻辑
    /// </summary>
    /// <param name="dt"></param>
    public void SetUp(float dt)
    {
        // This guard stops any further attacks if the timer fires again after the battle has
        // ended.
        if(isOver())
        {
            return;
        }
        tick();
        // Only one side attacks per tick, so at most one of these checks can newly become true on
        // a given call.
        if(playerHp<=0)
        {
            doFail();
            return;
        }
        if(enemyHp<=0)
        {
            doWin();
            return;
        }
    }
    /// <summary>
    /// 战斗逻辑
    /// </summary>
    private void tick()
    {
        //玩家是进攻方
        if (curTick % 2 == 0)
        {
            playerAttack();
        }
        else//敌人是进攻方
        {
    
            enemyAttack();
        }
        // The tick advances after the attack, so an attack is logged with its own tick, while a
        // Win or Fail entry carries the following one.
        curTick++;
    }
    /// <summary>
    /// 玩家攻击逻辑
    /// </summary>
    private void playerAttack()
    {
        // Damage is drawn between 80% and 120% of attack, floored. For example, attack 50 gives a
        // range of 40 to 60.
        int min = Mathf.FloorToInt(playAtk * 0.8f);
        int max = Mathf.FloorToInt(playAtk * 1.2f);
        int rand=GameUtil.RandomNumber(min, max);
        enemyHp -=  rand;
        //描绘战报
        logList.Add(new Log(LogType.PlayerAttack, rand, curTick));
    }
    /// <summary>
    /// 敌人攻击逻辑
    /// </summary>
    private void enemyAttack()
    {
        int min = Mathf.FloorToInt(enemyAtk * 0.8f);
        int max = Mathf.FloorToInt(enemyAtk * 1.2f);
        int rand = GameUtil.RandomNumber(min, max);
        playerHp -=  rand;
        //描绘战报
        logList.Add(new Log(LogType.EnemyAttack, rand, curTick));
    }
    /// <summary>
    /// 胜利
    /// </summary>
    private void doWin()
    {
        // Cancelling here stops further SetUp calls from this battle's timer.
        Timer.Cancel(timer);//取消战斗逻辑
        logList.Add(new Log(LogType.Win,0, curTick));//描绘战报
    }
    /// <summary>
    /// 失败
    /// </summary>
    private void doFail()
    {
        Timer.Cancel(timer);//取消战斗逻辑
        logList.Add(new Log(LogType.Fail, 0, curTick));//描绘战报
    }
    /// <summary>
    /// 战斗是否结束
    /// </summary>
    /// <returns></returns>
    private bool isOver()
    {
        if(playerHp<=0|| enemyHp<=0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 获取战报
    /// </summary>
    public List<Log> GetLogs()
    {
        return logList;
    }
}
