/*
 * Drives one throw of a catch ball. After a press that hits the GotchaRaycast layer, the ball
 * follows the pointer at a fixed depth while the last screen positions and times are sampled each
 * frame, and changes of swipe direction add spin torque. On release, the swipe speed becomes a
 * ballistic arc toward the target by solving for gravity and launch velocity. A collision or a
 * four-second timeout settles the throw once, sending a hit or a miss on EventBus, and Reset
 * prepares the next throw. Init must run first, because the throw and the sight lookups use its
 * target and config.
 */
using System;
using Gen;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Main;
using Util;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ElriVex.Gotcha.Logic
{
    public class CatchBall : MonoBehaviour
    {
        public GameObject simple;
        public GameObject normal;
        public GameObject good;
        public GameObject ballSpawn;
        public GameObject spinParticles;
        public AnimationCurve powerCurveTime;
        public AnimationCurve powerCurveDistance;
        public AnimationCurve powerCurveCreatureHeight;
        public AnimationCurve powerCurveMaxHeight;
        public AnimationCurve powerCurveExtremum;
        public Text powerLabel;
        public Image markerOld;
        public Image markerNew;
        public Image markerOld2;
        public GameObject missThrowEffect;

        private GameObject target;
        /// <summary>
        /// Set by ThrowBall and cleared by Reset; while it is true, Update stops following the
        /// pointer.
        /// </summary>
        private bool isThrown;
        private float thrownTime;
        public Rigidbody rb;
        /// <summary>
        /// Set once the throw's outcome is decided, so a later collision or the timeout can't
        /// report it a second time.
        /// </summary>
        private bool collided;
        private Vector3 worldPosition;
        private Vector3 screenPosition;
        /// <summary>
        /// Screen positions from one and two samples back. distanceChange and distanceChange2 are
        /// measured from these, with matching elapsed times.
        /// </summary>
        private Vector2 oldPosition;
        private Vector2 oldPosition2;
        private Vector2 distanceChange;
        private Vector2 distanceChange2;
        private float _oldFrameTime;
        private float _newFrameTime;
        private float _oldPositionTime;
        private float _oldPositionTime2;
        private float _distanceChangeTime;
        private float _distanceChangeTime2;
        /// <summary>
        /// Swipe direction of the previous sample, in degrees from 0 to 360, used by CalculateSpin.
        /// </summary>
        private float angle1;
        /// <summary>
        /// Negated z spin captured while dragging; FixedUpdate uses it as both the strength and the
        /// side of the curve force.
        /// </summary>
        private float angularVelocity;
        /// <summary>
        /// The last three pointer positions, which DragDirection uses to tell which way the swipe
        /// is turning.
        /// </summary>
        private Vector2 pointA;
        private Vector2 pointB;
        private Vector2 pointC;
        private bool clockwise;
        private bool dragging;
        /// <summary>
        /// Z spin at release; it decides the spin bonus and whether the flight curves.
        /// </summary>
        private float throwAngularVelocity;
        /// <summary>
        /// Samples taken since Reset. Movement, spin and throwing each need at least three.
        /// </summary>
        private int framesDone;
        /// <summary>
        /// Seconds of real time before a throw with no collision counts as a miss.
        /// </summary>
        private const float FreeFlyTime = 4f;
        private FCatchingConfig _config;
        private bool _hidden = true;

        private SightComponent _sightComponent;

        /// <summary>
        /// Also called by Reset to restore the configured angular drag, which Update lowers during
        /// flight.
        /// </summary>
        protected void OnEnable()
        {
            rb = GetComponent<Rigidbody>();
            rb.maxAngularVelocity = UserProfile.config.maxAngularVelocity;
            rb.angularDrag = UserProfile.config.angularDrag;
        }

        public void Init(ItemType type, FCatchingConfig catching, GameObject value)
        {
            target = value;
            _config = catching;
            SetBallType(type);
        }

        public bool IsActive()
        {
            return !collided && dragging;
        }

        protected void FixedUpdate()
        {
            // The ball curves only when spin at release was good. The force points along the
            // camera's right, signed and scaled by angularVelocity, and Acceleration mode ignores
            // the ball's mass.
            if (isThrown && !collided && IsSpinGood(throwAngularVelocity))
            {
                rb.AddForce(Camera.main.transform.right * angularVelocity * UserProfile.config.ballCurve, ForceMode.Acceleration);
            }
        }

        protected void Update()
        {
            if (!isThrown)
            {
                // Giving the pointer a z of spawnDistance makes ScreenToWorldPoint place the ball
                // that far in front of the camera.
                screenPosition = Input.mousePosition + Vector3.forward * BallSpawner.spawnDistance;
                worldPosition = Camera.main.ScreenToWorldPoint(screenPosition);

                // A drag starts only from a press outside the UI whose ray hits the GotchaRaycast
                // layer. The early return means the first sample is taken on the next frame.
                if (Input.GetMouseButtonDown(0) && !ScreenHelper.IsPointerOverUI())
                {
                    RaycastHit raycast;
                    if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out raycast, Mathf.Infinity, 1 << LayerMask.NameToLayer("GotchaRaycast")))
                    {
                        Util.EventBus
                            .GOTCHA_CREATURE_DRAG.Dispatch(true);
                        dragging = true;
                        PlayBallAnim("Zero");

                        _oldFrameTime = _newFrameTime = Time.realtimeSinceStartup;
                        _oldFrameTime -= Time.deltaTime;
                        return;
                    }
                }
                else if (dragging && Input.GetMouseButtonUp(0))
                {
                    // A release while dragging throws the ball, or resets it if the swipe doesn't
                    // qualify.
                    ThrowBall();
                    dragging = false;
                    EventBus.GOTCHA_CREATURE_DRAG.Dispatch(false);
                    return;
                }

                if (dragging)
                {
                    PlayBallAnim("Zero");
                    // Movement and spin wait until TrackInput has three samples, so the deltas
                    // span real frames.
                    if (TrackInput())
                    {
                        MoveBall();
                        DragDirection();
                        CalculateSpin();
                    }
                }
                else
                {
                    ResetBallPosition();
                }
            }

            if (isThrown)
            {
                rb.angularDrag = 0.05f;
                // Uses unscaled real time, so the timeout still runs if timeScale changes.
                if (Time.realtimeSinceStartup - thrownTime > FreeFlyTime && !collided)
                {
                    collided = true;
                    DispatchMissBall();
                }
            }

            // Particles show only while an unthrown ball is dragged with spin near the maximum.
            spinParticles.SetActive(!isThrown && dragging && IsSpinGood(rb.angularVelocity.z));
        }

        private Vector3 ResetBallPosition()
        {
            // Viewport point (0.5, 0.073) is bottom centre. The returned screen point has z 0 and
            // becomes the first sampled position after Reset.
            Vector3 ballStartScreenPos = Camera.main.ViewportToScreenPoint(new Vector3(.5f, .073f, 0));
            transform.position = Camera.main.ScreenToWorldPoint(ballStartScreenPos + Vector3.forward * BallSpawner.spawnDistance);
            return ballStartScreenPos;
        }

        private void MoveBall()
        {
            rb.useGravity = false;
            transform.position = worldPosition;
        }

        private void ThrowBall()
        {
            // If the last frame stalled or moved down but the two-sample change was upward, the
            // two-sample change is used instead, so a pause at release doesn't cancel the throw.
            if (distanceChange.y <= 0 && distanceChange2.y > 0)
            {
                distanceChange = distanceChange2;
                _distanceChangeTime = _distanceChangeTime2;
            }

            // Fewer than three samples, or no upward movement, is not a throw; the ball returns
            // without the spawn animation.
            if (framesDone < 3 || distanceChange.y <= 0)
            {
                Reset(false);
                return;
            }

            throwAngularVelocity = rb.angularVelocity.z;
            // The arc is solved in the z-y plane: x1 and x2 are depths, y1 and y2 are heights, and
            // the target height comes from the target's SightPlaceholder.
            float x1 = transform.position.z;
            float y1 = transform.position.y;
            float x2 = target.transform.position.z + _config.offsetDistance;
            float y2 = target.GetComponentInChildren<SightPlaceholder>().gameObject.transform.position.y + _config.offsetHeight;
            float xFactor = IsSpinGood(throwAngularVelocity) ? UserProfile.config.xVelocityFactorSpin : UserProfile.config.xVelocityFactor;
            // Pixels divided by dpi and then by seconds gives inches per second. For example, 300
            // px at 400 dpi over 0.05 s is 0.75 / 0.05 = 15.
            float xSpeed = (distanceChange.x / ScreenHelper.GetDpi() / _distanceChangeTime) * xFactor;
            float ySpeed = (distanceChange.y / ScreenHelper.GetDpi() / _distanceChangeTime);
            float scaledYSpeed = ySpeed * UserProfile.config.yVelocityFactor;

            // Too slow a swipe is not a throw either; the ball returns to its start.
            if (ySpeed < UserProfile.config.throwSensitivity)
            {
                Debug.Log("Skip throw, actual deltaHeight: " + ySpeed);
                Reset(false);
                return;
            }

            float tMax = _config.flyTime;
            float yMax = _config.maxHeight;
            float dip = 0.1f;
            // Each curve is read at the scaled swipe speed, so faster swipes can move the landing
            // point, the target height, the peak and the flight time.
            float timeFactor = powerCurveTime.Evaluate(scaledYSpeed);
            float distance = powerCurveDistance.Evaluate(scaledYSpeed);
            float weakCrHeight = powerCurveCreatureHeight.Evaluate(scaledYSpeed);
            float maxHeight = powerCurveMaxHeight.Evaluate(scaledYSpeed);
            float extremum = powerCurveExtremum.Evaluate(scaledYSpeed);
            // Stretches the landing depth: with x1 at 0, x2 at 10 and distance 0.2, x2 becomes 12.
            x2 += (x2 - x1) * distance;
            y2 *= weakCrHeight;
            // The peak is the larger of two heights: 10% of the height gap above the higher end,
            // or the configured height scaled by the curve.
            yMax = Mathf.Max(Mathf.Max(y2, y1) + Math.Abs(y1 - y2) * dip, yMax * (1 + maxHeight));
            tMax *= 1 + timeFactor;
            // Depth of the peak is the midpoint shifted by extremum, clamped to ±0.95. An extremum
            // of 0 gives the midpoint, and 0.5 gives three quarters of the way.
            float xMax = x1 + (x2 - x1) / 2 * (1 + Mathf.Min(.95f, Mathf.Max(-.95f, extremum)));

            float xV = (x2 - x1) / tMax;
            float t = (xMax - x1) / xV;
            // Picks g so that y1 + yV·t − g·t²/2 starts at y1, passes yMax at time t and reaches
            // y2 at tMax. With y1 = y2 = 0, yMax = 2, tMax = 2 and t = 1, this gives g = 4 and yV
            // = 4, and the height at t = 1 is 4 − 2 = 2.
            float g = (-(y1 + (y2 * t / tMax) - (y1 * t / tMax) - yMax) * 2) / (tMax * t - t * t);
            // Physics.gravity is the global setting, so this value applies to every gravity-using
            // rigidbody until it is changed.
            Physics.gravity = new Vector3(0f, -g, 0f);
            float yV = (y2 - y1 + g * tMax * tMax / 2) / tMax;
            rb.useGravity = true;
            // The swipe direction splits the horizontal speed into a sideways part and a forward
            // part. A straight-up swipe gives (0, 1), which is all forward.
            Vector2 ySpeedYawPitch = new Vector2(xSpeed, scaledYSpeed).normalized;
            Vector3 throwVelocity = new Vector3(xV * ySpeedYawPitch.x, yV, xV * ySpeedYawPitch.y);
            // Only the camera's yaw turns the throw, so camera pitch doesn't tilt it.
            rb.velocity = Quaternion.Euler(0, Camera.main.transform.rotation.eulerAngles.y, 0) * throwVelocity;
            isThrown = true;
            thrownTime = Time.realtimeSinceStartup;
            GetSightComponent().SetPause(true);
            // Debug text, shown only when a label is assigned.
            string powerText = "deltaX:" + distanceChange.x + "\ndeltaY:" + distanceChange.y + "\ntime:" + _distanceChangeTime + "\nySpeed:" + distanceChange.y / _distanceChangeTime + "\nySpeed-dpi:" +
                       ySpeed + "\ny-speed: " + scaledYSpeed + "\ntimeFactor: " + timeFactor + "\ndistance: " + distance + "\nheight: " + maxHeight + "\nextremum: " + extremum + "\nweakCrHeight: " + weakCrHeight;
            if (powerLabel != null)
            {
                powerLabel.text = powerText;
            }
        }

        private bool TrackInput()
        {
            _oldFrameTime = _newFrameTime;
            _newFrameTime = Time.realtimeSinceStartup;
            Vector2 newPosition = new Vector2(screenPosition.x, screenPosition.y);
            float time = Time.realtimeSinceStartup;
            // distanceChange2 spans two samples and distanceChange spans one, each with its own
            // elapsed time. The history then shifts back by one sample.
            distanceChange2 = newPosition - oldPosition2;
            distanceChange = newPosition - oldPosition;
            _distanceChangeTime2 = time - _oldPositionTime2;
            _distanceChangeTime = time - _oldPositionTime;
            oldPosition2 = oldPosition;
            _oldPositionTime2 = _oldPositionTime;
            oldPosition = newPosition;
            _oldPositionTime = time;
            if (markerOld2 != null && markerOld != null && markerNew != null)
            {
                markerOld2.transform.GetComponent<RectTransform>().anchoredPosition = markerOld.transform.GetComponent<RectTransform>()
                    .anchoredPosition;
                markerOld.transform.GetComponent<RectTransform>().anchoredPosition = markerNew.transform.GetComponent<RectTransform>()
                    .anchoredPosition;
                // Maps the screen position onto a 1080 by 1920 reference layout for the marker
                // images.
                markerNew.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(screenPosition.x / Screen.width * 1080, screenPosition.y / Screen.height * 1920);
            }

            framesDone++;

            // Returns true from the third sample on; only Reset clears the count.
            return framesDone >= 3;
        }

        private void DragDirection()
        {
            pointC = Input.mousePosition;
            Vector2 v1 = pointB - pointA;
            Vector2 v2 = pointC - pointA;
            // Vector2 converts to Vector3 with z 0, so the sign of the cross product's z gives the
            // turn direction; negative means the path bends clockwise.
            Vector3 cross = Vector3.Cross(v1, v2).normalized;
            pointA = pointB;
            pointB = pointC;
            clockwise = cross.z < 0;
        }

        protected void OnCollisionEnter(Collision col)
        {
            // Only the first collision after a throw counts.
            if (collided || !isThrown)
            {
                return;
            }

            // Walks up to the nearest ancestor tagged Creature. If there is none, the topmost
            // ancestor is returned and the CreatureBehavior check below decides.
            GameObject creature = GetParentColision(col.gameObject.transform, "Creature");
            if (creature != null)
            {
                CreatureBehavior creatureBehavior = creature.GetComponent<CreatureBehavior>();
                if (creatureBehavior != null && creatureBehavior.CanCatch())
                {
                    SightComponent sight = creature.transform.parent.GetComponentInChildren<SightComponent>();
                    if (sight == null)
                    {
                        // A catchable creature with no sight counts as a miss, reported 0.8 s
                        // later.
                        SmartCoroutine.DelayedExecuteGlobal(DispatchMissBall, 0.8f);
                        collided = true;
                        return;
                    }
                    Vector2 viewPointSightCrPos = Camera.main.WorldToViewportPoint(sight.transform.position);
                    Vector2 viewPointSightMarkerPos = Camera.main.WorldToViewportPoint(sight.sizeMarker.transform.position);
                    Vector2 viewPortBallPos = Camera.main.WorldToViewportPoint(transform.position);
                    // The hit is over the sight when the ball's viewport distance from the sight
                    // centre is no more than the distance to the size marker. Only then is the
                    // paused sight quality passed on.
                    bool overSight = Vector2.Distance(viewPointSightCrPos, viewPointSightMarkerPos) >= Vector2.Distance(viewPortBallPos, viewPointSightCrPos);
                    collided = true;
                    EventBus.GOTCHA_CREATURE_HIT.Dispatch(new HitInfo
                    {
                        hit = true,
                        spin = IsSpinGood(throwAngularVelocity),
                        quality = (overSight ? sight.QualityOnPause : 0)
                    });
                    return;
                }
            }

            // Any other collision counts as a miss after 0.8 s.
            SmartCoroutine.DelayedExecuteGlobal(DispatchMissBall, 0.8f);

            collided = true;
        }

        private void DispatchMissBall()
        {
            // The effect is made a child of the ball, moved to the Gotcha layer and removed after
            // one second; the miss event follows 0.3 s later.
            GameObject missEffect = Instantiate(missThrowEffect, transform);
            missEffect.SetLayersRecursively("Gotcha");
            Destroy(missEffect, 1f);
            SmartCoroutine.DelayedExecuteGlobal(() =>
            {
                EventBus.GOTCHA_CREATURE_HIT.Dispatch(new HitInfo
                {
                    hit = false,
                    spin = IsSpinGood(throwAngularVelocity)
                });
            }, 0.3f);
        }

        private GameObject GetParentColision(Transform col, string searchTag)
        {
            // Recurses until the tag matches or the root is reached.
            if (!col.gameObject.CompareTag(searchTag) && col.parent != null)
            {
                return GetParentColision(col.parent, searchTag);
            }

            return col.gameObject;
        }

        private bool IsSpinGood(float velocity)
        {
            // Good spin means at least 80% of the configured maximum angular velocity, in either
            // direction; with a maximum of 20, a spin of 16 qualifies.
            return Mathf.Abs(velocity) >= UserProfile.config.maxAngularVelocity * .8f;
        }

        private void CalculateSpin()
        {
            // Direction of the latest one-sample step in degrees, moved into the range 0 to 360.
            float angle2 = Mathf.Atan2(distanceChange.y, distanceChange.x) * Mathf.Rad2Deg;
            if (angle2 < 0)
            {
                angle2 += 360;
            }

            // The change is folded into 0 to 90, so a reversal counts as going straight. For
            // example, 10° then 200° gives 190, then 170, then 10.
            float angleDif = Mathf.Abs(angle2 - angle1);
            if (angleDif > 180)
            {
                angleDif = 360 - angleDif;
            }

            if (angleDif > 90)
            {
                angleDif = 180 - angleDif;
            }

            if (Mathf.Abs(angleDif) > 0)
            {
                float torque;
                // Torque peaks at a 45° turn: a turn of 45 gives 1, while turns of 10 and 80 each
                // give about 0.22.
                if (angleDif <= 45)
                {
                    torque = angleDif / 45;
                }
                else
                {
                    torque = (90 - angleDif) / 45;
                }

                if (clockwise)
                {
                    torque *= -1;
                }

                // Takes the spin from before this torque is added; FixedUpdate curves the flight
                // with this value.
                angularVelocity = rb.angularVelocity.z * -1;
                // Step speed in inches per second, so faster curving swipes spin the ball harder.
                float mag = distanceChange.magnitude / ScreenHelper.GetDpi() / _distanceChangeTime;
                rb.AddTorque(Vector3.forward * torque * mag * UserProfile.config.spinGain, ForceMode.Impulse);
            }

            // Saved even when there was no turn, so the next sample compares against this step.
            angle1 = angle2;
        }

        /// <summary>
        /// The bool parameter hides the ballSpawn field here; playBallSpawn still uses the field.
        /// </summary>
        public void Reset(bool ballSpawn)
        {
            if (ballSpawn)
            {
                SmartCoroutine.Start(this, playBallSpawn());
            }

            // Restores the rigidbody settings before motion is zeroed.
            OnEnable();
            collided = false;
            isThrown = false;
            rb.angularVelocity = Vector3.zero;
            rb.velocity = Vector3.zero;
            rb.useGravity = false;
            PlayBallAnim("Return");
            ResetBallAnim("Miss");
            framesDone = 0;
            distanceChange = distanceChange2 = Vector2.zero;
            transform.rotation = Quaternion.identity;
            // Starting the history at the ball's start point makes the first deltas measure from
            // there. Times of 0 make the first elapsed time equal to the full real time since
            // startup.
            oldPosition = oldPosition2 = screenPosition = ResetBallPosition();
            _oldPositionTime = _oldPositionTime2 = 0;
            if (GetSightComponent() != null)
            {
                GetSightComponent().SetPause(false);
            }
        }

        /// <summary>
        /// Shows the spawn effect for two seconds, then hides it.
        /// </summary>
        public System.Collections.IEnumerator playBallSpawn()
        {
            ballSpawn.SetActive(true);
            yield return new WaitForSeconds(2f);
            ballSpawn.SetActive(false);
        }

        public void PlayBallAnim(string anim)
        {
            SetHidden(false);
            GameObject activeBall;
            // Uses the first active model; if none is active, good is used anyway.
            if (simple.activeSelf)
            {
                activeBall = simple;
            }
            else if (normal.activeSelf)
            {
                activeBall = normal;
            }
            else
            {
                activeBall = good;
            }

            activeBall.GetComponent<Animator>().SetTrigger(anim);
        }

        public void ResetBallAnim(string anim)
        {
            GameObject activeBall;
            if (simple.activeSelf)
            {
                activeBall = simple;
            }
            else if (normal.activeSelf)
            {
                activeBall = normal;
            }
            else
            {
                activeBall = good;
            }

            activeBall.GetComponent<Animator>().ResetTrigger(anim);
        }

        public void SetHidden(bool hidden)
        {
            _hidden = hidden;
        }

        private void SetBallType(ItemType type)
        {
            // At most one model is active, and any other item type leaves all three off.
            simple.SetActive(type == ItemType.MAGIC_BALL_SIMPLE);
            normal.SetActive(type == ItemType.MAGIC_BALL_NORMAL);
            good.SetActive(type == ItemType.MAGIC_BALL_GOOD);
        }

        public System.Collections.IEnumerator MoveSmoothTo(Vector3 viewportPoint)
        {
            rb.useGravity = false;
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            var screnPoint = Camera.main.ViewportToScreenPoint(viewportPoint);
            // The target's world z is used as the depth from the camera for the destination.
            var targetPos = Camera.main.ScreenToWorldPoint(screnPoint + target.transform.position.z * Vector3.forward);
            // Closes 5% of the gap each frame until within 0.5 units, so the speed depends on
            // frame rate.
            while (Vector3.Distance(transform.position, targetPos) > 0.5f)
            {
                transform.position = Vector3.Lerp(transform.position, targetPos, 0.05f);
                yield return null;
            }
        }

        public float BallScale()
        {
            if (simple.activeSelf)
            {
                // Returns the length of the local scale vector; a uniform scale of 1 gives about
                // 1.73.
                return simple.transform.localScale.magnitude;
            }

            if (normal.activeSelf)
            {
                return normal.transform.localScale.magnitude;
            }

            if (good.activeSelf)
            {
                return good.transform.localScale.magnitude;
            }

            return 1f;
        }

        public bool IsVisible()
        {
            if (_hidden)
            {
                return false;
            }
            if (simple.activeSelf || normal.activeSelf || good.activeSelf)
            {
                return true;
            }
            return false;
        }

        private SightComponent GetSightComponent()
        {
            // Cached after the first non-null result. The search includes inactive children and
            // repeats while nothing has been found.
            return _sightComponent = _sightComponent ?? target.GetComponentInChildren<SightComponent>(true);
        }

        public bool IsThrown()
        {
            return isThrown;
        }
    }
}
