/*
 * Runs the settings page: three on/off switches (recruit, upgrade, voice), an account label, and
 * buttons that open a code-entry page or an external link. Awake resolves the shared CacheSet and
 * CachePlayer and wires every button before onLoadPage draws the current state. Each switch click
 * flips the stored flag, persists it through FastPersist<MSet> and calls onLoadPage again, so the
 * visible buttons are always redrawn from the cache rather than tracked locally.
 */
using UnityEngine;
using UnityEngine.UI;
using BribeTo.UI;

public class SetViewLogic : BCUIPage
{
    private Text txt_Id;
    private Transform node_Recruit;
    private Transform node_Upgrade;
    private Transform node_Voice;
    private Transform node_Cdk; 
    private Button node_QQ;
    private Text txt_Verson; 
    private CacheSet cacheSet;
    private CachePlayer cachePlayer;
    /// <summary>
    /// Passes page type, mode and a background collider to the base page; uiPath is the prefab path
    /// for this page.
    /// </summary>
    public SetViewLogic() : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg)
    {
        uiPath = "Prefabs/UIView/SetView";
    }

    public override void Awake(GameObject go)
    {
        // Both caches are fetched by string key and cast with as, so a key that returns another
        // cache type leaves the field null.
        cacheSet = Singleton<CacheManager>.Instance.GetCache("CacheSet") as CacheSet;
        cachePlayer = Singleton<CacheManager>.Instance.GetCache("CachePlayer") as CachePlayer;
        txt_Id = transform.Find("txt_Id").GetComponent<Text>();
        node_Recruit= transform.Find("node_Recruit");
            // Each switch node has a btn_Close and a btn_Open; onLoadPage shows only one of them,
            // and both listeners toggle the same flag.
            node_Recruit.Find("btn_Close").GetComponent<Button>().onClick.AddListener(onRecruitCloseClick);
            node_Recruit.Find("btn_Open").GetComponent<Button>().onClick.AddListener(onRecruitOpenClick);
        node_Upgrade = transform.Find("node_Upgrade");
            node_Upgrade.Find("btn_Close").GetComponent<Button>().onClick.AddListener(onUpgradeCloseClick);
            node_Upgrade.Find("btn_Open").GetComponent<Button>().onClick.AddListener(onUpgradeOpenClick);
        node_Voice = transform.Find("node_Voice");
            node_Voice.Find("btn_Close").GetComponent<Button>().onClick.AddListener(onVoiceCloseClick);
            node_Voice.Find("btn_Open").GetComponent<Button>().onClick.AddListener(onVoiceOpenClick);
        node_Cdk = transform.Find("node_Cdk");
            node_Cdk.Find("btn_Cdk").GetComponent<Button>().onClick.AddListener(onCdkClick);
        txt_Verson = transform.Find("txt_Verson").GetComponent<Text>();
        node_QQ = transform.Find("node_QQ").GetComponent<Button>();
        node_QQ.onClick.AddListener(onQQClick);
         
        // Runs only after every node field is assigned, because onLoadPage reads all three switch
        // nodes and txt_Id.
        onLoadPage();
    }
    private void onLoadPage()
    {
        // btn_Open is shown when the flag is true and btn_Close when it is false, so the visible
        // button reflects the current setting and clicking it flips that setting.
        bool isOpen = cacheSet.GetRecruitOpen();
        node_Recruit.Find("btn_Close").GetComponent<Button>().gameObject.SetActive(!isOpen);
        node_Recruit.Find("btn_Open").GetComponent<Button>().gameObject.SetActive(isOpen);
        isOpen = cacheSet.GetUpgradeOpen();
        node_Upgrade.Find("btn_Close").GetComponent<Button>().gameObject.SetActive(!isOpen);
        node_Upgrade.Find("btn_Open").GetComponent<Button>().gameObject.SetActive(isOpen);
        isOpen = cacheSet.GetVoiceOpen();
        node_Voice.Find("btn_Close").GetComponent<Button>().gameObject.SetActive(!isOpen); 
        node_Voice.Find("btn_Open").GetComponent<Button>().gameObject.SetActive(isOpen);
        // Quotes are removed from the stored username before display; an empty result is replaced
        // by a fixed fallback label, and the text is prefixed with a fixed label.
        string id = cachePlayer.GetUsername();
        id=id.Replace("\"", "");
        if (string.IsNullOrEmpty(id))
        {
            id = "未创建角色";
        }
        txt_Id.text = "账号: "+id;
    }
    /// <summary>
    /// Same body as onRecruitOpenClick: read the flag, store its negation, persist MSet, redraw.
    /// The outcome depends on the stored flag, not on which button was pressed.
    /// </summary>
    private void onRecruitCloseClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        bool isOpen = cacheSet.GetRecruitOpen();
        cacheSet.SetRecruitOpen(!isOpen);
        cacheSet.FastPersist<MSet>();
        onLoadPage();
    }
    private void onRecruitOpenClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        bool isOpen = cacheSet.GetRecruitOpen();
        cacheSet.SetRecruitOpen(!isOpen);
        cacheSet.FastPersist<MSet>();
        onLoadPage();
    }
    private void onUpgradeCloseClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        bool isOpen = cacheSet.GetUpgradeOpen();
        cacheSet.SetUpgradeOpen(!isOpen);
        cacheSet.FastPersist<MSet>();
        onLoadPage();
    }
    private void onUpgradeOpenClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        bool isOpen = cacheSet.GetUpgradeOpen();
        cacheSet.SetUpgradeOpen(!isOpen);
        cacheSet.FastPersist<MSet>();
        onLoadPage();
    }
    /// <summary>
    /// This button is visible only while voice is off, so after the toggle voice is on and
    /// OpenEffect re-enables effects; onVoiceOpenClick does the reverse and calls CloseEffect.
    /// </summary>
    private void onVoiceCloseClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        bool isOpen = cacheSet.GetVoiceOpen();
        cacheSet.SetVoiceOpen(!isOpen);
        cacheSet.FastPersist<MSet>();
        Singleton<AudioManager>.Instance.OpenEffect();
        onLoadPage();
    }
    private void onVoiceOpenClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        bool isOpen = cacheSet.GetVoiceOpen();
        cacheSet.SetVoiceOpen(!isOpen);
        cacheSet.FastPersist<MSet>();
        Singleton<AudioManager>.Instance.CloseEffect();
        onLoadPage();
    }
    /// <summary>
    /// Opens the code-entry page on top of this one after the click sound.
    /// </summary>
    private void onCdkClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        ShowPage<CdkViewLogic>();
    }
    /// <summary>
    /// Hands a fixed URL to the system handler; nothing is stored or played here.
    /// </summary>
    private void onQQClick()
    {
        Application.OpenURL("http://shang.qq.com/wpa/qunwpa?idkey=GROUP_KEY_PLACEHOLDER");
    }
}
