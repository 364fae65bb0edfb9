/*
 * Lets the player name a role. The input is limited as it is typed, and Sure stores the name in
 * the player cache, saves it, shows a confirmation and runs the callback from the Message passed
 * as page data before closing. Cancel and the close node both just close the page.
 */
using BribeTo.UI;
using AlmeDex.Http;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class CreateRoleViewLogic : BCUIPage
{
    Transform node_Tip;
    InputField input_Name;

    Button btn_Sure;
    Button btn_Cancel;

    CachePlayer cachePlayer;

    public CreateRoleViewLogic()
        : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg)
    {
        uiPath = "Prefabs/UIView/CreateRoleView";
    }

    Button node_Close;

    public override void Awake(GameObject go)
    {
        cachePlayer = (CachePlayer)CacheManager.Instance.GetCache("CachePlayer");
        node_Tip = transform.Find("node_Tip");
        input_Name = node_Tip.Find("input_Name").GetComponent<InputField>();

        input_Name.onValueChanged.AddListener(onValueChanged);

        btn_Sure = node_Tip.Find("btn_Sure").GetComponent<Button>();

        btn_Sure.onClick.AddListener(onSureClick);

        btn_Cancel = node_Tip.Find("btn_Cancel").GetComponent<Button>();

        btn_Cancel.onClick.AddListener(onCancelClick);

        node_Close = transform.Find("node_Close").GetComponent<Button>();
        node_Close.onClick.AddListener(onCancelClick);
    }

    /// <summary>
    /// Strips spaces and caps the name at 12 bytes in GB2312, where CJK characters take 2 bytes
    /// each; a longer paste is cut back to fit. Once the limit is reached, characterLimit is frozen
    /// at the current length.
    /// </summary>
    void onValueChanged(string input)
    {
        input = input.Replace(" ", "");
        // Drops one character at a time from the end until the GB2312 byte count is 12 or less;
        // six CJK characters fit exactly.
        while (Encoding.GetEncoding("GB2312").GetBytes(input.ToCharArray()).Length > 12)
            input = input.Substring(0, input.Length - 1);

        // At the limit, characterLimit equals the current length and blocks further typing; below
        // it, the limit returns to 12 characters.
        if(Encoding.GetEncoding("GB2312").GetBytes(input.ToCharArray()).Length >= 12)
        {
            input_Name.characterLimit = input.Length;
        }
        else
        {
            input_Name.characterLimit = 12;
        }

        input_Name.text = input;
    }

    void onSureClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        string name = input_Name.text;

        // The name is saved straight to the player cache before the confirmation message and
        // callback.
        cachePlayer.SetRolename(name);
        cachePlayer.FastPersist<MPlayer>();

        GameUtil.ShowMessage("创建角色成功", false);

        ((Message)data).CallFunc?.Invoke();

        Close();
    }

    void onCancelClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        Close();
    }

}
