/*
 * Runs a real-time battle page over ten points. Awake loads the power record whose id arrives as
 * the page data, builds the points (indices 0–4 on the monster side, 5–9 on the player side), and
 * starts the AI and a repeating timer. On each simulation pass, onCheckAdd grows owned points,
 * trades losses where both sides are present and advances player move orders. It then redraws
 * every point, hands the list to the AI and checks for a win or loss. Player clicks set move
 * orders between adjacent points through onCompClick, and mPoints, comp_Powers and lastIndex are
 * shared by all of these and indexed by the same point id.
 */
using BribeTo.UI;
using BribeTo.Timer;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BattleViewLogic : BCUIPage
{
    Text txt_Id;
    Transform node_Monster;
    Transform node_Self;

    /// <summary>
    /// Point widgets indexed by point id: 0–4 come from node_Monster and 5–9 from node_Self, so the
    /// same index also addresses mPoints.
    /// </summary>
    Transform[] comp_Powers = new Transform[10];
    /// <summary>
    /// Index of the point chosen as a move source, or -1 while nothing is selected.
    /// </summary>
    int lastIndex = -1;

    Button btn_AutoOpen;
    Button btn_AutoClose;

    Button btn_Back;
    Button btn_Help;

    CacheResource cacheResource;
    CachePower cachePower;
    DalPower dalPower;
    DataPower dataPower;
    Timer timer;

    /// <summary>
    /// GameUtil.GetTick value at the last simulation pass; starting at 0 lets the first timer
    /// callback run a pass.
    /// </summary>
    long tick = 0;

    /// <summary>
    /// One MPowerPoint per widget, added in id order by initTenPoint, so a point's list position
    /// equals its Id.
    /// </summary>
    List<MPowerPoint> mPoints = new List<MPowerPoint>();

    /// <summary>
    /// Minimum tick gap between simulation passes, and also the amount added to each point's Timer
    /// per pass.
    /// </summary>
    float checkInterval = 50;

    public BattleViewLogic()
        : base(UIType.Normal, UIMode.DoNothing, UICollider.WithBg)
    {
        uiPath = "Prefabs/UIView/BattleView";
    }

    public override void Awake(GameObject go)
    {
        cacheResource = (CacheResource)CacheManager.Instance.GetCache("CacheResource");
        cachePower = (CachePower)CacheManager.Instance.GetCache("CachePower");
        dalPower = (DalPower)DataManager.Instance.GetDal("DalPower");

        txt_Id = transform.Find("txt_Id").GetComponent<Text>();

        node_Monster = transform.Find("node_Monster");
        node_Self = transform.Find("node_Self");

        // Monster-side widgets comp_Power_1..5 fill slots 0–4; the self-side loop below maps
        // comp_Power_1..5 to slots 5–9 through i - 4.
        for (int i = 0; i < 5; i++)
        {
            Transform trans = node_Monster.Find("comp_Power_" + (i + 1));
            comp_Powers[i] = trans;

            // Copying i into a local gives each listener its own index; capturing the for variable
            // directly would leave every listener seeing the loop's final value.
            int index = i;
            trans.GetComponentInChildren<Button>().onClick.AddListener(delegate () {
                onCompClick(index);
            });
        }
        for (int i = 5; i < 10; i++)
        {
            Transform trans = node_Self.Find("comp_Power_" + (i - 4));
            comp_Powers[i] = trans;
            int index = i;
            trans.GetComponentInChildren<Button>().onClick.AddListener(delegate () {
                onCompClick(index);
            });
        }

        btn_AutoOpen = transform.Find("btn_AutoOpen").GetComponent<Button>();
        btn_AutoClose = transform.Find("btn_AutoClose").GetComponent<Button>();
        btn_AutoOpen.onClick.AddListener(onAutoOpenClick);
        btn_AutoClose.onClick.AddListener(onAutoCloseClick);

        btn_Back = transform.Find("btn_Back").GetComponent<Button>();
        btn_Help = transform.Find("btn_Help").GetComponent<Button>();
        btn_Back.onClick.AddListener(onBackClick);
        btn_Help.onClick.AddListener(onHelpClick);

        // The page is opened with the power id as its data; doWin reads the same id again.
        int id = (int)data;
        dataPower = dalPower.GetDataById(id);

        // Points must exist before onLoadPage redraws them and before the AI is given its setup.
        initTenPoint();

        Singleton<AIManager>.Instance.Init(dataPower.AI);

        onLoadPage();
    }

    void onLoadPage()
    {
        txt_Id.text = dataPower.Name;
        for (int i = 0; i < comp_Powers.Length; i++)
        {
            updateComp(i);
        }
        // Fires every 0.01 seconds, but onCheckAdd simulates only when enough ticks have passed,
        // so checkInterval sets the real step rate.
        timer = Timer.Register(0.01f, null, onCheckAdd, true);
        GameUtil.ShowTop(false);

        // Auto battle starts on load, and this state is marked by the open button being visible,
        // which isAutoBattle reads.
        btn_AutoOpen.gameObject.SetActive(true);
        btn_AutoClose.gameObject.SetActive(false);

        Singleton<AIManager>.Instance.AutoBattle();
    }

    void updateComp(int index)
    {
        updateGear(index);
    }

    float getAddInterval()
    {
        int speed = dataPower.Speed;
        // Seconds between growth ticks for a point; for example, Speed 30 gives 2 seconds.
        return 60f / speed;
    }

    void onCheckAdd(float dt)
    {
        long now = GameUtil.GetTick();
        // With checkInterval 50, a pass runs only once 50 ticks have elapsed since the last one,
        // however often the timer fires.
        if (now - tick >= checkInterval)
        {
            tick = now;
            for (int i = 0; i < mPoints.Count; i++)
            {
                // Timer grows by 50 per pass and pointToAdd compares it to Interval*1000, so an
                // Interval of 2 triggers growth every 40 passes.
                mPoints[i].Timer += checkInterval;

                // Growth comes first, then combat on the new counts, then moves; updateGear(i)
                // addresses the right widget because i equals the point's Id.
                pointToAdd(mPoints[i]);
                pointToFight(mPoints[i]);
                pointToMove(mPoints[i]);

                updateGear(i);
            }

            // The AI sees the counts after this pass's updates, and the result check runs last so
            // it reflects the whole pass.
            Singleton<AIManager>.Instance.SetMPoints(mPoints);
            Singleton<AIManager>.Instance.UpdateAI(dt);

            checkResult();
        }
    }

    void pointToAdd(MPowerPoint point)
    {
        // Timer resets here even when the point is contested or empty, in which case nothing
        // grows.
        if (point.Timer >= point.Interval * 1000)
        {
            point.Timer = 0;
            // At most one of these two branches applies, since each requires the other side's
            // count to be zero.
            if (pointIsSelf((int)point.Id))
            {
                point.SelfCount = (long)point.SelfCount + (long)point.Add;
                playAddAction((long)point.Add, comp_Powers[(int)point.Id]);
            }
            if (pointIsMonster((int)point.Id))
            {
                point.MonsterCount = (long)point.MonsterCount + (long)point.Add;
                playAddAction((long)point.Add, comp_Powers[(int)point.Id]);
            }
        }
    }

    void pointToFight(MPowerPoint point)
    {
        if (pointIsFight((int)point.Id))
        {
            long self = (long)point.SelfCount;
            long monster = (long)point.MonsterCount;

            // Each side loses a tenth of the smaller army, at least 1 and never more than either
            // side holds: self 250 vs monster 40 loses 4 each, and self 3 vs monster 5 loses 1
            // each.
            long sub = (long)Mathf.Min(self, monster) / 10;
            sub = (long)Mathf.Max(1, sub);
            sub = (long)Mathf.Min(self, sub);
            sub = (long)Mathf.Min(monster, sub);

            self = self - sub;
            monster = monster - sub;

            self = (long)Mathf.Max(0,self);
            monster = (long)Mathf.Max(0,monster);

            point.SelfCount = self;
            point.MonsterCount = monster;

            // The negative amount makes playAddAction show a red label.
            playAddAction(-sub, comp_Powers[(int)point.Id]);
        }
    }

    /// <summary>
    /// Moves about 5% of SelfMaxMove per step, at least 1, and never more than the point holds. The
    /// last step is clamped so the total moved equals SelfMaxMove, and then the order is cleared.
    /// </summary>
    void pointToMove(MPowerPoint point)
    {
        if (point.SelfToPoint != null)
        {
            MPowerPoint selfP = point;
            MPowerPoint toP = selfP.SelfToPoint;
            long max = (long)selfP.SelfMaxMove;
            // With SelfMaxMove 100, each pass moves 5, so the order finishes after 20 passes when
            // enough units are present.
            long add = max / 20;
            add = (long)Mathf.Max(1, add);
            if ((long)selfP.SelfMove + add >= max)
            {
                add = max - (long)selfP.SelfMove;
            }
            add = System.Math.Min((long)selfP.SelfCount, add);
            selfP.SelfCount = (long)selfP.SelfCount - add;
            toP.SelfCount = (long)toP.SelfCount + add;

            selfP.SelfMove = (long)selfP.SelfMove + add;
            if ((long)selfP.SelfMove >= (long)selfP.SelfMaxMove)
            {
                selfP.SelfMove = 0;
                selfP.SelfToPoint = null;
            }
        }
    }

    void checkResult()
    {
        // Both flags start true and are cleared by any point holding that side's units.
        bool monsterDead = true;
        bool selfDead = true;
        for (int i = 0; i < mPoints.Count; i++)
        {
            if ((long)mPoints[i].MonsterCount > 0)
            {
                monsterDead = false;
            }
            if ((long)mPoints[i].SelfCount > 0)
            {
                selfDead = false;
            }
        }

        // Win is tested first, so if both sides reach zero in the same pass the player wins.
        if (monsterDead)
        {
            doWin();
            return;
        }
        if (selfDead)
        {
            doFail();
            return;
        }
    }

    void doWin()
    {
        // Stops the simulation before rewards are granted, so no later pass reaches checkResult
        // again.
        timer.Cancel();

        float delaySeconds = 0f;
        CommonTipViewLogic tipView = (CommonTipViewLogic)FindPage("CommonTipViewLogic");
        // If a tip dialog is already open, it is closed and the result dialog waits half a second.
        if (tipView != null)
        {
            delaySeconds = 0.5f;
            tipView.Close();
        }

        // The gold amount is the second '_'-separated field of Award.
        int awardCount = int.Parse(dataPower.Award.Split('_')[1]);
        cacheResource.AddResourceCount((int)RESOURCETYPE.Gold, awardCount);
        Singleton<NotifacitionCenter>.Instance.PushNotification(new NotifyEvent(EventDefine.CurrencyUpdate, null));
        cacheResource.FastPersist<MResource>();

        int id = (int)data;
        // Marks this power as cleared and unlocks the next id before saving the power cache.
        cachePower.SetPowerKinds(id);
        cachePower.SetUnlock(id + 1);
        Singleton<NotifacitionCenter>.Instance.PushNotification(new NotifyEvent(EventDefine.BattleWin, id));
        cachePower.FastPersist<MPower>();

        System.Action act = () => {
            Close();
        };
        string content = "胜利啦！\r\n\r\n";
        content += "获得: 金币x" + awardCount + "！";

        // The suffix tells CommonTipViewLogic to hide its cancel button and ignore its close node,
        // so only the confirm button, which also closes this page, dismisses the result.
        content += "|false|false";

        Timer.Register(delaySeconds, () => {
            ShowPage<CommonTipViewLogic>(new Message(act,  content));
        });


    }

    void doFail()
    {
        timer.Cancel();

        float delaySeconds = 0f;
        CommonTipViewLogic tipView = (CommonTipViewLogic)FindPage("CommonTipViewLogic");
        if (tipView != null)
        {
            delaySeconds = 0.5f;
            tipView.Close();
        }

        System.Action act = () => {
            Close();
        };
        string content = "失败了！\r\n\r\n";
        content += "没有任何损失。";

        content += "|false|false";

        Timer.Register(delaySeconds, () => {
            ShowPage<CommonTipViewLogic>(new Message(act, content));
        });
    }

    void updateGear(int index)
    {
        Transform trans = comp_Powers[index];
        MPowerPoint point = mPoints[index];

        Image red = trans.Find("prog_Value").GetComponent<Image>();
        Text count = trans.Find("txt_Gear").GetComponent<Text>();
        Text addInfo = trans.Find("txt_Add").GetComponent<Text>();

        // Owned by self shows a full fill and the growth rate, and owned by monster shows an empty
        // fill. With both present, the fill is the self share: 30 vs 10 gives 0.75.
        if ((long)point.SelfCount != 0 && (long)point.MonsterCount == 0)
        {
            count.text = point.SelfCount.ToString();
            red.fillAmount = 1;
            addInfo.text = "+" + point.Add + "/" + point.Interval + "秒";

        }
        else if ((long)point.MonsterCount != 0 && (long)point.SelfCount == 0)
        {
            count.text = point.MonsterCount.ToString();
            red.fillAmount = 0;
            addInfo.text = "+" + point.Add+ "/" + point.Interval + "秒";
        }
        else if ((long)point.MonsterCount == 0 && (long)point.MonsterCount == 0)
        {
            count.text = "";
            addInfo.text = "";
        }
        else if ((long)point.MonsterCount != 0 && (long)point.MonsterCount != 0)
        {
            addInfo.text = "";
            count.text = point.SelfCount + "vs" + point.MonsterCount;
            red.fillAmount = (float)(long)point.SelfCount / ((long)point.MonsterCount + (long)point.SelfCount);
        }

    }

    void onCompClick(int index)
    {
        // While auto battle is on, clicks only clear any selection.
        if (isAutoBattle())
        {
            resetAllPoints();
            return;
        }

        GameObject red = comp_Powers[index].Find("img_Red").gameObject;
        // Clicking the already selected source cancels the selection.
        if (red.activeSelf)
        {
            resetAllPoints();
            return;
        }
        // While a source is selected, only adjacent widgets are enabled, so this click names a
        // neighbour as the target.
        if (lastIndex != -1)
        {
            MPowerPoint to = mPoints[index];
            mPoints[lastIndex].SelfToPoint = to;
            mPoints[lastIndex].SelfMove = 0;

            // The order moves 80% of the source's current units, rounded down: 57 units gives 45.
            mPoints[lastIndex].SelfMaxMove = (long)Mathf.Floor((long)mPoints[lastIndex].SelfCount*0.8f);

            // If the target was already sending to this source, that opposite order is cancelled,
            // leaving one direction.
            if (to.SelfToPoint == mPoints[lastIndex])
            {
                to.SelfMove = 0;
                to.SelfToPoint = null;
                to.SelfMaxMove = 0;
            }

            resetAllPoints();
        }
        else
        {
            // Only points holding self units can start an order.
            if (!pointCanClick(index))
            {
                return;
            }
            showRoundYellow(index);
            lastIndex = index;
            red.SetActive(true);
        }
    }

    #region 点

    void initTenPoint()
    {
        // Point 0 is the monster base and point 5 the player base. The others start empty but grow
        // at twice the base interval by a fifth of dataPower.Add, raised to 10 when that is 10 or
        // less: Add 80 gives 16, Add 40 gives 10.
        for (int i = 0; i < 10; i++)
        {
            MPowerPoint point = new MPowerPoint();
            point.Id = i;
            point.SelfCount = 0;
            point.MonsterCount = 0;
            point.Timer = 0;
            point.Interval = 0;
            point.Add = 0;
            point.SelfToPoint = null;
            point.SelfMove = 0;
            point.SelfMaxMove = 0;
            point.MonsterToPoint = null;
            point.MonsterMove = 0;
            point.MonsterMaxMove = 0;
            switch (i)
            {
                case 0:
                case 5:
                    break;
                default:
                    point.Interval = getAddInterval()*2;
                    int add1 = Mathf.FloorToInt(dataPower.Add*0.2f);
                    if (add1 <= 10)
                    {
                        add1 = 10;
                    }
                    point.Add = add1;
                    break;
            }
            if (i == 0)
            {
                point.MonsterCount = long.Parse(dataPower.Count);
                point.Interval = getAddInterval();
                point.Add = dataPower.Add;
            }
            else if (i == 5)
            {
                // The player base starts with the stored Gear count and grows every 5 seconds by
                // 1% of it, at least 1: 250 gears grow by 2.
                long self = cacheResource.GetResourceCount((int)RESOURCETYPE.Gear);
                point.SelfCount = self;
                point.Interval = 5;
                long add = self / 100;
                if (add <= 0)
                {
                    add = 1;
                }
                point.Add = add;

            }
            mPoints.Add(point);
        }
    }

    bool pointIsSelf(int id)
    {
        MPowerPoint point = mPoints[id];
        if ((long)point.SelfCount != 0 && (long)point.MonsterCount == 0)
        {
            return true;
        }
        return false;
    }

    bool pointIsMonster(int id)
    {
        MPowerPoint point = mPoints[id];
        if ((long)point.MonsterCount != 0 && (long)point.SelfCount == 0)
        {
            return true;
        }
        return false;
    }

    bool pointIsFight(int id)
    {
        MPowerPoint point = mPoints[id];
        if ((long)point.SelfCount != 0 && (long)point.MonsterCount != 0)
        {
            return true;
        }
        return false;
    }

    bool pointCanClick(int id)
    {
        if ((long)mPoints[id].SelfCount > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clears red and yellow marks and re-enables every button except the ignored index, then drops
    /// the selection.
    /// </summary>
    void resetAllPoints(int ignore = -1)
    {
        for (int i = 0; i < comp_Powers.Length; i++)
        {
            Transform trans = comp_Powers[i];
            Image red = trans.Find("img_Red").GetComponent<Image>();
            Image yellow = trans.Find("img_Yellow").GetComponent<Image>();
            if (i != ignore)
            {
                red.gameObject.SetActive(false);
                yellow.gameObject.SetActive(false);
                trans.GetComponentInChildren<Button>().enabled = true;
            }
        }
        lastIndex = -1;
    }

    void showRoundYellow(int index)
    {
        for (int i = 0; i < comp_Powers.Length; i++)
        {
            Transform trans =  comp_Powers[i];
            Image yellow = trans.Find("img_Yellow").GetComponent<Image>();
            if (i != index)
            {
                // Every widget other than the source is disabled unless it is adjacent, in which
                // case it is marked yellow and re-enabled.
                int[] roundIndexes = getRoundPoint(index);
                trans.GetComponentInChildren<Button>().enabled = false;
                for (int y = 0; y < roundIndexes.Length; y++)
                {
                    if (roundIndexes[y] == i)
                    {
                        yellow.gameObject.SetActive(true);
                        trans.GetComponentInChildren<Button>().enabled = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fixed adjacency of the ten points: every link is listed from both ends, and 3–8 and 4–9 join
    /// the monster and self halves. Any other index returns null.
    /// </summary>
    int[] getRoundPoint(int index)
    {
        int[] roundIndexes = null;

        if (index == 0)
        {
            roundIndexes = new int[] { 1, 2 };
            return roundIndexes;
        }
        if (index == 1)
        {
            roundIndexes = new int[] { 0, 2, 3 };
            return roundIndexes;
        }
        if (index == 2)
        {
            roundIndexes = new int[] { 0, 1, 4 };
            return roundIndexes;
        }
        if (index == 3)
        {
            roundIndexes = new int[] { 1, 4, 8 };
            return roundIndexes;
        }
        if (index == 4)
        {
            roundIndexes = new int[] { 2, 3, 9 };
            return roundIndexes;
        }
        if (index == 5)
        {
            roundIndexes = new int[] { 6, 7 };
            return roundIndexes;
        }
        if (index == 6)
        {
            roundIndexes = new int[] { 5, 7, 8 };
            return roundIndexes;
        }
        if (index == 7)
        {
            roundIndexes = new int[] { 5, 6, 9 };
            return roundIndexes;
        }
        if (index == 8)
        {
            roundIndexes = new int[] { 3, 6, 9 };
            return roundIndexes;
        }
        if (index == 9)
        {
            roundIndexes = new int[] { 4, 7, 8 };
            return roundIndexes;
        }
        return roundIndexes;
    }

    void playAddAction(long count, Transform parent)
    {
        // Spawns a label 10 units above the point that rises 100 units over 1.5 seconds and is
        // destroyed after 1.7 seconds.
        Transform Add = GameUtil.CreateComp("comp_Add", parent, new Vector3(0, 10, 0)).transform;
        Text txt_Add = Add.Find("txt_Add").GetComponent<Text>();
        txt_Add.text = "+" + count.ToString();

        // Negative amounts replace the plus-prefixed text with the bare number in red.
        if (count < 0)
        {
            txt_Add.text = GameUtil.TextToRichText(count.ToString(), ConstDefine.COLOR_RED);
        }

        var sq = DOTween.Sequence();
        Vector3 pos = Add.position;

        sq.Append(Add.DOMoveY(pos.y + 100, 1.5f));

        GameObject.Destroy(Add.gameObject, 1.7f);
    }

    #endregion

    void onHelpClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        string content = string.Empty;
        content += "每一局都会读取拥有的齿轮数量作为你的初始部队。\r\n\r\n";
        content += "玩法介绍:\r\n";
        content += "上方蓝色为敌方势力，下方绿色为己方势力。";
        content += "派遣部队至圆圈，当数量大于敌方时，开始占领。";
        content += "敌方数量为0，即彻底占领，每彻底占领一个圆圈，势力数量会获得增长。";
        content += "此次增长的齿轮数量只会在本局生效。";
        content += "\r\n\r\n";
        content += "操作讲解:\r\n";
        content += "点击己方占领的圆圈，可将部队派遣至相邻的圆圈内。在次点击该圆圈则取消本次派遣。";
        content += "\r\n\r\n";
        content += "胜利条件:\r\n";
        content += "占领所有的圆圈，即可获得胜利。反之所有的圆圈被对方占领，即失败。";

        ShowPage<HelpViewLogic>(new Message(null,content ));
    }

    /// <summary>
    /// True while the open button is visible, which is the state in which AIManager.AutoBattle was
    /// last called.
    /// </summary>
    bool isAutoBattle()
    {
        return btn_AutoOpen.gameObject.activeSelf;
    }

    void onAutoOpenClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        // Switching the buttons also flips isAutoBattle, so player clicks set orders again.
        btn_AutoOpen.gameObject.SetActive(false);
        btn_AutoClose.gameObject.SetActive(true);

        Singleton<AIManager>.Instance.CancelAutoBattle();
    }

    void onAutoCloseClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();
        btn_AutoOpen.gameObject.SetActive(true);
        btn_AutoClose.gameObject.SetActive(false);

        Singleton<AIManager>.Instance.AutoBattle();
    }

    void onBackClick()
    {
        Singleton<AudioManager>.Instance.PlayClickEffect();

        System.Action act = () => {
            Close();
        };
        string content = "确定要退出战斗吗？";

        ShowPage<CommonTipViewLogic>(new Message(act, content));
    }

    /// <summary>
    /// Stops the AI and the timer and restores the top bar; mPoints is replaced with a new empty
    /// list and the selection is reset.
    /// </summary>
    public override void Close()
    {
        base.Close();
        Singleton<AIManager>.Instance.CancelAutoBattle();
        GameUtil.ShowTop(true);

        timer.Cancel();
        timer = null;
        lastIndex = -1;
        mPoints = new List<MPowerPoint>();
    }

}
