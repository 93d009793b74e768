/*
 * Tracks a single press. A press starts only when the pointer is not over UI and no extra window
 * is open. Drifting past MaxMovePixels cancels it. It ends as a tap on release, or as a long tap
 * that fires while the finger is still down.
 */
using GoShared;
using ElriVex.Main;
using UnityEngine;
using UnityEngine.EventSystems;
using Util;

namespace ElriVex.Component
{
    /// <summary>
    /// Touches on the map itself: a short tap raises EventBus.MAP_TAP, a press held still for
    /// longTapSeconds raises MAP_LONG_TAP, each with the ground point under the finger.
    /// </summary>
    public class MapTouchInput : MonoBehaviour
    {
        private const float MaxMovePixels = 20f;
        public float longTapSeconds = 1f;
        /// <summary>
        /// -1 means no press is being tracked. Every path that ends a press sets it back to -1, so
        /// a long tap fires once and the later release is ignored.
        /// </summary>
        private float _downTime = -1f;
        private Vector3 _downPosition;

        protected void Update()
        {
            if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject() && !WorldContext.i.IsAnyAdditionalWindowOpened())
            {
                _downTime = Time.realtimeSinceStartup;
                _downPosition = Input.mousePosition;
            }
            if (_downTime < 0f)
            {
                return;
            }
            if ((Input.mousePosition - _downPosition).magnitude > MaxMovePixels)
            {
                _downTime = -1f;
                return;
            }
            bool held = Time.realtimeSinceStartup - _downTime >= longTapSeconds;
            if (held || Input.GetMouseButtonUp(0))
            {
                _downTime = -1f;
                var ray = Camera.main.ScreenPointToRay(_downPosition);
                if (ray.direction.y < 0f)
                {
                    // This finds where the ray from the press position meets the plane y = 0. With
                    // origin.y 10 and direction.y -0.5 the factor is -20, so the point is origin +
                    // 20 * direction, whose y is 0. The check above keeps the divisor below zero.
                    var point = Coordinates.Of(ray.origin - ray.direction * (ray.origin.y / ray.direction.y));
                    (held ? EventBus.MAP_LONG_TAP : EventBus.MAP_TAP).Dispatch(point);
                }
            }
        }
    }
}
