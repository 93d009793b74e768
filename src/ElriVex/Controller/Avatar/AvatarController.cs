/*
 * Drives the player's avatar on the map. It picks which character figure to show, rescales and
 * recolors the activation radius, plays the level-up effect and panel, runs scout requests from
 * long taps and toggles the incense particle effect. The figure is chosen from _userAvatar, which
 * UpdateView sets, and a temporary slug form timed by SetSlug. A new figure is built only when
 * that choice changes, and it is handed to MoveAvatar, which places and rotates it. Position
 * queries read CharacterContainer, the parent that each created figure is moved under.
 */
using System;
using System.Collections;
using UnityEngine;
using ElriVex.Command;
using ElriVex.Component;
using GoShared;
using Util;

namespace ElriVex.Controller.Avatar
{
    public class AvatarController : IPositionController
    {
        /// <summary>
        /// Receives the current figure through UpdateFigure, so movement and animation always apply
        /// to whichever figure is shown.
        /// </summary>
        public MoveAvatar MoveAvatar;
        public GameObject CharacterContainer;
        public GameObject radarRadius;
        public Renderer radiusInnerRenderer;
        public Renderer radiusOuterRenderer;
        public LvlUpFxActivator lvlUp;

        /// <summary>
        /// Inner and outer ring colors for the normal radius; UpdateRadius swaps them for the
        /// _INCREASED pair while the radius is boosted.
        /// </summary>
        private static readonly Color RADIUS_INNER_COLOR_DEFAULT    = GameObjectEx.IntToColor(0x35FF92);
        private static readonly Color RADIUS_OUTER_COLOR_DEFAULT    = GameObjectEx.IntToColor(0xffffff);
        private static readonly Color RADIUS_INNER_COLOR_INCREASED  = GameObjectEx.IntToColor(0xFFC956);
        private static readonly Color RADIUS_OUTER_COLOR_INCREASED  = GameObjectEx.IntToColor(0xffffff);
        
        private GameObject _character;
        /// <summary>
        /// _currentAvatar is the type of the figure now held in _character, and _userAvatar is the
        /// type the profile asks for; GetCurrentCharacter compares the wanted type with
        /// _currentAvatar to decide whether to rebuild.
        /// </summary>
        private AvatarAppearType  _currentAvatar = AvatarAppearType.Undef;
        private AvatarAppearType _userAvatar = AvatarAppearType.Undef;
        /// <summary>
        /// Realtime in seconds since startup until which the slug figure overrides _userAvatar; 0
        /// means no slug.
        /// </summary>
        private float               _slugExpirationTime = 0f;
        /// <summary>
        /// Lowest previous level among level-ups still waiting to show, or -1 when none is pending;
        /// PlayLevelUp uses it to find the congratulation thresholds crossed since then.
        /// </summary>
        private int _prevLevelShown = -1;
        /// <summary>
        /// Newest level passed to PlayLevelUp; older calls that are still waiting compare
        /// themselves against it and drop out.
        /// </summary>
        private int _nextLevelUp;
        private Coroutine _lvlUpHide;
        private int _avatarAppearanceDetails;
        private GameObject _incenseEffect;

        private void Start()
        {
            // Runs on every avatar update. The handler is always removed first, so it is never
            // registered twice, and is added back only while scout charges remain, so long taps do
            // nothing once charges reach 0.
            Util.EventBus.AVATAR_UPDATE.Subscribe(ava =>
            {
                Util.EventBus.MAP_LONG_TAP.Unsubscribe(UseScoutCharge);
                if (ava.scoutChargesLeft > 0)
                {
                    Util.EventBus.MAP_LONG_TAP.Subscribe(UseScoutCharge);
                }
            });
        }

        protected void OnEnable()
        {
            UpdateView(UserProfile.userInfo.avatarAppearanceDetails);
        }

