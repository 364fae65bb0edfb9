/*
 * Calls the game's server wrappers for account, time, gift code and rank against the local server
 * process, and checks what they return. Call turns a wrapper's callback into a string by running
 * frames until the callback fires, mapping network or HTTP errors to "failed". ServerDownTests
 * uses no fixture: it kills the server, or puts a raw TCP listener on the same port, which the
 * engine reaches through the proxy setting. World's assembly attribute makes these tests run one
 * at a time.
 */
using System;
using System.Net.Sockets;
using AlmeDex.Http;
using BribeTo.UI;
using Newtonsoft.Json;
using UnityEngine.Networking;
using Xunit;

public class ServerTests : IClassFixture<Server>
{
    /// <summary>Sends one call and runs frames until its callback has the answer.</summary>
    static string Call(Action<Action<UnityWebRequest>> send)
    {
        string answer = null;
        // answer is set only inside the callback; if it is still null after Until's 10 s, the
        // assert fails instead of returning null.
        send(request => answer = request.isNetworkError || request.isHttpError ? "failed" : request.downloadHandler.text);
        Assert.True(World.Until(() => answer != null));
        return answer;
    }

    [Fact]
    public void J1_StartStoresTheServersUsernameOnce()
    {
        World.Start();
        var player = World.Cache<CachePlayer>();
        // The username stays empty until the server replies; the match expects 100000 followed by
        // two digits.
        Assert.True(World.Until(() => player.GetUsername() != ""));
        string first = player.GetUsername();
        Assert.Matches("^100000[0-9]{2}$", first);
        // The server's own lookup by device guid returns the same name as a JSON-quoted string.
        Assert.Equal("\"" + first + "\"", Call(a => Singleton<BCAccount>.Instance.GetUsername(player.GetPlayerGuid(), a)));

        // A different name is saved and the game restarted on the same folder; the saved name is
        // kept, not replaced by a server one.
        player.SetUsername("kept");
        player.FastPersist<MPlayer>();
        World.Start("main", World.SaveFolder);
        Player.Wait(1);
        Assert.Equal("kept", World.Cache<CachePlayer>().GetUsername());
    }

    [Fact]
    public void J2_StartButtonStopsAtThePackageCheck()
    {
        World.Start();
        Player.Wait(1);
        // In the test build the package check fails, so the game page never opens.
        World.Run("click Normal/StartView/node_Start");
        Assert.Contains("txt_Msg 游戏包验证失败，请重新下载！", World.Show());
        Assert.Null(BCUIPage.FindPage("GameViewLogic"));
    }

    [Fact]
    public void J36_EachServerCallAnswersWithWhatTheServerComputed()
    {
        World.Start();
        // data.t is a millisecond tick, and it has to agree with GameUtil.GetTick within 5000 ms.
        string t = JsonConvert.DeserializeObject<dynamic>(Call(a => Singleton<BCTime>.Instance.GetTimetamp(a))).data.t;
        Assert.InRange(long.Parse(t) - GameUtil.GetTick(), -5000, 5000);

        Assert.Equal("\"ok_4_100\"", Call(a => Singleton<BCCdk>.Instance.GetCdk("1", "WELCOME2024", a)));
        Assert.StartsWith("\"error_", Call(a => Singleton<BCCdk>.Instance.GetCdk("1", "NOSUCHCODE", a)));

        // Upload replies are JSON strings holding the username; scores of 5 and 900000 put the
        // second upload at the top of the board.
        string low = JsonConvert.DeserializeObject<string>(Call(a => Singleton<BCRank>.Instance.UploadRankData("", "低", 5, 1, "guid-low", 10, a)));
        string high = JsonConvert.DeserializeObject<string>(Call(a => Singleton<BCRank>.Instance.UploadRankData("", "高", 900000, 1, "guid-high", 10, a)));
        // The board arrives double-encoded: a JSON string that holds the list's JSON.
        var board = JsonConvert.DeserializeObject<System.Collections.Generic.List<MRank>>(
            JsonConvert.DeserializeObject<string>(Call(a => Singleton<BCRank>.Instance.GetRankData(a))));
        Assert.Equal(("1", high, "高"), (board[0].Ranking, board[0].Username, board[0].Role_Name));
        // GetRanking, given the low entry's username as an int, must return that entry's 1-based
        // position in the fetched board, quoted.
        Assert.Equal("\"" + (board.FindIndex(r => r.Username == low) + 1) + "\"",
            Call(a => Singleton<BCRank>.Instance.GetRanking(int.Parse(low), a)));
    }
}

/// <summary>Runs with no game server: the proxy port is closed, or answered by the test itself.</summary>
public class ServerDownTests
{
    [Fact]
    public void J2_StartButtonSaysNetworkFailureAndClockOffset()
    {
        // With the process killed, the proxy port is closed, so every request fails as a network
        // error.
        Server.Stop();
        World.Start();
        Assert.True(TapStartUntil("txt_Msg 获取数据失败，请联网重试！"));

        // The listener answers every call with a clock six minutes behind (-360000 ms). finally
        // stops it so the port is freed for later tests.
        TcpListener listener = Server.AnswerClock(-6 * 60 * 1000);
        try
        {
            World.Start();
            Assert.True(TapStartUntil("txt_Msg 本地时间异常，请重启游戏！"));
        }
        finally { listener.Stop(); }
    }

    /// <summary>A tap before the clock answer arrives is let through to the package check, so tap until the answer shows.</summary>
    static bool TapStartUntil(string message) => World.Until(() =>
    {
        // Each pass taps once and runs a frame through Until, until the message shows or 10 s
        // pass.
        World.Run("click Normal/StartView/node_Start");
        return World.Show().Contains(message);
    });

    [Fact]
    public void J36_AFailedCallReachesItsCallbackAsAnError()
    {
        Server.Stop();
        World.Start();
        UnityWebRequest failed = null;
        // The callback receives the failed request itself, which reports a network error and a
        // non-empty error text.
        Singleton<BCTime>.Instance.GetTimetamp(request => failed = request);
        Assert.True(World.Until(() => failed != null));
        Assert.True(failed.isNetworkError);
        Assert.False(string.IsNullOrEmpty(failed.error));
    }
}
