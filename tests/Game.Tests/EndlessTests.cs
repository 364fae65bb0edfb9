/*
 * Drives endless mode through the UI as a player would, using the World helpers. Each test first
 * calls OpenEndless, then clicks paths and asserts on the text dump from World.Show. It reads or
 * changes the endless cache directly to reach states quickly, such as energy or the current pass.
 * Spawned finds numbered spawned objects in that dump. Ads are steered through
 * Advertisement.NextResult, which World.Start resets to Finished for each test.
 */
using System.Text.RegularExpressions;
using BribeTo.UI;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>Endless mode, opened from the station select page with a save that holds station 100.</summary>
public class EndlessTests
{
    /// <summary>
    /// Every path and dump line below is this prefix joined to a child name.
    /// </summary>
    const string View = "Normal/EndlessView/";

    /// <summary>
    /// Looked up on each access, so it resolves against the world that the latest OpenEndless
    /// built.
    /// </summary>
    static CacheEndless Endless => World.Cache<CacheEndless>();

    /// <summary>The game page with stations 1 to 100 cleared (as battle wins leave them), then main -> stations -> endless.</summary>
    static void OpenEndless()
    {
        World.StartGame();
        var power = World.Cache<CachePower>();
        // Each station i gets its kinds set and unlocks i + 1; after i = 100, station 101 is
        // unlocked.
        for (int i = 1; i <= 100; i++)
        {
            power.SetPowerKinds(i);
            power.SetUnlock(i + 1);
        }
        // Persisted before navigating, so the station select page opens with the cleared stations.
        power.FastPersist<MPower>();
        World.Click("Normal/MainView/node_Main/btn_Power");
        World.Click("Normal/PowerSelectView/btn_Endless");
        World.Frames(1);
    }

    /// <summary>
    /// Returns the first match, or "" when none exists; tests poll that with Until. For example,
    /// "comp_Star" will not match comp_Star2_3, because "_" must follow the name directly.
    /// </summary>
    static string Spawned(string name) => Regex.Match(World.Show(), View + name + @"_\d+").Value;

    [Fact]
    public void J28_EndlessGrowsRecruitsUsesSkillsAndPaysStars()
    {
        OpenEndless();
        Assert.Contains(View + "txt_CurPass 当前: 第1关", World.Show());
        Assert.True(World.Until(() => Endless.GetEndless().Gear > 0 && Endless.GetEndless().Energy > 0));
        Assert.Contains(View + "txt_GearAdd 齿轮增长速度: 200/秒", World.Show());

        World.Click(View + "node_Touch");
        Assert.Contains(View + "node_Add/comp_Add(Clone)/txt_Add +20", World.Show());

        World.Click(View + "comp_Skill_1/btn_Study");
        Assert.Contains("能量不足", World.Show());
        // Adds 57,600 energy in total, which the asserts below show is enough to study and max
        // skill 1 and to upgrade skill 4.
        Endless.AddEndlessEnergy(500 + 5000 + 50000 + 2000 + 100);
        World.Click(View + "comp_Skill_1/btn_Study");
        World.Click(View + "comp_Skill_1/btn_Max");
        Assert.Equal(3, World.Cache<CacheSkill>().GetSkill(1).Level);
        Assert.Contains(View + "comp_Skill_1/txt_Effect 生产加速x5", World.Show());

        World.Click(View + "comp_Skill_4/btn_Upgrade");
        World.Click(View + "comp_Skill_4/btn_Skill");
        Assert.Contains(View + "node_Add/comp_Add(Clone)/txt_Add +40", World.Show());

        World.Click(View + "comp_Skill_1/btn_Skill");
        Assert.Contains(View + "comp_Skill_1/txt_Timer", World.Show());
        // Rate goes from 200 to 1000 per second, matching the x5 effect text.
        Assert.True(World.Until(() => World.Show().Contains(View + "txt_GearAdd 齿轮增长速度: 1000/秒")));
        // A second use while the timer runs opens the cold view instead of acting.
        World.Click(View + "comp_Skill_1/btn_Skill");
        Assert.Contains("Normal/SkillColdView/node_Tip/btn_Sure", World.Show());
        World.Click("Normal/SkillColdView/node_Tip/btn_Cancel");

        World.Click(View + "comp_Skill_2/btn_Study");
        World.Click(View + "comp_Skill_2/btn_Skill");
        Assert.True(World.Until(() => World.Show().Contains(View + "txt_CurPass 当前: 第2关")));

        Assert.True(World.Until(() => Spawned("comp_Star") != ""));
        double energy = Endless.GetEndless().Energy;
        World.Click(Spawned("comp_Star") + "/btn_Star");
        Assert.Contains("能量+20", World.Show());
        // The check uses >= because energy keeps growing between the read and the check.
        Assert.True(Endless.GetEndless().Energy >= energy + 20);

        var page = (EndlessViewLogic)BCUIPage.FindPage("EndlessViewLogic");
        // Spawning directly avoids waiting for a random spawn.
        page.CreateCompStar2();
        long diamonds = GameUtil.GetResourceCount(4);
        World.Click(Spawned("comp_Star2") + "/btn_Star");
        // The range 20 to 49 is inclusive.
        Assert.InRange(GameUtil.GetResourceCount(4) - diamonds, 20, 49);

        page.CreateCompAds();
        World.Click(View + "comp_Wing");
        Assert.Contains("Normal/EndlessAdsView/node_Tip/txt_Times", World.Show());
    }

