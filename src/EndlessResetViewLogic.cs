/*
 * Confirmation dialog for resetting endless mode. Awake binds the tip panel's widgets and fills
 * three labels from EndlessManager: the base-speed bonus for resetting now, the bonus for
 * resetting one pass later, and a one-time gold reward. Confirming runs the reset through
 * EndlessManager, pushes the new pass data into the endless page and then closes the dialog.
 */
using BribeTo.UI;
using UnityEngine;
using UnityEngine.UI;

public class EndlessResetViewLogic : BCUIPage
{
    public EndlessResetViewLogic() : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg)
    {
        uiPath = "Prefabs/UIView/EndlessResetView";
    }

    //UI
    Transform node_Tip;

    Button node_Close;
    Button btn_Sure;
    Button btn_Cancel;
    Text txt_CurAward;
    Text txt_NextAward;
    Text txt_GoldAward;

    public override void Awake(GameObject go)
    {
        node_Tip = transform.Find("node_Tip");
        node_Close = transform.Find("node_Close").GetComponent<Button>();

        btn_Sure = node_Tip.Find("btn_Sure").GetComponent<Button>(); ;
        btn_Cancel = node_Tip.Find("btn_Cancel").GetComponent<Button>(); ;
        txt_CurAward = node_Tip.Find("txt_CurAward").GetComponent<Text>(); ;
        txt_NextAward = node_Tip.Find("txt_NextAward").GetComponent<Text>(); ;
        txt_GoldAward = node_Tip.Find("txt_GoldAward").GetComponent<Text>(); ;

        // The close node and the cancel button share one handler, so both dismiss the dialog
        // without resetting.
        node_Close.onClick.AddListener(onCloseClick);

        btn_Sure.onClick.AddListener(onSureClick);
        btn_Cancel.onClick.AddListener(onCloseClick);

        // The labels are filled only once here, so they show the data as it was when the dialog
        // opened.
        onLoadPage();
    }

    void onLoadPage()
    {
        MEndless mEndless = EndlessManager.Instance.GetEndlessData();

        float curPercent = EndlessManager.Instance.CalResetAdd(mEndless.CurPass);
        txt_CurAward.text = "现在重置，基础速度" + GameUtil.TextToRichText("+"+ GameUtil.NumToString(curPercent)  +"%", ConstDefine.COLOR_GREEN);

        // The next-pass bonus uses CurPass + 1. For example, at pass 12 this label shows the bonus
        // for pass 13.
        float nextPercent = EndlessManager.Instance.CalResetAdd(mEndless.CurPass + 1);
        txt_NextAward.text = "到达下一关重置，速度" + GameUtil.TextToRichText("+" + GameUtil.NumToString(nextPercent) + "%", ConstDefine.COLOR_GREEN);

        int curPass = mEndless.CurPass;
        int maxPass = mEndless.MaxPass;
        // The gold reward depends on both the current pass and the best pass reached.
        long goldAward = EndlessManager.Instance.GetResetAward(curPass, maxPass);
        txt_GoldAward.text = "一次性获得" + GameUtil.TextToRichText("金币x" + GameUtil.NumToString(goldAward), ConstDefine.QualityColors[5]);
    }

    #region 响应事件

    void onSureClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        EndlessManager.Instance.ResetEndless();

        // The data is read again because ResetEndless changes it. The cast needs the page
        // registered as EndlessViewLogic to be open.
        MEndless mEndless = EndlessManager.Instance.GetEndlessData();
        ((EndlessViewLogic)BCUIPage.FindPage("EndlessViewLogic")).UpdatePass(mEndless);

        Close();
    }

    void onCloseClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        Close();
    }
    #endregion
}
