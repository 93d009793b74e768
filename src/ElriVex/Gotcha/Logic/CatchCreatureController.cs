/*
 * Runs the ball-throwing catch screen for one creature. Prepare builds the creature model, camera
 * and sight from the server's catching session. Drag and hit events from the event bus then drive
 * each throw. A hit sends a catch request, and PlayCaughtAnimation plays the capture sequence
 * while polling _gotchaResult for up to five seconds, then branches to caught, ran away or freed.
 * _catchingCreature holds ball counts, catching parameters and feeding state, and it is replaced
 * whenever the server returns a new session: after a refresh, after feeding, or after a failed
 * throw.
 */
using System.Collections;
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Audio;
using ElriVex.Component.Localization;
using ElriVex.Component.Widget;
using ElriVex.Controller;
using ElriVex.Main;
using ElriVex.UI;
using Gen;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace ElriVex.Gotcha.Logic
{
    /// <summary>
    /// Supplies its environment, camera, gyro tracker and switcher to BaseCreatureScene through the
    /// overrides at the end, and adds its own objects in UpdateSceneObjects.
    /// </summary>
    public class CatchCreatureController : BaseCreatureScene
    {
        /// <summary>
        /// Shown only on devices with a gyroscope; see Awake.
        /// </summary>
        public AugmentedRealitySwitcher sceneTypeSwitcher;

        public GameObject descBlock;
        public Text description;
        public RawImage candyType;

        public GameObject creatureContainer;
        public GameObject runAwayParticle;
        public BallCatchEffect caughtParticleSimple;
        public BallCatchEffect caughtParticleNormal;
        public BallCatchEffect caughtParticleGood;

        public GameObject catchUi;
        /// <summary>
        /// Made visible only when the creature storage is full; see PrepareBall.
        /// </summary>
        public Button storagteButton;
        public CatchEnvironment environment;
        public CameraAsBackground backCamera;
        public GyroCamera gyroCameraTracker;
        public GameObject augmentedBg;

        public CatchBall ball;
        public GameObject infoTextContainer;
        public Text infoText;
        public CatchingFeed feed;

        public GotchaPanel gotchaPanel;

        public RectTransform backgroundImg;

        public GameObject itemsButton;
        public GameObject storageButton;
        public GameObject shopButton;

        public GameObject ballsQuantityContainer;
        public Text ballsQuantity;
        public ActResultInfoComponent acttionResultInfo;

        public GameObject backgroundEffects;

        public GameObject leftArrows;
        public GameObject rightArrows;

        public GameObject ballShadow;
        public RawImage feedWith;

        /// <summary>
        /// Ball type the next throw uses. It is null when no ball is left, and then a hit only
        /// plays the miss sound.
        /// </summary>
        private ItemType? _currentBallType;
        /// <summary>
        /// Server reply to the latest catch request. It is cleared before each request and polled
        /// by PlayCaughtAnimation, so null there means no reply has arrived yet.
        /// </summary>
        private FCatchCreatureResult _gotchaResult;

        /// <summary>
        /// Tint per food type packed as 0xRRGGBB, used by CreateFeedEffect. Only these four food
        /// types can be looked up there.
        /// </summary>
        private static readonly Dictionary<ItemType, int> FeedColors = new Dictionary<ItemType, int>()
        {
            {ItemType.FOOD_CATCH_CHANCE, 0xff7b04},
            {ItemType.FOOD_MORE_DUST, 0x0480ff},
            {ItemType.FOOD_MORE_CANDIES, 0x44ff04},
            {ItemType.FOOD_CALM_DOWN, 0xf867ff},
        };

        /// <summary>
        /// Gate for OnCreatureHit. It is recomputed on every drag update as "not dragging and ball
        /// thrown", and cleared once a request is sent, so one throw makes at most one request.
        /// </summary>
        private bool _tryRequestAvailable = true;

        /// <summary>
        /// Sight instance for the current model. It is recreated whenever a creature model loads
        /// and keeps its Dragging and Attacking flags.
        /// </summary>
        private SightComponent _sight;

        private FCatchingCreature _catchingCreature;
        private FWildCreature _wildCreature;
        /// <summary>
        /// Set on the first drag so PreparingScene does not bring back a catch UI the player has
        /// already hidden by dragging.
        /// </summary>
        private bool _draggedAlready;

        /// <summary>
        /// Subscribes both event handlers; OnDestroy removes the same two subscriptions.
        /// </summary>
        protected void Awake()
        {
            CheckCameraAccess();
            // The AR switcher appears only where a gyroscope exists, and it starts on the current
            // scene mode.
            sceneTypeSwitcher.gameObject.SetActive(SystemInfo.supportsGyroscope);
            sceneTypeSwitcher.SetValue(IsArScene);

            EventBus.GOTCHA_CREATURE_HIT.Subscribe(OnCreatureHit);
            EventBus.GOTCHA_CREATURE_DRAG.Subscribe(GotchaDragUpdate);
        }

        /// <summary>
        /// Handles a thrown ball that either hit the creature or missed. Each accepted throw sends
        /// one request and spends one ball locally before any reply arrives.
        /// </summary>
        private void OnCreatureHit(HitInfo hitInfo)
        {
            if (!_tryRequestAvailable)
                return;

            // With no ball type, no request is sent and nothing is spent.
            if (!_currentBallType.HasValue)
            {
                SoundManager.PlaySound(SoundResources.ball_miss);
                return;
            }

            // Cleared so PlayCaughtAnimation waits for this request's answer and not an earlier
            // one.
            _gotchaResult = null;

            _tryRequestAvailable = false;
            // A miss is reported with quality -1, while a hit sends its quality. The reply is
            // stored asynchronously.
            Service.Services.gamePlay.TryCatchCreature(_catchingCreature.id, _currentBallType.Value, hitInfo.hit ? hitInfo.quality : -1f, hitInfo.spin)
                .OnSuccess((update) => _gotchaResult = update)
                .OnFail(FadeNotification.ShowError);

            // Both the session count and the bag cache drop at once. For example, 3 simple balls
            // become 2 even if the request later fails.
            _catchingCreature.items[_currentBallType.Value]--;
            Cache.Bag.RemoveFromCache(_currentBallType.Value, 1);

            // A miss reloads a ball right away. PrepareBall switches to another type if this one
            // has run out.
            if (!hitInfo.hit)
            {
                SoundManager.PlaySound(SoundResources.ball_miss);
                PrepareBall(_currentBallType);
                catchUi.SetActive(true);
            }
            else
            {
                ball.PlayBallAnim("Catching");
                ShowCaughtMessage(hitInfo.quality, hitInfo.spin);

                SoundManager.PlaySound(SoundResources.ball_hit);

                // The capture sequence runs as a coroutine and picks up _gotchaResult whenever the
                // reply lands.
                SmartCoroutine.Start(this, PlayCaughtAnimation());
            }
        }

        /// <summary>
        /// Also called by PrepareBall with false. Starting a drag hides the catch UI. Releasing
        /// shows it again only if the ball was not thrown, which means the drag was cancelled.
        /// </summary>
        private void GotchaDragUpdate(bool drag)
        {
            if (drag)
            {
                _draggedAlready = true;
                catchUi.SetActive(false);
                _sight.Dragging = true;
            }
            else if (!ball.IsThrown())
            {
                catchUi.SetActive(true);
                _sight.Dragging = false;
            }
            // Hits are accepted only after a release that actually threw the ball.
            _tryRequestAvailable = !drag && ball.IsThrown();
        }

        private void OnDestroy()
        {
            EventBus.GOTCHA_CREATURE_DRAG.Unsubscribe(GotchaDragUpdate);
            EventBus.GOTCHA_CREATURE_HIT.Unsubscribe(OnCreatureHit);
        }

        /// <summary>
        /// Builds the scene for one catching session. It must run before any member that reads
        /// _catchingCreature.
        /// </summary>
        public void Prepare(FCatchingCreature catchingCreature, FWildCreature wildCreature)
        {
            _catchingCreature = catchingCreature;
            _wildCreature = wildCreature;

            gotchaPanel.gameObject.SetActive(false);
            runAwayParticle.SetActive(false);
            catchUi.SetActive(false);
            environment.Prepare();

            var creature = catchingCreature.name;

            // Scale, height and distance come from the session. PlayCreatureFreeAnimation restores
            // these same values after a failed catch.
            creatureContainer.transform.localScale = Vector3.one * catchingCreature.catching.scale;
            creatureContainer.transform.localPosition =
                new Vector3(0, catchingCreature.catching.height, catchingCreature.catching.distance);

            creatureContainer.SetActive(true);
            // The previous creature model is removed before the new one loads.
            creatureContainer.ClearChildren();
            var wrapper = Prefabs.creatures.InstantiateCreature(creature, creatureContainer,
                (model, loaded) =>
                {
                    model.AddComponent<CreatureBehavior>().Init(catchingCreature);

                    var isDragging = false;
                    var isAttacking = false;
                    // A sight left from an earlier model is destroyed, and its drag and attack
                    // state is copied to the new sight so an ongoing drag survives the reload.
                    if (_sight != null)
                    {
                        isDragging = _sight.Dragging;
                        isAttacking = _sight.Attacking;
                        Destroy(_sight);
                    }
                    _sight = Instantiate(Prefabs.particles.catchCreature).GetComponent<SightComponent>();
                    _sight.Dragging = isDragging;
                    _sight.Attacking = isAttacking;

                    model.ScaleColliders(catchingCreature.catching.scaleCollider);
                });
            // Puts the wrapper and all its children on the "Gotcha" layer.
            wrapper.SetLayersRecursively("Gotcha");

            descBlock.SetActive(true);
            // Shows the localized creature name followed by " / CP " and the session's cp value.
            description.text = LocalizedTitles.Creature(null, creature) + " / CP " + catchingCreature.cp;
            candyType.texture = Prefabs.sprites.GetCandyByName(catchingCreature.candyType);

            // UpdateSceneObjects moves the camera to the end position. In non-AR mode the block
            // below puts it back at the start so the intro can move in.
            UpdateSceneObjects();

            if (!IsArScene)
            {
                Camera.main.transform.position = new Vector3(0,
                    catchingCreature.catching.startCamPosHeight,
                    catchingCreature.catching.startCamPosDistance
                );
            }

            Camera.main.transform.LookAt(GetCameraLookAt());


            // Hides the info text, shop and storage hints and the ball until PreparingScene loads
            // a ball.
            SetInfo(false, false);
            ball.gameObject.SetActive(false);

            SmartCoroutine.Start(this, PreparingScene(wrapper.transform.gameObject));

            UpdateFeedState();

            SoundManager.PlayMusic(MusicResources.music_catching);
            SoundManager.PlaySound(SoundResources.screen_open);
        }

        /// <summary>
        /// The food icon is visible only while the session has a feed food type.
        /// </summary>
        private void UpdateFeedState()
        {
            feedWith.gameObject.SetActive(_catchingCreature.feedFoodType.HasValue);
            feedWith.texture = _catchingCreature.feedFoodType.HasValue
                ? Prefabs.sprites.GetItemByName(_catchingCreature.feedFoodType.Value)
                : null;
        }

        /// <summary>
        /// Intro sequence. After a one-second hold, non-AR scenes move the camera from the start to
        /// the end position, while AR scenes begin at the end position. The first ball is then
        /// loaded, and one second later the catch UI appears unless the player has already dragged.
        /// </summary>
        private IEnumerator PreparingScene(GameObject creature)
        {
            var startPos = new Vector3(0, _catchingCreature.catching.startCamPosHeight, _catchingCreature.catching.startCamPosDistance);
            Camera.main.transform.position = IsArScene ? new Vector3(0, _catchingCreature.catching.endCamPosHeight, _catchingCreature.catching.endCamPosDistance) : startPos;
            Camera.main.transform.LookAt(GetCameraLookAt());

            yield return new WaitForSeconds(1);

            if (!IsArScene)
            {
                yield return MoveCamera(startPos);
            }

            // PrepareBall(null) takes the first available ball. It and Setup both use _sight,
            // which the model-load callback in Prepare creates.
            PrepareBall(null);
            // Runs after PrepareBall so Setup receives the chosen ball type.
            _sight.Setup(creature, _catchingCreature.catching, _currentBallType);
            yield return new WaitForSeconds(1);
            if (!_draggedAlready)
                catchUi.SetActive(true);
        }

        /// <summary>
        /// Linear move over 0.8 s of real time, so Time.timeScale does not affect it. The camera
        /// re-aims at the creature each frame; for example, at 0.4 s it is halfway between startPos
        /// and the end position.
        /// </summary>
        private IEnumerator MoveCamera(Vector3 startPos)
        {
            var endPos = new Vector3(0, _catchingCreature.catching.endCamPosHeight, _catchingCreature.catching.endCamPosDistance);
            var target = GetCameraLookAt();
            var startTime = Time.realtimeSinceStartup;
            var totalTime = 0.8f;
            float deltaTime;
            while ((deltaTime = Time.realtimeSinceStartup - startTime) < totalTime)
            {
                var percent = deltaTime / totalTime;
                Camera.main.transform.position = Vector3.Lerp(startPos, endPos, percent);
                Camera.main.transform.LookAt(target);
                yield return null;
            }
        }

        /// <summary>
        /// Switches between three UI states. shop shows the no-items text and shop button, storage
        /// shows the full-storage text and storage button, and neither shows the items button and
        /// ball count. If both are true, the shop text is used.
        /// </summary>
        private void SetInfo(bool shop, bool storage)
        {
            infoText.text = shop ? LocalizationManager.GetLocalizedValue("key.catch.noItems") :
                                   storage ? LocalizationManager.GetLocalizedValue("key.catch.fullStorage") : null;

            infoTextContainer.SetActive(shop || storage);

            itemsButton.SetActive(!shop && !storage);
            storageButton.SetActive(storage);
            shopButton.SetActive(shop);

            ballsQuantityContainer.SetActive(!storage && !shop);
            // The ball shadow is hidden only in the full-storage state.
            ballShadow.SetActive(!storage);
        }

        /// <summary>
        /// Loads the next ball, keeping requestedType if the player still has it. A full storage
        /// blocks throwing entirely: no ball is shown, the catch UI stays on, and the storage
        /// button is offered.
        /// </summary>
        private void PrepareBall(ItemType? requestedType)
        {
            storagteButton.gameObject.SetActive(false);
            if (_catchingCreature.isCreatureStorageFull)
            {
                SetInfo(false, true);
                ball.gameObject.SetActive(false);
                catchUi.SetActive(true);
                _sight.Dragging = false;
                storagteButton.gameObject.SetActive(true);
                return;
            }

            // For example, requesting a normal ball with count 0 falls back to the first of
            // simple, normal and good that has any left, or null.
            _currentBallType = GetAvailableType(requestedType);
            ballsQuantityContainer.SetActive(_currentBallType.HasValue);
            if (_currentBallType.HasValue)
            {
                // The count shown is the session count, already lowered by OnCreatureHit.
                ballsQuantity.text = _catchingCreature.items[_currentBallType.Value]+"";
                ball.Init(_currentBallType.Value, _catchingCreature.catching, creatureContainer);
                ball.gameObject.SetActive(true);
                ball.Reset(true);

                SetInfo(false, false);

                // The sight is refreshed for the catching parameters of this ball type.
                _sight.UpdateSight(_catchingCreature.catching, _currentBallType.Value);
            }
            else
            {
                SetInfo(true, false);
                ball.gameObject.SetActive(false);
            }

            // Resets the drag state and the hit gate as if an unthrown ball had just been
            // released.
            GotchaDragUpdate(false);
        }

        /// <summary>
        /// Opens storage listing every creature, with transfer enabled. Closing it reloads the
        /// session through RefreshCatching, so the full-storage flag is read again from the server.
        /// </summary>
        public void ShowStorage()
        {
            var storage = GameContext.i.Storage;

            storage.Show(creature => true, 
                selected => { },
                CreaturePanel.CREATURE_LIST_SORT_PERSIST_TAG_TRANSFER_FROM_CATCH_SCREEN);
            storage.onClose = RefreshCatching;
            storage.GetCreaturePanel().SetTransferEnabled(true);
        }

        // ReSharper disable once UnusedMember.Global
        public void ShowShop()
        {
            // Closing the shop reloads the session, so the new item counts take effect.
            var shopPanel = GameContext.i.ShopPanel;
            shopPanel.ShowWithFadeEffect();
            shopPanel.onClose = RefreshCatching;
        }

        /// <summary>
        /// Requests the session again with veryFirst false, then reloads the ball, keeping the
        /// current type if it is still available.
        /// </summary>
        private void RefreshCatching()
        {
            Service.Services.gamePlay.StartCatchingCreature(new FCreatureRequest
                {
                    id = _catchingCreature.id,
                    veryFirst = false
                }).OnSuccess(catchingCreature =>
                {
                    // The server may return no catching session; the last one is kept so the
                    // screen can still close, and the out-of-balls state is shown.
                    if (catchingCreature == null)
                    {
                        FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.tryAgainLater"));
                        _currentBallType = null;
                        SetInfo(true, false);
                        ball.gameObject.SetActive(false);
                        return;
                    }

                    // The new session replaces the old one, including item counts and catching
                    // parameters.
                    _catchingCreature = catchingCreature;
                    PrepareBall(_currentBallType);
                }).OnFail(FadeNotification.ShowError);
        }

        // ReSharper disable once UnusedMember.Global
        public void ShowItems()
        {
            // The items panel lists only food and balls, and a choice closes it. Food starts
            // feeding, while a ball becomes the current ball. The last callback reloads the
            // session.
            BackButtonBehaviour.SetPriorityOrder("/GotchaScreen", "/ItemsPanel");
            GameContext.i.ItemsPanel.Show(
                it => it.type.IsFood() || it.type.IsBall(), null,
                t =>
                {
                    GameContext.i.ItemsPanel.Close();
                    // A choice is ignored if the catch screen was deactivated while the panel was
                    // open.
                    if (gameObject.activeSelf)
                    {
                        if (t.IsFood())
                        {
                            // Only one food per session: feeding again shows the already-fed
                            // message and nothing else.
                            if (_catchingCreature.feedFoodType != null)
                            {
                                FadeNotification.Show(LocalizationManager.GetLocalizedValue("key.ServiceException.Cause.CREATURE_FED_ALREADY"));
                                return;
                            }

                            SoundManager.PlaySound(SoundResources.state_change);

                            // UseFood is passed as the food callback. The ball and its count stay
                            // hidden until the feeding request succeeds.
                            feed.CreateFood(t, UseFood);
                            ball.gameObject.SetActive(false);
                            ballsQuantityContainer.SetActive(false);
                        }
                        else if (t.IsBall())
                        {
                            feed.gameObject.SetActive(false);
                            ball.gameObject.SetActive(true);
                            ballsQuantityContainer.SetActive(true);
                            // PrepareBall falls back to another type if the chosen ball has count
                            // 0.
                            PrepareBall(t);
                        }
                    }
                },
                r =>
                {
                    RefreshCatching();
                });
        }

        /// <summary>
        /// Returns the requested type if its count is above 0, otherwise the first of simple,
        /// normal and good with a count above 0, otherwise null. Example: items {SIMPLE:0, GOOD:2}
        /// with SIMPLE requested skips SIMPLE and the missing NORMAL, then returns GOOD.
        /// </summary>
        private ItemType? GetAvailableType(ItemType? ballType)
        {
            int itemCount;
            if (ballType.HasValue && _catchingCreature.items.TryGetValue(ballType.Value, out itemCount))
            {
                if (itemCount > 0)
                    return ballType;
            }
            if (_catchingCreature.items.TryGetValue(ItemType.MAGIC_BALL_SIMPLE, out itemCount) && itemCount > 0)
                return ItemType.MAGIC_BALL_SIMPLE;
            if (_catchingCreature.items.TryGetValue(ItemType.MAGIC_BALL_NORMAL, out itemCount) && itemCount > 0)
                return ItemType.MAGIC_BALL_NORMAL;
            if (_catchingCreature.items.TryGetValue(ItemType.MAGIC_BALL_GOOD, out itemCount) && itemCount > 0)
                return ItemType.MAGIC_BALL_GOOD;
            return null;
        }

        /// <summary>
        /// Capture sequence after a hit. The ball and creature move to a top corner, the ball-fall
        /// close-up plays, and the code waits for the server reply. The result then leads to the
        /// caught panel, the run-away exit, or freeing the creature with a new ball.
        /// </summary>
        private IEnumerator PlayCaughtAnimation()
        {
            SoundManager.PlaySound(SoundResources.monster_captured);

            if (IsArScene)
            {
                backCamera.StopCamera();
                var rotation = gyroCameraTracker.transform.rotation;
                gyroCameraTracker.StopTracker();
                // The rotation is read before StopTracker and written back afterwards, so the view
                // keeps its pose from the moment of the hit.
                gyroCameraTracker.transform.rotation = rotation;
                backgroundImg.localScale = Vector3.one;
            }

            var startTime = Time.realtimeSinceStartup;

            var ballInViewport = Camera.main.WorldToViewportPoint(ball.transform.position);
            // The corner follows the ball's side. A viewport x below 0.51 goes to (0.2, 0.9),
            // anything else to (0.8, 0.9); for example, a ball at x 0.6 moves to the right corner.
            var viewportPoint = new Vector3(ballInViewport.x < 0.51 ? 0.2f : 0.8f, 0.9f, 0);
            yield return ball.MoveSmoothTo(viewportPoint);
            yield return MoveSmoothAndScale(viewportPoint);

            yield return FallDownBall();

            // The five seconds count from the start of this coroutine, including the animations
            // above, so a reply usually arrives during them.
            yield return new WaitUntil(() => _gotchaResult != null || Time.realtimeSinceStartup - startTime > 5);

            if (_gotchaResult == null)
            {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.internet.notReachable"));
            }

            // Caught: the creature leaves the world map, the effect matches the reply's ball type,
            // and the gotcha panel follows after 2.5 s.
            if (_gotchaResult != null && _gotchaResult.caught)
            {
                if (_wildCreature != null && _wildCreature.isFirstCreature)
                {
                    WorldContext.i.creatureController.HideFirstCreatures();
                }

                ball.PlayBallAnim("Caught");

                var fx = _gotchaResult.ballType == ItemType.MAGIC_BALL_GOOD ? caughtParticleGood :
                    _gotchaResult.ballType == ItemType.MAGIC_BALL_NORMAL ? caughtParticleNormal : caughtParticleSimple;
                var effect = Instantiate(fx, ball.transform);
                effect.Play(_currentBallType);

                WorldContext.i.creatureController.RemoveCreature(_catchingCreature.id);
                yield return new WaitForSeconds(2.5f);
                yield return PlayCreatureGotchaAnimation();
            }
            else if (_gotchaResult != null && _gotchaResult.runAway)
            {
                WorldContext.i.creatureController.RemoveCreature(_catchingCreature.id);
                yield return PlayCreatureRunAwayAnimation();
            }
            else
            {
                if (IsArScene)
                {
                    backCamera.StartCamera();
                    gyroCameraTracker.StartTracker();
                    backgroundImg.localScale = Vector3.one;
                }

                if (_gotchaResult != null && _gotchaResult.catching != null)
                {
                    _catchingCreature.catching = _gotchaResult.catching;
                    _sight.UpdateSight(_gotchaResult.catching, _currentBallType.Value);
                }

                // The feed state is reset and the icon refreshed from it.
                _catchingCreature.SetNotFed();

                UpdateFeedState();

                yield return PlayCreatureFreeAnimation(prepareNextBall: true);
            }
        }

        /// <summary>
        /// Only a positive quality shows a message, so misses (-1) and zero show nothing. The text
        /// key is the config entry found by HigherEntry for that quality, and nothing is shown if
        /// that entry is empty.
        /// </summary>
        private void ShowCaughtMessage(float quality, bool spin)
        {
            if (quality > 0)
            {
                var textEntry = UserProfile.config.catchPopup.HigherEntry(quality);
                if (textEntry.Value != null)
                {
                    acttionResultInfo.ShowActResult(LocalizationManager.GetLocalizedValue(textEntry.Value));
                }
            }
        }

        /// <summary>
        /// Turns off the creature behaviour and pulls the container 5% of the remaining gap toward
        /// the target each frame. Its scale shrinks in proportion to the remaining distance, never
        /// below 5%, so halfway there it is at half scale. The container is hidden once within 0.5
        /// units.
        /// </summary>
        private IEnumerator MoveSmoothAndScale(Vector3 viewportPoint)
        {
            creatureContainer.GetComponentInChildren<CreatureBehavior>().enabledBehavior = false;
            var screnPoint = Camera.main.ViewportToScreenPoint(viewportPoint);
            var targetPos = Camera.main.ScreenToWorldPoint(screnPoint + creatureContainer.transform.position.z * Camera.main.transform.forward);
            var startScale = creatureContainer.transform.localScale;
            var startDistance = Vector3.Distance(creatureContainer.transform.position, targetPos);
            float currentDistance;
            while ((currentDistance = Vector3.Distance(creatureContainer.transform.position, targetPos)) > 0.5f)
            {
                creatureContainer.transform.position = Vector3.Lerp(creatureContainer.transform.position, targetPos, 0.05f);
                creatureContainer.transform.localScale = startScale * System.Math.Max(0.05f, currentDistance / startDistance);
                yield return null;
            }
            creatureContainer.SetActive(false);
        }

        /// <summary>
        /// One second after the miss animation the ball is hidden and the creature returns to the
        /// session's scale and position, jumps, and resumes its behaviour. The camera then moves
        /// from where it is to the end position. The run-away path passes false so no new ball or
        /// catch UI appears.
        /// </summary>
        private IEnumerator PlayCreatureFreeAnimation(bool prepareNextBall)
        {
            ball.PlayBallAnim("Miss");

            SoundManager.PlaySound(SoundResources.monster_released);

            yield return new WaitForSeconds(1);
            ball.SetHidden(true);
            creatureContainer.SetActive(true);

            creatureContainer.transform.localScale = Vector3.one * _catchingCreature.catching.scale;
            creatureContainer.transform.localPosition =
                new Vector3(0, _catchingCreature.catching.height, _catchingCreature.catching.distance);

            creatureContainer.GetComponentInChildren<Animator>().SetTrigger(Animator.StringToHash("Jump"));
            creatureContainer.GetComponentInChildren<CreatureBehavior>().enabledBehavior = true;

            if (prepareNextBall)
            {
                catchUi.SetActive(true);
                ball.Reset(true);
            }

            yield return MoveCamera(Camera.main.transform.position);

            // The ball is hidden here, and PrepareBall shows it again if any ball type remains.
            ball.gameObject.SetActive(false);
            if (prepareNextBall)
            {
                PrepareBall(_currentBallType);
            }

            yield return null;
        }

        /// <summary>
        /// Frees the creature, freezes it, then 2.1 s later plays a copy of the run-away effect at
        /// its SightPlaceholder. The creature is hidden, and 2.5 s later the world screen is shown.
        /// </summary>
        private IEnumerator PlayCreatureRunAwayAnimation()
        {
            yield return PlayCreatureFreeAnimation(prepareNextBall: false);

            creatureContainer.GetComponentInChildren<CreatureBehavior>().enabledBehavior = false;

            yield return new WaitForSeconds(2.1f);

            // A copy is used because the template itself stays inactive; Prepare disables it. The
            // copy is destroyed after 2 s.
            var runFx = Instantiate(runAwayParticle);
            runFx.SetActive(true);
            runFx.SetParent(creatureContainer.transform.parent.gameObject);
            runFx.transform.position = creatureContainer.GetComponentInChildren<SightPlaceholder>().transform.position;
            runFx.SetLayersRecursively("Gotcha");

            runFx.GetComponent<Animator>()
                .SetTrigger(Animator.StringToHash("Start"));

            Destroy(runFx, 2.0f);

            creatureContainer.SetActive(false);

            yield return new WaitForSeconds(2.5f);

            GameContext.i.ShowWorldScreen(true);
        }

        private IEnumerator PlayCreatureGotchaAnimation()
        {
            SoundManager.PlaySound(SoundResources.victory_low);
            gotchaPanel.Show(_gotchaResult);

            catchUi.SetActive(false);

            yield break;
        }

        /// <summary>
        /// Staged close-up of the ball. The camera is placed at a fixed point above and the ball is
        /// dropped from a fixed point turned by a random yaw. The camera tracks it until it is
        /// below y 0.3, and the background zooms for 2 s. A shake animation is then chosen from the
        /// catch chance and a random value, the camera moves in, and the code waits out the
        /// animation.
        /// </summary>
        private IEnumerator FallDownBall()
        {
            ball.PlayBallAnim("Catching");

            var lookAtComponent = Camera.main.gameObject.AddComponent<LookAtComponent>();

            var startCamPos = new Vector3(0, 3, -0.5f);
            var endCamPos = new Vector3(0, 1, 0.4f);
            Camera.main.transform.position = startCamPos;
            
            
            var startBallPos = new Vector3(0, 4, 2.6f);
            ball.transform.position = startBallPos;
            ball.transform.rotation = Quaternion.identity;
            ball.transform.RotateAround(Vector3.zero, Vector3.up, Random.Range(-180, 180));
            Camera.main.transform.LookAt(ball.transform);
            

            yield return new WaitForSeconds(0.6f);
            lookAtComponent.lookTarget = ball.gameObject;

            ball.rb.useGravity = true;
            // This sets the gravity for every rigidbody in the scene, not just the ball.
            Physics.gravity = new Vector3(0, -15, 0);

            yield return new WaitUntil(() => ball.transform.position.y <= 0.3f);
            lookAtComponent.lookTarget = null;
            Destroy(lookAtComponent);

            var startTime = Time.realtimeSinceStartup;
            float deltaTime;
            while((deltaTime = Time.realtimeSinceStartup - startTime) <= 2)
            {
                // The background scale grows from 1 to 2.3 over 2 s; at 1 s it is 1.65. That
                // matches the 2.3 base used in the camera move below.
                backgroundImg.localScale = Vector3.one * (1 + (1.3f * deltaTime / 2));
                yield return null;
            }


            var rndVal = Random.Range(0, 1f);
            // Base length is 10/24 s (about 0.417). An animation that tries once adds 1.25 s, and
            // one that tries twice adds 17/6 s (about 2.833).
            var totalTime = 10 / 24f;

            // The reply's catch chance is used when it has already arrived; otherwise the
            // session's chance for the current ball is used.
            var catchChance = _catchingCreature.catching.catchChances[_currentBallType.Value]; 
            if (_gotchaResult != null)
                catchChance = _gotchaResult.catchChance;

            ball.rb.useGravity = false;
            ball.rb.velocity = Vector3.zero;
            ball.transform.position = new Vector3(1.1f, 0.2f, 2.4f);
            ball.PlayBallAnim("Zero");
            // Chance up to 0.33 plays shake or strong tries, up to 0.7 medium tries, and above
            // that weak twice. For example, chance 0.5 with rndVal 0.7 gives Try_Medium_twice and
            // totalTime 0.417 + 2.833 = 3.25.
            if (catchChance <= 0.33f)
            {
                if (rndVal < 0.5f)
                {
                    ball.PlayBallAnim("Shake");
                }
                else if (rndVal < 0.8f)
                {
                    ball.PlayBallAnim("Try_Strong_once");
                    totalTime += 5 / 4f;
                }
                else
                {
                    ball.PlayBallAnim("Try_Strong_twice");
                    totalTime += 17 / 6f;
                }
            }
            else if(catchChance <= 0.7f)
            {
                if(rndVal < 0.5f)
                {
                    ball.PlayBallAnim("Try_Medium_once");
                    totalTime += 5 / 4f;
                }
                else
                {
                    ball.PlayBallAnim("Try_Medium_twice");
                    totalTime += 17 / 6f;
                }
            }
            else
            {
                ball.PlayBallAnim("Try_Weak_twice");
                totalTime += 17 / 6f;
            }

            SoundManager.PlaySound(SoundResources.ball_shiver_1, SoundResources.ball_shiver_2, SoundResources.ball_shiver_3);

            var time = 1.25f;
            startTime = Time.realtimeSinceStartup;
            // Moves the camera from z -0.5 to 0.4 over 1.25 s, raising the look point by up to 0.4
            // and scaling the background from 2.3 to 3.3. The loop stops at the end z or when time
            // runs out.
            while (Camera.main.transform.position.z < endCamPos.z)
            {
                deltaTime = Time.realtimeSinceStartup - startTime;
                var percent = deltaTime / time;
                if (percent > 1)
                    break;
                Camera.main.transform.position = Vector3.Lerp(startCamPos, endCamPos, percent);
                Camera.main.transform.LookAt(ball.transform.position + Vector3.up * 0.4f * (percent));

                backgroundImg.localScale = Vector3.one * (2.3f + percent);
                yield return null;
            }

            // Waits out the rest: for totalTime 3.25 that is 1 + 3.25 - 1.25 = 3 s, and for Shake
            // only about 0.167 s.
            yield return new WaitForSeconds(1 + totalTime - time);
        }

        /// <summary>
        /// Sends the feeding request. On success the ball comes back, the session is replaced by
        /// the reply, and the sight and food icon are refreshed. A feed effect plays while feeding
        /// is active, and calm-down food passes its remaining time to the creature behaviour.
        /// Unlike balls, the food leaves the bag cache only after success.
        /// </summary>
        private void UseFood(ItemType foodType)
        {
            Service.Services.gamePlay.FeedCreature(_catchingCreature.id, foodType, null)
                .OnSuccess(
                 (catchingCreature) =>
                 {
                     ball.gameObject.SetActive(true);
                     ballsQuantityContainer.SetActive(true);
                     SoundManager.PlaySound(SoundResources.monster_food_eating);
                     _catchingCreature = catchingCreature;

                     UpdateFeedState();

                     _sight.UpdateSight(catchingCreature.catching, _currentBallType.Value);
                     if (catchingCreature.feedLeftTime > 0 && catchingCreature.feedFoodType.HasValue)
                     {
                         CreateFeedEffect(catchingCreature.feedFoodType.Value, catchingCreature.candyType);
                     }

                     if (catchingCreature.feedFoodType == ItemType.FOOD_CALM_DOWN)
                     {
                         creatureContainer.GetComponentInChildren<CreatureBehavior>().SetCalmDownTime(catchingCreature.feedLeftTime);
                     }

                     Cache.Bag.RemoveFromCache(foodType, 1);
                 })
                .OnFail(FadeNotification.ShowError);
        }

        /// <summary>
        /// Spawns three effects on the "Gotcha" layer, parented to the creature container and
        /// destroyed after 3, 6 and 6 s.
        /// </summary>
        private void CreateFeedEffect(ItemType foodType, CreatureType candyType)
        {
            var hitting = Instantiate(Prefabs.particles.creatureOnFeedHitting);
            hitting.SetLayersRecursively("Gotcha");
            hitting.SetParent(creatureContainer);
            hitting.transform.localPosition = new Vector3(0, 0.2f, 0.2f);
            Destroy(hitting, 3f);

            var feedEffect = Instantiate(Prefabs.particles.creatureOnFeed);
            feedEffect.SetLayersRecursively("Gotcha");
            feedEffect.SetParent(creatureContainer);
            feedEffect.transform.position = _sight.transform.position;
            foreach (var feedParticle in feedEffect.GetComponentsInChildren<ParticleSystem>())
            {
                var mainModule = feedParticle.main;
                var alpha = mainModule.startColor.color.a;
                // Each particle keeps its own alpha with the FeedColors tint; for example, alpha
                // 0.5 becomes byte 127.
                mainModule.startColor = GameObjectEx.IntToColor(FeedColors[foodType], (byte)(alpha * 255));
            }

            Destroy(feedEffect, 6f);

            var react = Instantiate(Prefabs.particles.creatureOnFeedReaction);
            react.SetLayersRecursively("Gotcha");
            react.SetParent(creatureContainer);
            react.transform.position = _sight.transform.position;
            react.GetComponent<CreatureFeedReaction>().SetTypes(foodType, candyType);
            Destroy(react, 6f);
        }

        /// <summary>
        /// Shows the world screen immediately and asks the server to stop the session. A failure is
        /// only shown as an error, since the screen has already closed.
        /// </summary>
        public void Close()
        {
            DoClose();

            GameContext.i.ShowWorldScreen(true);
            Service.Services.gamePlay.StopCatchingCreature(_catchingCreature.id)
                .OnFail(FadeNotification.ShowError);
            SoundManager.PlaySound(SoundResources.click);
        }

        private Vector3 GetCameraLookAt()
        {
            // The camera aims lookAtHeight above the creature container.
            return creatureContainer.transform.position + new Vector3(0, _catchingCreature.catching.lookAtHeight, 0);
        }

        /// <summary>
        /// Needs _catchingCreature to be set, which Prepare does before calling it. Background
        /// effects and the ball shadow appear only outside AR. The arrows are turned off here, and
        /// LateUpdate drives them in AR.
        /// </summary>
        protected override void UpdateSceneObjects()
        {
            base.UpdateSceneObjects();

            backgroundEffects.SetActive(!IsArScene);
            Camera.main.transform.position = new Vector3(0, _catchingCreature.catching.endCamPosHeight, _catchingCreature.catching.endCamPosDistance);
            Camera.main.transform.LookAt(GetCameraLookAt());

            leftArrows.SetActive(false);
            rightArrows.SetActive(false);


            ballShadow.SetActive(!IsArScene);
        }

        /// <summary>
        /// In AR the arrows follow the gyro yaw: 30 to 180 (exclusive) shows the left arrows, 180
        /// to 330 the right ones. For example, 90 is left, 270 is right, and 10 or 340 shows
        /// neither.
        /// </summary>
        protected void LateUpdate()
        {
            if (!IsArScene)
            {
                leftArrows.SetActive(false);
                rightArrows.SetActive(false);
                return;
            }

            var y = gyroCameraTracker.gameObject.transform.rotation.eulerAngles.y;
            leftArrows.SetActive(y > 30 && y < 180);
            rightArrows.SetActive(y >= 180 && y < 330);
        }


        protected override CatchEnvironment GetEnvironment()
        {
            return environment;
        }

        protected override GameObject GetAugmentedBg()
        {
            return augmentedBg;
        }

        protected override CameraAsBackground GetBackCamera()
        {
            return backCamera;
        }

        protected override GyroCamera GetGyroCameraTracker()
        {
            return gyroCameraTracker;
        }

        protected override AugmentedRealitySwitcher GetSwitcher()
        {
            return sceneTypeSwitcher;
        }

        /// <summary>
        /// This screen may be destroyed when it is left.
        /// </summary>
        public override bool IsDestroyable()
        {
            return true;
        }

    }
}
