/*
 * Drives the factory screen for four machines. It reads factory levels, outputs and timers from
 * the caches, lets the player assign workers in blocks of ten per level, collect gear output and
 * turn gold into workers, and saves each change through FastPersist. Awake binds the four machine
 * panels and the buttons, subscribes to the buff-over notification, fills the page once and starts
 * a looping one-second timer; Close undoes the timer and the subscription. Free workers are never
 * stored: they are recomputed as the total Person resource minus ten per factory level across the
 * cached factory list, which every change reloads before redrawing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using BribeTo.UI;
using BribeTo.Timer;

public class FactoryViewLogic : BCUIPage
{
    private Transform node_Factory;

    private Text txt_FreePerson;

    private Transform node_Recruit;
    private Button btn_Recruit;
    private Button btn_OnekeyRecruit;

    private Button btn_OnekeyUpgrade;

    private Button btn_Help;
    private Button btn_Back;

    /// <summary>
    /// Panel roots for machines 1 to 4. Array index i pairs with factory id i + 1 in every cache
    /// call and with mFactories[i].
    /// </summary>
    private Transform[] comp_Factorys = new Transform[4];
    private CacheResource cacheResource;
    private CacheFactory cacheFactory;
    private CacheSet cacheSet;
    private CacheShop cacheShop;
    /// <summary>
    /// Snapshot of the cached factories. It is reloaded after each change because getFreePerson,
    /// updateComp and onShopBuffOver read levels from it rather than from the cache.
    /// </summary>
    private List<MFactory> mFactories = new List<MFactory>();
    private Timer timer;

    /// <summary>
    /// Workers tied up by one factory level. An upgrade needs this many free workers, and each
    /// level shows this many as assigned.
    /// </summary>
    private const int personOneLevel = 10;
    private const int gearOneLevel = 1;
    /// <summary>
    /// Gold price of one worker; one-key recruit buys gold / 1000 workers.
    /// </summary>
    private const int goldOnePerson = 1000;

    private float updateInterval = 1f;
    /// <summary>
    /// Time of the last countdown redraw. It starts at zero, so the first onUpdateTime call always
    /// redraws.
    /// </summary>
    private long tick;

    /// <summary>
    /// 构造
    /// </summary>
    public FactoryViewLogic()
        : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg)
    {
        uiPath = "Prefabs/UIView/FactoryView"; // 指明Prefab在Resources下的路径
    }

    public override void Awake(GameObject go)
    {
        cacheResource = (CacheResource)Singleton<CacheManager>.Instance.GetCache("CacheResource");
        cacheFactory = (CacheFactory)Singleton<CacheManager>.Instance.GetCache("CacheFactory");
        cacheSet = (CacheSet)Singleton<CacheManager>.Instance.GetCache("CacheSet");
        cacheShop = (CacheShop)Singleton<CacheManager>.Instance.GetCache("CacheShop");

        node_Factory = transform.Find("node_Factory");
        txt_FreePerson = node_Factory.Find("txt_FreePerson").GetComponent<Text>(); //直接获取组建

        for (int i = 0; i < comp_Factorys.Length; i++)
        {
            Transform comp_Factory = node_Factory.Find("comp_Factory_" + (i + 1));
            comp_Factorys[i] = comp_Factory;

            // Copies the loop counter so each listener keeps its own machine index; the lambdas
            // would otherwise share i and all see its final value 4.
            int index = i;

            comp_Factory.Find("btn_Upgrade").GetComponent<Button>().onClick.AddListener(() =>
            {
                onUpgradeClick(index);
            });

            comp_Factory.Find("btn_Get").GetComponent<Button>().onClick.AddListener(() =>
            {
                onGetClick(index);
            });
        }

        node_Recruit = node_Factory.Find("node_Recruit");
        btn_Recruit = node_Recruit.Find("btn_Recruit").GetComponent<Button>();
        btn_Recruit.onClick.AddListener(onRecruitClick);
        btn_OnekeyRecruit = node_Recruit.Find("btn_OnekeyRecruit").GetComponent<Button>();
        btn_OnekeyRecruit.onClick.AddListener(onOnekeyRecruitClick);

        btn_OnekeyUpgrade = node_Factory.Find("btn_OnekeyUpgrade").GetComponent<Button>();
        btn_OnekeyUpgrade.onClick.AddListener(onOnekeyUpgradeClick);

        btn_Help = transform.Find("btn_Help").GetComponent<Button>();
        btn_Back = transform.Find("btn_Back").GetComponent<Button>();
        btn_Help.onClick.AddListener(onHelpClick);
        btn_Back.onClick.AddListener(onBackClick);
        Singleton<NotifacitionCenter>.Instance.AddListener(EventDefine.ShopBuffOver, onShopBuffOver);
        onLoadPage();

        // Fills the countdown and output texts right away instead of leaving them until the
        // timer's first tick a second later.
        onUpdateTime(0f);
        timer = Timer.Register(1f, null, onUpdateTime, isLooped: true);
    }

    public override void Close()
    {
        base.Close();
        // Stops the looping timer and the buff listener so they no longer touch this page's texts
        // after closing; the next opening adds the listener again.
        timer.Cancel();
        Singleton<NotifacitionCenter>.Instance.RemoveListener(EventDefine.ShopBuffOver, onShopBuffOver);
    }

    /// <summary>
    /// 加载界面
    /// </summary>
    private void onLoadPage()
    {
        mFactories = cacheFactory.GetAllFactorys();

        for (int i = 0; i < comp_Factorys.Length; i++)
        {
            updateComp(comp_Factorys[i], i);
        }

        updateFreePerson();

        // Only one recruit button is shown: the one-key button when the setting is on, the single
        // recruit button otherwise.
        bool recruitOpen = cacheSet.GetRecruitOpen();
        btn_OnekeyRecruit.gameObject.SetActive(recruitOpen);
        btn_Recruit.gameObject.SetActive(!recruitOpen);

        bool upgradeOpen = cacheSet.GetUpgradeOpen();
        btn_OnekeyUpgrade.gameObject.SetActive(upgradeOpen);
        if (upgradeOpen)
        {
            // Moves the recruit group to make room for the one-key upgrade button.
            node_Recruit.GetComponent<RectTransform>().localPosition = new Vector3(-130, -342, 0);
        }
    }

    private void updateFreePerson()
    {
        long freeCount = getFreePerson();
        txt_FreePerson.text = "当前空闲工人:" + freeCount;
    }

    /// <summary>
    /// 当前空闲的工人数量
    /// </summary>
    /// <returns></returns>
    private long getFreePerson()
    {
        int count = 0;
        for (int i = 0; i < mFactories.Count; i++)
        {
            count += mFactories[i].Level * personOneLevel;
        }

        // Worked example: 50 workers with factory levels 1, 2, 0, 1 gives 40 assigned and 10 free.
        return cacheResource.GetResourceCount((int)RESOURCETYPE.Person) - count;
    }

    private void updateComp(Transform comp, int index)
    {
        Text txt_Name = comp.Find("txt_Name").GetComponent<Text>();
        Text txt_Level = comp.Find("txt_Level").GetComponent<Text>();
        Text txt_Person = comp.Find("txt_Person").GetComponent<Text>();
        Text txt_Time = comp.Find("txt_Time").GetComponent<Text>();
        Text txt_CurLevel = comp.Find("txt_CurLevel").GetComponent<Text>();
        Text txt_NextLevel = comp.Find("txt_NextLevel").GetComponent<Text>();
        Text txt_Cost = comp.Find("txt_Cost").GetComponent<Text>();
        Text txt_Output = comp.Find("txt_Output").GetComponent<Text>();

        // Requires mFactories to hold at least index + 1 entries.
        MFactory mFactory = mFactories[index];
        txt_Name.text = "机器" + (index + 1);
        txt_Level.text = "等级:" + mFactory.Level;
        txt_Time.text = "产出倒计时:" + GameUtil.SecToHourStr(mFactory.Timer, true);
        txt_Person.text = "已分配工人:" + (mFactory.Level * personOneLevel);

        // The CogDaily buff doubles the shown rates while its remaining time is positive. At level
        // 3 the current rate reads 6 per minute instead of 3, and one worker reads 0.2 instead of
        // 0.1.
        int timeRate = 1;
        if (cacheShop.GetShopData((int)ShopType.CogDaily).Time > 0) {
            timeRate = 2;
        }

        txt_CurLevel.text = "单个工人产出:"+ (0.1* timeRate) + "个/分钟";
        txt_NextLevel.text = "当前产出:" + (mFactory.Level * timeRate) + "个/分钟";
        txt_Cost.text = "分配10工人";
        txt_Output.text = "已产出:" + mFactory.Output;
    }

    private void onUpdateTime(float dt)
    {
        long curTick = GameUtil.NowTick();
        if (curTick - tick >= updateInterval)
        {
            for (int i = 0; i < comp_Factorys.Length; i++)
            {
                Transform comp_Factory = comp_Factorys[i];
                Text txt_Time = comp_Factory.Find("txt_Time").GetComponent<Text>();
                Text txt_Output = comp_Factory.Find("txt_Output").GetComponent<Text>();
                int index = i + 1;
                // Countdown and output are read straight from the cache by id rather than from
                // mFactories, so they stay current while the list snapshot is only reloaded after
                // clicks.
                int time = cacheFactory.GetTimeById(index);
                txt_Time.text = "产出倒计时:" + GameUtil.SecToHourStr(time, true);
                int outCount = cacheFactory.GetOutputById(index);
                txt_Output.text = "已产出:" + outCount;
            }

            tick = curTick;
        }
    }

    private void onUpgradeClick(int index)
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        // Needs a full block of ten free workers; with 9 free the message shows and nothing
        // changes.
        if (getFreePerson() - personOneLevel < 0)
        {
            GameUtil.ShowMessage("空闲的工人已经不够啦！");
            return;
        }

        // Factory ids start at 1, so panel index 0 levels up factory 1.
        cacheFactory.SetLevelUp(index + 1, 1);
        cacheFactory.FastPersist<MFactory>();

        // Reloads before redrawing so the new level feeds both the panel and the free-worker
        // count.
        mFactories = cacheFactory.GetAllFactorys();
        Transform comp_Factory = comp_Factorys[index];
        updateComp(comp_Factory, index);
        updateFreePerson();
    }

    private void onOnekeyUpgradeClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        long free = getFreePerson();
        if (free - personOneLevel < 0)
        {
            GameUtil.ShowMessage("空闲的工人已经不够啦！");
            return;
        }

        // Finds the lowest-level factory. Because the test is >=, a tie picks the later one, so
        // levels 2, 1, 3, 1 select index 3. The first pass always matches, so comp_Index is set
        // whenever the list is not empty.
        int tempLevel = mFactories[0].Level;
        int comp_Index = -1;

        for (int i = 0; i < mFactories.Count; i++)
        {
            if (tempLevel >= mFactories[i].Level)
            {
                tempLevel = mFactories[i].Level;
                comp_Index = i;
            }
        }

        // Spends every whole block of free workers on that one factory: 35 free gives 3 levels.
        long levelCount = free / personOneLevel;

        cacheFactory.SetLevelUp(comp_Index + 1, levelCount);
        cacheFactory.FastPersist<MFactory>();

        mFactories = cacheFactory.GetAllFactorys();
        Transform comp_Factory = comp_Factorys[comp_Index];

        updateComp(comp_Factory, comp_Index);
        updateFreePerson();
    }


    /// <summary>
    /// 收集计时结束后，产出的资源
    /// </summary>
    private void onGetClick(int index)
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        // A stored output of zero or below stops here with a message.
        int count = cacheFactory.GetOutputCount(index + 1);
        if (count <= 0)
        {
            GameUtil.ShowMessage("当前机器暂时没有产出哦！");
            return;
        }

        // Output is cleared before the gears are credited, and both caches are saved so the
        // collected amount is not counted again.
        cacheFactory.SetOutputById(index + 1, 0);
        cacheResource.AddResourceCount((int)RESOURCETYPE.Gear, count);

        cacheFactory.FastPersist<MFactory>();
        cacheResource.FastPersist<MResource>();

        mFactories = cacheFactory.GetAllFactorys();
        Transform comp_Factory = comp_Factorys[index];
        updateComp(comp_Factory, index);
        GameUtil.ShowMessage("获得齿轮 x" + count);

        // Lets other pages refresh their currency display.
        Singleton<NotifacitionCenter>.Instance.PushNotification(new NotifyEvent(EventDefine.CurrencyUpdate));
    }

    /// <summary>
    /// 招聘
    /// </summary>
    private void onRecruitClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        // Both recruit paths require at least 1000 gold before buying.
        if (!cacheResource.HasEnough((int)RESOURCETYPE.Gold, goldOnePerson))
        {
            GameUtil.ShowMessage("没有足够的金币招人啦！");
            return;
        }

        recruit(1);

        Singleton<NotifacitionCenter>.Instance.PushNotification(new NotifyEvent(EventDefine.CurrencyUpdate));
        updateFreePerson();
    }

    private void onOnekeyRecruitClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        if (!cacheResource.HasEnough((int)RESOURCETYPE.Gold, goldOnePerson))
        {
            GameUtil.ShowMessage("没有足够的金币招人啦！");
            return;
        }

        long resourceGold = cacheResource.GetResourceCount((int)RESOURCETYPE.Gold);
        // Integer division buys as many workers as the gold covers: 3500 gold buys 3 for 3000,
        // leaving 500.
        long needCount = resourceGold / goldOnePerson;

        recruit(needCount);

        Singleton<NotifacitionCenter>.Instance.PushNotification(new NotifyEvent(EventDefine.CurrencyUpdate));
        updateFreePerson();
    }

    private void recruit(long count)
    {
        long cost = goldOnePerson * count;
        // Gold is taken by adding a negative amount, then the same count is added to Person, and
        // the resource cache is saved once for both.
        cacheResource.AddResourceCount((int)RESOURCETYPE.Gold, -cost);
        cacheResource.AddResourceCount((int)RESOURCETYPE.Person, count);
        cacheResource.FastPersist<MResource>();
    }

    private void onShopBuffOver(object o)
    {

        // Only the two rate texts change here. The rule is the same as in updateComp and is redone
        // for every panel once the buff ends.
        for (int i = 0; i < comp_Factorys.Length; i++)
        {
            Transform comp_Factory = comp_Factorys[i];
            Text txt_CurLevel = comp_Factory.Find("txt_CurLevel").GetComponent<Text>();
            Text txt_NextLevel = comp_Factory.Find("txt_NextLevel").GetComponent<Text>();

            int timeRate = 1;
            if (cacheShop.GetShopData((int)ShopType.CogDaily).Time > 0){
                timeRate = 2;
            }
            txt_CurLevel.text = "单个工人产出:" + (0.1 * timeRate) + "个/分钟";
            txt_NextLevel.text = "当前产出:" + (mFactories[i].Level * timeRate) + "个/分钟";
        }
    }

    private void onHelpClick()
    {

        Singleton<AudioManager>.Instance.PlayClickEffect();
        // Builds the help text and hands it to HelpViewLogic inside a Message, whose content that
        // page shows.
        string content = string.Empty;
        content += "交易所说明:\r\n\r\n";
        content += "每两小时刷新一次，不在线也算。\r\n";
        content += "每次刷新都会随机不同价格的材料。\r\n";
        content += "概率公示:\r\n\r\n";
        content += "有20%几率很赚\r\n";
        content += "有50%几率一般\r\n";
        content += "有30%几率小亏\r\n";

        ShowPage<HelpViewLogic>(new Message(null, content));

    }

    /// <summary>
    /// 返回游戏界面
    /// </summary>
    private void onBackClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        // Goes through Close so the timer and the buff listener are released.
        Close();
    }
}
