using UnityEngine;

namespace ElriVex.Gotcha.GyroTracker
{
    public class OtherGyroTracker : GyroTrackerBase
    {
        private readonly Gyroscope _gyro;
        private readonly Quaternion _rotFix;
        private Quaternion _startRot;

        public OtherGyroTracker(Transform cameraTransform)
        {
            this.cameraTransform = cameraTransform;
            _gyro = Input.gyro;
            _gyro.enabled = true;
            // Fixed 180 degree turn about z, applied after the gyro attitude to convert its
            // handedness into Unity's frame.
            _rotFix = new Quaternion(0, 0, 1, 0);
        }

        public override void StartTracker()
        {
            Vector3 forward = _gyro.attitude * Vector3.forward;
            // Flattening to the horizontal plane (z is up in the gyro's frame) keeps only the
            // heading, which the start rotation turns back; a device pointing straight up or down
            // leaves a zero vector here.
            forward.z = 0;
            forward.Normalize();
            _startRot = Quaternion.Euler(90, 90 - Mathf.Atan2(forward.x, forward.y) * Mathf.Rad2Deg, 0);
        }

        public override void UpdateTracking()
        {
            // Lerping by 0.2 each frame smooths jitter at the cost of a short lag.
            cameraTransform.localRotation = Quaternion.Lerp(cameraTransform.localRotation, _startRot * _gyro.attitude * _rotFix, 0.2f);
        }

        public override void StopTracker()
        {
            cameraTransform.localRotation = Quaternion.identity;
        }
    }
}
