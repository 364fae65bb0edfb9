/*
 * Popup that grants energy for a rewarded ad. Awake wires the buttons and fills the label once
 * with EndlessManager.GetWingAdsAward, and the label is not refreshed while the popup is open.
 * When the ad finishes, AddWingAdsAward credits the energy, the amount is read again for a
 * message, and the page closes.
 */
using BribeTo.UI;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class EndlessAdsViewLogic : BCUIPage
{
    private Transform node_Tip;
    private Button node_Close;
    private Button btn_Sure;
    private Button btn_Cancel;

    private Text txt_Times;

    public EndlessAdsViewLogic() : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg)
    {
        uiPath = "Prefabs/UIView/EndlessAdsView";
    }

    public override void Awake(GameObject go)
    {

        this.node_Tip = transform.Find("node_Tip");

        this.node_Close = transform.Find("node_Close").GetComponent<Button>();
        this.btn_Sure = node_Tip.Find("btn_Sure").GetComponent<Button>();
        this.btn_Cancel = node_Tip.Find("btn_Cancel").GetComponent<Button>();

        // The energy label is under node_Tip, next to the two buttons.
        this.txt_Times = node_Tip.Find("txt_Times").GetComponent<Text>();

        this.btn_Sure.onClick.AddListener(onSureClick);
        this.btn_Cancel.onClick.AddListener(onCloseClick);

        this.onLoadPage();

    }

    private void onLoadPage()
    {

        // The amount depends on the current base energy rate and pass, so it can differ from a
        // later grant if those change.
        double energy = Singleton<EndlessManager>.Instance.GetWingAdsAward();

        this.txt_Times.text = "获得能量: " + GameUtil.NumToString(energy);

    }

    private void onSureClick()
    {

        Singleton<AudioManager>.Instance.PlayClickEffect();

        BCEngine.ShowRewardedAd(energyAdsPlayComplete);

    }

    private void energyAdsPlayComplete(ShowResult result)
    {

        switch (result)
        {
            case ShowResult.Finished:
                // AddWingAdsAward computes the award itself, so the value shown on the label is
                // not passed in.
                Singleton<EndlessManager>.Instance.AddWingAdsAward();
                // Read again after crediting to build the confirmation message.
                double energy = Singleton<EndlessManager>.Instance.GetWingAdsAward();
                GameUtil.ShowMessage("获得能量x" + GameUtil.NumToString(energy));
                Close();
                break;
            // Skip and failure leave the popup open; only failure shows a retry message.
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                GameUtil.ShowMessage("当前暂无广告，请稍后重试");
                break;
        }
    }

    private void onCloseClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        this.Close();

    }


}
