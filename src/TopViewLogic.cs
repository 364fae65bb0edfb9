/*
 * Runs the top overlay page: four resource counters, floating messages, a waiting overlay and a
 * toggle for the resource bar. Awake subscribes to CurrencyUpdate, so each pushed notification
 * makes onLoadPage re-read CacheResource and redraw all four counters.
 */
using UnityEngine;
using UnityEngine.UI;
using BribeTo.UI;
using DG.Tweening;


public class TopViewLogic : BCUIPage
{
    private Transform node_Resource;
    private Text txt_Person;
    private Text txt_Gear;
    private Text txt_Gold;
    private Text txt_Diamond;
    private GameObject node_Msg;
    private Transform node_Waiting;
    private CacheResource cacheResource;

    /// <summary>
    /// Built as a pop-up page without a background collider.
    /// </summary>
    public TopViewLogic() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/UIView/TopView";
    }

    public override void Awake(GameObject go)
    {
        cacheResource = Singleton<CacheManager>.Instance.GetCache("CacheResource") as CacheResource;
        node_Msg = transform.Find("node_Msg").gameObject;
        node_Waiting = transform.Find("node_Waiting");
        node_Resource = transform.Find("node_Resource");
        txt_Person = node_Resource.Find("node_Person/txt_Person").GetComponent<Text>();
        txt_Gear= node_Resource.Find("node_Gear/txt_Gear").GetComponent<Text>();
        txt_Gold = node_Resource.Find("node_Gold/txt_Gold").GetComponent<Text>();
        txt_Diamond = node_Resource.Find("node_Diamond/txt_Diamond").GetComponent<Text>();
        // Routes every CurrencyUpdate notification to onLoadPage; the listener is added once here.
        Singleton<NotifacitionCenter>.Instance.AddListener(EventDefine.CurrencyUpdate, onUpdateCurrency);
        onLoadPage();
    }
    private void onUpdateCurrency(object o)
    {
        onLoadPage();
    }
    private void onLoadPage()
    {
        // Each count is read by resource type and formatted with GameUtil.NumToString before
        // display.
        long person = cacheResource.GetResourceCount((int)RESOURCETYPE.Person);
        txt_Person.text = GameUtil.NumToString(person);
        long gear = cacheResource.GetResourceCount((int)RESOURCETYPE.Gear);
        txt_Gear.text = GameUtil.NumToString(gear);
        long gold = cacheResource.GetResourceCount((int)RESOURCETYPE.Gold);
        txt_Gold.text = GameUtil.NumToString(gold);
        long diamond = cacheResource.GetResourceCount((int)RESOURCETYPE.Diamond);
        txt_Diamond.text = GameUtil.NumToString(diamond);
    }
    /// <summary>
    /// Null or empty text is ignored. Each message is a new clone under node_Msg, placed at the
    /// local origin, rising 100 units in 1.5 seconds and destroyed after 1.7, so the tween ends
    /// first and several messages can overlap.
    /// </summary>
    public void ShowMsg(string msg,bool isWarning=false)
    {
        if (string.IsNullOrEmpty(msg))
        {
            return;
        }
        GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/Node/node_Msg") as GameObject, new Vector3(0f, 0f, 0f), Quaternion.identity, node_Msg.transform);
        Text txtMsg= go.transform.Find("txt_Msg").GetComponent<Text>();
        txtMsg.text = msg;
        // Warnings are wrapped in a rich-text color tag using ConstDefine.COLOR_RED.
        if (isWarning) {
            txtMsg.text = "<color="+ConstDefine.COLOR_RED+">"+msg+ "</color>";
        }
        go.transform.localPosition= new Vector3(0f, 0f, 0f);
        Sequence s = DOTween.Sequence();
        Transform t = go.transform;
        Vector3 from = t.position;
        s.Append(t.DOMoveY(from.y + 100, 1.5f));
        GameObject.Destroy(go, 1.7f);
    }
    /// <summary>
    /// The overlay stays visible with this text until HideWaiting is called.
    /// </summary>
    public void ShowWaiting(string txt)
    {
        node_Waiting.gameObject.SetActive(true);
        node_Waiting.GetComponentInChildren<Text>().text = txt;
    }
    public void HideWaiting()
    {
        node_Waiting.gameObject.SetActive(false);
    }
    /// <summary>
    /// Toggles only the resource bar; messages and the waiting overlay are unaffected.
    /// </summary>
    public void ShowTop(bool isShow)
    {
        node_Resource.gameObject.SetActive(isShow);
    }
}
