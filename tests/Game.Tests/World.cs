using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using BribeTo.UI;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh engine world on its own save folder, run as the player runs it.</summary>
public static class World
{
    public static string SaveFolder;

    /// <summary>Builds a scene on a new save folder (or the given one, to read a save back).</summary>
    public static void Start(string scene = "main", string saveFolder = null)
    {
        SaveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(SaveFolder);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", SaveFolder);
        UnityEngine.Advertisements.Advertisement.NextResult = UnityEngine.Advertisements.ShowResult.Finished;
        // A new world is a new process: the page framework's one instance per page class starts anew.
        ((System.Collections.IDictionary)typeof(BCUIPage).GetField("allPages", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
        Player.Load(scene);
        Frames(1);
    }

    /// <summary>The main scene behind the start gate: the game page opened as the start button does once its checks pass.</summary>
    public static void StartGame(string saveFolder = null)
    {
        Start("main", saveFolder);
        BCUIPage.ShowPage<GameViewLogic>();
        GameUtil.ShowTop(true);
        BCUIPage.FindPage("StartViewLogic").Hide();
        Frames(1);
    }

    /// <summary>Runs frames of simulated time, 1/30 s each.</summary>
    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame(Player.FrameSeconds);
    }

    public static void Seconds(float seconds) => Frames((int)Math.Ceiling(seconds / Player.FrameSeconds));

    /// <summary>Runs frames until the condition holds, in real time (for server answers), at most the timeout.</summary>
    public static bool Until(Func<bool> condition, float timeoutSeconds = 10)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > timeoutSeconds) return false;
            System.Threading.Thread.Sleep(10);
            Frames(1);
        }
        return true;
    }

    public static string Run(string command) => Player.Run(command);

    /// <summary>Clicks a live button or toggle, as the player's click command does.</summary>
    public static void Click(string path) => Assert.Equal("", Run("click " + path));

    public static string Show() => Player.Show();

    public static T Cache<T>() where T : class => Singleton<CacheManager>.Instance.GetCache(typeof(T).Name) as T;

    public static T Dal<T>() where T : class => Singleton<DataManager>.Instance.GetDal(typeof(T).Name) as T;
}

/// <summary>
/// The game server stand-in on a loopback port; the engine reaches it through http_proxy, as the player does.
/// </summary>
public sealed class Server : IDisposable
{
    public static readonly int Port = FreePort();
    static Process process;

    /// <summary>HttpClient reads the proxy setting once, at its first request: set it before any test runs.</summary>
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void PointProxy() => Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Port);

    public Server()
    {
        if (process != null && !process.HasExited) return;
        string dll = AppContext.BaseDirectory.Replace("tests/Game.Tests", "stubs/GameServer") + "GameServer.dll";
        process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls http://127.0.0.1:{Port}")
        {
            RedirectStandardOutput = true,
            WorkingDirectory = Path.GetDirectoryName(dll),
        });
        process.OutputDataReceived += (s, e) => { };
        process.BeginOutputReadLine();
        var clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < 20)
        {
            try { using (new TcpClient("127.0.0.1", Port)) return; }
            catch (SocketException) { System.Threading.Thread.Sleep(100); }
        }
        throw new Exception("The game server stand-in did not start");
    }

    /// <summary>Proxies nowhere: every request fails as a network error.</summary>
    public static void Stop()
    {
        if (process != null && !process.HasExited) { process.Kill(); process.WaitForExit(); }
    }

    public void Dispose() => Stop();

    /// <summary>In the server's place, answers every call with a clock <paramref name="offsetMs"/> off; stop the listener to end it.</summary>
    public static TcpListener AnswerClock(long offsetMs)
    {
        Stop();
        var listener = new TcpListener(System.Net.IPAddress.Loopback, Port);
        listener.Start();
        System.Threading.Tasks.Task.Run(() =>
        {
            try
            {
                while (true)
                {
                    using TcpClient client = listener.AcceptTcpClient();
                    var stream = client.GetStream();
                    var request = new StreamReader(stream);
                    while (request.ReadLine() is { Length: > 0 }) { }
                    string body = "{\"data\":{\"t\":\"" + (GameUtil.GetTick() + offsetMs) + "\"}}";
                    stream.Write(System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body));
                }
            }
            catch (SocketException) { }
        });
        return listener;
    }

    static int FreePort()
    {
        var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
