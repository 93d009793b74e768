/*
 * Shows the avatar figure on the map by passing location-manager events to a MoveAvatarLogic and
 * applying its output each frame. Awake hooks origin and location updates, replays any locations
 * already known, and switches the gyroscope on when one is present. Update then passes the gyro
 * heading and frame time to the logic and copies back the position, figure rotation and animation
 * speed. UpdateAvatarFigure swaps the figure being driven.
 */
using GoShared;
using UnityEngine;

namespace ElriVex.Controller.Avatar
{
    public class MoveAvatar : MonoBehaviour
    {
        private GameObject _avatarFigure;
        private Animator _animator;

        private bool gyroInitialized;

        private readonly MoveAvatarLogic moveAvatarLogic = new MoveAvatarLogic();
        
        /// <summary>
        /// Replaying startLocation and currentLocation covers values set before this component
        /// woke, because listeners added now miss any earlier events.
        /// </summary>
        private void Awake()
        {
            GameContext.i.locationManager.onOriginSet.AddListener(OnOriginSet);
            GameContext.i.locationManager.onLocationChanged.AddListener(OnLocationChanged);
            if (GameContext.i.locationManager.startLocation != null)
            {
                OnOriginSet(GameContext.i.locationManager.startLocation);
            }

            if (GameContext.i.locationManager.currentLocation != null)
            {
                OnLocationChanged(GameContext.i.locationManager.currentLocation);
            }

            if (SystemInfo.supportsGyroscope)
            {
                if (!Input.gyro.enabled)
                {
                    Input.gyro.enabled = true;
                }

                gyroInitialized = true;
            }
        }

        /// <summary>
        /// The new figure takes over the old figure's rotation so that swapping does not snap the
        /// heading; the old figure is only deactivated, not destroyed.
        /// </summary>
        public void UpdateAvatarFigure(GameObject newFigure)
        {
            if (_avatarFigure != null)
            {
                newFigure.transform.rotation = _avatarFigure.transform.rotation;
                _avatarFigure.gameObject.SetActive(false);
            }
            newFigure.gameObject.SetActive(transform);
            _avatarFigure = newFigure;
            _animator = _avatarFigure.GetComponent<Animator>();
        }

        private void OnOriginSet(Coordinates currentLocation)
        {
            moveAvatarLogic.OnOriginSet(currentLocation);
        }
        
        /// <summary>
        /// _avatarFigure is dereferenced here, so UpdateAvatarFigure must run before the first
        /// Update.
        /// </summary>
        private void UpdateFigurePrams()
        {
            transform.position = moveAvatarLogic.getAvatarPosition();
            _avatarFigure.transform.rotation = moveAvatarLogic.getFigureRotation();
            SetAnimation(moveAvatarLogic.getAnimationSpeed());
        }


        private void OnLocationChanged(Coordinates currentLocation)
        {
            moveAvatarLogic.setLocation(currentLocation);
        }

        /// <summary>
        /// Reduces the device attitude to a yaw about the vertical axis using the negated Z Euler
        /// angle, or identity when there is no gyroscope.
        /// </summary>
        private Quaternion gyroPosition()
        {
            return gyroInitialized ? Quaternion.Euler(new Vector3(0, -Input.gyro.attitude.eulerAngles.z, 0)) : Quaternion.identity;
        }
        
        private void Update()
        {
            // The gyro heading is set before the logic steps, so idle rotation uses this frame's
            // value.
            moveAvatarLogic.setGyroPosition(gyroPosition());
            moveAvatarLogic.Update(Time.deltaTime);
            UpdateFigurePrams();
        }

        private void SetAnimation(float speed)
        {
            if (_animator != null && _animator.gameObject.activeSelf) 
            {
                _animator.SetFloat("Speed", speed);
            }
        }
    }
}
