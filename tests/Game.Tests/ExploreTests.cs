/*
 * Drives the explore feature through the UI harness. Each fact starts a game with station 50
 * cleared and opens the explore page. Most then enter region 1 and check stamina, map discovery,
 * the explore battle or the stamina ad, against both the screen and the cache state. World.Show
 * returns the visible UI as lines of node path followed by text, so assertions match path prefixes
 * built from the constants below. OpenExplore must run first; the fact then clicks a region, and
 * only after that are the explore and battle helpers used.
 */
using System.Linq;
using BribeTo.UI;
using Xunit;

public class ExploreTests
{
    /// <summary>
    /// Path prefixes for the explore map, its operation panel, the explore battle page and the
    /// shared tip dialog; they are joined with child names to match lines of World.Show.
    /// </summary>
    const string Map = "Normal/MapView/";
    const string Op = Map + "node_Operation/";
    const string Fight = "Normal/ExploreBattleView/";
    const string Tip = "Normal/CommonTipView/node_Tip/";

    /// <summary>The award paid once; held station 50 also pays its gold each second meanwhile.</summary>
    static void AssertPaid(long before, string award) =>
        Assert.InRange(GameUtil.GetResourceCount(3) - before - long.Parse(award.Split('_')[1]), 0, 100000);

    /// <summary>Behind the gate with station 50 cleared, the main menu's explore page.</summary>
    static void OpenExplore()
    {
        // Unlock and power kinds are set to 50 after StartGame, so the explore button is past its
        // station-50 gate when clicked.
        World.StartGame();
        var power = World.Cache<CachePower>();
        power.SetUnlock(50);
        power.SetPowerKinds(50);
        World.Click("Normal/MainView/node_Main/btn_Explore");
    }

    /// <summary>Explores until the explore battle opens, closing each found map's dialog.</summary>
    static void ExploreUntilBattle()
    {
        // Stops as soon as the battle page exists; 30 clicks is also region 1's full stamina, so
        // the loop cannot spend more than one full bar.
        for (int i = 0; i < 30 && BCUIPage.FindPage("ExploreBattleViewLogic") == null; i++)
        {
            World.Click(Op + "node_Explore/btn_Explore");
            // A found map raises a tip dialog instead of a battle; confirming it keeps the next
            // explore click reachable.
            if (World.Show().Contains(Tip + "btn_Sure")) World.Click(Tip + "btn_Sure");
            // One frame lets a battle page that the click started register, before FindPage checks
            // again.
            World.Frames(1);
        }
        // Fails here if 30 explores never led to a battle.
        Assert.Contains(Fight + "btn_Back", World.Show());
    }

    [Fact]
    public void J20_ExploreOpensTheFirstRegionAndLocksTheOthers()
    {
        OpenExplore();
        World.Click("Normal/ExploreView/node_Explore/comp_Explore_2");
        // Region 2 is gated behind station 55, while OpenExplore clears only 50.
        Assert.Contains("需通过电站第55关", World.Show());
        World.Click("Normal/ExploreView/node_Explore/comp_Explore_1");
        string screen = World.Show();
        // Counts the map cells whose name is still hidden; 16 is the number of unfound maps region
        // 1 is expected to show.
        Assert.Equal(16, screen.Split('\n').Count(l => l.StartsWith(Map + "node_Map/") && l.Contains("/txt_Name ？？？")));
        Assert.Contains(Op + "txt_Point 剩余体力: 30/30", screen);
    }

