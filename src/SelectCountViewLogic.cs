/*
 * Lets the player choose an amount of gears in steps of 100000 and sell it for diamonds at a rate
 * read from the business cache. The add, reduce and max buttons change count, and every change
 * goes through onLoadPage, which redraws the amount and the expected diamond payout. The sure
 * button rechecks the amount and gear stock before moving resources and broadcasting a currency
 * update.
 */
using UnityEngine;
using BribeTo.UI;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class SelectCountViewLogic : BCUIPage
{
    private Transform node_Tip;
    private Text txt_Count;
    private Button btn_Add;
    private Button btn_Reduce;
    private Button btn_Max;
    private Button node_Close;
    private Button btn_Sure;
    private Button btn_Cancel;
    private Text txt_Diamond;
    CacheBusiness cacheBusiness;
    /// <summary>
    /// Held as the anti-cheat ObscuredLong and cast to long for every arithmetic step.
    /// </summary>
    private ObscuredLong count = 0L;
    public SelectCountViewLogic() : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg)
    {
        uiPath = "Prefabs/UIView/SelectCountView";
    }

    public override void Awake(GameObject go)
    {
        cacheBusiness = Singleton<CacheManager>.Instance.GetCache("CacheBusiness") as CacheBusiness;
        node_Tip = transform.Find("node_Tip");
        txt_Count = node_Tip.Find("txt_Count").GetComponent<Text>();
        btn_Add = node_Tip.Find("btn_Add").GetComponent<Button>();
        btn_Reduce = node_Tip.Find("btn_Reduce").GetComponent<Button>();
        node_Close = transform.Find("node_Close").GetComponent<Button>();
        btn_Sure = node_Tip.Find("btn_Sure").GetComponent<Button>();
        btn_Cancel = node_Tip.Find("btn_Cancel").GetComponent<Button>();
        txt_Diamond = node_Tip.Find("txt_Diamond").GetComponent<Text>();
        btn_Max = node_Tip.Find("btn_Max").GetComponent<Button>();
        btn_Add.onClick.AddListener(onAddClick);
        btn_Reduce.onClick.AddListener(onReduceClick);
        node_Close.onClick.AddListener(onCloseClick);
        btn_Sure.onClick.AddListener(onSureClick);
        btn_Cancel.onClick.AddListener(onCloseClick);
        btn_Max.onClick.AddListener(onMaxClick);
        count = 0L;
        onLoadPage();
    }

    private void onLoadPage()
    {
        var b = cacheBusiness.GetIndex();
        // Shown in units of ten thousand, so 300000 reads as 30万.
        txt_Count.text = ((long)count / 10000) + "万";
        // Payout counts only whole blocks of 100000 times the cache's index value; e.g. 300000
        // gears with an index of 5 gives 3*5 = 15 diamonds.
        txt_Diamond.text = "可获得钻石: " + ((long)count / 100000) * b;
    }

    private void onAddClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        count = (long)count + 100000;
        onLoadPage();
    }

    private void onReduceClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        count = (long)count - 100000;
        // Clamped so count never goes below zero.
        if((long)count <= 0)
        {
            count = 0L;
        }
        onLoadPage();
    }

    private void onSureClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        if ((long)count <= 0)
        {
            GameUtil.ShowMessage("先选择出售数量吧");
            return;
        }
        if (!GameUtil.HasEnough((int)RESOURCETYPE.Gear, (long)count))
        {
            GameUtil.ShowMessage("齿轮数量不够啦，快去收集吧！");
            return;
        }
        GameUtil.AddResourceCount((int)RESOURCETYPE.Gear, -(long)count);
        var b = cacheBusiness.GetIndex();
        // Computed the same way as the preview in onLoadPage, so the diamonds granted match the
        // amount that was shown.
        var d = (long)count / 100000 * b;
        GameUtil.AddResourceCount((int)RESOURCETYPE.Diamond, d);
        GameUtil.ShowMessage("出售成功！获得钻石x" + d);
        Singleton<NotifacitionCenter>.Instance.PushNotification(new NotifyEvent(EventDefine.CurrencyUpdate, null));
    }

    private void onMaxClick()
    {
        // Integer division floors the stock to whole 100000 blocks; e.g. 250000 gears gives 2
        // blocks, count 200000 and the text 20万.
        var hasCount = GameUtil.GetResourceCount((int)RESOURCETYPE.Gear) / 100000;
        txt_Count.text = (hasCount * 10) + "万";
        count = hasCount * 100000;
        onLoadPage();
    }

    private void onCloseClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        Close();
    }
}
