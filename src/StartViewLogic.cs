/*
 * Runs the start page: animates the title, start button and gears, and ensures a player id exists.
 * It starts asynchronous requests for the username and the server time, and applies a once-per-day
 * reset of shop counts, business index and point counts. loginState holds the time-check result
 * and is read when the start button is clicked. The game page opens only if no failure state is
 * set and the package check passes.
 */
using UnityEngine;
using UnityEngine.UI;
using BribeTo.UI;
using AlmeDex.Http;
using UnityEngine.Networking;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;


public class StartViewLogic : BCUIPage
{
    private Button node_Start;
    private Button btn_Notice;
    private Image img_GameName;
    private Text txt_GameVersion;
    private CacheShop cacheShop;
    private CachePlayer cachePlayer;
    private CacheSet cacheSet;
    private CacheBusiness cacheBusiness;
    private CachePoint cachePoint;
    /// <summary>
    /// -1 means no known problem, 1 a failed time request and 2 a local clock too far from server
    /// time. It stays -1 until onCheckTimeStamp runs, so a click before that is not blocked.
    /// </summary>
    private ObscuredInt loginState= -1;
    public StartViewLogic() : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
    {
        uiPath = "Prefabs/UIView/StartView"; 
    }

    public override void Awake(GameObject go)
    {
        cacheShop = Singleton<CacheManager>.Instance.GetCache("CacheShop") as CacheShop;
        cachePlayer = Singleton<CacheManager>.Instance.GetCache("CachePlayer") as CachePlayer;
        cacheSet = Singleton<CacheManager>.Instance.GetCache("CacheSet") as CacheSet;
        cacheBusiness = Singleton<CacheManager>.Instance.GetCache("CacheBusiness") as CacheBusiness;
        cachePoint = Singleton<CacheManager>.Instance.GetCache("CachePoint") as CachePoint;
        node_Start = transform.Find("node_Start").GetComponent<Button>();
        btn_Notice= transform.Find("btn_Notice").GetComponent<Button>();
        img_GameName = transform.Find("img_GameName").GetComponent<Image>();
        txt_GameVersion = transform.Find("txt_GameVersion").GetComponent<Text>();
        node_Start.onClick.AddListener(onNodeTouchClick);
        btn_Notice.onClick.AddListener(onNoticeClick);
         
        onLoadPage();
    }
    private void onLoadPage()
    {
        // Passes false to GameUtil.ShowTop while this page is shown; onNodeTouchClick passes true
        // when leaving.
        GameUtil.ShowTop(false);
        gameNameAct();
        nodeStartAct();
        gearsAct();
        txt_GameVersion.text = "版本号: 1.0.27";
        // The id falls back from the stored guid to the device id, then to a generated guid. It is
        // persisted once so later launches reuse it.
        string guid = cachePlayer.GetPlayerGuid();
        if (string.IsNullOrEmpty(guid))
        {
            guid = BCEngine.GetDeviceId();
            if (string.IsNullOrEmpty(guid))
            {
                guid = BCEngine.GetGuid();
            }
            cachePlayer.SetPlayerGuid(guid);
            cachePlayer.FastPersist<MPlayer>();
        }
        // Both requests answer through callbacks, so onLogin and onCheckTimeStamp can run after
        // the rest of this method has finished.
        Singleton<BCAccount>.Instance.GetUsername(guid,onLogin);
        Singleton<BCTime>.Instance.GetTimetamp(onCheckTimeStamp);
        if (!cacheSet.GetVoiceOpen())
        {
            Singleton<AudioManager>.Instance.CloseEffect();
        }
        // The daily reset runs synchronously, before the cache manager is cleared.
        onCheckLogin();
        Singleton<CacheManager>.Instance.Clear();
    }
    /// <summary>
    /// A network or HTTP error sets state 1, except for the exact error text checked below, which
    /// keeps -1. On success the 13 characters after the "t":" key are parsed as server time. A
    /// difference of 300000 or more from GameUtil.GetTick sets 2; anything else, including a body
    /// without the key, sets -1.
    /// </summary>
    private void onCheckTimeStamp(UnityWebRequest request)
    {
        if (request.isHttpError || request.isNetworkError)
        {
            Debug.Log(request.error);
            loginState = 1;
            if (request.error == "Unkown Error") {
                loginState = -1;
            }
            return;
        }
        string ret=request.downloadHandler.text;
        string key = "\"t\":\"";
        if (ret.IndexOf(key) != -1) {
            // The key is 5 characters long, hence the offset of 5 to reach the first digit.
            long serverTime =long.Parse(ret.Substring(ret.IndexOf(key) + 5, 13));
            long nowTime = GameUtil.GetTick();
            if(Mathf.Abs(serverTime - nowTime) >= 300000)
            {
                loginState = 2;
                return;
            }
        }
        loginState = -1;
    }
    /// <summary>
    /// Stores the response, with quotes removed, only when no username is saved yet. Errors are
    /// logged and leave the stored name unchanged.
    /// </summary>
    private void onLogin(UnityWebRequest request)
    {
        if (request.isHttpError || request.isNetworkError)
        {
            Debug.Log(request.error);
            return;
        }
        string username=request.downloadHandler.text;
        if (string.IsNullOrEmpty(cachePlayer.GetUsername()))
        {
            username = username.Replace("\"", "");
            cachePlayer.SetUsername(username);
            cachePlayer.FastPersist<MPlayer>();
        }
    }
    /// <summary>
    /// Compares the stored date string with today's, built as year-month-day without zero padding.
    /// On a change it calls ResetTimes for shop slots 1 to 3, sets a business index from
    /// GameUtil.RandomNumber with bounds 8 and 21, resets point counts and saves today's date,
    /// persisting each cache.
    /// </summary>
    private void onCheckLogin()
    {
        string lastDate = cachePlayer.GetDate();
        System.DateTime now = System.DateTime.Today;
        string nowDate = now.Year+"-"+now.Month+"-"+now.Day;

        if (lastDate != nowDate)
        {
            //reset cacheshop date
            cacheShop.ResetTimes(1);
            cacheShop.ResetTimes(2);
            cacheShop.ResetTimes(3);            
            cacheShop.FastPersist<MShop>();

            //reset cacheBusiness
            int index = GameUtil.RandomNumber(8, 21);
            cacheBusiness.SetIndex(index);
            cacheBusiness.FastPersist<MBusiness>();

            //reset cachepoint
            cachePoint.ResetTimes();
            cachePoint.FastPersist<MPoint>();

            cachePlayer.SetDate(nowDate);
            cachePlayer.FastPersist<MPlayer>();
        }
    }
    /// <summary>
    /// Moves the title down 15 units over 2 seconds and back, looping forever.
    /// </summary>
    private void gameNameAct()
    {
        Sequence s = DOTween.Sequence();
        Transform t = img_GameName.transform;
        Vector3 from = t.position;
        s.Append(t.DOMoveY(from.y - 15, 2f));
        s.Append(t.DOMoveY(from.y, 2f));
        s.SetLoops(-1);
    }
    /// <summary>
    /// Shrinks the start button to 0.9 over 2 seconds and back to 1, looping forever.
    /// </summary>
    private void nodeStartAct()
    {
        Sequence s = DOTween.Sequence();
        s.Append(node_Start.transform.DOScale(0.9f, 2f));
        s.Append(node_Start.transform.DOScale(1f, 2f));
        s.SetLoops(-1);
    }
    private void gearsAct()
    {
        // Gear 1 turns a full circle every 2 seconds, gear 2 the other way every 5 and gear 3
        // every 3. Linear ease with FastBeyond360 keeps each spin steady across loops.
        gearAct(1, 360f, 2f);
        gearAct(2, -360f, 5f);
        gearAct(3, 360f, 3f);
    }
    private void gearAct(int index,float angle,float time)
    {
        Transform tGear= transform.Find("img_gear_" + index);
        Sequence s = DOTween.Sequence();
        s.Append(tGear.DORotate(new Vector3(0f, 0f, angle), time, RotateMode.FastBeyond360).SetEase(Ease.Linear));
        s.SetLoops(-1);
    }
    /// <summary>
    /// Checks run in order: failed time request, clock mismatch, then the package check. The first
    /// failure shows a message and keeps this page. Passing all three opens the game page, shows
    /// the resource bar and hides this page.
    /// </summary>
    private void onNodeTouchClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        if (loginState == 1)
        {
            GameUtil.ShowMessage("获取数据失败，请联网重试！", false);
            return;
        }
        if (loginState == 2)
        {
            GameUtil.ShowMessage("本地时间异常，请重启游戏！", false);
            return;
        }
        if (BCEngine.CheckPkgIsCorrect()==false)
        {
            GameUtil.ShowMessage("游戏包验证失败，请重新下载！", false);
            return;
        }
        ShowPage<GameViewLogic>();
        GameUtil.ShowTop(true);
        Hide();
    }
    private void onNoticeClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        ShowPage<NoticeViewLogic>();
    }
}
