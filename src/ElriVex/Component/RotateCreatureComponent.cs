using UnityEngine;

namespace ElriVex.Component
{
    /// <summary>
    /// Turns the creature model on show about its vertical axis: a horizontal drag turns it, and
    /// SetAngle adds a turn on top (the power-up spin).
    /// </summary>
    public class RotateCreatureComponent : MonoBehaviour
    {
        public float degreesPerPixel = 0.5f;
        public float _currentAngle;

        private float _extraAngle;
        private float? _lastX;

        public void SetAngle(float angle)
        {
            _extraAngle = angle;
        }

        protected void Update()
        {
            if (Input.GetMouseButton(0))
            {
                var x = Input.mousePosition.x;
                if (_lastX != null)
                {
                    _currentAngle += (_lastX.Value - x) * degreesPerPixel;
                }
                _lastX = x;
            }
            else
            {
                _lastX = null;
            }
            transform.localRotation = Quaternion.Euler(0f, _currentAngle + _extraAngle, 0f);
        }
    }
}
