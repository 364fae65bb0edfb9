/*
 * Lets the player refill the point count by watching a rewarded ad, limited by a remaining-times
 * counter kept in CachePoint. Awake wires the tip's buttons and shows how many times remain.
 * Confirming checks that times remain and that the count is below 30 before requesting the ad.
 * When the ad finishes, one time is used up and the count is set to 30. The cache is then
 * persisted, and other pages are told through an UpdatePoint notification.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using BribeTo.UI;
using BribeTo;

/// <summary>
/// 购买体力界面
/// </summary>
public class PointBuyViewLogic : BCUIPage {
    private Transform node_Tip;

    private Button node_Close;
    private Button btn_Sure;
    private Button btn_Cancel;
    private Text txt_Times;

    private CachePoint cachePoint;

    public PointBuyViewLogic()
        : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg) {
        this.uiPath = "Prefabs/UIView/PointBuyView";
    }

    public override void Awake(GameObject go) {
        this.cachePoint = Singleton<CacheManager>.Instance
            .GetCache("CachePoint") as CachePoint;

        this.node_Tip = this.transform.Find("node_Tip");

        this.node_Close = this.transform.Find("node_Close").GetComponent<Button>();
        this.btn_Sure = this.node_Tip.Find("btn_Sure").GetComponent<Button>();
        this.btn_Cancel = this.node_Tip.Find("btn_Cancel").GetComponent<Button>();
        this.txt_Times = this.node_Tip.Find("txt_Times").GetComponent<Text>();

        this.btn_Sure.onClick.AddListener(this.onSureClick);
        this.btn_Cancel.onClick.AddListener(this.onCloseClick);

        this.onLoadPage();
    }

    private void onLoadPage() {
        int pointTimes = this.cachePoint.GetPointTimes();
        this.txt_Times.text = "每日最多3次，剩余" + pointTimes + "次。";
    }

    private void onSureClick() {
        //播放音效
        Singleton<AudioManager>.Instance.PlayClickEffect();

        //次数不足
        if (this.cachePoint.GetPointTimes() <= 0) {
            GameUtil.ShowMessage("非常感谢！开发者今日已经收到很多啦！", false);
            return;
        }
        //体力已满
        if (this.cachePoint.GetPointCount() >= 30) {
            GameUtil.ShowMessage("当前体力是满的！不支持赞助哦！", false);
            return;
        }

        // The outcome arrives later in pointAdsPlayComplete; nothing in the cache changes until
        // then.
        BCEngine.ShowRewardedAd(this.pointAdsPlayComplete);
    }

    private void pointAdsPlayComplete(ShowResult result) {
        switch (result) {
            case ShowResult.Finished:
                //扣除可用次数
                int pointTimes = this.cachePoint.GetPointTimes();
                this.cachePoint.SetPointTimes(pointTimes - 1);

                //增加体力
                int count = this.cachePoint.GetPointCount();
                // The count is set straight to 30 rather than added to, so the grant is the gap up
                // to 30. From 12 the player gets 18, which the message below reports using the
                // earlier value held in count.
                this.cachePoint.SetPointCount(30);
                this.cachePoint.FastPersist<MPoint>();

                //刷新界面
                this.onLoadPage();

                GameUtil.ShowMessage("感谢支持！获得体力x" + (30 - count), false);

                //关闭当前界面
                this.Close();

                //刷新订阅体力信息
                Singleton<NotifacitionCenter>.Instance.PushNotification(
                    new NotifyEvent(EventDefine.UpdatePoint, null));
                break;
            // Skipped and failed ads leave both times and count untouched, and the page stays
            // open.
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                GameUtil.ShowMessage("当前暂无广告，请稍后重试", false);
                break;
        }
    }

    private void onCloseClick() {
        //播放音效
        Singleton<AudioManager>.Instance.PlayClickEffect();

        //关闭当前界面
        this.Close();
    }
}
