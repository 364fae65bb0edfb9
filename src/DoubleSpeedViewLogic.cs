/*
 * Popup that offers an extra hour of double speed in exchange for a rewarded ad. Awake wires the
 * buttons and registers a repeating timer that calls onLoadPage, which reads the remaining double
 * time from EndlessManager and formats it with SecToHourStr. A finished ad calls setDouble,
 * redraws, cancels the timer and closes; the cancel button also cancels the timer before closing.
 */
using BribeTo.UI;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using BribeTo.Timer;

public class DoubleSpeedViewLogic : BCUIPage
{
    private Transform node_Tip;
    private Button node_Close;
    private Button btn_Sure;
    private Button btn_Cancel;

    private Text txt_Times;

    private Timer timer;

    public DoubleSpeedViewLogic():base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg)
    {
        uiPath = "Prefabs/UIView/DoubleSpeedView";
    }

    public override void Awake(GameObject go)
    {

        this.node_Tip = transform.Find("node_Tip");

        this.node_Close = transform.Find("node_Close").GetComponent<Button>();
        this.btn_Sure = node_Tip.Find("btn_Sure").GetComponent<Button>();
        this.btn_Cancel = node_Tip.Find("btn_Cancel").GetComponent<Button>();

        this.txt_Times = node_Tip.Find("txt_Times").GetComponent<Text>();

        this.btn_Sure.onClick.AddListener(onSureClick);
        this.btn_Cancel.onClick.AddListener(onCloseClick);

        // The handle is kept so both closing paths can cancel this repeating registration.
        this.timer = Timer.Register(1, this.onLoadPage, null,true);

        this.onLoadPage();

    }


    private void onLoadPage()
    {

        long doubleTime = Singleton<EndlessManager>.Instance.GetDoubleTime();

        // The long remaining time is cast to int before formatting.
        this.txt_Times.text = "当前剩余: "+ GameUtil.SecToHourStr((int)doubleTime);

    }

    private void onSureClick()
    {

        Singleton<AudioManager>.Instance.PlayClickEffect();
        
        BCEngine.ShowRewardedAd(doubleAdsPlayComplete);

    }
    private void doubleAdsPlayComplete(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                // setDouble adds 3600 to the stored remaining time, so it stacks: 120 remaining
                // becomes 3720.
                Singleton<EndlessManager>.Instance.setDouble();
                this.onLoadPage();
                GameUtil.ShowMessage("成功获得1小时双倍时间");
                // The timer is cancelled before Close so its callback stops running for this page.
                timer.Cancel();
                Close();
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            // Unlike a skip, a failure also tells the player, and the popup stays open for a
            // retry.
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                GameUtil.ShowMessage("当前暂无广告，请稍后重试");
                break;
        }
    }

    private void onCloseClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        this.timer.Cancel();

        this.Close();

    }

}
