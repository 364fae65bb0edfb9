/*
 * Runs the main game shell: a bottom menu of five tabs that opens one page at a time, plus the
 * background bookkeeping that keeps the economy moving. A looping one-second timer counts down
 * shop buffs, advances factory timers and output, pays gold from powers in use and stores the
 * current tick. A second looping timer uploads rank data at most every ten minutes and chains into
 * fetching the rank list. On start and on returning to the foreground, the gap since the stored
 * tick is treated as offline time for rewards; the foreground path first checks the device clock
 * against a server timestamp.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BribeTo;
using BribeTo.UI;
using BribeTo.Timer;
using AlmeDex.Http;
using Newtonsoft.Json;
using UnityEngine.Networking;

public class GameViewLogic : BCUIPage
{
    private Transform node_Menu;

    private Button btn_Shop;

    private Button btn_Role;

    private Button btn_Main;

    private Button btn_Rank;

    private Button btn_Set;

    private Image curSelect;

    /// <summary>
    /// Page names in tab order. A tab's curPageIndex (0 shop, 1 role, 2 main, 3 rank, 4 set)
    /// indexes this array when updateSelect closes the old page.
    /// </summary>
    private string[] logicNams = { "ShopViewLogic", "RoleViewLogic", "MainViewLogic", "RankSelectViewLogic", "SetViewLogic" };

    private CacheFactory cacheFactory;
    private CacheShop cacheShop;
    private CachePower cachePower;
    private CacheResource cacheResource;
    private CachePlayer cachePlayer;
    private CacheRank cacheRank;
    private DalPower dalPower;
    private CacheMaterialShop cacheMaterialShop;
    private CacheRefresh cacheRefresh;
    private Timer timer;

    /// <summary>
    /// Stays -1 until a tab is chosen; onLoadPage sets it to 2 for the main page.
    /// </summary>
    private int curPageIndex = -1;
    private float updateInterval = 1f;
    /// <summary>
    /// Ten minutes between rank uploads, measured in the same units as NowTick.
    /// </summary>
    private float uploadInterval = 10 * 60f;
    private const int gearOneLevel = 1;
    private long updateTick;
    private long rankTick;
    /// <summary>
    /// Offline gap measured in onAppSwitchForeground. It is kept until the asynchronous time check
    /// in onCheckTimeStamp uses it and clears it.
    /// </summary>
    private long offlineTime;

    /// <summary>
    /// 构造
    /// </summary>
    public GameViewLogic()
        : base(UIType.Normal, UIMode.HideOther, UICollider.None)
    {
        uiPath = "Prefabs/UIView/GameView";  // 指明Prefab在Resources下的路径
    }

    public override void Awake(GameObject go)
    {
        cacheFactory = (CacheFactory)Singleton<CacheManager>.Instance.GetCache("CacheFactory");
        cacheShop = (CacheShop)Singleton<CacheManager>.Instance.GetCache("CacheShop");
        cachePower = (CachePower)Singleton<CacheManager>.Instance.GetCache("CachePower");
        cacheResource = (CacheResource)Singleton<CacheManager>.Instance.GetCache("CacheResource");
        cachePlayer = (CachePlayer)Singleton<CacheManager>.Instance.GetCache("CachePlayer");
        cacheRank = (CacheRank)Singleton<CacheManager>.Instance.GetCache("CacheRank");
        dalPower = (DalPower)Singleton<DataManager>.Instance.GetDal("DalPower");
        cacheMaterialShop = (CacheMaterialShop)Singleton<CacheManager>.Instance.GetCache("CacheMaterialShop");
        cacheRefresh = (CacheRefresh)Singleton<CacheManager>.Instance.GetCache("CacheRefresh");

        node_Menu = transform.Find("node_Menu").GetComponent<Transform>();

        btn_Shop = node_Menu.Find("btn_Shop").GetComponent<Button>();

        btn_Role = node_Menu.Find("btn_Role").GetComponent<Button>();

        btn_Main = node_Menu.Find("btn_Main").GetComponent<Button>();

        btn_Rank = node_Menu.Find("btn_Rank").GetComponent<Button>();

        btn_Set = node_Menu.Find("btn_Set").GetComponent<Button>();

        btn_Shop.onClick.AddListener(onShopClick);
        btn_Role.onClick.AddListener(onRoleClick);
        btn_Main.onClick.AddListener(onMainClick);
        btn_Rank.onClick.AddListener(onRankClick);
        btn_Set.onClick.AddListener(onSetClick);

        Singleton<NotifacitionCenter>.Instance.AddListener(EventDefine.AppSwitchBackground, onAppSwitchBackground);
        Singleton<NotifacitionCenter>.Instance.AddListener(EventDefine.AppSwitchForeground, onAppSwitchForeground);
        onLoadPage();

        timer = Timer.Register(1f, null, onUpdate, isLooped: true);

        // Calling once right away uploads at start, since rankTick is still zero. The looping
        // timer then calls every second, and UploadRankData itself waits out uploadInterval.
        UploadRankData(0);
        Timer.Register(1f, null, UploadRankData, isLooped: true);
    }

    /// <summary>
    /// 加载界面
    /// </summary>
    private void onLoadPage()
    {
        // Marks the main tab directly rather than through updateSelect, since no earlier page
        // exists to close.
        Image img_Select = btn_Main.transform.Find("img_Select").GetComponent<Image>();
        curSelect = img_Select;

        curPageIndex = 2;
        ShowPage<MainViewLogic>();

        //先检查离线
        checkLogin();
    }

    /// <summary>
    /// 检查离线
    /// </summary>
    private void checkLogin()
    {
        long lastTick = cachePlayer.GetTick();
        long nowTick = GameUtil.NowTick();
        // Time since the tick that onUpdate last stored, which is how long the game was not
        // running.
        long offlineTick = nowTick - lastTick;
        checkOfflineAward(offlineTick);
        checkMaterialShop(offlineTick);

    }

    /// <summary>
    /// 计算离线收益
    /// </summary>
    /// <param name="offlineTime"></param>
    private void checkOfflineAward(long offlineTime)
    {
        //注意离线过久数值溢出
        string offline = GameUtil.SecToHourStr((int)offlineTime);
        string content = "离线时长: " + offline + "\r\n\r\n";

        List<MPower> powers = cachePower.GetAllPowers();
        int goldCount = 0;

        for (int i = 0; i < powers.Count; i++) {
            if(powers[i].State == (int)POWERSTATE.INUSE){
                // Each in-use power adds the number after the first underscore in its Occupy
                // string, so "a_5" adds 5.
                int occupyNum = int.Parse(dalPower.GetDataById(powers[i].Id).Occupy.Split('_')[1]);
                goldCount += occupyNum;
            }
        }

        if (cacheShop.GetShopData((int)ShopType.FirepowerDaily).Time > 0)
        {
            goldCount *= 2;
        }

        // Gold per time unit times offline time. For example, 7 per unit doubled to 14 by the
        // FirepowerDaily buff, over 100 units, gives 1400.
        long result = goldCount * offlineTime;
        if (result <= 0)
        {
            // No popup is shown when nothing is in use or no time has passed.
            return;
        }

        content = content + "获得: 金币x"+ result + "！";

        ShowPage<OfflineViewLogic>(new Message(() =>
        {
            // Gold is credited inside the callback handed to the offline page, not when this
            // method runs.
            cacheResource.AddResourceCount((int)RESOURCETYPE.Gold, (int)result);

        }, content));
    }

    /// <summary>
    /// 部落商店刷新
    /// </summary>
    /// <param name="offlineTime"></param>
    private void checkMaterialShop(long offlineTime)
    {
        long nowTick = GameUtil.NowTick();
        long refreshTick = cacheRefresh.GetRefreshTick();
        //大于等于0表示，该刷新了
        if (nowTick - refreshTick >= 0)
        {
            cacheMaterialShop.UpdateSixBusinesses();
            cacheMaterialShop.FastPersist<MMaterialShop>();

            int refreshInterval = 60 * 60 * 2;
            // Moves the refresh point to the first two-hour boundary after now. With now 10000
            // past the old point, 10000 / 7200 = 1, so the new point is old + 14400. Any number of
            // missed intervals still triggers only one refresh.
            refreshTick = refreshTick + refreshInterval * ((nowTick - refreshTick) / refreshInterval) + refreshInterval;
            cacheRefresh.SetRefreshTick(refreshTick);
            cacheRefresh.FastPersist<MRefresh>();
        }
    }

    private void onUpdate(float dt)
    {
        long curTick = GameUtil.NowTick();

        // updateTick starts at zero, so the first timer call always runs a pass.
        if (curTick - updateTick >= updateInterval)
        {
            updateTick = curTick;

            checkShop();

            checkFactory();

            checkPower();

            // checkLogin and onAppSwitchForeground subtract this stored tick from now to get
            // offline time; it is narrowed to int here.
            cachePlayer.SetTick((int)curTick);
            cachePlayer.FastPersist<MPlayer>();
        }
    }

    private void checkShop()
    {

        reduceBuffTime(1);

        cacheShop.FastPersist<MShop>();
    }

    /// <summary>
    /// Both buff timers lose the given seconds. A buff that runs out here makes PowerView and
    /// FactoryView drop the doubled rate.
    /// </summary>
    private void reduceBuffTime(int seconds)
    {
        int fireTime = cacheShop.GetShopData((int)ShopType.FirepowerDaily).Time;
        int cogTime = cacheShop.GetShopData((int)ShopType.CogDaily).Time;
        cacheShop.ReduceTime((int)ShopType.FirepowerDaily, seconds);
        cacheShop.ReduceTime((int)ShopType.CogDaily, seconds);
        // Times are read before reducing, so the notification fires only on the pass where a buff
        // goes from positive to used up. A time of 1 with seconds 1 fires; a time already at 0
        // does not.
        if ((fireTime > 0 && fireTime <= seconds) || (cogTime > 0 && cogTime <= seconds))
        {
            Singleton<NotifacitionCenter>.Instance.PushNotification(new NotifyEvent(EventDefine.ShopBuffOver));
        }
    }

    private void checkFactory()
    {
        // Factory ids 1 to 4.
        for (int i = 1; i < 5; i++){

            int time = cacheFactory.GetTimeById(i);
            // The time is read before SetTimeById runs, so output is credited when the value read
            // was already zero or below.
            cacheFactory.SetTimeById(i);
            if(time <= 0) {
                int outCount = cacheFactory.GetOutputById(i);
                int factoryLevelCount = cacheFactory.GetLevelById(i);
                // Adds level × gearOneLevel gears to stored output, doubled by the CogDaily buff:
                // output 5 at level 3 becomes 8, or 11 with the buff.
                int get = outCount + factoryLevelCount * gearOneLevel;
                if(cacheShop.GetShopData((int)ShopType.CogDaily).Time > 0) {
                    get = outCount + factoryLevelCount * gearOneLevel * 2;
                }
                cacheFactory.SetOutputById(i, get);
            }



        }

        cacheFactory.FastPersist<MFactory>();
    }

    /// <summary>
    /// 检查使用中的电站资源
    /// </summary>
    private void checkPower()
    {
        List<MPower> powers = cachePower.GetAllPowers();
        int goldCount = 0;

        for (int i = 0; i < powers.Count; i++) {
            if(powers[i].State == (int)POWERSTATE.INUSE){
                string occupyStr = dalPower.GetDataById(powers[i].Id).Occupy;
                goldCount += int.Parse(occupyStr.Split('_')[1]);
            }
        }

        if (cacheShop.GetShopData((int)ShopType.FirepowerDaily).Time > 0)
        {
            goldCount *= 2;
        }

        // Each pass pays the full gold of all in-use powers, doubled by FirepowerDaily, then saves
        // and announces the currency change.
        cacheResource.AddResourceCount((int)RESOURCETYPE.Gold, goldCount);
        cacheResource.FastPersist<MResource>();

        Singleton<NotifacitionCenter>.Instance.PushNotification(new NotifyEvent(EventDefine.CurrencyUpdate));

    }

    private void UploadRankData(float dt)
    {
        long curTick = GameUtil.NowTick();
        // rankTick is updated before the nickname test, so a player without a role name waits a
        // full interval before the next try.
        if (curTick - rankTick >= uploadInterval)
        {
            rankTick = curTick;
            string username = cachePlayer.GetUsername();
            string nickname = cachePlayer.GetRoleName();
            if (string.IsNullOrEmpty(nickname))
            {
                return;
            }

            // Quote characters are stripped from the stored username before sending.
            username = username.Replace("\"", "");
            long maxBaoshi = cacheResource.GetResourceCount((int)RESOURCETYPE.Baoshi);
            long maxGold = cacheResource.GetResourceCount((int)RESOURCETYPE.Person);
            string uuid = cachePlayer.GetPlayerGuid();
            int token = 10;
            Singleton<BCRank>.Instance.UploadRankData(username, nickname, maxBaoshi, maxGold, uuid, token, onUploadMsg);

        }
    }

    private void onUploadMsg(UnityWebRequest request)
    {
        if (request.isHttpError || request.isNetworkError)
        {
            UnityEngine.Debug.Log(request.error);
            return;
        }

        string result = request.downloadHandler.text;

        // Any reply containing "error" is dropped without saving the username or fetching ranks.
        if (result.Contains("error"))
        {
            return;
        }
        else
        {
            //去掉前后的双引号
            // The reply is a JSON string literal; deserializing strips its quotes to give the
            // username.
            string name = JsonConvert.DeserializeObject(result).ToString();

            cachePlayer.SetUsername(name);
            cachePlayer.FastPersist<MPlayer>();

            // Ranks are fetched only after a successful upload has saved the username.
            Singleton<BCRank>.Instance.GetRankData(onGetRankDataMsg);
        }
    }

    private void onGetRankDataMsg(UnityWebRequest request)
    {
        if (request.isHttpError || request.isNetworkError)
        {
            UnityEngine.Debug.Log(request.error);
            return;
        }

        string result = request.downloadHandler.text;

        // The rank list arrives as a JSON string that itself holds JSON, so it is deserialized
        // twice: first to the inner text, then to the list.
        string rankData = JsonConvert.DeserializeObject<string>(result);

        List<MRank> list = JsonConvert.DeserializeObject<List<MRank>>(rankData);

        cacheRank.AddRank(list);
        cacheRank.FastPersist<MRank>();

    }

    /// <summary>
    /// 商路
    /// </summary>
    private void onShopClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        if (curPageIndex == 0)
        {
            return;
        }

        updateSelect(btn_Shop);

        curPageIndex = 0;
        ShowPage<ShopViewLogic>();
    }

    /// <summary>
    /// 角色
    /// </summary>
    private void onRoleClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        // The unlock check runs before the same-tab check, so the message shows even when the role
        // tab is already open.
        if(!GameUtil.CheckUnlock(50)) {
            GameUtil.ShowMessage("需通关电站第50关");
            return;
        }
        if (curPageIndex == 1)
        {
            return;
        }

        updateSelect(btn_Role);

        curPageIndex = 1;

        ShowPage<RoleViewLogic>();
    }

    /// <summary>
    /// 战斗
    /// </summary>
    private void onMainClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        if (curPageIndex == 2)
        {
            return;
        }

        updateSelect(btn_Main);

        curPageIndex = 2;
        ShowPage<MainViewLogic>();
    }

    /// <summary>
    /// 排行
    /// </summary>
    private void onRankClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        string nickname = cachePlayer.GetRoleName();
        if (string.IsNullOrEmpty(nickname))
        {
            // Without a role name the rank tab does not open. Instead the role-creation page is
            // shown with a callback that uploads rank data once a name exists.
            ShowPage<CreateRoleViewLogic>(new Message(() =>
            {
                string username = cachePlayer.GetUsername();
                nickname = cachePlayer.GetRoleName();
                long maxBaoshi = cacheResource.GetResourceCount((int)RESOURCETYPE.Baoshi);
                long maxGold = cacheResource.GetResourceCount((int)RESOURCETYPE.Person);
                // The guid is sent only when no username is stored yet; otherwise uuid stays empty
                // and the quote-stripped username is sent.
                string uuid = "";
                if (string.IsNullOrEmpty(username))
                {
                    uuid = cachePlayer.GetPlayerGuid();
                }
                else
                {
                    username = username.Replace("\"", "");
                }
                int token = 10;
                Singleton<BCRank>.Instance.UploadRankData(username, nickname, maxBaoshi, maxGold, uuid, token, onUploadMsg);

            }, ""));
            return;
        }
        if (curPageIndex == 3)
        {
            return;
        }

        updateSelect(btn_Rank);

        curPageIndex = 3;
        ShowPage<RankSelectViewLogic>();
    }

    /// <summary>
    /// 设置
    /// </summary>
    private void onSetClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        if (curPageIndex == 4)
        {
            return;
        }

        updateSelect(btn_Set);

        curPageIndex = 4;
        ShowPage<SetViewLogic>();

    }

    /// <summary>
    /// 更新选中底图UI位置
    /// </summary>
    /// <param name="btn"></param>
    private void updateSelect(Button btn)
    {
        // Must run before curPageIndex is set to the new tab, because it closes the page still
        // recorded there; every click handler keeps that order.
        curSelect.gameObject.SetActive(false);
        Image img_Select = btn.transform.Find("img_Select").GetComponent<Image>();
        img_Select.gameObject.SetActive(true);
        curSelect = img_Select;

        if (curPageIndex == -1)
        {
            return;
        }

        BCUIPage myPage = FindPage(logicNams[curPageIndex]);
        if (myPage != null)
        {
            myPage.Close();
        }

    }

    /// <summary>
    /// 应用到后台
    /// </summary>
    /// <param name="o"></param>
    private void onAppSwitchBackground(object o)
    {
    }

    /// <summary>
    /// 应用到前台
    /// </summary>
    /// <param name="o"></param>
    private void onAppSwitchForeground(object o)
    {
        long lastTick = cachePlayer.GetTick();
        long nowTick = GameUtil.NowTick();
        long offline = nowTick - lastTick;
        offlineTime = offline;
        if (offlineTime <= 0)
        {
            return;
        }
        // Saves the new tick at once and charges the whole gap against buff times before the
        // server check returns.
        cachePlayer.SetTick((int)nowTick);
        reduceBuffTime((int)offline);
        // Gear and gold for the gap are granted only in onCheckTimeStamp, after the server time is
        // checked.
        Singleton<BCTime>.Instance.GetTimetamp(onCheckTimeStamp);
    }

    private void onCheckTimeStamp(UnityWebRequest request){
        if (request.isHttpError || request.isNetworkError)
        {
            GameUtil.ShowMessage("时间校验失败，Error : 001");
            // A failed request quits unless its error text equals "Unkown Error"; in that case it
            // goes on to read the body.
            if (request.error != "Unkown Error")
            {
                delayQuit();
                return;
            }
        }

        string result = request.downloadHandler.text;

        string tempStr = "\"t\":\"";
        // Reads the 13 characters after the 5-character marker as the server time. When the marker
        // is missing, the check is skipped and the rewards are still granted.
        int tIndex = result.IndexOf(tempStr);

        if(tIndex != -1) {
            long netTime = long.Parse(result.Substring(tIndex + 5,13));
            long nowTime = GameUtil.GetTick();
            // A difference of 300000 or more from GameUtil.GetTick, in either direction, counts as
            // a clock mismatch and quits.
            if(Mathf.Abs(netTime - nowTime) >= 300000) {
                GameUtil.ShowMessage("时间校验失败，Error : 002");
                delayQuit();
                return;
            }
        }

        checkOfflineGear(offlineTime);
        checkOfflineAward(offlineTime);

        offlineTime = 0;
    }

    private void checkOfflineGear(long offlineTime)
    {
        // The cast applies before the division, so the gap is narrowed to int and then cut to
        // whole minutes: 150 gives 2.
        int offlineMinutes = (int)offlineTime / 60;

        if (offlineMinutes <= 0)
        {
            return;
        }

        for (int i = 1; i < 5; i++)
        {

            int outCount = cacheFactory.GetOutputById(i);

            int factoryLevelCount = cacheFactory.GetLevelById(i);

            // Each minute adds level × gearOneLevel gears, doubled by the CogDaily buff: level 3
            // over 2 minutes adds 6, or 12 with the buff.
            int get = outCount + factoryLevelCount * gearOneLevel * offlineMinutes;

            if (cacheShop.GetShopData((int)ShopType.CogDaily).Time > 0)
            {
                GameUtil.ShowMessage("双倍齿轮");
                get = outCount + factoryLevelCount * gearOneLevel * 2 * offlineMinutes;
            }

            cacheFactory.SetOutputById(i, get);

        }

        cacheFactory.FastPersist<MFactory>();
    }

    private void delayQuit(){
        // Shows the warning after 3 seconds and quits after 6; the two timers run independently.
        Timer.Register(3f, () => {
           GameUtil.ShowMessage("即将退出游戏");
        });

        Timer.Register(6f, () => {
            Application.Quit();
        });
    }


    /// <summary>
    /// 页面步骤导航
    /// </summary>
    /// <param name="index"></param>
    public void SwitchGamePage(int index)
    {
        // Only index 0 is handled, and it acts like a shop tab click.
        if (index == 0)
        {
            onShopClick();
        }
    }
}
