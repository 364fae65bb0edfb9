/*
 * Runs the shop page: three daily rewarded-ad offers, stored as CacheShop slots 1, 2 and 3, each
 * with a remaining count and a countdown, plus a scrolling-text barrage effect. onLoadPage fills
 * the slots and registers a repeating timer whose callback onUpdateTime refreshes the slot 1 and 2
 * countdowns and then drives the barrage through update. A click checks the remaining count and
 * shows a rewarded ad. A finished ad consumes the slot, persists CacheShop, redraws that node and
 * restarts the barrage by zeroing totalTimer. Close cancels the timer.
 */
using UnityEngine;
using UnityEngine.UI;
using BribeTo.UI;
using BribeTo.Timer;
using DG.Tweening;
using UnityEngine.Advertisements;
using System.Collections.Generic;

public class ShopViewLogic : BCUIPage
{
    private Transform node_Eat;
    private Transform node_Buy;
    private Transform node_Get; 
    private Text txt_EatTime;
    private Text txt_BuyTime;
    private CacheShop cacheShop;
    /// <summary>
    /// totalTimer and maxTimer form the barrage budget: each spawn adds 0.5 and spawning stops at
    /// 15, so a burst from 0 yields 30 texts. Starting at 15 means no barrage appears until an ad
    /// finishes.
    /// </summary>
    private float totalTimer = 15;
    private float maxTimer = 15;
    private BribeTo.Timer.Timer timer;
    /// <summary>
    /// Compared with the difference of two GameUtil.NowTick values in onUpdateTime to throttle the
    /// countdown label refresh.
    /// </summary>
    private float updateInterval = 1f;