    [Fact]
    public void J21_MapRegainsStaminaSpendsItAndFindsMaps()
    {
        OpenExplore();
        var point = World.Cache<CachePoint>();
        point.SetPointCount(20);
        // The point tick is when the next point falls due. Due 1300 s ago, with one point per 600
        // s, points land at -1300, -700 and -100. That takes 20 to 23 and sets the next due time
        // 500 s ahead, which the next two asserts check.
        point.SetPointTick(GameUtil.NowTick() - 1300);
        World.Click("Normal/ExploreView/node_Explore/comp_Explore_1");
        Assert.Contains(Op + "txt_Point 剩余体力: 23/30", World.Show());
        Assert.InRange(point.GetPointTick() - GameUtil.NowTick(), 499, 500);
        World.Seconds(1.1f);
        // About 499 s remain, so the countdown reads 08:xx.
        Assert.Contains(Op + "txt_Time 08:", World.Show());

        // Skipping is refused until every map of the region is found.
        World.Click(Op + "node_Explore/btn_SkipBattle");
        Assert.Contains("全部通关之后开启跳过哦！", World.Show());
        World.Click(Op + "node_OneKey/btn_OneKey");
        // One-key explore does nothing to stamina while maps are unfound.
        Assert.Equal(23, point.GetPointCount());

        var data = World.Dal<DalMap>();
        var cacheMap = World.Cache<CacheMap>();
        int tries = 0;
        // Each click costs one stamina. A battle that opens is quit through the back button and
        // its confirm dialog, so it records no map. The loop ends only when a found-map tip is on
        // screen.
        while (!World.Show().Contains(Tip + "txt_Tip"))
        {
            World.Click(Op + "node_Explore/btn_Explore");
            tries++;
            World.Frames(1);
            if (BCUIPage.FindPage("ExploreBattleViewLogic") == null) continue;
            World.Click(Fight + "btn_Back");
            Assert.Contains(Tip + "txt_Tip 确定要退出战斗吗？", World.Show());
            World.Click(Tip + "btn_Sure");
            World.Frames(1);
            Assert.DoesNotContain("ExploreBattleView", World.Show());
        }
        Assert.Equal(23 - tries, point.GetPointCount());
        Assert.Contains(Op + "txt_Point 剩余体力: " + (23 - tries) + "/30", World.Show());
        // Single throws unless exactly one map was recorded over all the tries.
        DataMap found = data.GetDatas().Single(m => cacheMap.GetMap(m.Id) != null);
        Assert.Equal(2, found.EventId);
        Assert.Contains(Tip + "txt_Tip " + found.Dlg, World.Show());
        Assert.Contains("/txt_Name " + found.Name, World.Show());
        // Gold starts at 1000 in a new game.
        AssertPaid(1000, found.Award);

        World.Click(Tip + "btn_Sure");
        // With stamina at zero, the next explore click must be refused.
        point.SetPointCount(0);
        World.Click(Op + "node_Explore/btn_Explore");
        Assert.Contains("体力不够啦", World.Show());
    }

    [Fact]
    public void J21_SkipAndOneKeyPayOnceEveryMapIsFound()
    {
        OpenExplore();
        var cacheMap = World.Cache<CacheMap>();
        // Marks every map of region 1 found, which turns on skipping and lets one-key explore pay
        // instead of fight.
        foreach (DataMap m in World.Dal<DalMap>().GetDataMapsByExploreId(1)) cacheMap.AddMap(m.Id);
        World.Click("Normal/ExploreView/node_Explore/comp_Explore_1");
        World.Click(Op + "node_Explore/btn_SkipBattle");
        // With skip on, exploring pays at once: no battle page opens.
        World.Click(Op + "node_Explore/btn_Explore");
        Assert.Contains(Tip + "txt_Tip 探索成功！获得金币x", World.Show());
        Assert.Null(BCUIPage.FindPage("ExploreBattleViewLogic"));
        World.Click(Tip + "btn_Sure");
        long gold = GameUtil.GetResourceCount(3);
        World.Click(Op + "node_OneKey/btn_OneKey");
        // One-key explore spends all 29 points left after the single skipped explore.
        Assert.Equal(0, World.Cache<CachePoint>().GetPointCount());
        // Requires at least 200000 gold for each of the 29 spent points.
        Assert.True(GameUtil.GetResourceCount(3) >= gold + 29 * 200000);
    }

