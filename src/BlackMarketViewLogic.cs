/*
 * Runs a diamond-priced random draw page. Each draw button checks the diamond balance, pulls the
 * requested number of random black-market entries, charges for them, grants their materials, and
 * then shows the outcome. The draw data access object and the button listeners are set up in
 * Awake, so Awake must run before any click. Help opens a fixed text page, and back closes the
 * page.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using BribeTo.UI;


public class BlackMarketViewLogic : BCUIPage
{
    private Transform node_Role = null;


    private Button btn_OneTime = null;

    private Button btn_TenTimes = null;

    private Button btn_MoreTimes = null;

    private Button btn_Help = null;

    private Button btn_Back = null;

    /// <summary>
    /// Source of random draws, fetched once in Awake. getItems depends on it being set.
    /// </summary>
    private DalBalckMarket dalBalckMarket = null;

    public BlackMarketViewLogic()
        : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg)
    {
        // Prefab path the base page loads. Awake receives the instantiated object.
        uiPath = "Prefabs/UIView/BlackMarketView";

    }



    public override void Awake(GameObject go)
    {
        this.dalBalckMarket =
            (DalBalckMarket)Singleton<DataManager>.Instance.GetDal("DalBalckMarket");

        // The three draw buttons are children of node_Role, while help and back sit directly under
        // the page root. If a child is missing, Find returns null and the following GetComponent
        // call throws.
        this.node_Role = this.transform.Find("node_Role");
        this.btn_OneTime =
            this.node_Role.Find("btn_OneTime").GetComponent<Button>();
        this.btn_TenTimes =
            this.node_Role.Find("btn_TenTimes").GetComponent<Button>();
        this.btn_MoreTimes =
            this.node_Role.Find("btn_MoreTimes").GetComponent<Button>();
        this.btn_Help =
            this.transform.Find("btn_Help").GetComponent<Button>();
        this.btn_Back =
            this.transform.Find("btn_Back").GetComponent<Button>();

        this.btn_OneTime.onClick.AddListener(this.onOneTimeClick);
        this.btn_TenTimes.onClick.AddListener(this.onTenTimeClick);
        this.btn_MoreTimes.onClick.AddListener(this.onMoreTimesClick);
        this.btn_Help.onClick.AddListener(this.onHelpClick);
        this.btn_Back.onClick.AddListener(this.onBackClick);

        this.onLoadPage();
    }

    private void onLoadPage()
    {
    }


    /// <summary>
    /// 单抽
    /// </summary>
    private void onOneTimeClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        // A single draw costs 40 diamonds, the undiscounted price that costAndGet charges for a
        // count of 1.
        if (!GameUtil.HasEnough((int)RESOURCETYPE.Diamond, 40))
        {
            GameUtil.ShowMessage("钻石数量不够啦，快去收集吧！", false);
            return;
        }

        int count = 1;
        List<DataBlackMarket> items = this.getItems(count);
        this.costAndGet(count, items);

        BCUIPage.ShowPage<RewardViewLogic>(items);
    }

    /// <summary>
    /// 10连抽
    /// </summary>
    private void onTenTimeClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        // Must match the discounted 36 per draw that costAndGet charges for a count of 10, which
        // is 360 in total.
        if (!GameUtil.HasEnough((int)RESOURCETYPE.Diamond, 36 * 10))
        {
            GameUtil.ShowMessage("钻石数量不够啦，快去收集吧！", false);
            return;
        }

        int count = 10;
        List<DataBlackMarket> items = this.getItems(count);
        this.costAndGet(count, items);

        BCUIPage.ShowPage<RewardViewLogic>(items);
    }

    /// <summary>
    /// 百连抽
    /// </summary>
    private void onMoreTimesClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        // Same check for 100 draws at the discounted price, which is 3600 diamonds.
        if (!GameUtil.HasEnough((int)RESOURCETYPE.Diamond, 36 * 100))
        {
            GameUtil.ShowMessage("钻石数量不够啦，快去收集吧！", false);
            return;
        }

        int count = 100;
        List<DataBlackMarket> items = this.getItems(count);
        this.costAndGet(count, items);

        // For 100 draws no reward list is shown. Instead the tip page gets this callback, which
        // closes the black market page.
        System.Action action = () =>
        {
            this.Close();
        };

        string msg = "恭喜你，百次抽取成功！\r\n\r\n";
        msg += "获得巨量齿轮材料，快去升级你的机甲吧！";
        msg += "|false";

        BCUIPage.ShowPage<CommonTipViewLogic>(new Message(action, msg));
    }

    /// <summary>
    /// 从黑市随机抽取指定数目的物品
    /// </summary>
    private List<DataBlackMarket> getItems(int count)
    {
        List<DataBlackMarket> list = new List<DataBlackMarket>();
        // Each pass calls GetRandomData on its own, so the same entry can appear more than once. A
        // count of 0 returns an empty list.
        for (int i = 0; i < count; i++)
        {
            DataBlackMarket data = dalBalckMarket.GetRandomData();
            list.Add(data);
        }

        return list;
    }

    /// <summary>
    /// 消耗钻石并获得物品
    /// </summary>
    /// <param name="count"></param>
    /// <param name="list"></param>
    private void costAndGet(int count, List<DataBlackMarket> list)
    {
        int price = 40;
        // Only counts of exactly 10 or 100 get the discount. For example, 10 draws cost 36 × 10 =
        // 360, while 1 draw costs 40.
        if (count == 10 || count == 100)
        {
            price = 36;  //  连抽打折
        }

        GameUtil.AddResourceCount((int)RESOURCETYPE.Diamond, -1 * price * count);
        for (int i = 0; i < list.Count; i++)
        {
            // Reward must be two underscore-separated integers, item id first. For example,
            // "1001_5" grants 5 of item 1001. int.Parse throws on anything else, and by then the
            // diamonds have already been deducted.
            string[] param = list[i].Reward.Split('_');
            int itemID = int.Parse(param[0]);
            int amount = int.Parse(param[1]);

            GameUtil.AddMaterial(itemID, amount);
        }

        // Sent once, after the charge and every grant, so listeners refresh currency displays a
        // single time.
        Singleton<NotifacitionCenter>.Instance
            .PushNotification(new NotifyEvent(EventDefine.CurrencyUpdate, null));
    }


    /// <summary>
    /// 该页面的说明
    /// </summary>
    private void onHelpClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        string msg = string.Empty;

        msg += "材料经验说明:\r\n\r\n";

        msg += "绿色：低中高 分别增加经验 2，4，6\r\n\r\n";
        msg += "蓝色：低中高 分别增加经验 12，15，18\r\n\r\n";
        msg += "紫色：低中高 分别增加经验 28，32，36\r\n\r\n";
        msg += "橙色：低中高 分别增加经验 50，55，60\r\n\r\n";
        msg += "红色：低中高 分别增加经验 78，84，90\r\n\r\n";


        // The help page gets no callback, only the text.
        BCUIPage.ShowPage<HelpViewLogic>(new Message(null, msg));
    }


    private void onBackClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        this.Close();
    }
}
