/*
 * Exercises the power-station screens: the selection view's gates, the station list's cards and
 * income, and battles on a station. It also drives the enemy AI's and player ghost's movement
 * stepping directly on a bare point list, without a scene. UI tests start on the game page through
 * World.StartGame and navigate with World.Click, which asserts that each click lands on a live
 * control. Some tests write straight into CachePower, CacheShop or a battle's private point list,
 * found by reflection, to set up a state. Line and Active read the screen dump and the scene
 * directly so that values can be compared exactly.
 */
using System.Linq;
using Xunit;

public class StationTests
{
    const string Select = "Normal/PowerSelectView/";
    /// <summary>
    /// A prefix that card indexes from 0 are appended to.
    /// </summary>
    const string List = "Normal/PowerView/node_Power/node_Grid/comp_Power_";
    const string Battle = "Normal/BattleView/";
    const string Tip = "Normal/CommonTipView/node_Tip/";

    /// <summary>The game page's main menu, then stations, then the station list.</summary>
    static void OpenList()
    {
        World.Click("Normal/MainView/node_Main/btn_Power");
        World.Click(Select + "btn_Normal");
    }

    /// <summary>
    /// A path that does not exist throws rather than returning false.
    /// </summary>
    static bool Active(string path) => UnityEngine.GameObject.Find("UIRoot").transform.Find(path).gameObject.activeSelf;

    /// <summary>
    /// Returns the first dump line starting with the path and a space, without its carriage return,
    /// or null when there is none.
    /// </summary>
    static string Line(string path) => World.Show().Split('\n').FirstOrDefault(l => l.StartsWith(path + " "))?.TrimEnd('\r');

    [Fact]
    public void J11_StationSelectGatesEndlessAndBigMapAndOpensTheList()
    {
        World.StartGame();
        World.Click("Normal/MainView/node_Main/btn_Power");
        // The endless mode requires clearing station 100, the big map is not open yet, and help
        // opens and closes; the two Back clicks close both views.
        World.Click(Select + "btn_Endless");
        Assert.Contains("需通关电站第100关", World.Show());
        World.Click(Select + "btn_BigMap");
        Assert.Contains("即将开启，敬请期待！", World.Show());
        World.Click(Select + "btn_Help");
        Assert.Contains("Normal/HelpView/node_Help/txt_Help", World.Show());
        World.Click("Normal/HelpView/node_Help/btn_Close");
        World.Click(Select + "btn_Normal");
        Assert.Contains("Normal/PowerView/txt_Output", World.Show());
        World.Click("Normal/PowerView/btn_Back");
        World.Click(Select + "btn_Back");
        Assert.DoesNotContain("PowerSelectView", World.Show());
        Assert.DoesNotContain("PowerView", World.Show());
    }

    [Fact]
    public void J12_StationListShowsCardsIncomeAndLocks()
    {
        World.StartGame();
        OpenList();
        string screen = World.Show();
        // Counts every txt_Name line in the dump, so 12 covers the cards and anything else with
        // that widget name on screen.
        Assert.Equal(12, screen.Split('\n').Count(l => l.Contains("/txt_Name ")));
        Assert.Contains(List + "0/txt_Name 1号电站", screen);
        // Card 0 shows its matchup in green, and card 1 shows the locked text in red.
        Assert.Contains(List + "0/txt_Tip <color=" + ConstDefine.COLOR_GREEN + ">10vs5</color>", screen);
        Assert.Contains(List + "1/txt_Tip <color=" + ConstDefine.COLOR_RED + ">未解锁</color>", screen);
        Assert.Contains("Normal/PowerView/txt_Output 当前产出:0金币/秒", screen);
        Assert.DoesNotContain("txt_Double", screen);
        World.Click(List + "1");
        Assert.Contains("当前电机尚未解锁", World.Show());
        World.Click("Normal/PowerView/btn_Back");
        World.Frames(1);

        var power = World.Cache<CachePower>();
        // Station 1 is marked won and shop item 2 given a 60 s timer. Reopening then shows +1
        // gold/s on card 0 and an output of 2, where the battle test below sees 1 without the
        // timer, together with txt_Double.
        power.SetPowerKinds(1);
        power.SetUnlock(2);
        World.Cache<CacheShop>().GetShopData(2).Time = 60;
        World.Click(Select + "btn_Normal");
        screen = World.Show();
        Assert.Contains(List + "0/txt_Tip +1金/秒", screen);
        Assert.Contains("Normal/PowerView/txt_Output 当前产出:2金币/秒", screen);
        Assert.Contains("Normal/PowerView/txt_Double", screen);
        // Clicking a station that is already won only shows a notice.
        World.Click(List + "0");
        Assert.Contains("当前电机已通关", World.Show());
    }

    [Fact]
    public void J13_StationOneIsWonOnAutoBattleFromANewSave()
    {
        World.StartGame();
        OpenList();
        World.Click(List + "0");
        Assert.Contains(Battle + "txt_Id 1号电站", World.Show());
        // Auto battle is given up to 120 s of real time. Gold goes from 1000 to 1500, with one
        // gold more allowed.
        Assert.True(World.Until(() => World.Show().Contains("胜利啦！"), 120));
        Assert.InRange(GameUtil.GetResourceCount(3), 1500, 1501);
        var power = World.Cache<CachePower>();
        // Winning sets station 1's unlock to 1 and leaves station 2 at 0.
        Assert.Equal((1, 0), (power.GetUnlock(1), power.GetUnlock(2)));
        World.Click(Tip + "btn_Sure");
        World.Frames(1);
        string screen = World.Show();
        Assert.DoesNotContain("BattleView", screen);
        Assert.Contains(List + "0/txt_Tip +1金/秒", screen);
        // After the win, card 1 shows its matchup in red instead of the locked text.
        Assert.Contains(List + "1/txt_Tip <color=" + ConstDefine.COLOR_RED + ">10vs36</color>", screen);
        Assert.Contains("Normal/PowerView/txt_Output 当前产出:1金币/秒", screen);
    }