        /// <summary>
        /// Stores the packed appearance so CreateAvatarByType can style figures built later. The
        /// figure is rebuilt only if the avatar type changed, and then the first AvatarItemSetup
        /// found among the children is restyled.
        /// </summary>
        public void UpdateView(int avatarAppearanceDetails)
        {
            _avatarAppearanceDetails = avatarAppearanceDetails;
            _userAvatar = FUserInfo.GetAvatarAppearType(avatarAppearanceDetails);
            UpdateFigure();
            GetComponentInChildren<AvatarItemSetup>().UpdateStyle(avatarAppearanceDetails);
            
        }
        
        public void UpdateRadius(double activationRadius, bool radiusIncreased)
        {
            // Scale is the radius divided by 82; for example, a radius of 164 gives a uniform
            // scale of 2.
            radarRadius.transform.localScale = Vector3.one / 82f * (float)activationRadius;

            if (radiusIncreased)
            {
                radiusInnerRenderer.material.SetColor("_ColorMain", RADIUS_INNER_COLOR_INCREASED);
                radiusOuterRenderer.material.SetColor("_ColorMain", RADIUS_OUTER_COLOR_INCREASED);
            }
            else
            {
                radiusInnerRenderer.material.SetColor("_ColorMain", RADIUS_INNER_COLOR_DEFAULT);
                radiusOuterRenderer.material.SetColor("_ColorMain", RADIUS_OUTER_COLOR_DEFAULT);
            }
            
        }

        private void UpdateFigure()
        {
            MoveAvatar.UpdateAvatarFigure(GetCurrentCharacter());
        }

        public void SetSlug(int time)
        {
            // Zero or negative times are ignored. The figure switches at once, and the delayed
            // UpdateFigure after time seconds lets GetCurrentCharacter see the expiry and restore
            // the user's avatar. If a later SetSlug pushed the expiry further, that earlier
            // callback finds the slug still active and leaves it.
            if (time > 0 )
            {
                _slugExpirationTime =  Time.realtimeSinceStartup + time;
                UpdateFigure();
                SmartCoroutine.DelayedExecute(this, UpdateFigure, time);
            }
        }

        /// <summary>
        /// Chooses the slug while its expiry lies in the future and the user's type otherwise. A
        /// new figure is built only when that type differs from the one already built, so repeated
        /// calls return the same object.
        /// </summary>
        public GameObject GetCurrentCharacter()
        {
            var type = _slugExpirationTime > Time.realtimeSinceStartup ? AvatarAppearType.Slug : _userAvatar;
            if (type != _currentAvatar)
            {
                CreateAvatarByType(type);
                _currentAvatar = type;
            }

            return _character;
        }

        /// <summary>
        /// Only the four mage and assassin types and the slug create a figure, and the human types
        /// also get the stored appearance applied. The new figure then replaces the container's
        /// children and is placed 0.6 up at ten times scale.
        /// </summary>
        private void CreateAvatarByType(AvatarAppearType type)
        {
            new ClientTracking.CreateAvatarByType(type).Fire();
            switch (type)
            {
                case AvatarAppearType.MageMale:
                case AvatarAppearType.MageFemale:
                case AvatarAppearType.AssasinMale:
                case AvatarAppearType.AssasinFemale:
                    _character = Main.Prefabs.creatures.InstantiateAvatarByType(type);
                    _character.GetComponent<AvatarItemSetup>().UpdateStyle(_avatarAppearanceDetails);
                    break;
                case AvatarAppearType.Slug:
                    _character = Instantiate(Main.Prefabs.creatures.slug);
                    break;
            }
            
            CharacterContainer.ClearChildren();    
            _character.SetParent(CharacterContainer);
            _character.transform.localPosition = new Vector3(0, 0.6f, 0);
            _character.transform.localScale = Vector3.one * 10f;
        }

        /// <summary>
        /// Uses Unity's implicit object-to-bool conversion, so this is true while
        /// CharacterContainer's transform is a live object.
        /// </summary>
        public override bool IsActive()
        {
            return CharacterContainer.transform;
        }
        
        public override Vector3 GetCurrentPosition()
        {
            return CharacterContainer.transform.position;
        }
        
