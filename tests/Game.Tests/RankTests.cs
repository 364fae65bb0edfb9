/*
 * Drives the rank tab end to end against the local game server process that the class fixture
 * starts. Seed posts other players' scores straight to the server's upload endpoint over HTTP, and
 * each test then creates a role, opens views and reads the rendered screen dump through World. The
 * board test seeds two rivals, raises the player's resource 5, and expects the three rows in score
 * order with the player second. The other tests cover role-name trimming and upload, and a gift
 * code that pays only once.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using BribeTo.UI;
using Xunit;

/// <summary>
/// The fixture builds Server once for this class, which starts the server process unless one is
/// still running, and disposes it afterwards, which kills the process.
/// </summary>
public class RankTests : IClassFixture<Server>
{
    /// <summary>
    /// Tab is a full click command, while Role and Cdk are path prefixes that the tests append
    /// widget names to.
    /// </summary>
    const string Tab = "click Normal/GameView/node_Menu/btn_Rank";
    const string Role = "Normal/CreateRoleView/node_Tip/";
    const string Cdk = "Normal/CdkView/node_Tip/";

    /// <summary>Another player's entry on the server's board.</summary>
    static void Seed(string role, long score)
    {
        // Wait blocks until the server replies, so the entry is stored before the game asks for
        // the board; a new guid is sent with every call.
        using var http = new HttpClient();
        http.GetStringAsync($"http://127.0.0.1:{Server.Port}/rank/uploadrankdata?username=&rolename={Uri.EscapeDataString(role)}"
            + $"&data1={score}&data2=0&guid={Guid.NewGuid()}&verson=10").Wait();
    }

    /// <summary>
    /// Polls in real time, running frames, for up to Until's default of 10 seconds, and is true
    /// once the dump shows a txt_Msg line with the message.
    /// </summary>
    static bool Toast(string msg) => World.Until(() => World.Show().Contains("txt_Msg " + msg));

    [Fact]
    public void J24_RankTabCreatesARoleThenShowsTheBoardInRankOrder()
    {
        World.StartGame();
        Seed("甲", 3000);
        Seed("乙", 1000);
        // The 2000 added to resource 5 is meant to place the player's count between the seeds'
        // 3000 and 1000, which the expected order below relies on.
        GameUtil.AddResourceCount(5, 2000);
        string mine = "comp_Self/txt_Person " + GameUtil.GetResourceCount(5);
        // With no role yet, the first tab click opens role creation; after confirming the name,
        // the second click opens the rank selection view.
        World.Run(Tab);
        World.Run("type " + Role + "input_Name 丙");
        World.Run("click " + Role + "btn_Sure");
        World.Run(Tab);
        World.Run("click Normal/RankSelectView/btn_Factory");
        Assert.Contains("即将开启，敬请期待！", World.Show());

        // Before the server answers the board is empty and the player's own row reads 200+.
        World.Run("click Normal/RankSelectView/btn_Gear");
        // Before the server's board arrives, the player's own row shows the 200+ rank and the
        // resource-5 count captured in mine.
        Assert.Contains("comp_Self/txt_Rank 200+", World.Show());
        Assert.Contains(mine, World.Show());
        // Waits for the cached board to hold three rows, the two seeds plus the player's own
        // upload, so that reopening renders the server's data.
        World.Run("click Normal/RankView/btn_Back");
        Assert.True(World.Until(() => World.Cache<CacheRank>().GetRankData().Count == 3));

        World.Run("click Normal/RankSelectView/btn_Gear");
        string screen = World.Show();
        // Takes every rank-row name in screen order; the regex stops at the newline, and TrimEnd
        // drops any trailing carriage return or spaces.
        string[] names = Regex.Matches(screen, @"comp_Rank\(Clone\)/txt_Name (.*)").Select(m => m.Groups[1].Value.TrimEnd()).ToArray();
        // Row colours follow position: first is ConstDefine.COLOR_RED and the next two use fixed
        // hex colours, so this checks both the order and the styling.
        Assert.Equal(new[] { "<color=" + ConstDefine.COLOR_RED + ">甲</color>", "<color=#F305B3>丙</color>", "<color=#96B9FF>乙</color>" }, names);
        Assert.Contains("comp_Self/txt_Rank 2", screen);
        Assert.Contains("comp_Self/txt_Name 丙", screen);
        Assert.Contains(mine, screen);
    }

    [Fact]
    public void J25_RoleNameDropsSpacesStopsAt12BytesAndUploads()
    {
        World.StartGame();
        World.Run(Tab);
        // Spaces are removed and input stops at 12 bytes when each CJK character counts as two:
        // four ASCII bytes plus four characters make 12, so the fifth is dropped.
        World.Run("type " + Role + "input_Name ab cd一二三四五");
        // The trailing newline in the expectation proves that nothing follows the fourth
        // character.
        Assert.Contains("input_Name [input] abcd一二三四\n", World.Show());
        World.Run("click " + Role + "btn_Sure");
        Assert.Equal("abcd一二三四", World.Cache<CachePlayer>().GetRoleName());
        Assert.Contains("创建角色成功", World.Show());
        // Creating the role uploads it, so its name shows up in the cached board once the server
        // answers.
        Assert.True(World.Until(() => World.Cache<CacheRank>().GetRankData().Any(r => r.Role_Name == "abcd一二三四")));
        Assert.False(string.IsNullOrEmpty(World.Cache<CachePlayer>().GetUsername()));
    }

    [Fact]
    public void J27_GiftCodePaysOnceAndShowsTheServersReason()
    {
        World.StartGame();
        BCUIPage.ShowPage<CdkViewLogic>();
        // An empty code is refused at once, with no server round trip, so a plain Contains is
        // enough; the unknown code has to wait for the server's reason.
        World.Run("click " + Cdk + "btn_Sure");
        Assert.Contains("txt_Msg 请输入兑换码！", World.Show());
        World.Run("type " + Cdk + "input_Name NOPE");
        World.Run("click " + Cdk + "btn_Sure");
        Assert.True(Toast("无效的兑换码"));
        World.Run("click " + Cdk + "btn_Cancel");
        // One frame lets the closed view go away before it is shown again.
        World.Frames(1);

        // The first pass pays 100 of resource 4, which starts at 0; the second gets the
        // already-used reason and the count stays 100.
        for (int i = 0; i < 2; i++)
        {
            BCUIPage.ShowPage<CdkViewLogic>();
            World.Run("type " + Cdk + "input_Name WELCOME2024");
            World.Run("click " + Cdk + "btn_Sure");
            Assert.True(Toast(i == 0 ? "兑换成功！获得钻石x100" : "此兑换码已经使用过啦！"));
            Assert.Equal(100, GameUtil.GetResourceCount(4));
        }
        // The view is still open after the redemptions.
        Assert.NotNull(BCUIPage.FindPage("CdkViewLogic"));
    }
}
