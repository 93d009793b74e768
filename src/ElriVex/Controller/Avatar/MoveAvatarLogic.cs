/*
 * Computes where the map avatar should stand, which way it faces and how fast its walk animation
 * plays, using timestamped location fixes and a gyroscope heading, without touching any scene
 * object. setLocation turns each new fix into a move plan: jump, walk, small shift or stop.
 * Update, fed the frame time, advances an internal clock and steps a five-state machine that
 * interpolates toward that plan. MoveAvatar reads the results through getAvatarPosition,
 * getFigureRotation and getAnimationSpeed. lastMoveAt, moveTill and now all share the clock that
 * timeJump advances.
 */
using System;
using GoShared;
using Poly2Tri;
using UnityEngine;

namespace ElriVex.Controller.Avatar
{
    public class MoveAvatarLogic
    {
        public enum AvatarState
        {
            IDLE, WALKING, SHORT_DISTANCE_SHIFT, STOPPING, RETURNING_TO_REAL_POSITION
        }
        
        /// <summary>
        /// Idle seconds before the figure turns toward the gyro heading; also how early a
        /// return-to-real-position move hands over to STOPPING.
        /// </summary>
        private const float ROTATE_TIMEOUT = 1f;

        /// <summary>
        /// Length of every stop and of each short shift.
        /// </summary>
        private const double SLOWDOWN_TIME = 1d; // sec


        /// <summary>
        /// Clock value of the last frame that moved the figure; both idle timeouts in IDLE count
        /// from it.
        /// </summary>
        private float lastMoveAt;
        
        private Quaternion gyroPosition;
        
        private Vector3 targetPosition;
        /// <summary>
        /// realPosition is the latest fix as reported, and targetPosition is where the current move
        /// ends; the two differ during a stop or a return.
        /// </summary>
        private Vector3 realPosition;

        /// <summary>
        /// lastPosition is where the current move began; transform_position is the computed avatar
        /// position, and its y is kept when new coordinates are converted.
        /// </summary>
        private Vector3 lastPosition;
        private Vector3 transform_position = Vector3.zero;

        private AvatarState state;

        /// <summary>
        /// Timestamp of the last accepted fix; 0 means none yet, which makes the next fix snap into
        /// place instead of walking there.
        /// </summary>
        private double previousTimestampLastUpdate;

        private double moveDuration;

        private Vector3 targetDirection; // вектор движения: разница между следующей и предыдущей позициями

        /// <summary>
        /// Clock value at which the current move reaches progress 1.
        /// </summary>
        private double moveTill;
        
        private Quaternion targetRotation;
        
        /// <summary>
        /// Internal clock in seconds, advanced only by timeJump or set directly through SetNow.
        /// </summary>
        private float now;
        
        private float startAnimationSpeed;
        
        private float targetAnimationSpeed;
        
        private float animationSpeed;

        private Quaternion figure_transformRotation;

        public void SetNow(float value)
        {
            now = value;
        }

        public float GetNow()
        {
            return now;
        }

        public Quaternion getFigureRotation()
        {
            return figure_transformRotation;
        }

        public void timeJump(float deltaTime) 
        {
            // Changes below one microsecond are ignored before the sign check, so a tiny negative
            // delta is dropped instead of throwing.
            if(deltaTime < 1e-6f && deltaTime > -1e-6f) {
                return;
            }
            if (deltaTime < 0f)
            {
                throw new ArgumentException("delta time must not be negative");
            }
                        
            now += deltaTime;
        }

        public void setGyroPosition(Quaternion value)
        {
            gyroPosition = value;
        }

        public Vector3 getAvatarPosition()
        {
            return transform_position;
        }

        public float getAnimationSpeed()
        {
            return animationSpeed;
        }
        
        public void OnOriginSet(Coordinates currentLocation)
        {
            transform_position = currentLocation.convertCoordinateToVector(transform_position.y);
            lastMoveAt = now;
        }
        
