// Stand-in for the DOTween library (DG.Tweening): tweens and sequences, played over frames by the engine's loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Unset, Linear, OutQuad }
    public enum RotateMode { Fast, FastBeyond360 }

    public abstract class Tween
    {
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;

        /// <summary>Plays <paramref name="dt"/> seconds; true when the tween has ended.</summary>
        internal abstract bool Step(float dt);
    }

    public class Tweener : Tween
    {
        readonly Transform target;
        readonly Func<Vector3> get;
        readonly Action<Vector3> set;
        readonly Vector3 end;
        readonly float duration;
        Vector3 from;
        bool started;
        float elapsed;

        internal Tweener(Transform target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            this.target = target; this.get = get; this.set = set; this.end = end; this.duration = duration;
            DOTween.Play(this);
        }

        internal override bool Step(float dt)
        {
            if (target == null) return true;
            if (!started) { from = get(); started = true; }
            elapsed += dt;
            float t = duration <= 0 ? 1 : Math.Min(1f, elapsed / duration);
            set(Vector3.LerpUnclamped(from, end, ease == Ease.Linear ? t : t * (2 - t)));
            if (t < 1) return false;
            if (loops > 0 && --loops == 0) return true;
            elapsed = 0;
            return false;
        }

        internal void Restart() { elapsed = 0; loops = 1; }
    }

    public class Sequence : Tween
    {
        readonly List<object> items = new List<object>();
        int index;

        /// <summary>
        /// The sequence's own ease is never read here, while DOTween applies a Sequence's SetEase
        /// to the whole sequence.
        /// </summary>
        internal override bool Step(float dt)
        {
            while (index < items.Count)
            {
                if (items[index] is TweenCallback callback) { index++; callback(); continue; }
                var tween = (Tween)items[index];
                if (!tween.Step(dt)) return false;
                dt = 0;
                index++;
            }
            if (loops > 0 && --loops == 0) return true;
            index = 0;
            foreach (object item in items) if (item is Tweener t) t.Restart();
            return false;
        }

        public Sequence Append(Tween t)
        {
            DOTween.playing.Remove(t);
            items.Add(t);
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add(callback);
            return this;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> playing = new List<Tween>();
        static GameObject host;

        public static Sequence Sequence()
        {
            var s = new Sequence();
            Play(s);
            return s;
        }

        internal static void Play(Tween t)
        {
            if (host == null) { host = new GameObject("[DOTween]"); host.AddComponent<DOTweenComponent>(); }
            playing.Add(t);
        }

        internal static void Update(float dt)
        {
            foreach (Tween t in playing.ToArray())
                if (t.Step(dt)) playing.Remove(t);
        }
    }

    /// <summary>The behaviour that plays every tween once a frame.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        void Update() => DOTween.Update(Time.deltaTime);
    }

    /// <summary>An animation component set in the editor; here it carries no tween of its own.</summary>
    public class DOTweenAnimation : MonoBehaviour { }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
    }

    public static class ShortcutExtensions
    {
        static Tweener Position(Transform t, Vector3 end, float d) => new Tweener(t, () => t.position, v => t.position = v, end, d);
        static Tweener LocalPosition(Transform t, Vector3 end, float d) => new Tweener(t, () => t.localPosition, v => t.localPosition = v, end, d);

        public static Tweener DOMove(this Transform t, Vector3 end, float duration) => Position(t, end, duration);
        /// <summary>
        /// x and z are taken at the call and written back each step; DOTween's DOMoveY changes only
        /// y, so moves on the other axes during the tween last there but not here.
        /// </summary>
        public static Tweener DOMoveY(this Transform t, float y, float duration) => Position(t, new Vector3(t.position.x, y, t.position.z), duration);
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration) => LocalPosition(t, end, duration);
        /// <summary>
        /// As with DOMoveY, y and z are fixed at the call here.
        /// </summary>
        public static Tweener DOLocalMoveX(this Transform t, float x, float duration) => LocalPosition(t, new Vector3(x, t.localPosition.y, t.localPosition.z), duration);
        public static Tweener DOScale(this Transform t, float scale, float duration) =>
            new Tweener(t, () => t.localScale, v => t.localScale = v, new Vector3(scale, scale, scale), duration);
        /// <summary>
        /// The mode is ignored and the angles are lerped as numbers, so going from 0 to 350 turns
        /// 350 degrees, where DOTween's RotateMode.Fast goes the short way round.
        /// </summary>
        public static Tweener DORotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) =>
            new Tweener(t, () => t.eulerAngles, v => t.eulerAngles = v, end, duration);
    }
}
