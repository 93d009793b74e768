using System;
using System.Collections;
using ElriVex.Main;
using UnityEngine;

namespace ElriVex.Component
{
    /// <summary>
    /// The world camera's flights to map objects. While the orbit follows the avatar the camera's
    /// pose is remembered each frame; a zoom turns the orbit off, and ExitZoom flies back to that
    /// pose and turns it on again, whoever made the zoom.
    /// </summary>
    [RequireComponent(typeof(ZoomToComponent))]
    public class CameraControl : MonoBehaviour
    {
        private Vector3 _homePosition;
        private Quaternion _homeRotation;

        private ZoomToComponent Zoom
        {
            get { return GetComponent<ZoomToComponent>(); }
        }

        protected void LateUpdate()
        {
            if (WorldContext.i.goOrbit.orbitEnabled)
            {
                _homePosition = transform.position;
                _homeRotation = transform.rotation;
            }
        }

        public IEnumerator ZoomingTo(GameObject target, Vector3 offset, float zoomTime)
        {
            WorldContext.i.goOrbit.orbitEnabled = false;
            yield return Zoom.StartZoomTo(target, offset, zoomTime);
        }

        public void ZoomTo(GameObject target, Vector3 offset)
        {
            StartCoroutine(ZoomingTo(target, offset, ZoomToComponent.ZoomTime));
        }

        public void ExitZoom()
        {
            StartCoroutine(ExitingZoom());
        }

        private IEnumerator ExitingZoom()
        {
            yield return Zoom.MoveCameraTo(_homePosition, _homeRotation);
            WorldContext.i.goOrbit.orbitEnabled = true;
        }

        /// <summary>
        /// Flies above the building and back, then calls onDone.
        /// </summary>
        public void ShowBuilding(GameObject building, Action onDone)
        {
            StartCoroutine(ShowingBuilding(building, onDone));
        }

        private IEnumerator ShowingBuilding(GameObject building, Action onDone)
        {
            WorldContext.i.goOrbit.orbitEnabled = false;
            yield return Zoom.ShowBuilding(building);
            WorldContext.i.goOrbit.orbitEnabled = true;
            onDone();
        }
    }
}
