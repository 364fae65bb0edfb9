// Stand-in for the Unity engine's frame loop: Start and Update of behaviours, coroutines, delayed destroys, app pause.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>The host's handle on the engine: the player and the tests run frames through it.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<(Object obj, float at)> pendingDestroys = new List<(Object, float)>();
        internal static readonly Queue<Action> mainThread = new Queue<Action>();
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;

        static Engine() => System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

        /// <summary>Runs one frame of <paramref name="realSeconds"/> seconds.</summary>
        public static void Frame(float realSeconds)
        {
            Time.unscaledDeltaTime = realSeconds;
            // Unity caps Time.deltaTime at Time.maximumDeltaTime; here a long real frame passes
            // whole into deltaTime and Time.time.
            Time.deltaTime = realSeconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Action[] posted;
            lock (mainThread) { posted = mainThread.ToArray(); mainThread.Clear(); }
            foreach (Action action in posted) Safely(action);
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.isActiveAndEnabled) continue;
                // Start runs just before the same behaviour's first Update, so an earlier
                // behaviour in the list may Update before a later one has started; Unity runs all
                // of a frame's pending Starts before any Update.
                if (!mb.started) { mb.started = true; Safely(() => mb.SendMessage("Start")); }
                if (!mb.destroyed && mb.isActiveAndEnabled) Safely(() => mb.SendMessage("Update"));
            }
            behaviours.RemoveAll(mb => mb.destroyed);
            foreach (MonoBehaviour mb in behaviours.ToArray())
                foreach (Coroutine co in mb.coroutines.ToArray())
                    if (mb.gameObject.activeInHierarchy && co.Ready()) Safely(co.Step);
            foreach (MonoBehaviour mb in behaviours) mb.coroutines.RemoveAll(co => co.done);
            foreach (var d in pendingDestroys.Where(d => d.at <= Time.time).ToArray())
            {
                pendingDestroys.Remove(d);
                Object.DestroyNow(d.obj);
            }
        }

        /// <summary>The app goes to the background (true) or comes back (false).</summary>
        public static void Pause(bool pause)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed) Safely(() => mb.SendMessage("OnApplicationPause", pause));
        }

        /// <summary>Empties the world: every object, behaviour and pending call.</summary>
        public static void Reset()
        {
            foreach (GameObject go in roots.ToArray()) Object.DestroyNow(go);
            roots.Clear();
            behaviours.Clear();
            pendingDestroys.Clear();
            lock (mainThread) mainThread.Clear();
            QuitRequested = false;
            Time.time = 0; Time.timeScale = 1;
        }

        /// <summary>As in the engine, an exception in a behaviour's message is logged and the frame goes on.</summary>
        static void Safely(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                if (e is System.Reflection.TargetInvocationException { InnerException: Exception inner }) e = inner;
                Debug.LogError(e);
            }
        }

        internal static void Post(Action action)
        {
            lock (mainThread) mainThread.Enqueue(action);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object current;
        internal bool done;

        internal Coroutine(IEnumerator routine) => stack.Push(routine);

        internal bool Ready()
        {
            if (done) return false;
            switch (current)
            {
                case WaitForSeconds w: return Time.time >= w.until;
                case AsyncOperation op: return op.isDone;
                case Coroutine co: return co.done;
                default: return true;
            }
        }

        internal void Step()
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext()) { stack.Pop(); continue; }
                current = top.Current;
                if (current is WaitForSeconds w) w.until = Time.time + w.seconds;
                if (current is IEnumerator nested) { stack.Push(nested); continue; }
                return;
            }
            done = true;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale = 1f;
    }
}