        public void setLocation(Coordinates currentLocation)
        {
            // Fixes no newer than the last accepted one are dropped, so repeated and out-of-order
            // fixes never move the avatar.
            if (currentLocation.timestampLastUpdate <= previousTimestampLastUpdate)
            {
                return;
            }

            targetPosition = currentLocation.convertCoordinateToVector(transform_position.y);

            realPosition = currentLocation.convertCoordinateToVector(transform_position.y);

            // On the first fix the avatar is placed there directly and waits idle.
            if (previousTimestampLastUpdate == 0)
            {
                lastPosition = targetPosition;
                SetAvatarPosition(targetPosition);
                SetState(AvatarState.IDLE);
            }
            else
            {
                // Move time is the gap between fixes, capped at 10 s; a fix 3 s after the previous
                // one plans a 3 s move.
                moveDuration = MathUtil.Clamp(currentLocation.timestampLastUpdate - previousTimestampLastUpdate, 0, 10);
                moveTill = now + moveDuration;
                
                lastPosition = transform_position;

                // обновляем параметр скорости анимации
                // высчитываем угол поворота аватара
                // высчитываем вектор движения
                targetDirection = targetPosition - lastPosition;
                targetRotation = targetDirection == Vector3.zero ? targetRotation : Quaternion.LookRotation(targetDirection);
                
                float distance = (float)Coordinates.DistanceBetweenInMeters(lastPosition, targetPosition);

                // Beyond avatarMoveMaxDistanceRun the avatar jumps straight to the fix and faces
                // the move direction, with no animation.
                if (distance > UserProfile.config.avatarMoveMaxDistanceRun)
                {
                    SetAvatarPosition(targetPosition);
                    figure_transformRotation = targetRotation;
                    SetAnimationSpeed(0);
                    SetState(AvatarState.IDLE);
                }
                else if (distance > 0.5f)
                {
                    // For a 6 m step over 3 s, moveSpeed is 2 m/s, which calcAnimSpeed maps to 0.5
                    // or 1 depending on the run speed.
                    double moveSpeed = distance / moveDuration;

                    startAnimationSpeed = getAnimationSpeed();

                    targetAnimationSpeed = calcAnimSpeed(moveSpeed);
                    
                    SetState(AvatarState.WALKING);
                }
                else
                {
                    // Steps of 0.5 m or less always take 1 s. A walking avatar eases into STOPPING
                    // toward the fix, and an avatar in any other state slides there in
                    // SHORT_DISTANCE_SHIFT with the animation off.
                    moveDuration = SLOWDOWN_TIME;
                    moveTill = now + moveDuration;


                    if (state == AvatarState.WALKING)
                    {
                        startAnimationSpeed = getAnimationSpeed();
                        SetState(AvatarState.STOPPING);                        
                    }
                    else
                    {
                        SetAnimationSpeed(0);
                        SetState(AvatarState.SHORT_DISTANCE_SHIFT);
                    }
                }
            }
            previousTimestampLastUpdate = currentLocation.timestampLastUpdate;
        }

