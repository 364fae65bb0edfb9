/*
 * Shows a fixed announcement. Awake binds the close button and then calls onLoadPage, which builds
 * one long rich-text string and assigns it once to txt_Notice inside the scroll area. Nothing
 * reloads it later, so the text only changes by editing onLoadPage.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using BribeTo.UI;

public class NoticeViewLogic : BCUIPage
{
    private Transform node_Notice;
    private Transform node_Scroll;
    private Text txt_Notice;
    private Button btn_Close;
    public NoticeViewLogic() : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg)
    {
        uiPath = "Prefabs/UIView/NoticeView";
    }

    public override void Awake(GameObject go)
    {
        node_Notice= transform.Find("node_Notice");
        node_Scroll = node_Notice.Find("node_Scroll");
        // txt_Notice sits under node_Scroll, which sits under node_Notice, so the long text stays
        // inside the scrolling area.
        txt_Notice= node_Scroll.Find("txt_Notice").GetComponent<Text>();
        btn_Close= node_Notice.Find("btn_Close").GetComponent<Button>();

        btn_Close.onClick.AddListener(onCloseClick);

        // The text is filled during Awake, so it is already in place the first time the page is
        // seen.
        onLoadPage();
    }

    private void onLoadPage()
    {
        string str = string.Empty;
        // Each block has a red heading made by TextToRichText, then numbered lines that each end
        // in "\r\n", then an empty line that separates it from the next block. New blocks are
        // added at the top, so the newest notes are read first.
        str += GameUtil.TextToRichText("1.0.27更新：", ConstDefine.COLOR_RED) + "\r\n"
            + "1.修改无尽第一次金币获取少的bug\r\n"
            + "2.设置里面增加了一键跳转QQ群\r\n"
            + "\r\n";

        str += GameUtil.TextToRichText("1.0.26更新：", ConstDefine.COLOR_RED) + "\r\n"
            + "1.机甲升级消耗降低50%\r\n"
            + "2.修改无尽模式: \r\n"
            + "招募是原来的3分之一，\r\n"
            + "自动是原来的3倍，\r\n"
            + "10关之前难度降低了3分之一，\r\n"
            + "10-15降低了5倍，\r\n"
            + "16-19降低了4倍，\r\n"
            + "20-40关之后降低了3倍，\r\n"
            + "40关之后没变，\r\n"
            + "第一次重置金币奖励为原来的3倍，后面重置就只有第一次重置的20分之一，\r\n"
            + "降低技能效果，升一级加1点效果，\r\n"
            + "看广告的双倍对招募也生效。\r\n"
            + "\r\n";

        str += GameUtil.TextToRichText("1.0.25更新：", ConstDefine.COLOR_RED) + "\r\n"
            + "1.由于数据问题，进行清档\r\n"
            + "2.修改无尽模式\r\n"
            + "\r\n";

        str += GameUtil.TextToRichText("1.0.24更新：", ConstDefine.COLOR_RED) + "\r\n"
            + "1.修改无尽模式0的bug\r\n"
            + "2.修改探险显示错误\r\n"
            + "\r\n";

        str += GameUtil.TextToRichText("1.0.23更新：", ConstDefine.COLOR_RED) + "\r\n"
            + "1.增加无尽模式\r\n"
            + "2.降低探险难度为原来的50%\r\n"
            + "3.修改探险的产出为金币\r\n"
            + "4.调整电站前期难度\r\n"
            + "5.修改电站为默认自动战斗\r\n"
            + "6.修改一些bug\r\n"
            + "\r\n";

        str += GameUtil.TextToRichText("1.0.22更新：", ConstDefine.COLOR_RED) + "\r\n"
            + "1.修改后台挂机的bug\r\n"
            + "\r\n";

        str += GameUtil.TextToRichText("1.0.21更新：", ConstDefine.COLOR_RED) + "\r\n"
            + "1.修改战斗结束瞬间点退出会卡死的bug\r\n"
            + "2.修改材料商店购买成功的提示\r\n"
            + "\r\n";

        str += GameUtil.TextToRichText("1.0.20更新：", ConstDefine.COLOR_RED) + "\r\n"
            + "1.现在后台挂机也会产出金币和齿轮啦（齿轮不支持离线产出）\r\n"
            + "2.探险的钻石会根据关卡倍数增加\r\n"
            + "3.修改探险战斗bug\r\n"
            + "\r\n";

        str += GameUtil.TextToRichText("1.0.19更新：", ConstDefine.COLOR_RED) + "\r\n"
            + "1.玩家反馈侵权，删除相关素材，抱歉！\r\n"
            + "2.修改黑市bug\r\n"
            + "\r\n";

        str += GameUtil.TextToRichText("1.0.18更新：", ConstDefine.COLOR_RED) + "\r\n"
            + "1.修改工厂bug\r\n"
            + "\r\n";

        str += GameUtil.TextToRichText("1.0.17更新：", ConstDefine.COLOR_RED) + "\r\n"
            + "1.修改黑市一百抽消耗得bug\r\n"
            + "\r\n";

        // After the update blocks come plain, uncolored closing lines of thanks and contact
        // details. The last line has no trailing line break.
        str += "感谢下载游戏，本次测试为不删档技术测试。\r\n\r\n";
        str += "游戏玩法非常简单，收集齿轮，占领更多的电机，获得更多的金币。\r\n\r\n";
        str += "欢迎大家给予游戏反馈，你的反馈将成为游戏成长的一大助力，在此感谢大家。\r\n";
        str += "群号：123456789\r\n\r\n";
        str += "2020.3.7";
        // The whole string is assigned in one step. The Text component must have rich text
        // enabled, or the headings' color markup shows as raw tags.
        txt_Notice.text = str;
    }

    private void onCloseClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        // Closing touches no other state, so reopening the page runs Awake's setup again only if
        // the base class builds a new instance.
        Close();
    }
}