    /// <summary>
    /// Local y positions of the 11 barrage rows; update picks one at random for the next spawn.
    /// </summary>
    private int[] barragesRowPos = new int[] { -129, -109, -89, -69, -49, -29, -9, 19,39,59,79 };
    private GameObject prefabBarrage;
    private GameObject barrageParent;
    private GameObject txtBarrages;
    /// <summary>
    /// Spawned barrages in creation order; only the head is ever checked for removal.
    /// </summary>
    Queue<GameObject> barrageQueue = new Queue<GameObject>();
    /// <summary>
    /// Counts down with Time.deltaTime; a barrage spawns when it reaches zero, and it is then reset
    /// to 0.5 seconds.
    /// </summary>
    private float productionTimer;    
    private string[] DanMuStrings = new string[] { "恰饭啦，恰饭啦，恰饭啦" };
    int rowChangeIdx;
    int rowChangeMiddle;
    private Vector3 barragePos;
    private Quaternion barrageRot;
    private string barrageContent;
    /// <summary>
    /// Tick of the last countdown refresh; it starts at 0, so the first call refreshes whenever
    /// NowTick is at least updateInterval.
    /// </summary>
    private long tick;
    public ShopViewLogic() : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg)
    {
        uiPath = "Prefabs/UIView/ShopView";  
    }

    public override void Awake(GameObject go)
    { 
        cacheShop = Singleton<CacheManager>.Instance.GetCache("CacheShop") as CacheShop;
        node_Eat = transform.Find("node_Eat");
        node_Buy = transform.Find("node_Buy");
        node_Get = transform.Find("node_Get");  
        txt_EatTime = node_Eat.Find("txt_Time").GetComponent<Text>();
        txt_BuyTime = node_Buy.Find("txt_Time").GetComponent<Text>();
        node_Eat.GetComponentInChildren<Button>().onClick.AddListener(onEatClick);
        node_Buy.GetComponentInChildren<Button>().onClick.AddListener(onBuyClick);
        node_Get.GetComponentInChildren<Button>().onClick.AddListener(onGetClick); 
        // The first row, -129, is the start row. barragePos and barrageRot are only the
        // Instantiate arguments, since createDanMuEntity then sets local position and rotation
        // itself.
        rowChangeIdx = barragesRowPos[0];
        barragePos = new Vector3(96f, rowChangeIdx, 0f);
        barrageRot.eulerAngles = new Vector3(0, 0, 0);
        productionTimer = 0.5f;
        // Loaded once here and cloned for every spawn.
        prefabBarrage = Resources.Load<GameObject>("Prefabs/Txt/txt_Barrage");
        barrageParent = transform.Find("node_Barrage").gameObject;
         
        onLoadPage();
    }
    private void onLoadPage()
    {
        updateNode(node_Eat,1);
        updateNode(node_Buy,2);   
        updateNode(node_Get,3);
        // Called directly once so the countdown labels are filled before the first timer callback.
        onUpdateTime(0);
        // The returned timer is kept in a field so Close can cancel it.
        timer=Timer.Register(1f,null, onUpdateTime,true, false, null);
    }
    /// <summary>
    /// Reads slot index from CacheShop and writes its remaining count and countdown. A count of
    /// zero or less disables the ad button, and nothing in this page enables it again. Slot 3 has
    /// no countdown, so its time text is cleared after being set.
    /// </summary>
    private void updateNode(Transform node,int index)
    {
        Text txtTimes = node.Find("txt_Times").GetComponent<Text>();
        Text txtTime = node.Find("txt_Time").GetComponent<Text>();
        Button btnAds = node.Find("btn_Ads").GetComponent<Button>();
        MShop mShop= cacheShop.GetShopData(index);
        txtTimes.text = "今日剩余次数:" + mShop.Count;
        txtTime.text = "倒计时:"+ GameUtil.SecToHourStr(mShop.Time, false);
        txtTime.gameObject.SetActive(true);
        if (mShop.Count <= 0)
        {
            btnAds.interactable = false;
        }
        if (index == 3)
        {
            txtTime.text = "";
        }
    }
    /// <summary>
    /// Cancels the timer after the base close so onUpdateTime stops updating this page's labels.
    /// </summary>
    public override void Close()
    {
        base.Close();
        timer.Cancel();
    }
    /// <summary>
    /// Refreshes the slot 1 and 2 end countdowns at most once per updateInterval of NowTick units,
    /// and hides both labels once both times are zero or less. The barrage update still runs on
    /// every call.
    /// </summary>
    private void onUpdateTime(float dt)
    {
        long now = GameUtil.NowTick();
        if(now-tick>= updateInterval)
        {
            int eatTime = cacheShop.GetShopData(1).Time;
            txt_EatTime.text = "结束倒计时:" + GameUtil.SecToHourStr(eatTime, false);
            int buyTime = cacheShop.GetShopData(2).Time;
            txt_BuyTime.text = "结束倒计时:" + GameUtil.SecToHourStr(buyTime, false);
            tick = now;
            if(eatTime<=0 && buyTime <= 0)
            {
                txt_EatTime.gameObject.SetActive(false);
                txt_BuyTime.gameObject.SetActive(false);
            }
        }
        update( dt);
    }
    /// <summary>
    /// A count of zero or less shows a message and skips the ad; otherwise the result arrives in
    /// eatAdsPlayComplete.
    /// </summary>
    private void onEatClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        if (cacheShop.GetShopData(1).Count <= 0)
        {
            GameUtil.ShowMessage("次数不足", false);
            return;
        }
        BCEngine.ShowRewardedAd(eatAdsPlayComplete);
    }
    /// <summary>
    /// Only a finished ad grants the reward: slot 1 is consumed through SetEatData(1), persisted
    /// and redrawn, and totalTimer goes to 0 to start a new 30-text burst. Skipped ads change
    /// nothing; failed ads show a retry message.
    /// </summary>
    private void eatAdsPlayComplete(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                cacheShop.SetEatData(1);
                cacheShop.FastPersist<MShop>();
                updateNode(node_Eat, 1);
                totalTimer = 0;
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                GameUtil.ShowMessage("当前暂无广告，请稍后重试", false);
                break;
        }
    }

    private void onBuyClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        if (cacheShop.GetShopData(2).Count <= 0)
        {
            GameUtil.ShowMessage("次数不足", false);
            return;
        }
        BCEngine.ShowRewardedAd(buyAdsPlayComplete);
    }
    /// <summary>
    /// Same flow as eatAdsPlayComplete for slot 2, which is also consumed through SetEatData, here
    /// with index 2.
    /// </summary>
    private void buyAdsPlayComplete(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                cacheShop.SetEatData(2);
                cacheShop.FastPersist<MShop>();
                updateNode(node_Buy, 2);
                totalTimer = 0;
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                GameUtil.ShowMessage("当前暂无广告，请稍后重试", false);
                break;
        }
    }
    private void onGetClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        if (cacheShop.GetShopData(3).Count <= 0)
        {
            GameUtil.ShowMessage("次数不足", false);
            return;
        }
        BCEngine.ShowRewardedAd(getAdsPlayComplete);
    }
    /// <summary>
    /// A finished ad consumes slot 3 and adds 500 diamonds. The CurrencyUpdate notification makes
    /// listeners such as TopViewLogic re-read and redraw their counters.
    /// </summary>
    private void getAdsPlayComplete(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                cacheShop.SetEatData(3);
                cacheShop.FastPersist<MShop>();
                updateNode(node_Get, 3);
                GameUtil.AddResourceCount((int)RESOURCETYPE.Diamond, 500L);
                Singleton<NotifacitionCenter>.Instance.PushNotification(new NotifyEvent(EventDefine.CurrencyUpdate, null));
                GameUtil.ShowMessage("获得钻石x500", false);
                totalTimer = 0;
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                GameUtil.ShowMessage("当前暂无广告，请稍后重试", false);
                break;
        }
    }
    /// <summary>
    /// Returns as soon as the burst budget is spent, which also skips the queue cleanup below until
    /// a new burst starts.
    /// </summary>
    private void update(float dt)
    {
        if (totalTimer >= maxTimer)
        {
            return;
        }
        // Uses Unity's frame delta, not the dt argument, to pace spawns.
        productionTimer -= Time.deltaTime;
        if (productionTimer <= 0)
        {
            totalTimer = totalTimer + 0.5f;
            int idx = UnityEngine.Random.Range(0, DanMuStrings.Length);
            barrageContent = DanMuStrings[idx];


            createDanMuEntity();
            productionTimer = 0.5f;
        }

        // The row is picked after any spawn, so each new barrage uses the row chosen on the
        // previous call.
        rowChangeMiddle = UnityEngine.Random.Range(0, barragesRowPos.Length);
        rowChangeIdx = barragesRowPos[rowChangeMiddle];

        // Only the queue head is checked, and at most one barrage is removed per call, once it has
        // passed local x -999 on its way to -1200. A destroyed head makes the method return early.
        if (barrageQueue.Count > 0)
        {
            GameObject obj = barrageQueue.Peek();
            if (obj == null)
            {
                return;
            }
            if (obj.transform.localPosition.x < -999)
            {
                barrageQueue.Dequeue();
                GameObject.Destroy(obj);
                Debug.Log("save==="+barrageQueue.Count);
            }
        }

    }

    /// <summary>
    /// Clones the prefab under node_Barrage at local x 580 on the current row and sets its text. It
    /// then tweens the clone to local x -1200 over a random whole number of seconds from 15 to 39
    /// and enqueues it for cleanup.
    /// </summary>
    void createDanMuEntity()
    {
         
        txtBarrages = GameObject.Instantiate(prefabBarrage, barragePos, barrageRot);
        if (txtBarrages != null)
        {

            txtBarrages.transform.SetParent(barrageParent.transform);
            txtBarrages.transform.localScale = new Vector3(1f, 1f, 1f);
            barrageRot.eulerAngles = new Vector3(0, 0, 0);
            txtBarrages.transform.localRotation = barrageRot;
            txtBarrages.transform.localPosition = new Vector3(580f, rowChangeIdx, 0f);
            txtBarrages.transform.GetComponent<Text>().text =barrageContent;
            // The move tween starts only when the clone had no DOTweenAnimation component, and one
            // is added first.
            if (txtBarrages.GetComponent<DOTweenAnimation>() == null)
            {
                txtBarrages.AddComponent<DOTweenAnimation>();
                txtBarrages.transform.DOLocalMoveX(-1200, UnityEngine.Random.Range(15, 40));
            }
              barrageQueue.Enqueue(txtBarrages);
        }
    }
}
