/*
 * InitRotation must run first: it finds the crystal and records its rest rotation, and Update does
 * nothing until then. While the button is held, the crystal follows the horizontal drag. After
 * release, the last speed decays toward zero.
 */
using UnityEngine;

namespace ElriVex.Component
{
    /// <summary>
    /// Spins the crystal of the stop in pick mode: a horizontal drag turns it, and it slows down
    /// once let go.
    /// </summary>
    public class RotateStopCrystal : MonoBehaviour
    {
        private const float Friction = 2f;
        public float degreesPerPixel = 0.5f;

        private GameObject _crystal;
        private Quaternion _initialRotation;
        private float _speed;
        private float? _lastX;

        public void InitRotation(GameObject building)
        {
            _crystal = building.GetComponentInChildren<StopAnimController>().crystal;
            _initialRotation = _crystal.transform.localRotation;
        }

        public void Reset()
        {
            _speed = 0f;
            _lastX = null;
            _crystal.transform.localRotation = _initialRotation;
        }

        protected void Update()
        {
            if (_crystal == null || Time.unscaledDeltaTime <= 0f)
            {
                return;
            }
            if (Input.GetMouseButton(0))
            {
                var x = Input.mousePosition.x;
                // Speed is kept in degrees per second. Dragging 10 px right in a 0.02 s frame
                // gives -10 * 0.5 / 0.02 = -250, which is -5 degrees this frame. The first frame
                // of a press gives 0, which stops any coasting.
                _speed = _lastX == null ? 0f : (_lastX.Value - x) * degreesPerPixel / Time.unscaledDeltaTime;
                _lastX = x;
            }
            else
            {
                _lastX = null;
                // Each frame moves the speed a fraction Friction * dt of the way to zero. At dt
                // 0.02 that fraction is 0.04.
                _speed = Mathf.Lerp(_speed, 0f, Friction * Time.unscaledDeltaTime);
            }
            _crystal.transform.Rotate(0f, _speed * Time.unscaledDeltaTime, 0f);
        }
    }
}
