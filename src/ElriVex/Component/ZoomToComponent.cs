/*
 * Animates this object's transform as a camera between poses. StartZoomTo and ShowBuilding each
 * save the current pose first. They then work out an end pose by briefly placing the transform
 * there and calling LookAt, restore the saved pose, and pass the end pose to MoveCameraTo, which
 * interpolates over real time. ExitZoom returns to the last saved pose, so one of the other two
 * must have run before it. GameContext.CameraMoving is set true while StartZoomTo or ShowBuilding
 * runs and reset once their animation ends.
 */
using System;
using System.Collections;
using GoShared;
using UnityEngine;

namespace ElriVex.Component
{
    /// <summary>
    /// Компонент для приближения камеры к объекту.
    /// </summary>
    public class ZoomToComponent : MonoBehaviour
    {
        /// <summary>
        /// Дефолтное время зума камеры.
        /// </summary>
        public const float ZoomTime = 0.6f;


        private Vector3 _originalPosition;
        private Quaternion _originalRotation;

        /// <summary>
        /// Начать приближение к указанному объекту.
        /// </summary>
        /// <param name="targetObject">Объект, к которому хочется приблизиться.</param>
        /// <param name="offset">Смещение, с которым камера должна двигаться.</param>
        public IEnumerator StartZoomTo(GameObject targetObject, Vector3 offset, float zoomTime = ZoomTime)
        {
            GameContext.CameraMoving = true;
            _originalPosition = transform.position;
            _originalRotation = transform.rotation;
            
            // Horizontal direction from the target toward the camera; the camera ends on that side
            // at distance offset.z and height offset.y. Example: camera at (10, 50, 0), target at
            // (0, 0, 0) and offset (0, 20, 30) give dir (1, 0), end position (30, 20, 0) and a
            // look point of (0, 20, 0).
            var dir = transform.position.ToVector2xz() - targetObject.transform.position.ToVector2xz();
            dir.Normalize();
            
            var targetPosition =  targetObject.transform.position + dir.ToVector3xz() * offset.z + Vector3.up * offset.y;

            // The transform is moved and turned only to read the rotation LookAt produces; the
            // saved pose is put back before animating so the move starts from where the camera
            // really was.
            transform.position = targetPosition;
            
            var targetLookAt = targetObject.transform.position + Vector3.up * offset.y;
            
            transform.LookAt(targetLookAt);

            var targetRot = transform.rotation;
            transform.position = _originalPosition;
            transform.rotation = _originalRotation;
            
            yield return MoveCameraTo(targetPosition, targetRot, zoomTime);
            GameContext.CameraMoving = false;
        }

        public IEnumerator ShowBuilding(GameObject target, float zoomTime = ZoomTime)
        {
            GameContext.CameraMoving = true;

            _originalPosition = transform.position;
            _originalRotation = transform.rotation;

            Vector3 abovePosition = target.transform.position;
            // The end pose is 300 units straight above the target, looking down at it.
            abovePosition.y += 300;
            transform.position = abovePosition;

            transform.LookAt(target.transform.position);
            var targetRot = transform.rotation;

            transform.position = _originalPosition;
            transform.rotation = _originalRotation;

            yield return MoveCameraTo(abovePosition, targetRot, zoomTime);
            yield return new WaitForSeconds(1.5f);
            yield return ExitZoom(zoomTime);
            GameContext.CameraMoving = false;
        }

        /// <summary>
        /// Анимация возвращения камеры обратно.
        /// </summary>
        public IEnumerator ExitZoom(float zoomTime = ZoomTime)
        {
            yield return MoveCameraTo(_originalPosition, _originalRotation, zoomTime);
        }

        /// <summary>
        /// создание анимации перемещения камеры в указанную позицию
        /// </summary>
        public IEnumerator MoveCameraTo(Vector3 targetPos, Quaternion targetRotation, float zoomTime = ZoomTime)
        {
            // Real time keeps the length independent of Time.timeScale; alpha grows from 0 toward
            // 1, so with zoomTime 0.6 the pose is halfway after 0.3 s. A zoomTime of zero skips
            // the loop and snaps at once.
            var startTime = Time.realtimeSinceStartup;

            var startPos = transform.position;
            var startRot = transform.rotation;

            float elapsed;
            while ((elapsed = Time.realtimeSinceStartup - startTime) < zoomTime)
            {
                var alpha = elapsed / zoomTime;
                transform.position = Vector3.Lerp(startPos, targetPos, alpha);
                transform.rotation = Quaternion.Lerp(startRot, targetRotation, alpha);
                yield return new WaitForEndOfFrame();
            }

            // Snaps to the exact end pose, since the last frame inside the loop has alpha below 1.
            transform.position = targetPos;
            transform.rotation = targetRotation;
        }
    }
}
