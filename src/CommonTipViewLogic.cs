/*
 * Shows a confirm dialog whose text and buttons come from the Message passed as page data. Its
 * Content is split on '|': field 0 is the text, a field 1 of "false" hides Cancel and centres
 * Sure, and a field 2 of "false" makes the close node ignore clicks. Sure runs the message's
 * callback, if present, before closing.
 */
using BribeTo.UI;
using UnityEngine;
using UnityEngine.UI;

public class CommonTipViewLogic : BCUIPage
{
    Transform node_Tip;
    Text txt_Tip;

    Button btn_Sure;
    Button btn_Cancel;
    Button node_Close;

    public CommonTipViewLogic()
        : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/UIView/CommonTipView";
    }

    public override void Awake(GameObject go)
    {
        node_Tip = transform.Find("node_Tip");
        txt_Tip = node_Tip.Find("txt_Tip").GetComponent<Text>();

        btn_Sure = node_Tip.Find("btn_Sure").GetComponent<Button>();
        btn_Sure.onClick.AddListener(onSureClick);

        btn_Cancel = node_Tip.Find("btn_Cancel").GetComponent<Button>();
        btn_Cancel.onClick.AddListener(onCancelClick);

        node_Close = transform.Find("node_Close").GetComponent<Button>();
        node_Close.onClick.AddListener(onCloseClick);

        onLoadPage();
    }

    void onLoadPage()
    {
        string[] arrStr = ((Message)data).Content.Split('|');
        txt_Tip.text = arrStr[0];

        if(arrStr.Length >= 2)
        {
            if(arrStr[1] == "false")
            {
                btn_Cancel.gameObject.SetActive(false);
                RectTransform sure = btn_Sure.GetComponent<RectTransform>();
                sure.localPosition = new Vector3(0, sure.localPosition.y, sure.localPosition.z);
            }
        }
    }

    void onSureClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        ((Message)data).CallFunc?.Invoke();
        Close();
    }

    void onCancelClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        Close();
    }

    void onCloseClick()
    {
        // With fewer than three fields, or any third field other than "false", the close node
        // closes the dialog.
        string[] arrStr = ((Message)data).Content.Split('|');
        if(arrStr.Length >= 3)
        {
            if(arrStr[2] == "false")
            {
                return;
            }
        }
        Singleton<AudioManager>.Instance.PlayClickEffect();
        Close();
    }
}
