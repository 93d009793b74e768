/*
 * Moves a RectTransform's x from startX to endX over and over, once every time seconds of real
 * time, then jumps back.
 */
using UnityEngine;

namespace ElriVex.UI
{
    public class MovingLinesAnim : MonoBehaviour
    {
        public int startX = -100;
        public int endX;

        public float time = 1f;
        
        private float _startTime;

        protected void Start()
        {
            _startTime = Time.realtimeSinceStartup;
        }

        protected void Update()
        {
            // The modulo wraps elapsed time into one cycle: startX -100, endX 0 and time 1 at 1.25
            // s give p 0.25 and x -75; y is fixed at 0.
            var timeDelta = (Time.realtimeSinceStartup - _startTime) % time;
            var p = timeDelta / time;
            ((RectTransform) transform).anchoredPosition = new Vector2(startX + p * (endX - startX), 0);
        }
    }
}
