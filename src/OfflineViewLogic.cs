/*
 * Shows a message that the opener passes in as the page data, cast to Message. Its Content fills
 * txt_Tip. Both the confirm button and node_Close run onSureClick, which runs the optional
 * CallFunc and then closes the page.
 */
using UnityEngine;
using UnityEngine.UI;
using BribeTo.UI;

public class OfflineViewLogic : BCUIPage
{
    private Transform node_Tip;
    private Text txt_Tip;
    private Button btn_Sure;
    private Button node_Close;

    public OfflineViewLogic() : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg)
    {
        uiPath = "Prefabs/UIView/OfflineView";
    }

    public override void Awake(GameObject go)
    {
        node_Tip = transform.Find("node_Tip");
        txt_Tip = node_Tip.Find("txt_Tip").GetComponent<Text>();
        btn_Sure = node_Tip.Find("btn_Sure").GetComponent<Button>();
        node_Close = transform.Find("node_Close").GetComponent<Button>();

        btn_Sure.onClick.AddListener(onSureClick);
        // Both buttons share one handler, so dismissing the page either way still runs the
        // callback.
        node_Close.onClick.AddListener(onSureClick);
        onLoadPage();
    }

    private void onLoadPage()
    {
        string str = ((Message)data).Content;
        txt_Tip.text = str;
        RectTransform rectTrans = btn_Sure.GetComponent<RectTransform>();
        // Only x is set to 0, which centers the confirm button horizontally and keeps its prefab y
        // and z.
        rectTrans.localPosition = new Vector3(0, rectTrans.localPosition.y, rectTrans.localPosition.z);
    }

    private void onSureClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        ((Message)data).CallFunc?.Invoke();
        Close();
    }

}