    [Fact]
    public void J22_ExploreBattlePlaysItsHitsAndRecordsTheMapOnAWin()
    {
        OpenExplore();
        World.Click("Normal/ExploreView/node_Explore/comp_Explore_1");
        ExploreUntilBattle();
        // The battle page's data carries the id of the map being fought.
        int mapId = (int)BCUIPage.FindPage("ExploreBattleViewLogic").data;
        DataMap map = World.Dal<DalMap>().GetDataById(mapId);
        string enemyHp = Fight + "node_Battle/comp_Enemy/txt_Hp ";
        // The enemy's starting HP is the number after the underscore in the first comma-separated
        // entry of the map's Attr.
        Assert.Contains(enemyHp + map.Attr.Split(',')[0].Split('_')[1] + "/", World.Show());
        Assert.Contains(Fight + "node_Battle/comp_Player/txt_Hp 500/500", World.Show());
        World.Click(Fight + "btn_SpeedOne");
        // The speed button sets the stored battle speed to 2.
        Assert.Equal(2, World.Cache<CacheBattle>().GetBattleSpeed());
        // The battle has started once a damage number is cloned onto the page.
        Assert.True(World.Until(() => World.Show().Contains(Fight + "txt_Damage(Clone) -"), 10));
        long gold = GameUtil.GetResourceCount(3);

        Assert.True(World.Until(() => World.Show().Contains("探索成功！"), 60));
        // A win leaves the enemy at 0 HP, and the map is then recorded in the map cache.
        Assert.Contains(enemyHp + "0/", World.Show());
        Assert.NotNull(World.Cache<CacheMap>().GetMap(mapId));
        Assert.Contains("/txt_Name " + map.Name, World.Show());
        AssertPaid(gold, map.Award);
        World.Click(Tip + "btn_Sure");
        World.Frames(1);
        Assert.DoesNotContain("ExploreBattleView", World.Show());
        // After the battle page closes, the engine time scale is back at 1.
        Assert.Equal(1, UnityEngine.Time.timeScale);
    }

    [Fact]
    public void J23_StaminaAdRefillsToThirtyThreeTimesADay()
    {
        OpenExplore();
        var point = World.Cache<CachePoint>();
        // Stamina starts at 25, so the ad's 5 points fill it exactly to 30 and use one of the 3
        // daily ad uses.
        point.SetPointCount(25);
        World.Click("Normal/ExploreView/node_Explore/comp_Explore_1");
        World.Click(Op + "btn_Add");
        Assert.Contains("Normal/PointBuyView/node_Tip/txt_Times 每日最多3次，剩余3次。", World.Show());
        World.Click("Normal/PointBuyView/node_Tip/btn_Sure");
        // Two frames let the ad answer arrive and the buy page close.
        World.Frames(2);
        Assert.Equal((30, 2), (point.GetPointCount(), point.GetPointTimes()));
        Assert.Contains("感谢支持！获得体力x5", World.Show());
        Assert.Contains(Op + "txt_Point 剩余体力: 30/30", World.Show());
        Assert.DoesNotContain("PointBuyView", World.Show());

        World.Click(Op + "btn_Add");
        World.Click("Normal/PointBuyView/node_Tip/btn_Sure");
        // A full bar refuses the ad. The buy dialog stays open, so it can be confirmed again
        // below.
        Assert.Contains("当前体力是满的！不支持赞助哦！", World.Show());
        point.SetPointCount(10);
        // Zero uses left hits the daily cap message, and stamina stays at 10.
        point.SetPointTimes(0);
        World.Click("Normal/PointBuyView/node_Tip/btn_Sure");
        World.Frames(2);
        Assert.Contains("非常感谢！开发者今日已经收到很多啦！", World.Show());
        Assert.Equal(10, point.GetPointCount());
    }
}
