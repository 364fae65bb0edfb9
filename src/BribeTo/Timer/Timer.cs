/*
 * Register makes, on first use, one GameObject with a private TimerManager behaviour, adds each
 * new timer to that behaviour's list and returns the timer as the handle for Cancel. Each engine
 * frame the manager runs every listed timer's update, then drops those that are done.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BribeTo.Timer
{
    /// <summary>
    /// Calls onUpdate with each frame's delta time and onComplete once the duration has passed (each
    /// period when looped). A destroyed owner cancels it; a cancelled timer never calls back.
    /// </summary>
    public class Timer
    {
        /// <summary>
        /// Shared by all timers. Unity's == null is also true once the manager's object is
        /// destroyed, and Register then makes a new manager.
        /// </summary>
        private static TimerManager manager;

        private readonly float duration;
        private readonly Action onComplete;
        private readonly Action<float> onUpdate;
        private readonly bool isLooped;
        private readonly bool useRealTime;
        private readonly MonoBehaviour owner;
        private readonly bool hasOwner;
        private float elapsed;
        private bool isCancelled;
        private bool isCompleted;

        private bool isDone => isCancelled || isCompleted || (hasOwner && owner == null);

        private Timer(float duration, Action onComplete, Action<float> onUpdate, bool isLooped, bool useRealTime, MonoBehaviour owner)
        {
            this.duration = duration;
            this.onComplete = onComplete;
            this.onUpdate = onUpdate;
            this.isLooped = isLooped;
            this.useRealTime = useRealTime;
            this.owner = owner;
            hasOwner = owner != null;
        }

        public static Timer Register(float duration, Action onComplete, Action<float> onUpdate = null,
            bool isLooped = false, bool useRealTime = false, MonoBehaviour autoDestroyOwner = null)
        {
            if (manager == null)
            {
                manager = new GameObject("TimerManager").AddComponent<TimerManager>();
            }
            var timer = new Timer(duration, onComplete, onUpdate, isLooped, useRealTime, autoDestroyOwner);
            manager.timers.Add(timer);
            return timer;
        }

        public static void Cancel(Timer timer)
        {
            timer?.Cancel();
        }

        public void Cancel()
        {
            isCancelled = true;
        }

        private void update()
        {
            if (isDone) return;
            float dt = useRealTime ? Time.unscaledDeltaTime : Time.deltaTime;
            elapsed += dt;
            onUpdate?.Invoke(dt);
            // Checked again because onUpdate may have cancelled the timer or destroyed its owner,
            // and then onComplete is skipped.
            if (elapsed >= duration && !isDone)
            {
                onComplete?.Invoke();
                if (isLooped)
                {
                    // Keeps the overshoot: a duration of 1 and an elapsed of 1.25 leave 0.25.
                    // Completion fires at most once a frame, so an elapsed of 2.5 fires now and
                    // again next frame.
                    elapsed -= duration;
                    // At a duration of zero or below the timer completes every frame anyway; the
                    // reset keeps elapsed from growing without bound.
                    if (duration <= 0) elapsed = 0;
                }
                else
                {
                    isCompleted = true;
                }
            }
        }

        private class TimerManager : MonoBehaviour
        {
            public readonly List<Timer> timers = new List<Timer>();

            private void Update()
            {
                // A copy, so callbacks may Register timers without breaking the loop; new timers
                // first run next frame.
                foreach (Timer timer in timers.ToArray())
                {
                    timer.update();
                }
                timers.RemoveAll(t => t.isDone);
            }
        }
    }
}
