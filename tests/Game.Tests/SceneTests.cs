/*
 * Loads three scenes other than the main game and checks them through World's commands and screen
 * dump: the login form's account check and its one-second failure message, the tab view's page
 * switching with one Init per page, and a timed cleanup that keeps emptying its object. No server
 * fixture is used. Waits are measured in simulated frames rather than real time.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SceneTests
{
    [Fact]
    public void J38_LoginFormChecksTheAccountAndHidesAFailureAfterASecond()
    {
        World.Start("login");
        World.Run("type GameController/input_Username 10000001");
        World.Run("type GameController/input_Password wrong");
        World.Run("click GameController/btn_Button");
        Assert.Contains("GameController/txt_Message 账号或密码输入错误，请重新输入", World.Show());
        // 1.1 s of frames is just past the second that the failure message stays up.
        World.Seconds(1.1f);
        Assert.DoesNotContain("txt_Message", World.Show());

        World.Start("login");
        World.Run("type GameController/input_Username 10000001");
        World.Run("type GameController/input_Password <PASSWORD>");
        World.Run("click GameController/btn_Button");
        // The success message is read after the same wait, so it is still shown past one second.
        World.Seconds(1.1f);
        Assert.Contains("GameController/txt_Message 账号登录成功", World.Show());
    }

    /// <summary>
    /// Replaces each page's MoveViewLogic so that Init calls can be counted.
    /// </summary>
    class CountingPage : MoveViewLogic
    {
        public int Inits;
        public override void Init() => Inits++;
    }

    [Fact]
    public void J39_EachTabShowsItsPageAndInitsItOnce()
    {
        // The tabs scene with its pages swapped for counting ones before the tabs start.
        Player.Load("tabs");
        Transform multi = GameObject.Find("UIRoot").transform.Find("MultiView");
        var logic = multi.GetComponent<MultiViewLogic>();
        // The tab logic is disabled while the pages are swapped, so it cannot start against the
        // old components. Object.Destroy takes effect at the end of the frame, so one frame runs
        // before the logic is re-enabled.
        logic.enabled = false;
        var pages = new CountingPage[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject page = multi.Find("page_" + (i + 1)).gameObject;
            Object.Destroy(page.GetComponent<MoveViewLogic>());
            pages[i] = page.AddComponent<CountingPage>();
        }
        World.Frames(1);
        logic.enabled = true;
        World.Frames(1);
        Assert.Contains("page_1/txt_Page", World.Show());
        Assert.DoesNotContain("page_2", World.Show());

        World.Run("click MultiView/node_Tabs/btn_Tab_2");
        Assert.Contains("page_2/txt_Page", World.Show());
        Assert.DoesNotContain("page_1", World.Show());
        // Two more round trips follow, yet each page still ends with one Init, so returning to a
        // page does not initialise it again.
        World.Run("click MultiView/node_Tabs/btn_Tab_1");
        World.Run("click MultiView/node_Tabs/btn_Tab_2");
        World.Run("click MultiView/node_Tabs/btn_Tab_1");
        Assert.Contains("page_1/txt_Page", World.Show());
        Assert.DoesNotContain("page_2", World.Show());
        Assert.Equal(new[] { 1, 1 }, new[] { pages[0].Inits, pages[1].Inits });
    }

    [Fact]
    public void J40_TimedCleanUpEmptiesItsObjectEveryTimer()
    {
        World.Start("cleanup");
        Transform cleanup = GameObject.Find("UIRoot").transform.Find("Cleanup");
        // At 0.4 s the items are still there; by 0.5 s every child is gone, while the
        // TimingDestory component itself stays.
        World.Seconds(0.4f);
        Assert.Contains("Cleanup/txt_Item_3 item 3", World.Show());
        World.Seconds(0.1f);
        Assert.Equal(0, cleanup.childCount);
        Assert.NotNull(cleanup.GetComponent<TimingDestory>());

        // A child added afterwards is also gone after another 0.5 s, so the cleanup repeats on
        // every timer.
        var late = new GameObject("txt_Late", typeof(RectTransform), typeof(Text));
        late.transform.SetParent(cleanup, false);
        World.Seconds(0.5f);
        Assert.Equal(0, cleanup.childCount);
    }
}
