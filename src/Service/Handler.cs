/*
 * Runs queued coroutines strictly one after another on a single global coroutine. Process enqueues
 * an item and starts the loop only when it is idle, and the loop re-checks the queue after each
 * item, so items added in the meantime are picked up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Util;

namespace Service
{
    static class Handler
    {
        private static readonly Queue<IEnumerator> queue = new Queue<IEnumerator>();
        private static Coroutine processingCoroutine;

        internal static void Process(IEnumerator action)
        {
            queue.Enqueue(action);
            if (processingCoroutine == null)
            {
                processingCoroutine = SmartCoroutine.StartGlobal(ProcessQueue());
            }
        }

        private static IEnumerator ProcessQueue()
        {
            while (queue.Count > 0)
            {
                yield return queue.Dequeue();
            }
            // Clearing the field marks the loop idle so that the next Process call starts a new
            // one.
            processingCoroutine = null;
        }
    }
}
