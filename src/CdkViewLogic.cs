/*
 * Lets the player redeem a code. onSureClick sends the stored username, or "demo_user" when it is
 * empty, together with the code through BCCdk, and onCdkMsg handles the reply. Network or HTTP
 * errors, and replies containing "error", are shown as messages. Otherwise the code is checked
 * against the '_'-joined list of codes already used, the text after "ok_" is granted as a reward,
 * and the code is appended to that list and saved.
 */
using BribeTo.UI;
using AlmeDex.Http;
using UnityEngine;
using UnityEngine.UI;

public class CdkViewLogic : BCUIPage
{
    Transform node_Tip;
    InputField input_Name;

    Button btn_Sure;
    Button btn_Cancel;

    CachePlayer cachePlayer;

    public CdkViewLogic()
        : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg)
    {
        uiPath = "Prefabs/UIView/CdkView";
    }

    Button node_Close;

    public override void Awake(GameObject go)
    {
        cachePlayer = (CachePlayer)CacheManager.Instance.GetCache("CachePlayer");
        node_Tip = transform.Find("node_Tip");
        input_Name = node_Tip.Find("input_Name").GetComponent<InputField>();


        btn_Sure = node_Tip.Find("btn_Sure").GetComponent<Button>();

        btn_Sure.onClick.AddListener(onSureClick);

        btn_Cancel = node_Tip.Find("btn_Cancel").GetComponent<Button>();

        btn_Cancel.onClick.AddListener(onCancelClick);

        node_Close = transform.Find("node_Close").GetComponent<Button>();
        node_Close.onClick.AddListener(onCancelClick);
    }

    void onSureClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        string cdk = input_Name.text;
        if(cdk == "")
        {
            GameUtil.ShowMessage("请输入兑换码！",false);
            return;
        }

        string user = cachePlayer.GetUsername();

        if (string.IsNullOrEmpty(user))
        {
            user = "demo_user";
        }

        Singleton<BCCdk>.Instance.GetCdk(user, cdk, onCdkMsg);
    }

    void onCdkMsg(UnityEngine.Networking.UnityWebRequest request)
    {
        if (request.isHttpError || request.isNetworkError)
        {
            GameUtil.ShowMessage(request.error, false);

            return;
        }

        string msg = request.downloadHandler.text;
        msg = msg.Replace("\"", "");

        // Quotes are stripped first; for an error reply, the text after the first '_' is shown.
        if (msg.Contains("error"))
        {
            GameUtil.ShowMessage(msg.Split('_')[1], false);

            return;
        }
        
        string cdk = input_Name.text;

        string cdks = cachePlayer.GetCdk();

        
        // The used-code check runs only after the server has accepted the code, and only against
        // the locally stored list.
        if (!string.IsNullOrEmpty(cdks))
        {
            string[] arrStr = cdks.Split('_');
            
            foreach (string s in arrStr)
            {
                if (s == cdk)
                {
                    GameUtil.ShowMessage("此兑换码已经使用过啦！", false);
                    return;
                }
            }

            
        }

        string result = msg.Replace("ok_", "");

        GameUtil.GetReward(result);

        GameUtil.ShowMessage("兑换成功！获得" + GameUtil.GetDesc(result), false);

        // Codes are kept as one '_'-joined string, saved right away and followed by a currency
        // update notice.
        cdks = cdks + "_" + cdk;
        cachePlayer.SetCdk(cdks);
        cachePlayer.FastPersist<MPlayer>();
  
        Singleton<NotifacitionCenter>.Instance.PushNotification(new NotifyEvent(EventDefine.CurrencyUpdate, null));

        Close();
    }

    void onCancelClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        Close();
    }

}
