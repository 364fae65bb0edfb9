/*
 * Runs a diamond-priced material shop page that shows six offers, each bought once, and a
 * countdown to the next automatic restock. Awake wires each offer slot's button to onBuyClick with
 * its slot index. It then starts a timer that drives onUpdateTick. When the stored refresh tick
 * passes, onUpdateTick regenerates the offers, persists them and redraws through onLoadPage.
 * onLoadPage and onUpdateComp read the cached offer list, and the purchase and paid-refresh
 * handlers write back to both caches before redrawing. The timer stays alive until onBackClick
 * cancels it.
 */
using UnityEngine;
using BribeTo.UI;
using UnityEngine.UI;
using System.Collections.Generic;
using BribeTo.Timer;

public class MaterialShopViewLogic : BCUIPage
{
    /// <summary>
    /// One slot per offer; its length sets how many entries of the cached offer list are read, so
    /// that list needs at least six items.
    /// </summary>
    private Transform[] comp_Businesses = new Transform[6];
    private Transform node_Business;
    private CacheMaterialShop cacheMaterialShop;
    private CacheRefresh cacheRefresh;
    private Text txt_Time;
    private Button btn_Refresh;
    private Button btn_Help;
    private Button btn_Back;
    private List<MMaterialShop> mBusinesses;
    private DalBusiness dalBusiness;
    private DalMaterial dalMaterial;
    private Timer timer;
    public MaterialShopViewLogic() : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg)
    {
        uiPath = "Prefabs/UIView/MaterialShopView";
    }

    public override void Awake(GameObject go)
    {
        cacheMaterialShop = Singleton<CacheManager>.Instance.GetCache("CacheMaterialShop") as CacheMaterialShop;
        cacheRefresh = Singleton<CacheManager>.Instance.GetCache("CacheRefresh") as CacheRefresh;
        dalBusiness = Singleton<DataManager>.Instance.GetDal("DalBusiness") as DalBusiness;
        dalMaterial = Singleton<DataManager>.Instance.GetDal("DalMaterial") as DalMaterial;

        node_Business = transform.Find("node_Business");
        for (int i = 0; i < comp_Businesses.Length; i++)
        {
            var t = node_Business.Find("comp_Business_" + (i + 1));
            // The copy gives each lambda its own index, because the loop variable i is shared by
            // all iterations and would be past the last slot by the time any button is clicked.
            int tempIndex = i;
            t.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                onBuyClick(tempIndex);
            });
            comp_Businesses[i] = t;
        }
        txt_Time = node_Business.Find("txt_Time").GetComponent<Text>();
        btn_Refresh = node_Business.Find("btn_Refresh").GetComponent<Button>();
        btn_Refresh.onClick.AddListener(onRefreshClick);
        btn_Help = transform.Find("btn_Help").GetComponent<Button>();
        btn_Back = transform.Find("btn_Back").GetComponent<Button>();
        btn_Help.onClick.AddListener(onHelpClick);
        btn_Back.onClick.AddListener(onBackClick);
        // Called once at once so the countdown text appears before the first timer tick. It needs
        // txt_Time, assigned above, and may itself reload the page if the refresh time has already
        // passed.
        onUpdateTick();
        // The returned timer is kept so onBackClick can cancel it; otherwise ticks would keep
        // touching the closed page.
        timer = Timer.Register(1, onUpdateTick, null, true);
        onLoadPage();
    }

    private void onLoadPage()
    {
        mBusinesses = cacheMaterialShop.GetAllBusinesses();
        for (int i = 0; i < comp_Businesses.Length; i++)
        {
            var item = comp_Businesses[i];
            onUpdateComp(item, i);
        }
    }

    private void onUpdateTick()
    {
        var now = GameUtil.NowTick();
        // Seconds left until the stored refresh tick, negative once it has passed.
        var delta = (int)(cacheRefresh.GetRefreshTick() - now);
        var refreshTime = 7200;
        // A delta more than one period (plus ten seconds of slack) ahead is wrapped into a single
        // period, e.g. 10000 becomes 10000 - 1*7200 = 2800, while 7205 is left as is.
        if (delta > (refreshTime + 10))
        {
            delta = delta - (delta / refreshTime) * refreshTime;
        }
        txt_Time.text = "刷新倒计时: " + GameUtil.SecToHourStr(delta);
        // On expiry the next deadline is set one period ahead of now and persisted before the
        // offers are regenerated, so the next tick sees a positive delta and does not restock
        // again.
        if (delta <= 0)
        {
            //显示出售产品时间到了
            cacheRefresh.SetRefreshTick(now + refreshTime);
            cacheRefresh.FastPersist<MRefresh>();

            cacheMaterialShop.UpdateSixBusinesses();
            cacheMaterialShop.FastPersist<MMaterialShop>();
            onLoadPage();
        }
    }

    private void onUpdateComp(Transform comp, int index)
    {
        var txt_Name = comp.Find("txt_Name").GetComponent<Text>();
        var txt_Count = comp.Find("txt_Count").GetComponent<Text>();
        var txt_Cost = comp.Find("txt_Cost").GetComponent<Text>();
        var btn_Buy = comp.Find("btn_Buy").GetComponent<Button>();
        var img_Limit = comp.Find("img_Limit").GetComponent<Image>();
        var txt_Exp = comp.Find("txt_Exp").GetComponent<Text>();

        // Offer data is resolved in two steps: the cached offer's Id gives the business row, whose
        // MaterialId gives the material row used for name, quality and experience.
        var mBusiness = mBusinesses[index];
        var businessId = mBusiness.Id;
        var dataBusiness = dalBusiness.GetDataById(businessId);
        var materialId = dataBusiness.MaterialId;
        var dataMaterial = dalMaterial.GetDataById(materialId);

        txt_Name.text = GameUtil.TextToRichText(dataMaterial.Name, dataMaterial.Quality);
        txt_Count.text = "x" + dataBusiness.Count;
        txt_Cost.text = "钻石x" + GameUtil.NumToString(dataBusiness.Cost);
        txt_Exp.text = "经验+" + dataMaterial.Exp + "/个";
        // Only state 2 shows the buy button; any other state shows the limit image instead, and a
        // purchase sets state 1.
        if(mBusiness.State == 2)
        {
            btn_Buy.gameObject.SetActive(true);
            img_Limit.gameObject.SetActive(false);
        }
        else
        {
            btn_Buy.gameObject.SetActive(false);
            img_Limit.gameObject.SetActive(true);
        }
    }

    private void onBuyClick(int index)
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        var mBusiness = mBusinesses[index];
        var businessId = mBusiness.Id;
        var dataBusiness = dalBusiness.GetDataById(businessId);
        // Funds are checked before the confirm dialog opens; nothing is spent until the dialog
        // runs OkAction.
        if (!GameUtil.HasEnough((int)RESOURCETYPE.Diamond, dataBusiness.Cost))
        {
            GameUtil.ShowMessage("钻石数量不够啦，快去收集吧！");
            return;
        }
        System.Action OkAction = () =>
        {
            GameUtil.AddResourceCount((int)RESOURCETYPE.Diamond, -dataBusiness.Cost);
            GameUtil.AddMaterial(dataBusiness.MaterialId, dataBusiness.Count);
            //改变数据库状态
            cacheMaterialShop.SetStateById(mBusiness.Guid, 1);
            cacheMaterialShop.FastPersist<MMaterialShop>();
            mBusiness.State = 1;
            onUpdateComp(comp_Businesses[index], index);

            var materialId = dataBusiness.MaterialId;
            var dataMaterial = dalMaterial.GetDataById(materialId);
            GameUtil.ShowMessage("购买成功，获得材料" + GameUtil.TextToRichText(dataMaterial.Name, dataMaterial.Quality) + "x" + dataBusiness.Count);
            Singleton<NotifacitionCenter>.Instance.PushNotification(new NotifyEvent(EventDefine.CurrencyUpdate, null));
        };
        var msg = "确认花费钻石x" + dataBusiness.Cost + "购买升级材料吗";
        BCUIPage.ShowPage<CommonTipViewLogic>(new Message(OkAction, msg));
    }

    private void onRefreshClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        // A paid refresh costs a fixed 20 diamonds; it leaves the refresh tick untouched, so the
        // timed restock still happens on its own schedule.
        if(!GameUtil.HasEnough((int)RESOURCETYPE.Diamond, 20L))
        {
            GameUtil.ShowMessage("钻石数量不够啦，快去收集吧！");
            return;
        }
        GameUtil.AddResourceCount((int)RESOURCETYPE.Diamond, -20L);
        cacheMaterialShop.UpdateSixBusinesses();
        cacheMaterialShop.FastPersist<MMaterialShop>();
        GameUtil.ShowMessage("刷新成功！");
        onLoadPage();
        Singleton<NotifacitionCenter>.Instance.PushNotification(new NotifyEvent(EventDefine.CurrencyUpdate, null));
    }

    private void onHelpClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        var data = string.Empty;
        data += "材料经验说明:\r\n\r\n";
        data += "绿色：低中高 分别增加经验 2，4，6\r\n\r\n";
        data += "蓝色：低中高 分别增加经验 12，15，18\r\n\r\n";
        data += "紫色：低中高 分别增加经验 28，32，36\r\n\r\n";
        data += "橙色：低中高 分别增加经验 50，55，60\r\n\r\n";
        data += "红色：低中高 分别增加经验 78，84，90\r\n\r\n";
        BCUIPage.ShowPage<HelpViewLogic>(new Message(null, data));
    }

    private void onBackClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        // Cancelled before Close so the repeating timer stops calling onUpdateTick.
        timer.Cancel();
        Close();
    }
}
