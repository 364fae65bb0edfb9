/*
 * Checks the main game page and the pages it opens, from a started game through World's UI
 * harness, using paths and text read from World.Show. GameTests covers the tab menu, factory,
 * shop, role upgrade, settings and dialogs; its Click helper asserts that the harness accepted the
 * click and then runs a frame. State is set straight into caches and, where a restart must see it,
 * written with FastPersist. World.StartGame(World.SaveFolder) then reloads that save, to check
 * offline pay, restocks and settings that persist. GameServerTests uses the Server fixture for the
 * leaderboard upload and the time check on resume.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using BribeTo.UI;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>The game page and what it opens, behind the start gate, with no game server.</summary>
public class GameTests
{
    const string Menu = "Normal/GameView/node_Menu/";
    const string Main = "Normal/MainView/node_Main/";
    const string Factory = "Normal/FactoryView/node_Factory/";

    /// <summary>Clicks a live button and lets a frame run (pending destroys, ad answers).</summary>
    internal static void Click(string path)
    {
        // World.Run returns an empty string on success and an error text otherwise, such as "not
        // clickable…", so a click that was refused fails here.
        Assert.Equal("", World.Run("click " + path));
        World.Frames(1);
    }

    static long Gold => GameUtil.GetResourceCount(3);

    /// <summary>
    /// A tab counts as selected when its img_Select child is active under the game page's menu.
    /// </summary>
    static bool Selected(string tab) => BCUIPage.FindPage("GameViewLogic").transform.Find("node_Menu/" + tab + "/img_Select").gameObject.activeSelf;

    [Fact]
    public void J5_TabsSwitchPagesAndOpeningPaysOfflineGoldAndRestocks()
    {
        World.StartGame();
        Assert.Contains("Normal/MainView/node_Main/btn_Factory", World.Show());
        Assert.Contains("PopUp/TopView/node_Resource/node_Gold/txt_Gold 1000", World.Show());
        Assert.True(Selected("btn_Main") && !Selected("btn_Shop"));
        Click(Menu + "btn_Shop");
        Assert.Contains("Normal/ShopView", World.Show());
        Assert.DoesNotContain("Normal/MainView", World.Show());
        Assert.True(Selected("btn_Shop") && !Selected("btn_Main"));
        Click(Menu + "btn_Role");
        // The role tab is gated at station 50; the refused click leaves the shop page open.
        Assert.Contains("txt_Msg 需通关电站第50关", World.Show());
        Assert.Contains("Normal/ShopView", World.Show());
        Click(Menu + "btn_Set");
        Assert.Contains("Normal/SetView", World.Show());
        Assert.DoesNotContain("Normal/ShopView", World.Show());
        Click(Menu + "btn_Main");
        Assert.Contains("Normal/MainView", World.Show());
        Assert.DoesNotContain("Normal/SetView", World.Show());

        // Away 100 s holding station 1 (1 gold a second), past the material shop's restock time.
        World.Cache<CachePower>().SetPowerKinds(1);
        // Each change is written with FastPersist, so the restart below reads it from the save
        // folder rather than from memory.
        World.Cache<CachePower>().FastPersist<MPower>();
        // A player tick 100 s in the past reads as 100 s away, so the offline dialog shows
        // 00:01:40 or 00:01:41 and pays 100 or 101 gold at 1 gold a second.
        World.Cache<CachePlayer>().SetTick((int)GameUtil.NowTick() - 100);
        World.Cache<CachePlayer>().FastPersist<MPlayer>();
        // A refresh tick already past makes the restart restock the material shop, so the first
        // offer gets a new Guid.
        World.Cache<CacheRefresh>().SetRefreshTick(GameUtil.NowTick() - 1);
        World.Cache<CacheRefresh>().FastPersist<MRefresh>();
        string stock = World.Cache<CacheMaterialShop>().GetAllBusinesses()[0].Guid;

        World.StartGame(World.SaveFolder);
        Match paid = Regex.Match(World.Show(), "Normal/OfflineView/node_Tip/txt_Tip 离线时长: 00:01:4[01].*获得: 金币x(10[01])！");
        Assert.True(paid.Success, World.Show());
        long gold = Gold;
        World.Run("click Normal/OfflineView/node_Tip/btn_Sure");
        // The offline gold is added only when the dialog is confirmed, not when it is shown.
        Assert.Equal(gold + long.Parse(paid.Groups[1].Value), Gold);
        Assert.NotEqual(stock, World.Cache<CacheMaterialShop>().GetAllBusinesses()[0].Guid);
        Assert.True(World.Cache<CacheRefresh>().GetRefreshTick() > GameUtil.NowTick());
    }

    [Fact]
    public void J6_TickCountsBuffsDownProducesAndPaysAndEndsBuffs()
    {
        World.StartGame();
        var shop = World.Cache<CacheShop>();
        World.Cache<CachePower>().SetPowerKinds(1);
        shop.SetEatData(1);
        // 1798 off a buff leaves 2 s; 1797 off the other leaves 3 s.
        shop.ReduceTime(1, 1798);
        shop.SetEatData(2);
        shop.ReduceTime(2, 1797);
        // Timer 0 lets factory 1 produce on the very next tick.
        World.Cache<CacheFactory>().GetAllFactorys()[0].Timer = 0;
        World.Run("click " + Main + "btn_Factory");
        Assert.Contains("comp_Factory_1/txt_CurLevel 单个工人产出:0.2个/分钟", World.Show());

        // Gear buff 2 s, gold buff 3 s: each tick counts both down, then pays.
        long gold = Gold;
        Assert.True(World.Until(() => Gold != gold));
        // The gold buff doubles station 1's 1 gold a second to 2, and the gear buff doubles
        // factory 1 to 2 outputs.
        Assert.Equal(gold + 2, Gold);
        Assert.Equal(2, World.Cache<CacheFactory>().GetOutputById(1));
        Assert.Equal((1, 2), (shop.GetShopData(1).Time, shop.GetShopData(2).Time));
        gold = Gold;
        Assert.True(World.Until(() => Gold != gold));
        Assert.Equal(gold + 2, Gold);
        // After the gear buff ends, the rate shown halves from 0.2 to 0.1.
        Assert.Contains("comp_Factory_1/txt_CurLevel 单个工人产出:0.1个/分钟", World.Show());
        Assert.Contains("comp_Factory_1/txt_NextLevel 当前产出:1个/分钟", World.Show());

        // The gold buff ends with the factory page closed, and that second still pays.
        Click("Normal/FactoryView/btn_Back");
        gold = Gold;
        Assert.True(World.Until(() => shop.GetShopData(2).Time == 0));
        Assert.Equal(gold + 1, Gold);
        // Output stays at 2: nothing more is produced once the gear buff is gone in these seconds.
        Assert.Equal(2, World.Cache<CacheFactory>().GetOutputById(1));
    }

    [Fact]
    public void J9_MainMenuOpensTheFactoryAndGatesTheRest()
    {
        World.StartGame();
        // Each of these three buttons must show the station-50 gate message; two seconds pass
        // between clicks.
        foreach (string button in new[] { "btn_Explore", "btn_BlackMarket", "btn_MaterialShop" })
        {
            Click(Main + button);
            Assert.Contains("txt_Msg 需通关电站第50关", World.Show());
            World.Seconds(2);
        }
        Click(Main + "btn_Business");
        // The business button is shown as not open yet, even though the exchange page exists
        // (MarketTests opens it directly).
        Assert.Contains("txt_Msg 暂未开放", World.Show());
        Click(Main + "btn_Factory");
        Assert.Contains("Normal/FactoryView/node_Factory/txt_FreePerson 当前空闲工人:0", World.Show());
    }

    [Fact]
    public void J10_FactoryUpgradesCollectsAndRecruits()
    {
        World.StartGame();
        Click(Main + "btn_Factory");
        Click(Factory + "comp_Factory_1/btn_Upgrade");
        Assert.Contains("txt_Msg 空闲的工人已经不够啦！", World.Show());
        // One-key mode is the default, so the single recruit button is not a live button on
        // screen.
        Assert.DoesNotContain("node_Recruit/btn_Recruit [button]", World.Show());

        // 1000 starting gold plus 24500 gives 25500; one-key recruit hires 25 workers at 1000 each
        // and leaves 500, too little for one more.
        GameUtil.AddResourceCount(3, 24500);
        Click(Factory + "node_Recruit/btn_OnekeyRecruit");
        Assert.Equal((65L, 500L), (GameUtil.GetResourceCount(1), Gold));
        Assert.Contains("txt_FreePerson 当前空闲工人:25", World.Show());
        Click(Factory + "node_Recruit/btn_OnekeyRecruit");
        Assert.Contains("txt_Msg 没有足够的金币招人啦！", World.Show());

        Click(Factory + "btn_OnekeyUpgrade");
        // One-key upgrade spends 20 of the 25 workers, leaving 5, which is too few to upgrade
        // factory 2.
        Assert.Contains("comp_Factory_4/txt_Level 等级:3", World.Show());
        Assert.Contains("txt_FreePerson 当前空闲工人:5", World.Show());
        Click(Factory + "comp_Factory_2/btn_Upgrade");
        Assert.Contains("txt_Msg 空闲的工人已经不够啦！", World.Show());

        Click(Factory + "comp_Factory_1/btn_Get");
        Assert.Contains("txt_Msg 当前机器暂时没有产出哦！", World.Show());
        World.Cache<CacheFactory>().SetOutputById(1, 7);
        Click(Factory + "comp_Factory_1/btn_Get");
        Assert.Contains("txt_Msg 获得齿轮 x7", World.Show());
        // The 7 gears collected join 10 already held, making 17.
        Assert.Equal(17, GameUtil.GetResourceCount(2));
        Assert.Contains("comp_Factory_1/txt_Output 已产出:0", World.Show());

        Click("Normal/FactoryView/btn_Help");
        Assert.Contains("Normal/HelpView/node_Help/txt_Help", World.Show());
        Click("Normal/HelpView/node_Help/btn_Close");
        Click("Normal/FactoryView/btn_Back");
        Assert.DoesNotContain("FactoryView", World.Show());
    }

    [Fact]
    public void J14_ShopSlotsPayAfterFinishedAdsOnly()
    {
        World.StartGame();
        var shop = World.Cache<CacheShop>();
        Click(Menu + "btn_Shop");
        // Advertisement.NextResult sets the answer of the next ad. A failed ad shows the no-ad
        // message, and a skipped ad pays nothing, as the counts and resource 4 show.
        Advertisement.NextResult = ShowResult.Failed;
        Click("Normal/ShopView/node_Buy/btn_Ads");
        Assert.Contains("txt_Msg 当前暂无广告，请稍后重试", World.Show());
        Advertisement.NextResult = ShowResult.Skipped;
        Click("Normal/ShopView/node_Get/btn_Ads");
        Assert.Equal((5, 5, 0L), (shop.GetShopData(2).Count, shop.GetShopData(3).Count, GameUtil.GetResourceCount(4)));

        Advertisement.NextResult = ShowResult.Finished;
        Click("Normal/ShopView/node_Eat/btn_Ads");
        Assert.Equal(4, shop.GetShopData(1).Count);
        // A finished ad starts a 1800 s buff; 1798 allows for the seconds that pass before the
        // check.
        Assert.InRange(shop.GetShopData(1).Time, 1798, 1800);
        Assert.Contains("node_Eat/txt_Times 今日剩余次数:4", World.Show());
        Click("Normal/ShopView/node_Buy/btn_Ads");
        Assert.InRange(shop.GetShopData(2).Time, 1798, 1800);
        // Waits up to 3 s for the countdown to show 00:29:5x.
        Assert.True(World.Until(() => World.Show().Contains("node_Buy/txt_Time 结束倒计时:00:29:5"), 3));
        World.Seconds(1);
        Assert.Contains("node_Barrage/txt_Barrage(Clone) 恰饭啦", World.Show());

        // Five finished get ads at 500 each give the 2500 of resource 4 and use up the daily
        // count, after which the button can no longer be clicked.
        for (int left = 5; left > 0; left--) Click("Normal/ShopView/node_Get/btn_Ads");
        Assert.Equal(2500, GameUtil.GetResourceCount(4));
        Assert.Contains("txt_Msg 获得钻石x500", World.Show());
        Assert.Contains("node_Get/txt_Times 今日剩余次数:0", World.Show());
        Assert.StartsWith("not clickable", World.Run("click Normal/ShopView/node_Get/btn_Ads"));
    }

    [Fact]
    public void J15_J16_RoleShowsBodiesAndUpgradeTurnsMaterialsIntoLevels()
    {
        World.StartGame();
        // Stations must be cleared to 50 to open the role tab.
        World.Cache<CachePower>().SetUnlock(50);
        World.Cache<CachePower>().SetPowerKinds(50);
        Click(Menu + "btn_Role");
        Assert.Contains("Normal/RoleView/node_Attr/txt_Hp 生命: 500", World.Show());
        Assert.Contains("Normal/RoleView/node_Attr/txt_Atk 攻击: 30", World.Show());
        Click("Normal/RoleView/node_Role/comp_Body_3");
        const string up = "Normal/UpgradeView/node_Upgrade/";
        Assert.Contains(up + "txt_Body 升级部位: 左臂", World.Show());
        Assert.Contains(up + "txt_NeedExp 升级需要经验: 25", World.Show());
        Click(up + "btn_Upgrade");
        Assert.Contains("txt_Msg 请先选择升级材料", World.Show());
        Click(up + "btn_AddAll");
        Assert.Contains("txt_Msg 升级材料库存不足", World.Show());

        // A green screw (quality 1) and a blue gear set (quality 2), picked on the material page.
        var materials = World.Cache<CacheMaterial>();
        // Materials 1 and 4 enter the grid in that order, so comp_Material_1 is the gear set worth
        // 12 experience.
        materials.AddMaterial(1);
        materials.AddMaterial(4);
        Click(up + "node_Cost/node_Grid/comp_Cost_1");
        const string grid = "Normal/MaterialView/node_Material/node_Grid/";
        Assert.Contains(grid + "comp_Material_0/txt_Name <color=#049C00>低级螺丝</color>", World.Show());
        Assert.Contains(grid + "comp_Material_1/txt_Name <color=#004CBE>低级齿轮组</color>", World.Show());
        Click(grid + "comp_Material_1");
        Click("Normal/MaterialView/btn_Sure");
        Assert.Contains(up + "node_Cost/node_Grid/comp_Cost_1/txt_Name <color=#004CBE>低级齿轮组</color>", World.Show());
        Assert.Contains(up + "txt_AddExp 增加经验: 12", World.Show());
        Click(up + "btn_Upgrade");
        Assert.Contains("txt_Msg 左臂经验增加12", World.Show());
        // Only the picked material is spent; the unpicked screw stays.
        Assert.Single(materials.GetAllMaterials());

        // 12 stored + 2 + 3 x 28 = 98: levels 1->2 (25), 2->3 (30), 3->4 (35) leave 8.
        for (int i = 0; i < 3; i++) materials.AddMaterial(7);
        Click(up + "btn_AddAll");
        // AddAll picks the screw and the three new materials: 2 + 3 × 28 = 86.
        Assert.Contains(up + "txt_AddExp 增加经验: 86", World.Show());

        // Every pick undone on the material page: nothing is added or spent.
        Click(up + "node_Cost/node_Grid/comp_Cost_1");
        // AddAll had picked all four grid items; clicking each once unpicks it.
        for (int i = 0; i < 4; i++) Click(grid + "comp_Material_" + i);
        Click("Normal/MaterialView/btn_Sure");
        Assert.Contains(up + "txt_AddExp 请选择升级材料", World.Show());
        Click(up + "btn_Upgrade");
        Assert.Contains("txt_Msg 请先选择升级材料", World.Show());
        // Confirming with no picks spends nothing, so all four materials remain.
        Assert.Equal(4, materials.GetAllMaterials().Count);
        Click(up + "btn_AddAll");
        Click(up + "btn_Upgrade");
        Assert.Contains("txt_Msg 恭喜升级！左臂等级+3", World.Show());
        Assert.Equal((4, 8), (World.Cache<CacheRole>().GetLevel(3), World.Cache<CacheRole>().GetExp(3)));
        Assert.Empty(materials.GetAllMaterials());
        // Attack rises by 12 with the three new levels of body 3.
        Assert.Contains("Normal/RoleView/node_Attr/txt_Atk 攻击: 42", World.Show());
        Assert.Contains("Normal/RoleView/node_Role/comp_Body_3/txt_Level 等级:4", World.Show());
    }

    [Fact]
    public void J26_SettingsSwitchesFlipPersistAndMuteTheClick()
    {
        World.StartGame();
        Click(Menu + "btn_Set");
        Assert.Contains("Normal/SetView/txt_Id 账号: 未创建角色", World.Show());
        // Turning the recruit and upgrade switches off swaps each node's Open button for Close.
        Click("Normal/SetView/node_Recruit/btn_Open");
        Click("Normal/SetView/node_Upgrade/btn_Open");
        Assert.Contains("Normal/SetView/node_Recruit/btn_Close", World.Show());
        Assert.DoesNotContain("Normal/SetView/node_Recruit/btn_Open", World.Show());

        var audio = GameObject.Find("Main Camera").GetComponent<AudioSource>();
        // Counts click sounds on the camera's AudioSource. Voice's Open button mutes it, so the
        // two recruit toggles after it add nothing. Only one click is counted across those three
        // clicks, and switching voice back and muting again adds one more.
        int played = audio.played;
        Click("Normal/SetView/node_Voice/btn_Open");
        Click("Normal/SetView/node_Recruit/btn_Close");
        Click("Normal/SetView/node_Recruit/btn_Open");
        Assert.Equal(played + 1, audio.played);
        Click("Normal/SetView/node_Voice/btn_Close");
        Click("Normal/SetView/node_Voice/btn_Open");
        Assert.Equal(played + 2, audio.played);

        // Console output is captured to check what the click prints and is restored in finally,
        // even if the click throws.
        var console = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try { Click("Normal/SetView/node_QQ"); }
        finally { Console.SetOut(console); }
        Assert.Contains("OpenURL http://shang.qq.com/", printed.ToString());

        // Restarted: the switches hold, voice stays muted, and the factory shows the single buttons.
        World.StartGame(World.SaveFolder);
        Assert.True(GameObject.Find("Main Camera").GetComponent<AudioSource>().mute);
        Click(Main + "btn_Factory");
        Assert.DoesNotContain("btn_OnekeyUpgrade", World.Show());
        Assert.DoesNotContain("btn_OnekeyRecruit", World.Show());
        Click(Factory + "node_Recruit/btn_Recruit");
        // With one-key off, the single recruit spends the whole 1000 starting gold.
        Assert.Equal((41L, 0L), (GameUtil.GetResourceCount(1), Gold));
    }

    [Fact]
    public void J33_DialogsConfirmCloseAndHonourFalseFlags()
    {
        World.StartGame();
        int called = 0;
        // The text after the first bar is followed by two false flags. With them the cancel button
        // is hidden, and a click outside (node_Close) leaves the dialog open.
        BCUIPage.ShowPage<CommonTipViewLogic>(new Message(() => called++, "确定吗|false|false"));
        Assert.Contains("Normal/CommonTipView/node_Tip/txt_Tip 确定吗", World.Show());
        Assert.DoesNotContain("btn_Cancel", World.Show());
        Click("Normal/CommonTipView/node_Close");
        Assert.Contains("CommonTipView", World.Show());
        Click("Normal/CommonTipView/node_Tip/btn_Sure");
        // Confirming runs the callback once and closes the dialog.
        Assert.Equal(1, called);
        Assert.DoesNotContain("CommonTipView", World.Show());

        BCUIPage.ShowPage<CommonTipViewLogic>(new Message(() => called++, "再来"));
        Click("Normal/CommonTipView/node_Tip/btn_Cancel");
        BCUIPage.ShowPage<CommonTipViewLogic>(new Message(() => called++, "再来"));
        // Without the flags, both cancel and the outside click close the dialog without running
        // the callback.
        Click("Normal/CommonTipView/node_Close");
        Assert.DoesNotContain("CommonTipView", World.Show());

        BCUIPage.ShowPage<HelpViewLogic>(new Message(null, "帮助"));
        Assert.Contains("Normal/HelpView/node_Help/txt_Help 帮助", World.Show());
        Click("Normal/HelpView/node_Close");
        BCUIPage.ShowPage<OfflineViewLogic>(new Message(() => called++, "离线"));
        Click("Normal/OfflineView/node_Close");
        // Closing the offline dialog from outside still runs its callback, raising the count to 2.
        Assert.Equal(2, called);
        BCUIPage.ShowPage<ClearViewLogic>();
        // The clear dialog's path uses the Logic class name, unlike the other views.
        Click("Normal/ClearViewLogic/node_Tip/btn_Sure");
        BCUIPage.ShowPage<ClearViewLogic>();
        Click("Normal/ClearViewLogic/node_Tip/btn_Cancel");
        Assert.DoesNotContain("ClearViewLogic", World.Show());
        Assert.DoesNotContain("HelpView", World.Show());
        Assert.DoesNotContain("OfflineView", World.Show());
    }
}

/// <summary>The game page's server calls: leaderboard upload and the resume time check.</summary>
public class GameServerTests : IClassFixture<Server>
{
    /// <summary>
    /// The Server fixture stands in for the game server these facts call.
    /// </summary>
    [Fact]
    public void J7_OpeningUploadsTheRoleAndFetchesTheBoard()
    {
        World.StartGame();
        World.Cache<CachePlayer>().SetRolename("发电员");
        World.Cache<CachePlayer>().FastPersist<MPlayer>();
        GameUtil.AddResourceCount(5, 4321);
        // The score uploaded is resource 5, read after adding 4321, as text to compare with the
        // board entry's Data1.
        string score = GameUtil.GetResourceCount(5).ToString();
        World.StartGame(World.SaveFolder);
        var rank = World.Cache<CacheRank>();
        // The restart uploads the named role and then fetches the board; Until waits until an
        // entry with that name and score comes back.
        Assert.True(World.Until(() => rank.GetRankData().Exists(r => r.Role_Name == "发电员" && r.Data1 == score)));
        string username = World.Cache<CachePlayer>().GetUsername();
        // The username is 1000 followed by four digits and must match the uploaded entry's.
        Assert.Matches("^1000\\d{4}$", username);
        Assert.Equal(username, rank.GetRankData().Find(r => r.Role_Name == "发电员" && r.Data1 == score).Username);
    }

    [Fact]
    public void J8_ResumePaysOfflineGearsAndGoldAndAWrongClockQuits()
    {
        World.StartGame();
        var player = World.Cache<CachePlayer>();
        var factory = World.Cache<CacheFactory>();
        World.Cache<CachePower>().SetPowerKinds(1);
        // Station 1 pays 1 gold a second, so 150 s away pays 150 or 151 gold.
        factory.SetLevelUp(1, 2);
        // A gear buff with 100 s left runs out while away, and the open factory page redraws.
        World.Cache<CacheShop>().SetEatData(1);
        // 1700 off the 1800 s buff leaves 100 s, which runs out during the 150 s away.
        World.Cache<CacheShop>().ReduceTime(1, 1700);
        World.Click("Normal/MainView/node_Main/btn_Factory");
        Assert.Contains("comp_Factory_1/txt_CurLevel 单个工人产出:0.2个/分钟", World.Show());
        int away = (int)GameUtil.NowTick() - 150;
        player.SetTick(away);
        World.Run("pause");
        // Pausing must not overwrite the tick set just before, or the resume would not see 150 s
        // away.
        Assert.Equal(away, player.GetTick());
        World.Run("resume");
        Assert.True(World.Until(() => World.Show().Contains("OfflineView")));
        // The open factory page redraws with the buff gone, at 0.1.
        Assert.Contains("comp_Factory_1/txt_CurLevel 单个工人产出:0.1个/分钟", World.Show());
        Assert.Equal(6, factory.GetOutputById(1));
        Assert.Equal(2, factory.GetOutputById(2));
        Assert.Matches("获得: 金币x15[01]！", World.Show());
        GameTests.Click("Normal/OfflineView/node_Tip/btn_Sure");

        // The time server answers ten minutes ahead.
        TcpListener clock = Server.AnswerClock(600000);
        try
        {
            player.SetTick((int)GameUtil.NowTick() - 150);
            World.Run("resume");
            // A clock that disagrees shows the time check failure and pays nothing: the outputs
            // keep their values and no offline dialog opens.
            Assert.True(World.Until(() => World.Show().Contains("时间校验失败，Error : 002")));
            Assert.Equal(6, factory.GetOutputById(1));
            Assert.DoesNotContain("OfflineView", World.Show());
            World.Seconds(5.5f);
            // The quit is requested after about 6 s: not yet at 5.5 s, but by 6.1 s.
            Assert.False(Engine.QuitRequested);
            World.Seconds(0.6f);
            Assert.True(Engine.QuitRequested);
        }
        finally
        {
            // Runs even when an assert fails: the clock listener is stopped and a new Server is
            // built.
            clock.Stop();
            new Server();
        }
    }
}
