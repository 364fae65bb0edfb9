/*
 * Shows a read-only help panel whose text comes from the Message passed when the page is opened,
 * as FactoryViewLogic does with ShowPage. Awake binds the close button inside the panel and the
 * outer node_Close button to the same handler, then copies the message content into the text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using BribeTo.UI;

public class HelpViewLogic : BCUIPage
{
    private Transform node_Help;
    private Text txt_Help;
    private Button btn_Close;
    private Button node_Close;

    /// <summary>
    /// 构造
    /// </summary>
    public HelpViewLogic()
        : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg)
    {
        uiPath = "Prefabs/UIView/HelpView"; // 指明Prefab在Resources下的路径
    }

    public override void Awake(GameObject go)
    {
        node_Help = transform.Find("node_Help");
        txt_Help = node_Help.Find("txt_Help").GetComponent<Text>(); //直接获取组建
        btn_Close = node_Help.Find("btn_Close").GetComponent<Button>(); //直接获取组建
        node_Close = transform.Find("node_Close").GetComponent<Button>();

        btn_Close.onClick.AddListener(onCloseClick);
        node_Close.onClick.AddListener(onCloseClick);

        onLoadPage();
    }

    private void onLoadPage()
    {
        // The page data must be a Message carrying the text to show.
        txt_Help.text = ((Message)data).Content;
    }

    /// <summary>
    /// 关闭
    /// </summary>
    private void onCloseClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        Close();
    }
}