    [Fact]
    public void J29_ResetFromPass8PaysGoldAndRestartsFaster()
    {
        OpenEndless();
        World.Click(View + "btn_Reset");
        Assert.Contains("第8关后开启重置", World.Show());
        // Seven NextPass calls from pass 1 reach pass 8, the first pass where reset opens.
        for (int i = 0; i < 7; i++) Endless.NextPass();
        long gold = GameUtil.GetResourceCount(3);

        World.Click(View + "btn_Reset");
        string shown = World.Show();
        Assert.Contains("txt_CurAward 现在重置，基础速度<color=" + ConstDefine.COLOR_GREEN + ">+60%", shown);
        Assert.Contains("txt_NextAward 到达下一关重置，速度<color=" + ConstDefine.COLOR_GREEN + ">+120%", shown);
        Assert.Contains("金币x153.6万", shown);
        World.Click("Normal/EndlessResetView/node_Tip/btn_Sure");
        // 3000 * 512 = 1,536,000, the 153.6万 shown above.
        Assert.Equal(gold + 3000 * 512, GameUtil.GetResourceCount(3));
        Assert.Contains(View + "txt_CurPass 当前: 第1关", World.Show());
        // Base rate 200 plus 60% gives 320.
        Assert.True(World.Until(() => World.Show().Contains(View + "txt_GearAdd 齿轮增长速度: 320/秒")));

        // Five passes after the reset reach pass 6, which the next click reports as too early.
        for (int i = 0; i < 5; i++) Endless.NextPass();
        World.Click(View + "btn_Reset");
        Assert.Contains("需通关第7关", World.Show());
        Endless.NextPass();
        Endless.NextPass();
        World.Click(View + "btn_Reset");
        // Two more passes reach pass 8 again; this time the award is 76,800, a twentieth of the
        // first.
        Assert.Contains("金币x7.68万", World.Show());
    }

    [Fact]
    public void J30_DoubleSpeedAddsAnHourAfterAFinishedAd()
    {
        OpenEndless();
        World.Click(View + "btn_Double");
        Assert.Contains("txt_Times 当前剩余: 00:00:00", World.Show());
        // A failed ad must leave the double time at zero.
        Advertisement.NextResult = ShowResult.Failed;
        World.Click("Normal/DoubleSpeedView/node_Tip/btn_Sure");
        // Two frames let the ad result reach the page before the dump is read.
        World.Frames(2);
        Assert.Contains("当前暂无广告，请稍后重试", World.Show());
        Assert.Equal(0, Endless.GetDoubleTime());

        Advertisement.NextResult = ShowResult.Finished;
        World.Click("Normal/DoubleSpeedView/node_Tip/btn_Sure");
        World.Frames(2);
        Assert.Contains("成功获得1小时双倍时间", World.Show());
        // Doubling gives 200 * 2 = 400.
        Assert.True(World.Until(() => World.Show().Contains(View + "txt_GearAdd 齿轮增长速度: 400/秒")));
        World.Click(View + "btn_Speed");
        // Prefix 00:59:5 accepts anything from 00:59:50 to 00:59:59, allowing a few real seconds
        // to pass.
        Assert.True(World.Until(() => World.Show().Contains("txt_Times 当前剩余: 00:59:5")));
    }

    [Fact]
    public void J31_AFinishedAdClearsASkillsCold()
    {
        OpenEndless();
        // The same 500 energy lets the skill 1 study succeed here, where it failed with the
        // starting energy in J28.
        Endless.AddEndlessEnergy(500);
        World.Click(View + "comp_Skill_1/btn_Study");
        World.Click(View + "comp_Skill_1/btn_Skill");
        // The first use starts the cold; the second opens the cold view, whose Sure runs an ad
        // that finishes by default.
        World.Click(View + "comp_Skill_1/btn_Skill");
        World.Click("Normal/SkillColdView/node_Tip/btn_Sure");
        World.Frames(2);
        Assert.Contains("观看成功，技能冷却已消除", World.Show());
        Assert.Equal(0, World.Cache<CacheSkill>().GetSkill(1).Cold);
        Assert.DoesNotContain("SkillColdView", World.Show());
        Assert.True(World.Until(() => !World.Show().Contains(View + "comp_Skill_1/txt_Timer")));
    }

    [Fact]
    public void J32_TheWingsAdPaysTheEnergyAward()
    {
        OpenEndless();
        ((EndlessViewLogic)BCUIPage.FindPage("EndlessViewLogic")).CreateCompAds();
        World.Click(View + "comp_Wing");
        Assert.Contains("Normal/EndlessAdsView/node_Tip/txt_Times 获得能量: 2.4万", World.Show());
        double energy = Endless.GetEndless().Energy;
        World.Click("Normal/EndlessAdsView/node_Tip/btn_Sure");
        World.Frames(2);
        Assert.Contains("获得能量x2.4万", World.Show());
        Assert.True(Endless.GetEndless().Energy >= energy + 24000);
        Assert.DoesNotContain("EndlessAdsView", World.Show());
    }
}
