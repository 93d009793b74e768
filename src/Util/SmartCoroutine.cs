using System;
using System.Collections;
using UnityEngine;

namespace Util
{
    /// <summary>
    /// Starts coroutines on a given behaviour or on the global runner, which outlives screens.
    /// The runner is the SmartCoroutineRunner the boot scene holds; until it wakes, nothing global
    /// can run and Initialized() is false.
    /// </summary>
    public static class SmartCoroutine
    {
        internal static SmartCoroutineRunner runner;

        public static bool Initialized()
        {
            return runner != null;
        }

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            return owner.StartCoroutine(routine);
        }

        public static Coroutine StartGlobal(IEnumerator routine)
        {
            if (!Initialized())
            {
                throw new InvalidOperationException("SmartCoroutine has no runner: the boot scene must hold a SmartCoroutineRunner");
            }
            return runner.StartCoroutine(routine);
        }

        public static void StopGlobal(Coroutine coroutine)
        {
            if (coroutine != null && Initialized())
            {
                runner.StopCoroutine(coroutine);
            }
        }

        /// <summary>
        /// Runs the action after delay seconds unless the owner is disabled or destroyed first.
        /// </summary>
        public static Coroutine DelayedExecute(this MonoBehaviour owner, Action action, float delay)
        {
            return Start(owner, Delayed(action, delay));
        }

        public static Coroutine DelayedExecuteGlobal(Action action, float delay)
        {
            return StartGlobal(Delayed(action, delay));
        }

        /// <summary>
        /// Waits delay seconds, then runs the routine to its end and again interval seconds after
        /// each end, for as long as the owner lives.
        /// </summary>
        public static Coroutine IntervalExecute(MonoBehaviour owner, Func<IEnumerator> routine, float delay, float interval)
        {
            return Start(owner, Interval(routine, delay, interval));
        }

        public static Coroutine IntervalExecuteGlobal(Func<IEnumerator> routine, float delay, float interval)
        {
            return StartGlobal(Interval(routine, delay, interval));
        }

        private static IEnumerator Delayed(Action action, float delay)
        {
            yield return new WaitForSeconds(delay);
            action();
        }

        private static IEnumerator Interval(Func<IEnumerator> routine, float delay, float interval)
        {
            yield return new WaitForSeconds(delay);
            while (true)
            {
                yield return routine();
                yield return new WaitForSeconds(interval);
            }
        }
    }
}
