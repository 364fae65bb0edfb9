/*
 * A confirmation popup that lets the player clear a skill's cooldown by watching a rewarded ad.
 * Confirm plays a click sound and asks the engine for a rewarded ad, and the result callback
 * decides what happens next. Close and cancel are wired to the same handler, which only closes the
 * page.
 */
using UnityEngine;
using UnityEngine.UI;
using BribeTo.UI;

public class SkillColdViewLogic : BCUIPage
{
    private Transform node_Tip;
    private Button node_Close;
    private Button btn_Sure;
    private Button btn_Cancel;

    public SkillColdViewLogic() : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg) { uiPath = "Prefabs/UIView/SkillColdView"; }
    public override void Awake(GameObject go)
    {
        node_Tip = transform.Find("node_Tip");
        node_Close = transform.Find("node_Close").GetComponent<Button>();
        btn_Sure = node_Tip.Find("btn_Sure").GetComponent<Button>();
        btn_Cancel = node_Tip.Find("btn_Cancel").GetComponent<Button>();

        node_Close.onClick.AddListener(onCloseClick);
        btn_Sure.onClick.AddListener(onSureClick);
        btn_Cancel.onClick.AddListener(onCloseClick);
    }

    private void onSureClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        BCEngine.ShowRewardedAd(coldAdsPlayComplete);
    }

    private void coldAdsPlayComplete(UnityEngine.Advertisements.ShowResult result)
    {
        switch (result)
        {
            case UnityEngine.Advertisements.ShowResult.Finished:
                // Only a finished ad clears the cooldown, and the page's data is expected to hold
                // the skill id as an int for this cast.
                int id = (int)data;
                Singleton<EndlessManager>.Instance.SetSkillComplete(id);
                GameUtil.ShowMessage("观看成功，技能冷却已消除");
                Close();
                break;
            // A skipped ad only logs and leaves the page open, so the player can press confirm
            // again.
            case UnityEngine.Advertisements.ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case UnityEngine.Advertisements.ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                GameUtil.ShowMessage("当前暂无广告，请稍后重试");
                break;
        }
    }

    private void onCloseClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        Close();
    }
}
