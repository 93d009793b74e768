/*
 * Shows the rear camera feed from GameContext as a background image. StartCamera binds the texture
 * to the RawImage and restarts it, Update keeps the aspect ratio, rotation and flipping in line
 * with the feed, and StopCamera pauses it.
 */
using ElriVex.Component;
using ElriVex.Component.Audio;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Gotcha
{
    public class CameraAsBackground : MonoBehaviour
    {
        RawImage _image;
        AspectRatioFitter _aspectRatioFitter;
        private bool _started;

        protected void Update ()
        {
            var webCam = GameContext.i == null ? null : GameContext.i.WebCamTexture;

            // Skips until StartCamera has found the components and the feed reports a real size; a
            // width under 100 is taken as not ready.
            if ( webCam == null || !webCam.isPlaying || webCam.width < 100 || _image == null || _aspectRatioFitter == null )
            {
                return;
            }

            _aspectRatioFitter.aspectRatio = (float) webCam.width / (float) webCam.height;
            // The image turns against the reported video rotation, with 180 degrees added for a
            // vertically mirrored feed, so rotation 90 gives -90, or 90 when mirrored. That 180
            // degree turn together with the horizontal flip of the uv rect below amounts to a
            // vertical flip.
            float angle = -webCam.videoRotationAngle + ( webCam.videoVerticallyMirrored ? 180 : 0 );
            _image.rectTransform.localEulerAngles = new Vector3 ( 0, 0, angle );
            // Fix if it's mirrored vertically
            _image.uvRect = webCam.videoVerticallyMirrored ? new Rect ( 1, 0, -1, 1 ) : new Rect ( 0, 0, 1, 1 );
        }

        public void StopCamera ()
        {
            var webCam = GameContext.i.WebCamTexture;
            // Pausing keeps the texture, so StartCamera can restart it.
            if ( webCam != null && webCam.isPlaying )
            {
                webCam.Pause ();
            }
        }

        /// <summary>
        /// Returns false without touching the image when no rear camera exists.
        /// </summary>
        public bool StartCamera ()
        {
            var webCam = GameContext.i.WebCamTexture;
            if ( webCam == null )
            {
                return false;
            }
            _aspectRatioFitter = GetComponent<AspectRatioFitter> ();
            // Aspect ratio comes from the current texture size, which may still be a placeholder
            // size before the camera delivers frames; Update sets it again once the size is real.
            _aspectRatioFitter.aspectRatio = (float) webCam.width / (float) webCam.height;
            _image = GetComponent<RawImage> ();
            _image.texture = webCam;
            // Calling Stop before Play restarts the feed even if it was already playing or paused.
            webCam.Stop ();
            webCam.Play ();
            return true;
        }
    }
}
