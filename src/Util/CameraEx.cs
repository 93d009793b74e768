/*
 * Shakes a camera through a global coroutine. The coroutine moves the camera's local position
 * randomly every frame for the given time, then puts it back.
 */
using System.Collections;
using UnityEngine;

namespace Util
{
    public static class CameraEx
    {
        /// <summary>
        /// The largest offset on each of x and y in local units; z is never moved.
        /// </summary>
        private const float Amplitude = 0.05f;

        /// <summary>
        /// Jitters the camera around its place for duration seconds, then puts it back.
        /// </summary>
        public static void ShakeCamera(Camera camera, float duration)
        {
            if (camera == null || duration <= 0) return;
            SmartCoroutine.StartGlobal(Shake(camera.transform, duration));
        }

        private static IEnumerator Shake(Transform target, float duration)
        {
            var origin = target.localPosition;
            // The loop also ends if the transform is destroyed mid-shake, since Unity's overloaded
            // null check reports a destroyed object as null.
            for (float end = Time.time + duration; Time.time < end && target != null; )
            {
                target.localPosition = origin + new Vector3(Random.Range(-Amplitude, Amplitude), Random.Range(-Amplitude, Amplitude), 0);
                yield return null;
            }
            // Restoring the saved origin undoes the last offset, but any move made to the
            // transform during the shake is overwritten too.
            if (target != null) target.localPosition = origin;
        }
    }
}
