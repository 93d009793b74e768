/*
 * Rotates the camera to follow angles read from a sensor manager object taken from the Android
 * player activity. StartTracker starts that object, UpdateTracking eases the camera toward its
 * angles on each call, and StopTracker resets the rotation and stops it. If the activity returned
 * no sensor manager, every native call is skipped.
 */
using UnityEngine;

namespace ElriVex.Gotcha.GyroTracker
{
    public class AndroidGyroTracker : GyroTrackerBase
    {
        private readonly AndroidJavaObject _sensorManager;

        public AndroidGyroTracker(Transform cameraTransform)
        {
            this.cameraTransform = cameraTransform;
            _sensorManager = Service.Native.AndroidNative.PlayerActivity.Get<AndroidJavaObject>("sensorManager");
        }

        public override void StartTracker()
        {
            if (_sensorManager != null)
            {
                _sensorManager.Call("startSensorManager");
            }
        }

        public override void UpdateTracking()
        {
            if (_sensorManager != null)
            {
                float[] angles = _sensorManager.Call<float[]>("getRotationAngles");
                // The first two angles are negated and two axes are shifted by 90°. Each call then
                // closes 20% of the remaining gap, so the smoothing depends on how often this
                // runs.
                Vector3 rotationAngles = new Vector3(-angles[0], -angles[1] + 90, angles[2] + 90);
                cameraTransform.localRotation = Quaternion.Lerp(cameraTransform.localRotation, Quaternion.Euler(rotationAngles), 0.2f);
            }
        }

        public override void StopTracker()
        {
            cameraTransform.localRotation = Quaternion.identity;
            if (_sensorManager != null)
            {
                _sensorManager.Call("stopSensorManager");
            }
        }
    }
}
