/*
 * Lets any MonoBehaviour start a Timer by forwarding every argument to Timer.Register, with the
 * behaviour passed last.
 */
using System;
using UnityEngine;

namespace BribeTo.Timer
{
    public static class TimerExtensions
    {
        public static Timer AttachTimer(this MonoBehaviour behaviour, float duration, Action onComplete, Action<float> onUpdate = null, bool isLooped = false, bool useRealTime = false)
        {
            return Timer.Register(duration, onComplete, onUpdate,isLooped,useRealTime,behaviour);
        }
    }
}
