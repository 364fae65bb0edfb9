/*
 * Checks the diamond-spending pages: the black market draws, the material shop and the gear
 * exchange. Each is driven through World.Run click commands, and the results are read both from
 * World.Show and from the caches. StartCleared unlocks the stations the market pages are gated
 * behind, while the exchange page is opened directly with ShowPage. Resource 4 holds the diamonds
 * spent and resource 2 the gears sold, and Materials counts the upgrade materials owned. Counts
 * turns a reward page's lines into the list of amounts drawn.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using BribeTo.UI;
using Xunit;

public class MarketTests
{
    const string Main = "Normal/MainView/node_Main/";
    /// <summary>
    /// The text shown whenever a purchase lacks diamonds.
    /// </summary>
    const string Short = "txt_Msg 钻石数量不够啦，快去收集吧！";

    static int Materials => World.Cache<CacheMaterial>().GetAllMaterials().Count;

    /// <summary>The game behind the gate with power stations 1..last cleared, as winning their battles does.</summary>
    static void StartCleared(int last)
    {
        World.StartGame();
        var power = World.Cache<CachePower>();
        // Clearing station id also unlocks id + 1, so stations 1 to last are cleared in order.
        for (int id = 1; id <= last; id++) { power.SetPowerKinds(id); power.SetUnlock(id + 1); }
    }

    static int[] Counts(string screen, string node) =>
        Regex.Matches(screen, node + @"/comp_Reward_\d+/txt_Count x(\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();

    [Fact]
    public void J17_BlackMarketDrawsOneTenAndAHundred()
    {
        StartCleared(50);
        World.Run("click " + Main + "btn_BlackMarket");
        const string role = "click Normal/BlackMarketView/node_Role/";
        World.Run(role + "btn_OneTime");
        // With no diamonds the draw is refused, and no reward page opens.
        Assert.Contains(Short, World.Show());
        Assert.Null(BCUIPage.FindPage("RewardViewLogic"));

        GameUtil.AddResourceCount(4, 4000);
        World.Run(role + "btn_OneTime");
        string screen = World.Show();
        // One draw costs 40 of the 4000 diamonds added.
        Assert.Equal(3960, GameUtil.GetResourceCount(4));
        int[] one = Counts(screen, "node_One");
        Assert.Single(one);
        // The new materials match the single reward's count, since none were owned before.
        Assert.Equal(one[0], Materials);
        Assert.DoesNotContain("node_Ten", screen);
        World.Run("click Normal/RewardView/node_Close");
        World.Frames(1);

        World.Run(role + "btn_TenTimes");
        int[] ten = Counts(World.Show(), "node_Ten");
        Assert.Equal(10, ten.Length);
        // Ten draws cost 360, taking 3960 down to 3600.
        Assert.Equal(3600, GameUtil.GetResourceCount(4));
        Assert.Equal(one[0] + ten.Sum(), Materials);
        World.Run("click Normal/RewardView/node_Close");
        World.Frames(1);

        World.Run(role + "btn_MoreTimes");
        Assert.Equal(0, GameUtil.GetResourceCount(4));
        // The hundred draw spends all 3600 left and adds between 100 and 300 materials.
        Assert.InRange(Materials - one[0] - ten.Sum(), 100, 300);
        Assert.Contains("恭喜你，百次抽取成功！", World.Show());
        World.Run("click Normal/CommonTipView/node_Tip/btn_Sure");
        // Confirming the success dialog also closes the black market page.
        Assert.Null(BCUIPage.FindPage("BlackMarketViewLogic"));
    }

    [Fact]
    public void J18_MaterialShopBuysAfterConfirmAndRestocks()
    {
        StartCleared(50);
        World.Run("click " + Main + "btn_MaterialShop");
        const string shop = "Normal/MaterialShopView/node_Business/";
        var cache = World.Cache<CacheMaterialShop>();
        var offer = World.Dal<DalBusiness>().GetDataById(cache.GetAllBusinesses()[0].Id);
        // A fresh restock counts down from two hours, so the timer reads 02:00:00 or 01:59:5x.
        Assert.Matches("刷新倒计时: 0(2:00:00|1:59:5)", World.Show());
        World.Run("click " + shop + "comp_Business_1/btn_Buy");
        Assert.Contains(Short, World.Show());

        GameUtil.AddResourceCount(4, 1000);
        World.Run("click " + shop + "comp_Business_1/btn_Buy");
        Assert.Contains("确认花费钻石x" + offer.Cost + "购买升级材料吗", World.Show());
        // Diamonds are spent only after the confirm dialog is accepted.
        Assert.Equal(1000, GameUtil.GetResourceCount(4));
        World.Run("click Normal/CommonTipView/node_Tip/btn_Sure");
        Assert.Equal(1000 - offer.Cost, GameUtil.GetResourceCount(4));
        Assert.Equal(offer.Count, Materials);
        // A bought offer's State becomes 1 and its buy button disappears, while slot 2 keeps its
        // own.
        Assert.Equal(1, cache.GetAllBusinesses()[0].State);
        string screen = World.Show();
        Assert.DoesNotContain("comp_Business_1/btn_Buy", screen);
        Assert.Contains("comp_Business_2/btn_Buy", screen);

        World.Run("click " + shop + "btn_Refresh");
        // A manual refresh costs 20 diamonds and brings slot 1's buy button back.
        Assert.Equal(980 - offer.Cost, GameUtil.GetResourceCount(4));
        Assert.Contains("刷新成功！", World.Show());
        Assert.Contains("comp_Business_1/btn_Buy", World.Show());

        World.Frames(1);
        World.Run("click " + shop + "comp_Business_1/btn_Buy");
        World.Run("click Normal/CommonTipView/node_Tip/btn_Sure");
        Assert.DoesNotContain("comp_Business_1/btn_Buy", World.Show());
        var refresh = World.Cache<CacheRefresh>();
        // A refresh tick of now makes the next second's tick restock the shop and push the tick
        // 7200 s ahead.
        refresh.SetRefreshTick(GameUtil.NowTick());
        World.Seconds(1.1f);
        Assert.Contains("comp_Business_1/btn_Buy", World.Show());
        Assert.InRange(refresh.GetRefreshTick() - GameUtil.NowTick(), 7198, 7200);

        World.Run("click Normal/MaterialShopView/btn_Help");
        Assert.Contains("材料经验说明", World.Show());
    }

    [Fact]
    public void J19_ExchangeSellsGearsForTheIndex()
    {
        World.StartGame();
        BCUIPage.ShowPage<BusinessViewLogic>();
        var business = World.Cache<CacheBusiness>();
        const string index = "Normal/BusinessView/node_Business/node_Index/";
        // The description shows the current index as the diamonds paid for 100000 gears.
        Assert.Contains("说明: 出售10万齿轮可获得" + business.GetIndex() + "钻石", World.Show());
        Assert.Matches(@"BusinessView/txt_Time 刷新倒计时: \d+小时\d+分钟\d+秒", World.Show());

        UnityEngine.Advertisements.Advertisement.NextResult = UnityEngine.Advertisements.ShowResult.Skipped;
        // With a skipped ad the refresh keeps index 1; a finished ad rerolls it into 14..20.
        business.SetIndex(1);
        World.Run("click " + index + "btn_Refresh");
        World.Frames(2);
        Assert.Equal(1, business.GetIndex());
        UnityEngine.Advertisements.Advertisement.NextResult = UnityEngine.Advertisements.ShowResult.Finished;
        World.Run("click " + index + "btn_Refresh");
        World.Frames(2);
        int b = business.GetIndex();
        Assert.InRange(b, 14, 20);
        // The index is shown divided by 10, so 17 reads as 1.7.
        Assert.Contains("当前指数: " + b / 10f + "（最高2）", World.Show());

        World.Run("click " + index + "btn_Sell");
        const string tip = "click Normal/SelectCountView/node_Tip/";
        World.Run(tip + "btn_Sure");
        Assert.Contains("先选择出售数量吧", World.Show());
        // From no amount, reduce then add leaves one lot of 100000 gears, worth b diamonds.
        World.Run(tip + "btn_Reduce");
        World.Run(tip + "btn_Add");
        Assert.Contains("node_Tip/txt_Count 10万", World.Show());
        Assert.Contains("可获得钻石: " + b, World.Show());
        World.Run(tip + "btn_Sure");
        // A new game holds too few gears for one lot.
        Assert.Contains("齿轮数量不够啦，快去收集吧！", World.Show());

        // The gears already held plus 250000 - 10 give 250000. Max picks whole lots only, which is
        // 2 lots (200000), leaving 50000 and paying 2 × b.
        GameUtil.AddResourceCount(2, 250000 - 10);
        World.Run(tip + "btn_Max");
        Assert.Contains("node_Tip/txt_Count 20万", World.Show());
        World.Run(tip + "btn_Sure");
        Assert.Equal(50000, GameUtil.GetResourceCount(2));
        Assert.Equal(2 * b, GameUtil.GetResourceCount(4));
        Assert.Contains("出售成功！获得钻石x" + 2 * b, World.Show());
    }
}
