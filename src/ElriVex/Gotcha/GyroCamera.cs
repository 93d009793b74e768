using ElriVex.Gotcha.GyroTracker;
using UnityEngine;

namespace ElriVex.Gotcha
{
    /// <summary>
    /// Turns this object with the device while tracking: on Android from the plugin's sensor
    /// manager, elsewhere from the gyroscope. Stopping sets it back to no rotation.
    /// </summary>
    public class GyroCamera : MonoBehaviour
    {
        private GyroTrackerBase _tracker;
        private bool _tracking;

        public void StartTracker()
        {
            if (_tracker == null)
            {
                _tracker = Application.platform == RuntimePlatform.Android
                    ? (GyroTrackerBase) new AndroidGyroTracker(transform)
                    : new OtherGyroTracker(transform);
            }

            _tracker.StartTracker();
            _tracking = true;
        }

        public void StopTracker()
        {
            _tracking = false;
            if (_tracker != null)
            {
                _tracker.StopTracker();
            }
        }

        protected void Update()
        {
            if (_tracking)
            {
                _tracker.UpdateTracking();
            }
        }
    }
}
