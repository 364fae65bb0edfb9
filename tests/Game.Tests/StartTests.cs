/*
 * Checks what a launch sets up on a fresh save, and what a restart on the same save folder keeps
 * or resets. World.Start gives each launch a new temporary save folder unless one is passed in.
 * Other tests cover the notice view, the top bar's gold display, toasts and waiting overlay, and
 * GameUtil's number, time, sort and parse helpers, which are called directly without a scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BribeTo.UI;
using UnityEngine;
using Xunit;

public class StartTests
{
    /// <summary>
    /// Year, month and day joined by dashes with no zero padding, the form the player cache stores.
    /// </summary>
    static string Today => DateTime.Today.Year + "-" + DateTime.Today.Month + "-" + DateTime.Today.Day;

    [Fact]
    public void J1_LaunchShowsStartAndSeedsANewSave()
    {
        World.Start();
        Assert.Contains("Normal/StartView/txt_GameVersion 版本号: 1.0.27", World.Show());
        var player = World.Cache<CachePlayer>();
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, player.GetPlayerGuid());
        Assert.Equal(Today, player.GetDate());
        // A new save starts resources 1 to 4 at 40, 10, 1000 and 0.
        Assert.Equal(new long[] { 40, 10, 1000, 0 }, Array.ConvertAll(new[] { 1, 2, 3, 4 }, GameUtil.GetResourceCount));
        // Launching writes the player save file under db.
        Assert.True(File.Exists(Path.Combine(World.SaveFolder, "db", "new_player")));
    }

    [Fact]
    public void J1_ANewDayResetsTheDailyCounts()
    {
        World.Start();
        var shop = World.Cache<CacheShop>();
        // The eat count and a past date are both persisted before restarting on the same folder.
        // The new day resets shop 1's list to 5 entries, stamps today's date and sets a business
        // index between 8 and 20.
        shop.SetEatData(1);
        shop.FastPersist<MShop>();
        var player = World.Cache<CachePlayer>();
        player.SetDate("2000-1-1");
        player.FastPersist<MPlayer>();

        World.Start("main", World.SaveFolder);
        Assert.Equal(5, World.Cache<CacheShop>().GetShopData(1).Count);
        Assert.Equal(Today, World.Cache<CachePlayer>().GetDate());
        Assert.InRange(World.Cache<CacheBusiness>().GetIndex(), 8, 20);
    }

    [Fact]
    public void J3_NoticeOpensTheChangeLogAndCloses()
    {
        World.Start();
        World.Run("click Normal/StartView/btn_Notice");
        Assert.Contains("1.0.27更新", World.Show());
        World.Run("click Normal/NoticeView/node_Notice/btn_Close");
        World.Frames(1);
        Assert.DoesNotContain("NoticeView", World.Show());
    }

    [Fact]
    public void J4_TopBarRedrawsOnCurrencyUpdateAndShowsToasts()
    {
        World.Start();
        GameUtil.ShowTop(true);
        // Gold starts at 1000, so adding 11345 makes 12345. It shows as 1.23万 only after the
        // CurrencyUpdate notification makes the top bar redraw.
        GameUtil.AddResourceCount(3, 12345 - 1000);
        Singleton<NotifacitionCenter>.Instance.PushNotification(new NotifyEvent(EventDefine.CurrencyUpdate));
        Assert.Contains("node_Gold/txt_Gold 1.23万", World.Show());

        // The true flag wraps the message in ConstDefine.COLOR_RED; two simulated seconds later
        // the toast is gone.
        GameUtil.ShowMessage("警告", true);
        Assert.Contains("txt_Msg <color=" + ConstDefine.COLOR_RED + ">警告</color>", World.Show());
        World.Seconds(2);
        Assert.DoesNotContain("txt_Msg", World.Show());

        GameUtil.ShowWaiting("请稍候");
        Assert.Contains("node_Waiting/txt_Waiting 请稍候", World.Show());
        GameUtil.HideWaiting();
        Assert.DoesNotContain("请稍候", World.Show());
    }

    [Fact]
    public void J34_SavesSurviveARestartAndClearKeepsOnlyNewFiles()
    {
        World.Start();
        // Straight after the add, the resource file on disk does not hold 77. The restart still
        // reads 77 back and removes the stray db file, while new_resource remains.
        GameUtil.AddResourceCount(4, 77);
        string stray = Path.Combine(World.SaveFolder, "db", "old_cache");
        File.WriteAllText(stray, "x");
        Assert.DoesNotContain("77", File.ReadAllText(Path.Combine(World.SaveFolder, "db", "new_resource")));

        World.Start("main", World.SaveFolder);
        Assert.Equal(77, GameUtil.GetResourceCount(4));
        Assert.False(File.Exists(stray));
        Assert.True(File.Exists(Path.Combine(World.SaveFolder, "db", "new_resource")));
    }

    [Fact]
    public void J37_NumberTimeAndListHelpers()
    {
        // Below 10000 the number is printed as is. 123456 gives 12.34万, not 12.35, so digits past
        // the second decimal are cut. Trailing zeros are dropped, as in 21000 giving 2.1万, and
        // long and double inputs agree.
        Assert.Equal("9999", GameUtil.NumToString(9999L));
        Assert.Equal("12.34万", GameUtil.NumToString(123456L));
        Assert.Equal("1.23亿", GameUtil.NumToString(123456789L));
        Assert.Equal("1.05万", GameUtil.NumToString(10500L));
        Assert.Equal("2.1万", GameUtil.NumToString(21000L));
        Assert.Equal("2.1亿", GameUtil.NumToString(210000000L));
        Assert.Equal("2.1万", GameUtil.NumToString(21000.0));
        // 3725 s is 1 h 2 min 5 s; passing true drops the hours field.
        Assert.Equal("01:02:05", GameUtil.SecToHourStr(3725));
        Assert.Equal("02:05", GameUtil.SecToHourStr(3725, true));

        // Sorting is by the numeric value of Ranking: "10" comes after "9", where string order
        // would put it first.
        var ranks = new List<MRank> { new MRank { Ranking = "10" }, new MRank { Ranking = "9" }, new MRank { Ranking = "1" } };
        Assert.Equal(new[] { "1", "9", "10" }, GameUtil.InsertSort(ranks).ConvertAll(r => r.Ranking));

        // Entries are split on commas, then into type, id and count on underscores; a two-part
        // entry throws IndexOutOfRangeException.
        List<Res> res = GameUtil.resToArray("1_2_300,3_4_5");
        Assert.Equal((1, 2, 300), (res[0].Type, res[0].ID, res[0].Count));
        Assert.Equal((3, 4, 5), (res[1].Type, res[1].ID, res[1].Count));
        Assert.Throws<IndexOutOfRangeException>(() => GameUtil.resToArray("1_2"));
    }
}
