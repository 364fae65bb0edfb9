/*
 * Runs one explore area's map screen: it labels sixteen map slots as discovered or unknown, spends
 * stamina points from CachePoint to explore, and tracks found maps in CacheMap. A one-second timer
 * and the UpdatePoint notification keep the stamina label current, and the timer also adds
 * recovered points and persists them. Exploring picks a map by weighted random choice. A battle
 * map opens the battle page, while any other map is recorded, rewarded and relabelled at once.
 * Once every map in the area is found, the skip toggle and one-key button turn stamina straight
 * into gold rewards without entering maps.
 */
using BribeTo;
using BribeTo.Timer;
using BribeTo.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapViewLogic : BCUIPage
{
    private Transform node_Map;
    /// <summary>
    /// Sixteen slots; onLoadPage pairs slot i with dataMaps[i], so the area's map list is expected
    /// to hold at least sixteen entries in slot order.
    /// </summary>
    private Transform[] comp_Maps = new Transform[16];
    private List<DataMap> dataMaps = new List<DataMap>();

    private Transform node_Operation;
    private Text txt_Point;
    private Button btn_Add;
    private Text txt_Time;
    private Transform node_Explore;
    private Image img_Select;
    private Button btn_SkipBattle;
    private Button btn_Explore;
    private Transform node_OneKey;
    private Button btn_OneKey;

    private Image img_Title;
    private Button btn_Help;
    private Button btn_Back;

    private CachePoint cachePoint;
    private CacheMap cacheMap;
    private DalMap dalMap;

    private Timer timer;
    public MapViewLogic() : base
    (
        UIType.Normal,
        UIMode.DoNothing,
        UICollider.WithBg
    )
    {
        uiPath = "Prefabs/UIView/MapView";
    }

    public override void Awake(GameObject go)
    {
        cachePoint = (CachePoint)Singleton<CacheManager>.Instance.GetCache("CachePoint");
        cacheMap = (CacheMap)Singleton<CacheManager>.Instance.GetCache("CacheMap");
        dalMap = (DalMap)Singleton<DataManager>.Instance.GetDal("DalMap");

        img_Title = transform.Find("img_Title").GetComponent<Image>();
        node_Map = transform.Find("node_Map");
        node_Operation = transform.Find("node_Operation");
        txt_Point = node_Operation.Find("txt_Point").GetComponent<Text>();
        btn_Add = node_Operation.Find("btn_Add").GetComponent<Button>();
        txt_Time = node_Operation.Find("txt_Time").GetComponent<Text>();
        node_Explore = node_Operation.Find("node_Explore");
        img_Select = node_Explore.Find("img_Select").GetComponent<Image>();
        btn_SkipBattle = node_Explore.Find("btn_SkipBattle").GetComponent<Button>();
        btn_Explore = node_Explore.Find("btn_Explore").GetComponent<Button>();
        node_OneKey = node_Operation.Find("node_OneKey");
        btn_OneKey = node_OneKey.Find("btn_OneKey").GetComponent<Button>();
        btn_Help = transform.Find("btn_Help").GetComponent<Button>();
        btn_Back = transform.Find("btn_Back").GetComponent<Button>();

        btn_Add.onClick.AddListener(onAddClick);
        btn_SkipBattle.onClick.AddListener(onSkipClick);
        btn_Explore.onClick.AddListener(onExploreClick);
        btn_OneKey.onClick.AddListener(onOneKeyClick);
        btn_Help.onClick.AddListener(onHelpClick);
        btn_Back.onClick.AddListener(onBackClick);

        Singleton<NotifacitionCenter>.Instance.AddListener(EventDefine.UpdatePoint, onUpdatePoint);

        // Run once before registering so the countdown text is filled immediately instead of after
        // the first second; the timer then repeats every second until cancelled in onBackClick.
        onAddPoint();
        timer = Timer.Register(1f, onAddPoint, null, true);

        onLoadPage();
    }

    private void onLoadPage()
    {
        // data carries the explore id passed by ExploreViewLogic, 1 to 9, which also selects the
        // title sprite title_<id>.
        int exploreId = (int)data;
        dataMaps = dalMap.GetDataMapsByExploreId(exploreId);
        for (int i = 0; i < comp_Maps.Length; i++)
        {
            var temp = node_Map.Find("comp_Map_" + (i + 1));
            comp_Maps[i] = temp;

            updateComp(temp, i);
        }

        int pointCount = cachePoint.GetPointCount();
        txt_Point.text = "剩余体力: " + pointCount + "/30";

        img_Select.gameObject.SetActive(false);

        img_Title.sprite = Resources.Load<Sprite>("UI/Title/title_" + exploreId);
        img_Title.SetNativeSize();
    }

    private void updateComp(Transform comp, int index)
    {
        var data = dataMaps[index];
        var text = comp.Find("txt_Name").GetComponent<Text>();

        // A map counts as discovered when CacheMap has an entry for its id; unknown maps show a
        // placeholder name.
        if (cacheMap.GetMap(data.Id) != null)
        {
            text.text = data.Name;
        }
        else
        {
            text.text = "？？？";
        }
    }

    /// <summary>
    /// Finds the slot whose map id matches and refreshes only that label; called after a map is
    /// recorded so its name replaces the placeholder.
    /// </summary>
    public void BattleWin(int mapId)
    {
        for (int i = 0; i < comp_Maps.Length; i++)
        {
            if (dataMaps[i].Id == mapId)
            {
                updateComp(comp_Maps[i], i);
                return;
            }
        }
    }

    private void onUpdatePoint(object o)
    {
        int pointCount = cachePoint.GetPointCount();
        txt_Point.text = "剩余体力: " + pointCount + "/30";
    }

    private void onAddPoint()
    {
        long nowTick = GameUtil.NowTick();
        long pointTick = cachePoint.GetPointTick();

        // pointTick is when the next point is due; interval is the time remaining, shown as the
        // countdown and zero or negative once the due time has passed.
        int interval = (int)(pointTick - nowTick);
        txt_Time.text = GameUtil.SecToHourStr(interval, true) + "后恢复1点";

        if (interval <= 0)
        {
            // One point for reaching the due time plus one per full 10*60 past it. At interval
            // -1300, 1300/600 is 2, so 3 points are added and pointTick moves ahead by 1800,
            // leaving the next point due 500 after now. The count is capped at 30, but the tick
            // still advances by the full add.
            int add = Mathf.Abs(interval) / (10 * 60) + 1;
            int pointCount = cachePoint.GetPointCount();
            pointCount += add;
            if (pointCount >= 30)
            {
                pointCount = 30;
            }
            cachePoint.SetPointCount(pointCount);

            pointTick += add * 10 * 60;
            cachePoint.SetPointTick(pointTick);

            // Writes the MPoint data only after both the count and the due time are updated.
            cachePoint.FastPersist<MPoint>();

            onUpdatePoint(null);
        }
    }

    private void onAddClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        ShowPage<PointBuyViewLogic>();
    }

    private void onSkipClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        // Skip is available only once every map of this area is discovered; the same check is
        // repeated in onOneKeyClick.
        for (int i = 0; i < dataMaps.Count; i++)
        {
            if (cacheMap.GetMap(dataMaps[i].Id) == null)
            {
                GameUtil.ShowMessage("全部通关之后开启跳过哦！", false);
                return;
            }
        }

        // img_Select acts as the skip toggle; its visibility is what onExploreClick checks.
        bool state = img_Select.gameObject.activeSelf;
        img_Select.gameObject.SetActive(!state);
    }

    private void onExploreClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        int pointCount = cachePoint.GetPointCount();

        if (pointCount <= 0)
        {
            GameUtil.ShowMessage("体力不够啦", false);
            return;
        }

        // With skip on, one reward roll replaces visiting a map; either way exactly one point is
        // spent afterwards.
        if (img_Select.gameObject.activeSelf)
        {
            getAwardByCount(1);
        }
        else
        {
            enterMap();
        }
        cachePoint.SetPointCount(pointCount - 1);
        cachePoint.FastPersist<MPoint>();

        onUpdatePoint(null);
    }

    private void onOneKeyClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        int pointCount = cachePoint.GetPointCount();
        if (pointCount <= 0)
        {
            GameUtil.ShowMessage("体力不够啦", false);
            return;
        }

        for (int i = 0; i < dataMaps.Count; i++)
        {
            if (cacheMap.GetMap(dataMaps[i].Id) == null)
            {
                GameUtil.ShowMessage("全部通关之后开启跳过哦！", false);
                return;
            }
        }

        // All remaining points are spent at once and turned into that many reward rolls; with 5
        // points, getAwardByCount(5) draws five maps.
        cachePoint.SetPointCount(0);
        cachePoint.FastPersist<MPoint>();

        onUpdatePoint(null);

        getAwardByCount(pointCount);
    }

    private void getAwardByCount(int count)
    {
        string str = "探索成功！获得金币x";
        long totalAdd = 0;
        for (int i = 0; i < count; i++)
        {
            DataMap dataMap = getMap();

            if (dataMap != null)
            {
                // Award is a '_'-separated string whose second part is the amount added to the
                // total shown; null picks from getMap add nothing.
                string award = dataMap.Award;
                GameUtil.GetReward(award);

                string[] strs = award.Split('_');
                totalAdd += long.Parse(strs[1]);
            }
        }

        str += GameUtil.NumToString(totalAdd);
        // The suffix after '|' is passed with the text to CommonTipViewLogic, the same format used
        // in enterMap.
        string txt = str + "|false";
        ShowPage<CommonTipViewLogic>(new Message(null, txt));

        Singleton<NotifacitionCenter>.Instance.PushNotification(new NotifyEvent(EventDefine.CurrencyUpdate, null));
    }

    /// <summary>
    /// 随机获取一个地图
    /// </summary>
    /// <returns></returns>
    private DataMap getMap()
    {
        int weight = 0;
        for (int i = 0; i < dataMaps.Count; i++)
        {
            weight += dataMaps[i].Weight;
        }

        // Weighted pick: with weights 5, 3 and 2 the total is 10, and a value of 6 skips the first
        // map (6 ≥ 5, leaving 1) and lands on the second (1 < 3). Null is returned only when the
        // value is not below the sum of all weights.
        int randomValue = GameUtil.RandomNumber(0, weight);
        for (int i = 0; i < dataMaps.Count; i++)
        {
            int weightValue = dataMaps[i].Weight;
            if (randomValue < weightValue)
            {
                return dataMaps[i];
            }
            randomValue -= weightValue;
        }

        return null;
    }

    private void enterMap()
    {
        var dataMap = getMap();
        // EventId 1 marks a battle map, which is handed to the battle page by id; this branch does
        // not record the map.
        if (dataMap.EventId == 1)
        {
            ShowPage<ExploreBattleViewLogic>(dataMap.Id);
        }
        else
        {
            // Non-battle maps count as found immediately: recorded and persisted before the slot
            // label is refreshed, so updateComp sees the new entry.
            cacheMap.AddMap(dataMap.Id);
            cacheMap.FastPersist<MMap>();

            BattleWin(dataMap.Id);

            GameUtil.GetReward(dataMap.Award);

            string txt = dataMap.Dlg + "|false";
            ShowPage<CommonTipViewLogic>(new Message(null, txt));

            Singleton<NotifacitionCenter>.Instance.PushNotification(new NotifyEvent(EventDefine.CurrencyUpdate, null));
        }
    }

    private void onHelpClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        string str = string.Empty;
        str += "每一局都会读取拥有的齿轮数量作为你的初始部队。\r\n\r\n";
        str += "玩法介绍:\r\n";
        str += "上方蓝色为敌方势力，下方绿色为己方势力。";
        str += "派遣部队至圆圈，当数量大于敌方时，开始占领。";
        str += "每占领一个圆圈，势力数量会获得增长。";
        str += "此次增长的齿轮数量只会在本局生效。";
        str += "\r\n\r\n";
        str += "操作讲解:\r\n";
        str += "点击己方占领的圆圈，可将部队派遣至相邻的圆圈内。在次点击该圆圈则取消本次派遣。";
        str += "\r\n\r\n";
        str += "胜利条件:\r\n";
        str += "占领所有的圆圈，即可获得胜利。反之所有的圆圈被对方占领，即失败。";
        ShowPage<HelpViewLogic>(new Message(null, str));
    }

    private void onBackClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        // Stop the one-second timer and the stamina listener so they no longer update this page
        // after it closes.
        timer.Cancel();
        Singleton<NotifacitionCenter>.Instance.RemoveListener(EventDefine.UpdatePoint, onUpdatePoint);
        Close();
    }
}