        public IEnumerator PlayLevelUp(int prevLevel, int newLevel)
        {
            // Keeps the lowest previous level across overlapping calls. With -1 it takes
            // prevLevel, otherwise the smaller of the two, so 3→4 followed by 4→5 before either
            // shows gives 3.
            _prevLevelShown = _prevLevelShown == -1 ? prevLevel : prevLevel < _prevLevelShown ? prevLevel : _prevLevelShown;
            _nextLevelUp = newLevel;
            // While this call waits, a newer call can overwrite _nextLevelUp, and this older call
            // then exits below, so only the newest level-up plays.
            yield return new WaitWhile(() => !GameContext.i.CanShowSuddenDialog());
            if (newLevel < _nextLevelUp)
            {
                yield break;
            }
            lvlUp.gameObject.SetActive(true);
            lvlUp.Play();
            int newLayerIndex = -1;
            // Picks the last index whose threshold lies in (_prevLevelShown, newLevel]. With
            // thresholds {5,10,15}, previous 4 and new 11, indexes 0 and 1 match and 1 is passed
            // on; with no match the index stays -1.
            for (int i = 0; i < UserProfile.config.congratulationLayerLevels.Length; i++)
            {
                if (_prevLevelShown < UserProfile.config.congratulationLayerLevels[i] && UserProfile.config.congratulationLayerLevels[i] <= newLevel)
                {
                    newLayerIndex = i;
                }
            }
            Main.WorldContext.i.LevelUpPanel.Show(newLevel, newLayerIndex);
            // Reset so the next level-up starts its range from its own prevLevel.
            _prevLevelShown = -1;
            
            
            // The global delay keeps hiding the effect after 8 seconds even if this object's
            // coroutines stop; a newer level-up replaces the older one's hide.
            SmartCoroutine.StopGlobal(_lvlUpHide);
            _lvlUpHide = SmartCoroutine.DelayedExecuteGlobal(() =>
            {
                lvlUp.gameObject.SetActive(false);
            }, 8);
        }

        /// <summary>
        /// Hides the level-up effect whenever this object is disabled, separately from the delayed
        /// global hide.
        /// </summary>
        private void OnDisable()
        {
            lvlUp.gameObject.SetActive(false);
        }

        private void UseScoutCharge(Coordinates coordinates)
        {
            // Asks for confirmation first, and only on accept sends the tapped point with the
            // device's current location. On success it applies the server update, plays a sound
            // and shows the scout effect sized by the profile's scoutRadius; on failure it shows
            // an error notification.
            UI.ModalDialog.Show(Component.Localization.LocalizationManager.GetLocalizedValue("key.modal.doYouWantToScoutHere"), () =>
            {
                FScoutRequest request = new FScoutRequest()
                {
                    scoutCoords = GeoCoords.of(coordinates),
                    clientRequest = FClientRequest.CurrentLocation()
                };
                Service.Services.map.Scout(request).OnSuccess(u =>
                {
                    u.OnServerUpdate();
                    SoundManager.PlaySound(Component.Audio.SoundResources.magic_touch);
                    Main.WorldContext.i.effectController.ShowScoutEffect(coordinates, UserProfile.avaUpdate.scoutRadius);

                }).OnFail(UI.FadeNotification.ShowError);
            });
        }

        public void UpdateEffects(FAvaUpdate ava)
        {
            // Keeps at most one incense effect. It is spawned under this object when incense time
            // remains and none exists, and destroyed once the time runs out; in every other case
            // repeated calls change nothing.
            bool hasIncense = ava.incenseLeftTime > 0;
            if (hasIncense && _incenseEffect == null)
            {
                _incenseEffect = Instantiate(Main.Prefabs.particles.incenseEffect, transform);
                _incenseEffect.SetActive(true);
                _incenseEffect.transform.localPosition = new Vector3(0, 9, 0);
                _incenseEffect.transform.localScale = Vector3.one * 11;
            }
            else if(!hasIncense && _incenseEffect != null)
            {
                Destroy(_incenseEffect);
                _incenseEffect = null;
            }
        }
    }
}
