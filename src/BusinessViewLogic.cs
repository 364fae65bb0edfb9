/*
 * Drives the exchange page, where players sell gears at a rate set by a stored index. Awake looks
 * up the business cache and the UI nodes, wires four buttons, fills the countdown label once, and
 * keeps a repeating timer that calls onComplete to rewrite that label. onLoadPage reads the index
 * from CacheBusiness and derives both labels from it. A rewarded ad watched to the end rolls a new
 * index, persists it and redraws the labels. The back button cancels the kept timer before closing
 * the page.
 */
using BribeTo.Timer;
using BribeTo.UI;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class BusinessViewLogic : BCUIPage
{
    private Transform node_Business;
    private Transform node_Index;
    private Text txt_Time;
    private Text txt_Index;
    private Text txt_Desc;
    private Button btn_Refresh;
    private Button btn_Sell;
    private Button btn_Help;
    private Button btn_Back;

    private CacheBusiness cacheBusiness;

    private Timer timer;


    public BusinessViewLogic():base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg)
    {
        uiPath = "Prefabs/UIView/BusinessView";
    }

    public override void Awake(GameObject go)
    {
        // The cache is fetched by a string key and cast explicitly, so an object of another type
        // under that key throws InvalidCastException here.
        this.cacheBusiness = (CacheBusiness)CacheManager.Instance.GetCache("CacheBusiness");

        this.node_Business = transform.Find("node_Business");
        // The index labels and the sell and refresh buttons are searched under node_Index, which
        // is itself under node_Business, not under the page root.
        this.node_Index = node_Business.Find("node_Index");

        this.txt_Index = node_Index.Find("txt_Index").GetComponent<Text>();
        this.txt_Desc = node_Index.Find("txt_Desc").GetComponent<Text>();
        this.btn_Sell = node_Index.Find("btn_Sell").GetComponent<Button>();
        this.btn_Refresh = node_Index.Find("btn_Refresh").GetComponent<Button>();
        this.btn_Sell = node_Index.Find("btn_Sell").GetComponent<Button>();
        this.btn_Refresh = node_Index.Find("btn_Refresh").GetComponent<Button>();

        this.txt_Time = transform.Find("txt_Time").GetComponent<Text>();

        this.btn_Sell.onClick.AddListener(onSellClick);
        this.btn_Refresh.onClick.AddListener(onRefreshClick);

        this.btn_Help = transform.Find("btn_Help").GetComponent<Button>();
        this.btn_Back = transform.Find("btn_Back").GetComponent<Button>();

        this.btn_Help.onClick.AddListener(onHelpClick);
        this.btn_Back.onClick.AddListener(onBackClick);

        // Called once directly so the countdown shows a value before the timer's first callback.
        this.onComplete();

        // The handle is kept so onBackClick can cancel this repeating registration.
        this.timer = Timer.Register(1, this.onComplete, null, true);

        this.onLoadPage();


    }

    private void onLoadPage()
    {


        // onLoadPage re-reads the index from the cache on every call, so calling it after SetIndex
        // shows the new value.
        int index = this.cacheBusiness.GetIndex();

        // Dividing by 10f is float division, so index 15 shows as 1.5; integer division would show
        // 1.
        this.txt_Index.text = "当前指数: " + index / 10f + "（最高2）";
        // The sell reward shown is the raw index, so index 15 reads as 15 diamonds.
        this.txt_Desc.text = "说明: 出售10万齿轮可获得" + index + "钻石";


    }

    private void onComplete()
    {
        txt_Time.text = "刷新倒计时: " + GameUtil.ZeroHourTime(true);
    }


    private void onSellClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        BCUIPage.ShowPage<SelectCountViewLogic>();

    }


    private void onRefreshClick()
    {

        Singleton<AudioManager>.Instance.PlayClickEffect();

        BCEngine.ShowRewardedAd(refreshAdsPlayComplete);

    }

    private void refreshAdsPlayComplete(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                // The index is redrawn from GameUtil.RandomNumber(14, 21), which is shown divided
                // by 10 in the index label.
                int randomIndex = GameUtil.RandomNumber(14, 21);
                this.cacheBusiness.SetIndex(randomIndex);
                // Persisted before the redraw so the rolled index is stored as well as shown.
                this.cacheBusiness.FastPersist<MBusiness>();
                this.onLoadPage();
                GameUtil.ShowMessage("刷新成功");
                break;
            // Skipped and failed ads only log, and the index stays as it was.
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

    private void onHelpClick()
    {

        Singleton<AudioManager>.Instance.PlayClickEffect();

        string help = string.Empty;
        help += "交易所说明:\r\n\r\n";
        help += "每两小时刷新一次，不在线也算。\r\n";
        help += "每次刷新都会随机不同价格的材料。\r\n";
        help += "概率公示:\r\n\r\n";
        help += "有60%几率很赚\r\n";
        help += "有30%几率一般\r\n";
        help += "有10%几率小亏\r\n";


        // The concatenated help text travels as the Message payload to HelpViewLogic.
        ShowPage<HelpViewLogic>(new Message(null, help));

    }


    private void onBackClick()
    {

        Singleton<AudioManager>.Instance.PlayClickEffect();

        // The repeating timer is cancelled before Close so its callback no longer runs for this
        // page.
        timer.Cancel();

        Close();

    }
}