    [Fact]
    public void J13_GhostsMoveOncePerIntervalAndNoMoreThanAPointHolds()
    {
        var points = Enumerable.Range(0, 10).Select(i => new MPowerPoint { Id = i }).ToList();
        // Each plans to send 40, 2 a step, from a point of 5.
        points[0].MonsterCount = 5;
        points[0].MonsterToPoint = points[1];
        points[0].MonsterMaxMove = 40;
        points[5].SelfCount = 5;
        points[5].SelfToPoint = points[6];
        points[5].SelfMaxMove = 40;
        // The AI and the ghost share one list: the AI moves monsters from point 0 to 1, and the
        // ghost moves its own units from point 5 to 6.
        var ai = new Level1AI();
        ai.SetMPoints(points);
        var player = new PlayerGhost();
        player.SetMPoints(points);
        // Four updates of 0.012 s reach the 0.02 s move interval twice and the 0.05 s think never.
        for (int i = 0; i < 4; i++)
        {
            // Two move steps of 2 each carry 4 of the 5, leaving 1.
            ai.Update(0.012f);
            player.Update(0.012f);
        }
        // The casts give both tuples one type for Assert.Equal, whatever type the count fields
        // have.
        Assert.Equal((1L, 4L), ((long)points[0].MonsterCount, (long)points[1].MonsterCount));
        Assert.Equal((1L, 4L), ((long)points[5].SelfCount, (long)points[6].SelfCount));

        // The next step of 2 finds 1 left.
        Singleton<AIManager>.Instance.PointToMove(points[0]);
        // Only the 1 that is left moves, so the source ends at 0, not -1, and the target at 5.
        Singleton<AIManager>.Instance.SelfPointToMove(points[5]);
        Assert.Equal((0L, 5L), ((long)points[0].MonsterCount, (long)points[1].MonsterCount));
        Assert.Equal((0L, 5L), ((long)points[5].SelfCount, (long)points[6].SelfCount));
    }

    [Fact]
    public void J13_ManualMovesGoToNeighboursBackConfirmsAndNoGearsLoses()
    {
        World.StartGame();
        OpenList();
        World.Click(List + "0");
        // The toggle is clicked so that the taps below choose the moves.
        World.Click(Battle + "btn_AutoOpen");
        string self = Battle + "node_Self/comp_Power_";
        World.Click(self + "1");
        // Selecting point 1 marks it red and its neighbours 2 and 3 yellow; point 4 is not a
        // neighbour and cannot be clicked.
        Assert.True(Active(self + "1/img_Red") && Active(self + "2/img_Yellow") && Active(self + "3/img_Yellow"));
        Assert.StartsWith("not clickable", World.Run("click " + self + "4"));
        // Tapping the selected point again clears the marks; selecting 1 and then tapping 2 sends
        // units and also clears them.
        World.Click(self + "1");
        Assert.False(Active(self + "1/img_Red") || Active(self + "2/img_Yellow"));
        World.Click(self + "1");
        World.Click(self + "2");
        Assert.False(Active(self + "1/img_Red") || Active(self + "2/img_Yellow"));
        Assert.True(World.Until(() => Line(self + "2/txt_Gear") == self + "2/txt_Gear 8", 5));

        // The point sends 6 of its 8 back, then an attack leaves it 2: it never sends more than it holds.
        var points = (System.Collections.Generic.List<MPowerPoint>)typeof(BattleViewLogic)
            .GetField("mPoints", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(BribeTo.UI.BCUIPage.FindPage("BattleViewLogic"));
        World.Click(self + "2");
        World.Click(self + "1");
        points[6].SelfCount = 2;
        // With a 1 s limit, Until returns false only if the count never goes below zero in that
        // time, which is what the assert requires.
        Assert.False(World.Until(() => points[6].SelfCount < 0, 1));

        World.Click(Battle + "btn_Back");
        // Back asks for confirmation, and confirming closes the battle.
        Assert.Contains(Tip + "txt_Tip 确定要退出战斗吗？", World.Show());
        World.Click(Tip + "btn_Sure");
        World.Frames(1);
        Assert.DoesNotContain("BattleView", World.Show());

        // Resource 2 starts at 10, so removing 10 leaves no gears. The next battle warns about
        // fewer gears than the enemy and, once confirmed, ends in a loss.
        GameUtil.AddResourceCount(2, -10);
        World.Click(List + "0");
        Assert.Contains("当前齿轮数量小于敌方数量", World.Show());
        World.Click(Tip + "btn_Sure");
        Assert.True(World.Until(() => World.Show().Contains("失败了！"), 5));
        World.Click(Tip + "btn_Sure");
        World.Frames(1);
        Assert.DoesNotContain("BattleView", World.Show());
        // The loss leaves station 1 locked and gold at its starting 1000.
        Assert.Equal(0, World.Cache<CachePower>().GetUnlock(1));
        Assert.Equal(1000, GameUtil.GetResourceCount(3));
    }
}
