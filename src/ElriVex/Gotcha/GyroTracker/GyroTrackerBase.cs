/*
 * Common start, per-frame update and stop calls for trackers that rotate a camera transform set by
 * the subclass.
 */
using UnityEngine;

namespace ElriVex.Gotcha.GyroTracker
{
    public abstract class GyroTrackerBase
    {
        protected Transform cameraTransform;

        public abstract void StartTracker();

        public abstract void UpdateTracking();

        public abstract void StopTracker();
    }
}
