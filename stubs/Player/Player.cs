// Stand-in for the engine's player (the host's part): builds a scene, runs frames, shows the screen as text and takes typed commands.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
    public const float FrameSeconds = 1f / 30;

    /// <summary>Builds a scene by name: main, login, tabs or cleanup.</summary>
    public static void Load(string scene)
    {
        Engine.Reset();
        switch (scene)
        {
            case "main":
                new GameObject("Main Camera").AddComponent<AudioSource>();
                new GameObject("SDKManager").AddComponent<SDKManager>();
                new GameObject("UIRoot", typeof(RectTransform), typeof(ViewRoot));
                break;
            case "login":
                GameObject host = UiRoot("GameController");
                host.SetActive(false);
                var controller = host.AddComponent<GameController>();
                controller.Username = Node(host, "input_Username").AddComponent<InputField>();
                controller.Password = Node(host, "input_Password").AddComponent<InputField>();
                controller.ShowMessage = Node(host, "txt_Message").AddComponent<Text>();
                controller.ShowMessage.gameObject.SetActive(false);
                controller.btn_Button = Node(host, "btn_Button").AddComponent<Button>();
                host.SetActive(true);
                break;
            case "tabs":
                GameObject multi = UiRoot("MultiView");
                GameObject tabs = Node(multi, "node_Tabs");
                Toggle tab1 = Node(tabs, "btn_Tab_1").AddComponent<Toggle>(), tab2 = Node(tabs, "btn_Tab_2").AddComponent<Toggle>();
                tab1.isOn = true;
                // One tab on at a time, as the scene's toggle group keeps them.
                tab1.onValueChanged.AddListener(on => { if (on) tab2.isOn = false; });
                tab2.onValueChanged.AddListener(on => { if (on) tab1.isOn = false; });
                Node(Node(multi, "page_1"), "txt_Page").AddComponent<Text>().text = "page 1";
                Node(Node(multi, "page_2"), "txt_Page").AddComponent<Text>().text = "page 2";
                multi.transform.Find("page_1").gameObject.AddComponent<MoveViewLogic>();
                multi.transform.Find("page_2").gameObject.AddComponent<MoveViewLogic>();
                multi.AddComponent<MultiViewLogic>();
                break;
            case "cleanup":
                GameObject cleanup = UiRoot("Cleanup");
                for (int i = 1; i <= 3; i++) Node(cleanup, "txt_Item_" + i).AddComponent<Text>().text = "item " + i;
                cleanup.AddComponent<TimingDestory>();
                break;
            default:
                throw new ArgumentException("No scene " + scene);
        }
    }

    static GameObject UiRoot(string child) => Node(new GameObject("UIRoot", typeof(RectTransform)), child);

    static GameObject Node(GameObject parent, string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>Runs one command and gives what it prints.</summary>
    public static string Run(string line)
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "show": return Show();
            case "click":
                var selectable = Find(arg)?.GetComponent<Selectable>();
                if (selectable == null || !selectable.IsClickable()) return "not clickable: " + arg;
                if (selectable is Button button) button.onClick.Invoke();
                // Clicking flips isOn in any state. A Unity Toggle in a ToggleGroup that does not
                // allow switching off stays on when clicked, but here clicking the tab that is on
                // turns it off and leaves no tab on.
                if (selectable is Toggle toggle) toggle.isOn = !toggle.isOn;
                return "";
            case "type":
                var field = Find(arg)?.GetComponent<InputField>();
                if (field == null || !field.IsClickable()) return "no input field: " + arg;
                foreach (char c in words.Length > 2 ? words[2] : "") field.text += c;
                return "";
            case "wait":
                Wait(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
                return "";
            case "pause": Engine.Pause(true); return "";
            case "resume": Engine.Pause(false); return "";
            default: return "unknown command: " + words[0];
        }
    }

    /// <summary>Lets frames run in real time.</summary>
    public static void Wait(float seconds)
    {
        var clock = Stopwatch.StartNew();
        double last = 0;
        while (clock.Elapsed.TotalSeconds < seconds && !Engine.QuitRequested)
        {
            Thread.Sleep((int)(FrameSeconds * 1000));
            double now = clock.Elapsed.TotalSeconds;
            Engine.Frame((float)(now - last));
            last = now;
        }
    }

    static GameObject Find(string path) => GameObject.Find("UIRoot")?.transform.Find(path)?.gameObject;

    /// <summary>Each active node under the UI root that holds a Text, Button, Toggle or InputField, with its text.</summary>
    public static string Show()
    {
        var screen = new StringBuilder();
        GameObject root = GameObject.Find("UIRoot");
        if (root != null) Print(root.transform, "", screen);
        return screen.ToString();
    }

    static void Print(Transform node, string path, StringBuilder screen)
    {
        foreach (Transform child in node)
        {
            if (!child.gameObject.activeSelf) continue;
            string childPath = path == "" ? child.name : path + "/" + child.name;
            string text = child.GetComponent<Text>()?.text ?? child.GetComponent<InputField>()?.text;
            string kind = child.GetComponent<Button>() != null ? " [button]"
                : child.GetComponent<Toggle>() is Toggle t ? (t.isOn ? " [on]" : " [off]")
                : child.GetComponent<InputField>() != null ? " [input]" : null;
            if (text != null || kind != null) screen.AppendLine(childPath + kind + (text != null ? " " + text.Replace("\n", "\\n") : ""));
            Print(child, childPath, screen);
        }
    }

    public static void Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        Load(args.Length > 0 ? args[0] : "main");
        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();
        while (!Engine.QuitRequested)
        {
            Wait(FrameSeconds);
            if (!commands.TryTake(out string command, 0))
            {
                if (commands.IsCompleted) break;
                continue;
            }
            if (command.Trim() == "quit") break;
            // As in the engine, an exception in a click's handler is logged and the player goes on.
            try { Console.Write(Run(command) is string output && output != "" ? output.TrimEnd('\n') + "\n" : ""); }
            catch (Exception e) { UnityEngine.Debug.LogError(e); }
        }
    }
}
