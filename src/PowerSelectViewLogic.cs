/*
 * Mode selection page. Normal opens PowerViewLogic. Endless opens EndlessViewLogic only once
 * GameUtil.CheckUnlock(100) passes. Big map shows a message, help opens HelpViewLogic with text
 * built here, and back closes this page.
 */
using UnityEngine;
using UnityEngine.UI;
using BribeTo.UI;

public class PowerSelectViewLogic : BCUIPage
{
    private Button btn_Normal;
    private Button btn_Endless;
    private Button btn_BigMap;
    private Button btn_Help;
    private Button btn_Back;

    public PowerSelectViewLogic() : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg)
    {
        uiPath = "Prefabs/UIView/PowerSelectView";
    }

    public override void Awake(GameObject go)
    {
        // Every button is found directly under the page root, so each btn_ name must exist at that
        // level of the prefab.
        btn_Normal = transform.Find("btn_Normal").GetComponent<Button>();
        btn_Endless = transform.Find("btn_Endless").GetComponent<Button>();
        btn_BigMap = transform.Find("btn_BigMap").GetComponent<Button>();
        btn_Normal.onClick.AddListener(onNormalClick);
        btn_Endless.onClick.AddListener(onEndlessClick);
        btn_BigMap.onClick.AddListener(onBigMapClick);

        btn_Help = transform.Find("btn_Help").GetComponent<Button>();
        btn_Back = transform.Find("btn_Back").GetComponent<Button>();
        btn_Help.onClick.AddListener(onHelpClick);
        btn_Back.onClick.AddListener(onBackClick);
    }



    private void onNormalClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        ShowPage<PowerViewLogic>();
    }

    private void onEndlessClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        // Endless uses a higher threshold (100) than the main page's gates (50), with its own
        // message.
        if (!GameUtil.CheckUnlock(100))
        {
            GameUtil.ShowMessage("需通关电站第100关");
            return;
        }
        ShowPage<EndlessViewLogic>();
    }

    private void onBigMapClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        // Big map opens no page. The handler ends after the message.
        GameUtil.ShowMessage("即将开启，敬请期待！");
    }

    private void onHelpClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        // The help text is rebuilt on every click and wrapped in a Message with a null callback,
        // so HelpViewLogic gets text only.
        string str = string.Empty;
        str += "交易所说明:\r\n\r\n";
        str += "每两小时刷新一次，不在线也算。\r\n";
        str += "每次刷新都会随机不同价格的材料。\r\n";
        str += "概率公示:\r\n\r\n";
        str += "有60%几率很赚\r\n";
        str += "有30%几率一般\r\n";
        str += "有10%几率小亏\r\n";
        ShowPage<HelpViewLogic>(new Message(null, str));
    }

    private void onBackClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        // No notification listeners are registered on this page, so closing it needs no cleanup.
        Close();
    }
}
