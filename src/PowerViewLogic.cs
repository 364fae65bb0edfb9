/*
 * Lists power entries in a grid. onLoadPage pairs the player's MPower records from CachePower with
 * DataPower definitions from DalPower by list index, builds one comp_Power per shown entry named
 * "comp_Power_" plus the index, and totals the gold output. Clicking an entry opens
 * BattleViewLogic with its Id, first asking through a tip page when gears are short. BattleWin
 * refreshes the won entry and shows the next one, and ShopBuffOver hides the double marker and
 * recomputes output. Both listeners are added in Awake and removed in onBackClick before Close.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BribeTo.UI;

public class PowerViewLogic : BCUIPage
{
    /// <summary>
    /// Definition rows from DalPower, replaced in onLoadPage. Index i here is read alongside index
    /// i in mPowers.
    /// </summary>
    private List<DataPower> powers = new List<DataPower>();

    private Text txt_Output;
    private Text txt_Double;
    private Transform node_Power;
    private Transform node_Grid;
    private Button btn_Help;
    private Button btn_Back;

    private CachePower cachePower;
    private CacheResource cacheResource;
    private CacheShop cacheShop;
    /// <summary>
    /// Player power records. State -1 shows as locked and blocks clicks, POWERSTATE.INUSE counts
    /// toward output and blocks clicks, and 0 shows the gear comparison.
    /// </summary>
    private List<MPower> mPowers;

    private DalPower dalPower;

    public PowerViewLogic() : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg)
    {
        uiPath = "Prefabs/UIView/PowerView";
    }

    public override void Awake(GameObject go)
    {
        cachePower = (CachePower)Singleton<CacheManager>.Instance.GetCache("CachePower");
        cacheResource = (CacheResource)Singleton<CacheManager>.Instance.GetCache("CacheResource");
        cacheShop = (CacheShop)Singleton<CacheManager>.Instance.GetCache("CacheShop");

        dalPower = (DalPower)Singleton<DataManager>.Instance.GetDal("DalPower");

        txt_Output = transform.Find("txt_Output").GetComponent<Text>();
        txt_Double = transform.Find("txt_Double").GetComponent<Text>();
        node_Power = transform.Find("node_Power");
        node_Grid= node_Power.Find("node_Grid");
        btn_Help = transform.Find("btn_Help").GetComponent<Button>();
        btn_Back = transform.Find("btn_Back").GetComponent<Button>();
        btn_Help.onClick.AddListener(onHelpClick);
        btn_Back.onClick.AddListener(onBackClick);

        // Listeners are added each time a page instance wakes and removed when it closes.
        Singleton<NotifacitionCenter>.Instance.AddListener(EventDefine.BattleWin, onBattleWin);
        Singleton<NotifacitionCenter>.Instance.AddListener(EventDefine.ShopBuffOver, onShopBuffOver);

        onLoadPage();
    }

    private void onLoadPage()
    {
        mPowers = cachePower.GetAllPowers();
        powers = dalPower.GetDatas();

        int disCount = mPowers.Count;
        for (int i = 0; i < disCount; i++)
        {
            // The loop stops once a record's Id passes the last definition's Id, so records with
            // no definition get no component.
            if (mPowers[i].Id > powers[powers.Count-1].Id)
                break;

            // At most 100 components are built. With 250 records only indices 150 to 249 are
            // created, and with 100 or fewer all are. Names keep the real index so onBattleWin can
            // find them.
            if (disCount <= 100 || i >= disCount - 100)
            {
                Transform comp = GameUtil.CreateComp("comp_Power", node_Grid, Vector3.zero).transform;
                comp.name = "comp_Power_" + i;
                updateComp(comp, i);
                // The copy gives each click delegate its own index. Capturing i would share one
                // variable across all iterations.
                int index = i;
                comp.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    onCompClick(index);
                });
            }
        }
        updateGoldOutput();
        // With 15 or fewer records the grid keeps its prefab position.
        if (mPowers.Count <= 15)
            return;

        RectTransform rect = node_Grid.GetComponent<RectTransform>();
        Vector3 pos = rect.localPosition;
        // Integer division happens before the multiply: 20 records give 20 / 3 = 6, and 6 * 200
        // sets the grid's local y to 1200.
        float height = mPowers.Count / 3 * 200;
        rect.localPosition = new Vector3(pos.x, height, pos.z);
    }

    /// <summary>
    /// The event handlers pass true, so the total is computed from the cache's current records
    /// rather than the list read at load.
    /// </summary>
    private void updateGoldOutput(bool needRefresh = false)
    {
        if (needRefresh)
            mPowers = cachePower.GetAllPowers();

        int outputGoldCount = 0;
        for (int i = 0; i < mPowers.Count; i++)
        {
            if (mPowers[i].State == (int)POWERSTATE.INUSE)
            {
                // The second '_' part of Occupy is parsed as gold per second, so an Occupy of
                // "a_30" adds 30 for each INUSE record.
                int goldNum = int.Parse(dalPower.GetDataById(mPowers[i].Id).Occupy.Split('_')[1]);
                outputGoldCount += goldNum;
            }
        }
        // While the FirepowerDaily shop entry's Time is above zero, a total of 45 becomes 90 and
        // txt_Double is shown. Only onShopBuffOver hides it again.
        if (cacheShop.GetShopData((int)ShopType.FirepowerDaily).Time > 0)
        {
            outputGoldCount *= 2;
            txt_Double.gameObject.SetActive(true);
        }
        txt_Output.text = "当前产出:" + GameUtil.NumToString(outputGoldCount) + "金币/秒";
    }

    private void updateComp(Transform comp, int index)
    {
        Image img_Prog = comp.Find("prog_Value").GetComponent<Image>();
        Text txt_Name = comp.Find("txt_Name").GetComponent<Text>();
        Text txt_Tip = comp.Find("txt_Tip").GetComponent<Text>();
        MPower mPower = mPowers[index];
        // A component whose index is past the definition list keeps its prefab texts.
        if (index > powers.Count - 1)
        {
            return;
        }
        DataPower data = powers[index];
        txt_Name.text = data.Name;
        // A locked record shows red text and an empty progress bar.
        if (mPower.State == -1)
        {
            txt_Tip.text = GameUtil.TextToRichText("未解锁", ConstDefine.COLOR_RED);
            img_Prog.fillAmount = 0;
            return;
        }

        if (mPower.State == 0)
        {
            // Owned gears are compared with the definition's Count, shown as owned "vs" required.
            // For example, 800 vs 1000 turns red, and 1000 vs 1000 turns green. The progress bar
            // is left as it is.
            long ownNum = cacheResource.GetResourceCount((int)RESOURCETYPE.Gear);
            string str = GameUtil.NumToString(ownNum) + "vs" + GameUtil.NumToString(long.Parse(data.Count));
            if (ownNum < long.Parse(data.Count))
            {
                str = GameUtil.TextToRichText(str, ConstDefine.COLOR_RED);
            }
            else
            {
                str = GameUtil.TextToRichText(str, ConstDefine.COLOR_GREEN);
            }
            txt_Tip.text = str;
        }
        else
        {
            // Any state other than -1 or 0 shows the gold rate and a full bar.
            txt_Tip.text = "+" + data.Occupy.Split('_')[1] + "金/秒";
            img_Prog.fillAmount = 1;
        }
    }

    private void onCompClick(int index)
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        MPower mPower = mPowers[index];
        if (mPower.State == -1)
        {
            GameUtil.ShowMessage("当前电机尚未解锁");
            return;
        }
        if (mPower.State == (int)POWERSTATE.INUSE)
        {
            GameUtil.ShowMessage("当前电机已通关");
            return;
        }
        long ownNum = cacheResource.GetResourceCount((int)RESOURCETYPE.Gear);
        DataPower data = powers[index];
        // Being short on gears does not block entry. The tip page gets a callback that calls
        // onSureEnter with the same index.
        if (ownNum < long.Parse(data.Count))
        {
            System.Action callback = delegate ()
            {
                onSureEnter(index);
            };
            string str = "当前齿轮数量小于敌方数量\r\n\r\n是否确定进入?";
            ShowPage<CommonTipViewLogic>(new Message(callback, str));
            return;
        }
        ShowPage<BattleViewLogic>(data.Id);
    }

    private void onSureEnter(int index)
    {
        ShowPage<BattleViewLogic>(powers[index].Id);
    }

    #region 通知事件
    private void onBattleWin(object o) //战斗胜利
    {
        // Sender carries the won entry's Id, and its component sits at index Id - 1. So Id 5
        // refreshes comp_Power_4 and then treats comp_Power_5 as the next entry.
        int powerId = (int)(o as NotifyEvent).Sender;
        updateGoldOutput(true);
        Transform trans = node_Grid.Find("comp_Power_" + (powerId - 1));
        updateComp(trans, powerId - 1);
        // There is no next entry once the won Id reaches the last definition's Id.
        if (powerId >= powers[powers.Count - 1].Id)
            return;

        Transform next = node_Grid.Find("comp_Power_" + powerId);
        // The next component is created if missing, with the same naming and click binding as
        // onLoadPage.
        if (next == null)
        {
            next = GameUtil.CreateComp("comp_Power", node_Grid, Vector3.zero).transform;
            next.name = "comp_Power_" + powerId;
            int index = powerId;
            next.GetComponent<Button>().onClick.AddListener(delegate ()
            {
                onCompClick(index);
            });
        }
        updateComp(next, powerId);
    }

    private void onShopBuffOver(object o)
    {
        // updateGoldOutput only ever shows txt_Double, so it is hidden here before the total is
        // recomputed.
        txt_Double.gameObject.SetActive(false);
        updateGoldOutput(true);
    }

    #endregion

    private void onHelpClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        string str = string.Empty;
        str += "交易所说明:\r\n\r\n";
        str += "每两小时刷新一次，不在线也算。\r\n";
        str += "每次刷新都会随机不同价格的材料。\r\n";
        str += "概率公示:\r\n\r\n";
        str += "有20%几率很赚\r\n";
        str += "有50%几率一般\r\n";
        str += "有30%几率小亏\r\n";
        ShowPage<HelpViewLogic>(new Message(null, str));
    }

    private void onBackClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        // The listeners are removed before Close so this instance's handlers stop receiving
        // events.
        Singleton<NotifacitionCenter>.Instance.RemoveListener(EventDefine.BattleWin, onBattleWin);
        Singleton<NotifacitionCenter>.Instance.RemoveListener(EventDefine.ShopBuffOver, onShopBuffOver);
        Close();
    }
}
