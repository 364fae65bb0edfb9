/*
 * Plays back a battle on a map picked through the page's data, acting out a prebuilt list of
 * battle logs rather than working out the fight itself. Awake wires the buttons and a timer, then
 * onLoadPage starts BattleManager and shows both sides' starting HP and the enemy icon. onComplete
 * fetches the logs, and onUpdate then steps through them one entry per interval: it runs a lunge
 * tween whose midpoint callback subtracts the damage and refreshes the HP bar. A Win or Fail entry
 * stops the timer, restores Time.timeScale and opens a result tip that closes this page. The speed
 * buttons change both Time.timeScale and the interval, so animation and pacing stay in step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using BribeTo.UI;

public class ExploreBattleViewLogic : BribeTo.UI.BCUIPage
{
	/// <summary>
	/// Sets the prefab path for this page's view, passed with the type, mode and collider settings
	/// to the base page.
	/// </summary>
	public ExploreBattleViewLogic() : base(BribeTo.UI.UIType.Normal, BribeTo.UI.UIMode.DoNothing, BribeTo.UI.UICollider.None) {
		uiPath = "Prefabs/UIView/ExploreBattleView";
	}
    private Transform node_Battle;
    private Text txt_Combo;
    private Button btn_SpeedOne;
    private Button btn_SpeedTwo;
    private Transform comp_Player;
    private Transform comp_Enemy;
    private Button btn_Back;
    /// <summary>
    /// Drives playback; it is cancelled on a win, a loss or leaving, so log stepping stops at those
    /// points.
    /// </summary>
    private BribeTo.Timer.Timer timer;

    /// <summary>
    /// Index of the next entry in logList to play, not a clock value; it goes up by one for each
    /// entry played.
    /// </summary>
    private int curTick;
    private CacheBattle cacheBattle;
    private CacheMap cacheMap;
    private DalMap dalMap;
    /// <summary>
    /// Stays empty until onComplete fills it, and onUpdate does nothing while it is empty.
    /// </summary>
    private List<Log> logList = new List<Log>();
    private Log curLog;
    private Log playerLog;
    private Log enemyLog;

    /// <summary>
    /// The HP values use the anti-cheat obscured int type, which keeps them encoded in memory; the
    /// current values drop as damage is shown and updateHp clamps them at zero.
    /// </summary>
    private ObscuredInt enemyHp = 0;
    private ObscuredInt playerHp = 0;
    private ObscuredInt enemyMaxHp = 0;
    private ObscuredInt playerMaxHp = 0;

    /// <summary>
    /// A value of -1 means no step has been timed yet, so the first onUpdate with logs takes the
    /// current tick as its base.
    /// </summary>
    private long updateTick = -1;
    /// <summary>
    /// Gap in GameUtil.NowTick units between two log entries: 2 at speed 1 and 1 at speed 2, as set
    /// by updateSpeed.
    /// </summary>
    private int updateInterval = 2;

    /// <summary>
    /// The caches and the map table must be fetched, and the node and button lookups done, before
    /// onLoadPage, because it reads the speed, the map data and comp_Enemy.
    /// </summary>
    public override void Awake(GameObject go)
    {

        cacheBattle = (CacheBattle)Singleton<CacheManager>.Instance.GetCache("CacheBattle");
        cacheMap = (CacheMap)Singleton<CacheManager>.Instance.GetCache("CacheMap");

        dalMap = (DalMap)Singleton<DataManager>.Instance.GetDal("DalMap");

        node_Battle = transform.Find("node_Battle");
        btn_SpeedOne = transform.Find("btn_SpeedOne").GetComponent<Button>();
        btn_SpeedTwo = transform.Find("btn_SpeedTwo").GetComponent<Button>();

        comp_Player = node_Battle.Find("comp_Player");
        comp_Enemy = node_Battle.Find("comp_Enemy");

        btn_Back = transform.Find("btn_Back").GetComponent<Button>();

        btn_SpeedOne.onClick.AddListener(onSpeed1Click);
        btn_SpeedTwo.onClick.AddListener(onSpeed2Click);
        btn_Back.onClick.AddListener(onBackClick);

        // onUpdate checks for logs on every callback but has nothing to play until onComplete has
        // stored them.
        timer = BribeTo.Timer.Timer.Register(1f, onComplete, onUpdate, true);
        onLoadPage();
    }

    /// <summary>
    /// Resets playback state, then uses the map id in the page data to start the battle and set up
    /// the display.
    /// </summary>
    private void onLoadPage()
    {
        curTick = 0;
        logList = new List<Log>();

        int speed = cacheBattle.GetBattleSpeed();
        updateSpeed(speed);

        int mapId = (int)data;
        Singleton<BattleManager>.Instance.Init(mapId);

        // Index 0 of each attribute array is used as max HP, and both sides start at full HP.
        playerMaxHp = Singleton<BattleManager>.Instance.GetPlayerAttr()[0];
        playerHp = playerMaxHp;
        enemyMaxHp = Singleton<BattleManager>.Instance.GetEnemyAttr(mapId)[0];
        enemyHp = enemyMaxHp;

        updateHp(true);
        updateHp(false);

        // 敌人头像
        Image imgEnemyIcon = comp_Enemy.Find("img_Icon").GetComponent<Image>();
        DataMap dataMap = dalMap.GetDataById(mapId);
        imgEnemyIcon.sprite = Resources.Load<Sprite>("UI/Monster/monster_" + dataMap.Res);
        imgEnemyIcon.SetNativeSize();

        // 玩家头像
        Image imgPlayerIcon = comp_Player.Find("img_Icon").GetComponent<Image>();
        CacheRole cacheRole = (CacheRole)Singleton<CacheManager>.Instance.GetCache("CacheRole");
        cacheRole.GetAllBodys();
    }

    /// <summary>
    /// Clamps negative HP to zero before writing it, so the label and the fill amount worked out
    /// afterwards never go below zero; for example, 20 HP hit for 35 shows "0/120".
    /// </summary>
    private void updateHp(bool isPlayer)
    {
        if (isPlayer)
        {
            Text txtValue = comp_Player.GetComponentInChildren<Text>();
            if (playerHp <= 0) playerHp = 0;
            txtValue.text = playerHp + "/" + playerMaxHp;
        }
        else
        {
            Text txtValue = comp_Enemy.GetComponentInChildren<Text>();
            if (enemyHp <= 0) enemyHp = 0;
            txtValue.text = enemyHp + "/" + enemyMaxHp;
        }
    }

    void onComplete()
    {
        logList = Singleton<BattleManager>.Instance.GetLogs();
    }

    /// <summary>
    /// Plays at most one log entry per call, once at least updateInterval ticks have passed since
    /// the last one.
    /// </summary>
    void onUpdate(float dt)
    {
        if (logList.Count <= 0) return;

        long tick = GameUtil.NowTick();
        if (updateTick == -1) updateTick = tick;

        if (tick - updateTick >= updateInterval)
        {
            updateTick = tick;
            // This local hides the curLog field; the attack branches copy it into playerLog or
            // enemyLog, which the damage callbacks read when the tween reaches its midpoint.
            Log curLog = logList[curTick];

            Debug.Log("回合：" + curTick + "，伤害：" + (int)curLog.Damage);

            switch (curLog.Type)
            {
                case LogType.PlayerAttack:
                    playerLog = curLog;
                    playerAttackAct();
                    break;
                case LogType.EnemyAttack:
                    enemyLog = curLog;
                    enemyAttackAct();
                    break;
                case LogType.Win:
                    // Stopping the timer ends playback, and timeScale goes back to 1 before the
                    // result page opens, so the rest of the game does not run fast.
                    BribeTo.Timer.Timer.Cancel(timer);
                    Time.timeScale = 1;
                    doWin();
                    break;
                case LogType.Fail:
                    BribeTo.Timer.Timer.Cancel(timer);
                    Time.timeScale = 1;
                    doFail();
                    break;
                default:
                    break;
            }

            curTick++;
        }
    }

    /// <summary>
    /// If a tip page is already open, it is closed, and the result tip waits 0.5 s so the two do
    /// not overlap.
    /// </summary>
    private void doWin()
    {
        float delaySeconds = 0;
        CommonTipViewLogic commonTipViewLogic = BCUIPage.FindPage("CommonTipViewLogic") as CommonTipViewLogic;
        if (commonTipViewLogic != null)
        {
            delaySeconds = 0.5f;
            commonTipViewLogic.Close();
        }

        // 通过关卡
        int mapId = (int)data;
        // Records the map as cleared and saves the map cache straight away, then lets an open map
        // view react to the win.
        cacheMap.AddMap(mapId);
        cacheMap.FastPersist<MMap>();
        MapViewLogic mapViewLogic = BCUIPage.FindPage("MapViewLogic") as MapViewLogic;
        if (mapViewLogic != null)
        {
            mapViewLogic.BattleWin(mapId);
        }
        string content = "探索成功！\r\n\r\n获得";
        DataMap dataMap = dalMap.GetDataById(mapId);
        if (dataMap != null)
        {
            string awardStr = dataMap.Award;
            // Grants the map's award and adds its description to the message; a map id with no row
            // gives no reward and only the heading text.
            GameUtil.GetReward(awardStr);
            content += GameUtil.GetDesc(awardStr);
        }

        Action callback = () =>
        {
            Close();
        };

        string arg = content;
        // The tip page receives its text and two flags in one string, split by '|'.
        arg += "|false|false";

        BribeTo.Timer.Timer.Register(delaySeconds, () =>
        {
            ShowPage<CommonTipViewLogic>(new Message(callback, arg));
        });
    }

    private void doFail()
    {
        float delaySeconds = 0;
        CommonTipViewLogic commonTipViewLogic = BCUIPage.FindPage("CommonTipViewLogic") as CommonTipViewLogic;
        if (commonTipViewLogic != null)
        {
            delaySeconds = 0.5f;
            commonTipViewLogic.Close();
        }

        Action callback = () =>
        {
            Close();
        };

        string arg = "失败了！\r\n\r\n";
        arg += "没有任何损失。";
        arg += "|false|false";

        BribeTo.Timer.Timer.Register(delaySeconds, () =>
        {
            ShowPage<CommonTipViewLogic>(new Message(callback, arg));
        });
    }

    /// <summary>
    /// The player moves over 0.8 s to a point 50 units left of and below the enemy, the damage
    /// callback runs, then it moves back over 0.8 s.
    /// </summary>
    private void playerAttackAct()
    {
        DG.Tweening.TweenCallback tweenCallback = new DG.Tweening.TweenCallback(showEnemyDamage);
        Vector3 enemyPos = comp_Enemy.position;
        Vector3 playerPos = comp_Player.position;

        Sequence sequence = DOTween.Sequence();
        sequence.Append(comp_Player.DOMove(new Vector3(enemyPos.x - 50, enemyPos.y - 50, 0), 0.8f));
        sequence.AppendCallback(tweenCallback);
        sequence.Append(comp_Player.DOMove(playerPos, 0.8f));
    }

    /// <summary>
    /// Mirrors playerAttackAct, with the enemy ending 50 units right of and above the player before
    /// showEnemyDamage's counterpart, showPlayerDamage, runs.
    /// </summary>
    private void enemyAttackAct()
    {
        DG.Tweening.TweenCallback tweenCallback = new DG.Tweening.TweenCallback(showPlayerDamage);
        Vector3 enemyPos = comp_Enemy.position;
        Vector3 playerPos = comp_Player.position;

        Sequence sequence = DOTween.Sequence();
        sequence.Append(comp_Enemy.DOMove(new Vector3(playerPos.x + 50, playerPos.y + 50, 0), 0.8f));
        sequence.AppendCallback(tweenCallback);
        sequence.Append(comp_Enemy.DOMove(enemyPos, 0.8f));
    }

    /// <summary>
    /// Runs at the tween midpoint, so HP drops when the hit lands, not when the log entry is read.
    /// </summary>
    private void showPlayerDamage()
    {
        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Node/txt_Damage") as GameObject, new Vector3(0, 0, 0),
        Quaternion.identity, transform);
        Vector3 playerPos = comp_Player.position;
        // The number appears 200 units above the player, 30 to the right, and floats up to 250
        // units above over one second.
        obj.transform.position = new Vector3(playerPos.x + 30, playerPos.y + 200, 0);
        obj.GetComponentInChildren<Text>().text = "-" + enemyLog.Damage;

        Sequence sequence = DOTween.Sequence();
        playerHp -= enemyLog.Damage;
        updateHp(true);
        Image imgPlayerHp = comp_Player.Find("prog_Hp/prog_Value").GetComponent<Image>();
        // The bar shows the remaining share of HP; for example, 30 of 120 gives a fill of 0.25.
        imgPlayerHp.fillAmount = (float)playerHp / (float)playerMaxHp;
        sequence.Append(obj.transform.DOMoveY(playerPos.y + 250, 1));
        // Destroyed after one second, when the float-up tween ends.
        UnityEngine.Object.Destroy(obj, 1);
    }

    /// <summary>
    /// Same steps as showPlayerDamage, applied to the enemy with the player's log damage.
    /// </summary>
    private void showEnemyDamage()
    {
        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Node/txt_Damage") as GameObject, new Vector3(0, 0, 0),
        Quaternion.identity, transform);
        Vector3 enemyPos = comp_Enemy.position;
        obj.transform.position = new Vector3(enemyPos.x + 30, enemyPos.y + 200, 0);
        obj.GetComponentInChildren<Text>().text = "-" + playerLog.Damage;

        Sequence sequence = DOTween.Sequence();
        enemyHp -= playerLog.Damage;
        updateHp(false);
        Image imgEnemyHp = comp_Enemy.Find("prog_Hp/prog_Value").GetComponent<Image>();
        imgEnemyHp.fillAmount = (float)enemyHp / (float)enemyMaxHp;
        sequence.Append(obj.transform.DOMoveY(enemyPos.y + 250, 1));
        UnityEngine.Object.Destroy(obj, 1);
    }

    /// <summary>
    /// The visible button shows the current speed, so clicking the speed-1 button switches to 2 and
    /// saves it for later battles.
    /// </summary>
    private void onSpeed1Click()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        cacheBattle.SetBattleSpeed(2);
        cacheBattle.FastPersist<MBattle>();
        updateSpeed(2);
    }

    private void onSpeed2Click()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        cacheBattle.SetBattleSpeed(1);
        cacheBattle.FastPersist<MBattle>();
        updateSpeed(1);
    }

    /// <summary>
    /// Speed 1 shows the speed-one button and keeps 2 ticks between entries; any other value shows
    /// the speed-two button and uses 1 tick.
    /// </summary>
    private void updateSpeed(int speed)
    {
        bool showSpeedOne = speed == 1 ? true : false;
        btn_SpeedOne.gameObject.SetActive(showSpeedOne);
        btn_SpeedTwo.gameObject.SetActive(!showSpeedOne);
        // Time.timeScale加速动画执行，这里是控制演示速度。
        Time.timeScale = speed;
        updateInterval = showSpeedOne ? 2 : 1;
    }

    /// <summary>
    /// Leaves only after the player confirms in a tip page; the callback below does the teardown.
    /// </summary>
    private void onBackClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        Action callback = () =>
        {
            GameUtil.ShowMessage("三十六计, 走为上计, 咻 !", false);
            Close();
            // Cancelling the timer and resetting timeScale to 1 keep the rest of the game from
            // running sped up after leaving, as a win or a loss does.
            BribeTo.Timer.Timer.Cancel(timer);
            curTick = 0;
            logList = new List<Log>();
            Time.timeScale = 1;
        };

        string arg = "确定要退出战斗吗？";

        ShowPage<CommonTipViewLogic>(new Message(callback, arg));
    }
}