        public void Update(float deltatime)
        {
            timeJump(deltatime);
            // progress is the share of moveDuration already elapsed: with moveDuration 2, moveTill
            // 12 and now 11 it is (2 − 1) / 2 = 0.5. It exceeds 1 once moveTill has passed.
            float progress = (float)((moveDuration - (moveTill - now)) / moveDuration);

            switch (state)
            {
                case AvatarState.IDLE:
                float distanceRealPosition = (float)Coordinates.DistanceBetweenInMeters(transform_position, realPosition);
                // After the configured timeout without movement, a drift of more than 0.5 m from
                // the latest fix starts a walk back over the configured duration. Otherwise, after
                // 1 s idle, the figure turns toward the gyro heading at up to 180° per second.
                if (now >= lastMoveAt + UserProfile.config.avatarMoveReturnToRealPositionTimeout &&
                    distanceRealPosition > 0.5)
                {
                    moveDuration = UserProfile.config.avatarMoveReturnToRealPositionDuration;
                    moveTill = now + moveDuration;
                    targetPosition = realPosition;
                    lastPosition = transform_position;
                    
                    targetDirection = targetPosition - lastPosition;
                    targetRotation = targetDirection == Vector3.zero ? targetRotation : Quaternion.LookRotation(targetDirection);
                    double moveSpeed = distanceRealPosition / moveDuration;
                    startAnimationSpeed = getAnimationSpeed();
                    targetAnimationSpeed = calcAnimSpeed(moveSpeed);

                    SetState(AvatarState.RETURNING_TO_REAL_POSITION);
                }
                else if (now >= lastMoveAt + ROTATE_TIMEOUT)
                {
                    RotateFigureTowardDirection(gyroPosition, deltatime);
                }

                break;
                case AvatarState.RETURNING_TO_REAL_POSITION:
                // Moves only until ROTATE_TIMEOUT before moveTill. With a 5 s return, the figure
                // covers progress 0 to 0.8 in 4 s, and STOPPING then covers the rest in 1 s, from
                // where the figure stands toward the same target.
                if (moveTill - ROTATE_TIMEOUT > now)
                {
                    SetAvatarPosition(Vector3.Lerp(lastPosition, targetPosition, progress));
                    SetAnimationSpeed(Mathf.Lerp(startAnimationSpeed, targetAnimationSpeed, progress));
                    // The turn rate is 180° times twice the animation speed clamped to 0.25–1, so
                    // between 90° and 360° per second.
                    RotateFigureTowardDirection(targetRotation, deltatime * Mathf.Clamp(getAnimationSpeed(), 0.25f, 1f) * 2);
                    lastMoveAt = now;
                }
                else
                {
                    moveDuration = SLOWDOWN_TIME;
                    moveTill = now + moveDuration;
                    lastPosition = transform_position;
                    startAnimationSpeed = getAnimationSpeed();
                    SetState(AvatarState.STOPPING);
                }

                break;
                
                case AvatarState.WALKING:
                float distanceRealPosition2 = (float)Coordinates.DistanceBetweenInMeters(transform_position, realPosition);
                // Walks until moveTill, then keeps extrapolating with LerpUnclamped for up to one
                // more moveDuration while within avatarMoveExtrapolationMaxRunawayDistance of the
                // real fix; at progress 1.5 the figure stands half a step past targetPosition.
                // Mathf.Lerp clamps its factor, so the animation speed stays at its target during
                // extrapolation.
                if (moveTill > now || (moveTill + moveDuration > now && distanceRealPosition2 < UserProfile.config.avatarMoveExtrapolationMaxRunawayDistance)) 
                {
                    SetAvatarPosition(Vector3.LerpUnclamped(lastPosition, targetPosition, progress));
                    SetAnimationSpeed(Mathf.Lerp(startAnimationSpeed, targetAnimationSpeed, progress));
                    RotateFigureTowardDirection(targetRotation, deltatime * Mathf.Clamp(getAnimationSpeed(), 0.25f, 1f) * 2);
                    lastMoveAt = now;
                }
                else
                {
                    moveDuration = SLOWDOWN_TIME;
                    moveTill = now + moveDuration;
                    lastPosition = transform_position;
                    // The stop glides on by a tenth of the last step instead of halting dead.
                    targetPosition = transform_position + 0.1f * targetDirection;
                    startAnimationSpeed = getAnimationSpeed();
                    SetState(AvatarState.STOPPING);
                }

                break;
                
                case AvatarState.STOPPING:
                // progress here runs over the SLOWDOWN_TIME set when the stop began; at 1 the
                // animation is zeroed and IDLE resumes.
                if (progress < 1)
                {
                    SetAvatarPosition(Vector3.Lerp(lastPosition, targetPosition, progress));
                    // The animation fades out from its speed at the stop's start but keeps a floor
                    // of 0.02 until the stop ends.
                    SetAnimationSpeed(Math.Max(0.02f, startAnimationSpeed * (1 - progress)));
                    lastMoveAt = now;
                }
                else
                {
                    SetAnimationSpeed(0);
                    SetState(AvatarState.IDLE);
                }

                break;
                
                case AvatarState.SHORT_DISTANCE_SHIFT:
                // lastMoveAt is not refreshed in this state, so after 1 s without real movement
                // the figure can turn toward the gyro heading while still sliding.
                if (moveTill > now)
                {
                    SetAvatarPosition(Vector3.Lerp(lastPosition, targetPosition, progress));

                    if (now >= lastMoveAt + ROTATE_TIMEOUT)
                    {
                        RotateFigureTowardDirection(gyroPosition, deltatime);
                    }
                }
                else
                {
                    SetState(AvatarState.IDLE);
                }

                break;
            }
        }

        /// <summary>
        /// Below 1 m/s the animation nearly stops at 0.02. Below avatarMoveRunSpeed divided by 3.6
        /// (km/h to m/s) it is 0.5, and otherwise 1. With a run speed of 10 the cutoff is about
        /// 2.78 m/s, so 2 m/s gives 0.5 and 3 m/s gives 1.
        /// </summary>
        private static float calcAnimSpeed(double moveSpeed)
        {
            float animSpeed = 1;
            if (moveSpeed < 1)
            {
                animSpeed = 0.02f;
            }
            else if (moveSpeed < UserProfile.config.avatarMoveRunSpeed / 3.6f)
            {
                animSpeed = 0.5f;
            }

            return animSpeed;
        }

        /// <summary>
        /// Turns at most 180° per second of the given time.
        /// </summary>
        private void RotateFigureTowardDirection(Quaternion target, float deltatime)
        {
            figure_transformRotation = Quaternion.RotateTowards(figure_transformRotation, target, 180 * deltatime);
        }

        private void SetAvatarPosition(Vector3 position)
        {
            transform_position = position;
        }
        
        private void SetState(AvatarState value)
        {
            if (state == value)
            {
                return;
            }

            state = value;
        }

        private void SetAnimationSpeed(float speed)
        {
            animationSpeed = speed;
        }
    }

}
