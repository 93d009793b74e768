/*
 * Drives a dialog for an arena or library building: it shows coordinates, level and experience,
 * colours by owning alliance, a swipeable carousel of defenders on two podiums, and buttons to add
 * a defender, pick attackers and start a fight. Show stores the details and the current distance
 * state, then UpdateForm rebuilds the panel. A repeating UpdateLabels check calls UpdateForm again
 * whenever the player crosses the activation radius. Swipes draw the next defender onto the hidden
 * podium and MovePodiums animates it in, then swaps the podium and label references. Attacker
 * picks live in a list of ids, with null for empty cells, which Fight sends to the battle service.
 */
using ElriVex.Arena;
using System;
using System.Collections;
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Audio;
using ElriVex.Component.Localization;
using ElriVex.Component.Widget;
using ElriVex.Controller.ActiveObjects;
using ElriVex.Main;
using ElriVex.UI;
using Gen;
using Service;
using UnityEngine;
using UnityEngine.UI;
using Util;
using Component = UnityEngine.Component;
using GameObjectEx = ElriVex.Component.GameObjectEx;

namespace ElriVex.Controller
{
	/// <summary>
	/// Holds the panel state between Show and OnHide. Most handlers read _data without a null
	/// check, so they assume Show has already run.
	/// </summary>
	public class StadiumPanelController : DialogBehaviour
	{
	
	    public Text arenaLevelText;
	    public Text arenaExperience;
	    public Text errorMsg;
	    public TextTimer addUnitDisabledCountdown;
	    public Button addUnitButton;
	    public Button fightButton;
	    public TextTimer attackDisabledCountdown;
	    public Button selectButton;
	    public GameObject attackersPanel;
	    public GameObject attackersList;
	    public Text positionLatitude;
	    public Text positionLongitude;
	    public Text title;
	    public ArenaCreatureController arenaCreatureUi;
	    /// <summary>
	    /// Created in Awake as a clone of arenaCreatureUi and placed under the same parent. It
	    /// carries the incoming defender's labels during a swipe, and MovePodiums swaps it with
	    /// arenaCreatureUi afterwards, so neither field stays bound to one object.
	    /// </summary>
	    private ArenaCreatureController _additionalCreatureUi;
	    public Image background;
	    public Image headerBg;
	    public Image levelBg;
	    public Image prestigeBg;
	    public Image ErrorBg;
	    public ArenaInterfaceMarkers interfaceMarkers;
	    /// <summary>
	    /// Both podium fields are reassigned at runtime. After each swipe mainPodium is the one
	    /// resting in the middle, and additionalPodium is the hidden one that receives the next
	    /// defender.
	    /// </summary>
	    public CreaturePodiumComponent mainPodium;
	    public CreaturePodiumComponent additionalPodium;

	    /// <summary>
	    /// Details last passed to Show. UpdateLabels does nothing while this is still null.
	    /// </summary>
	    private FArenaDetails _data;
	    private CreatureWrapper _creatureModel;
	    /// <summary>
	    /// One entry per tile in attackersList, in grid order. Each entry is a creature id, or null
	    /// for an empty cell, and a position in the list is the cell index used by OnCreatureClick.
	    /// </summary>
	    private readonly List<string> _selectedAttackers = new List<string>();
	    /// <summary>
	    /// Index of the defender on the main podium. OnSwipe compares against it to decide whether
	    /// to animate, and MovePodiums updates it once the animation ends.
	    /// </summary>
	    private int _currentIndex;

		/// <summary>
		/// Header and level colours are chosen by ownerAlliance in UpdateForm. Any alliance other
		/// than BLUE gets the red variant.
		/// </summary>
		private static readonly Color BlueHeaderBg = GameObjectEx.IntToColor(0x4B53EE);
		private static readonly Color RedHeaderBg = GameObjectEx.IntToColor(0xEE4B4B);
		private static readonly Color BlueLevelBg = GameObjectEx.IntToColor(0x4B6AEE);
		private static readonly Color RedLevelBg = GameObjectEx.IntToColor(0xEE4B4B);

		/// <summary>
		/// Defender owner name and level colours, chosen per defender in OnSwipe with the same
		/// BLUE-or-red rule.
		/// </summary>
		private static readonly Color BlueOwnerName = GameObjectEx.IntToColor(0x519EFF);
		private static readonly Color RedOwnerName = GameObjectEx.IntToColor(0xEE4B4B);

        /// <summary>
        /// Positions captured in Awake: the middle spot is where the main podium starts, the right
        /// spot is where the additional podium starts, and the left spot mirrors the right one
        /// across x.
        /// </summary>
        private Vector3 _leftPodiumPos, _rightPodiumPos,_middlePodiumPos;
	    /// <summary>
	    /// Last distance state applied to the form. UpdateLabels compares it with a fresh isTooFar
	    /// result.
	    /// </summary>
	    private bool prevIsTooFar;


        /// <summary>
        /// Records podium positions before anything moves them. For example, if the additional
        /// podium starts at (300, 0, 0), the left spot becomes (-300, 0, 0). The cloned label set
        /// is hidden until a swipe needs it.
        /// </summary>
        protected override void Awake()
	    {
	        base.Awake();
	        _middlePodiumPos = mainPodium.transform.localPosition;
	        _rightPodiumPos = additionalPodium.transform.localPosition;
	        _leftPodiumPos = new Vector3(-_rightPodiumPos.x, _rightPodiumPos.y, _rightPodiumPos.z);
	        _additionalCreatureUi = Instantiate(arenaCreatureUi);
            _additionalCreatureUi.gameObject.SetParent(arenaCreatureUi.transform.parent.gameObject);
	        _additionalCreatureUi.gameObject.SetActive(false);
	    }

	    protected void Start()
	    {
	        // Calls UpdateLabels by name after one second and then every second, so the string
	        // must match the method name.
	        InvokeRepeating("UpdateLabels", 1, 1);
	    }

	    private void UpdateLabels()
	    {
            // Polling only while the panel is active and after Show. Because the condition already
            // requires a mismatch, flipping prevIsTooFar is the same as storing the new distance
            // result.
            if (gameObject.activeSelf && _data != null && prevIsTooFar != isTooFar())
            {
                prevIsTooFar = !prevIsTooFar;
                onTooFarChanged(prevIsTooFar);
            }
        }

        private void onTooFarChanged(bool tooFar)
        {
            UpdateForm(_data, tooFar);
        }

        /// <summary>
        /// Projects the building coordinates to ground level and asks the location manager whether
        /// the player is beyond the activation radius.
        /// </summary>
        private bool isTooFar()
        {
            return GameContext.i.locationManager.isFartherThanActivationRadius(_data.coords.toGroundLevel());
        }

	    /// <summary>
	    /// Resets the carousel to its resting layout before filling it: main podium in the middle,
	    /// additional podium parked on the left, and label sets at offsets 0 and -1. Clearing
	    /// _swipeInProgress lets OnSwipe run even if an earlier MovePodiums was cut off.
	    /// </summary>
	    public void Show(FArenaDetails details)
	    {
            Show();

            _swipeInProgress = false;
            mainPodium.transform.localPosition = _middlePodiumPos;
	        additionalPodium.transform.localPosition = _leftPodiumPos;
	        arenaCreatureUi.Move(0);
            _additionalCreatureUi.Move(-1);
	        // _data must be set before isTooFar, which reads its coordinates.
	        _data = details;
	        prevIsTooFar = isTooFar();
	        UpdateForm(details, prevIsTooFar);
	        gameObject.SetActive(true);
            if (details.allianceChooseRequest != null)
            {
                // The alliance choice dialog opens over this panel. Close is passed as one of its
                // callbacks, so the dialog can close this panel too.
                GameContext.i.SelectAlliancePanel.Show(details.allianceChooseRequest, OnAllianceSelected, Close, true);
            }
	        SoundManager.PlayMusic(MusicResources.music_active_objects);
	    }

	    /// <summary>
	    /// Rebuilds the whole form from details, and runs from Show and on every distance flip. One
	    /// of three states is chosen in priority order: user level too low, then too far without
	    /// remote control or library blocked, otherwise the interactive details. For example, a
	    /// player who is both under-levelled and too far sees only the level message.
	    /// </summary>
	    private void UpdateForm(FArenaDetails details, bool tooFar)
	    {
            UpdateFormBackground(details);
			WorldContext.i.SetWidgetActive(false);
	        errorMsg.text = string.Empty;
            ErrorBg.gameObject.SetActive(false);
	        // The "###.000" format keeps three decimals, so 55.75123 is shown as 55.751.
	        positionLatitude.text = details.coords.latitude.ToString("###.000");
	        positionLongitude.text = details.coords.longitude.ToString("###.000");
          
			title.text  = CombinedName.ToUserString(details.combinedName);
            // The title sits at the top when an owner alliance exists, leaving room for the
            // owned-building elements. It is centred vertically when the building has no owner.
            title.alignment = details.ownerAlliance != null ? TextAnchor.UpperCenter : TextAnchor.MiddleCenter;
	        if (UserProfile.avaUpdate.level < details.minUseLevel)
	        {
	            UpdateFormNeedHigherLevel(details);
	        }
            else if ((tooFar && !details.hasRemoteBuildingControlAction) || details.libraryBlockedCooldown > 0)
            {
                UpdateFormTooFarOrBlocked(details.libraryBlockedCooldown);
            }
            else
            {
                UpdateFormDetails(details, tooFar);
            }
            // Unowned buildings get white header and level backgrounds, and the prestige and level
            // backgrounds are hidden entirely.
            headerBg.color = details.ownerAlliance.HasValue ? (details.ownerAlliance.Value == AllianceType.BLUE ? BlueHeaderBg : RedHeaderBg) : Color.white;
            levelBg.color = details.ownerAlliance.HasValue ? (details.ownerAlliance.Value == AllianceType.BLUE ? BlueLevelBg : RedLevelBg) : Color.white;
            prestigeBg.gameObject.SetActive(details.ownerAlliance.HasValue);
            levelBg.gameObject.SetActive(details.ownerAlliance.HasValue);
            arenaLevelText.text = details.level.ToString();
            arenaExperience.text = details.currentExp + " / " + details.nextLevelExp;
            // At level 0 the experience text, fight button and select button are all hidden.
            arenaExperience.gameObject.SetActive(details.level > 0);

            // Flags which defenders belong to the current user, matched by nickname. The start
            // index is the first own defender, or 0 when there is none (IndexOf returns -1 and Max
            // clamps it). For example, flags [false, true, true] give index 1.
            List<bool> isOwnDefender = new List<bool>();
	        foreach (var defender in details.defenders)
	        {
                isOwnDefender.Add(defender.ownerName == UserProfile.userInfo.nickname);
            }
	        _currentIndex = Math.Max(isOwnDefender.IndexOf(true), 0);
	        interfaceMarkers.Init(isOwnDefender, _currentIndex);

            // Draws the starting defender directly onto the main podium, so nothing needs to slide
            // in.
            OnSwipe(0, mainPodium, arenaCreatureUi);


           

            addUnitButton.gameObject.SetActive(details.canAddDefender);
            fightButton.gameObject.SetActive(details.level > 0);
            selectButton.gameObject.SetActive(details.level > 0);
            // These checks read the interactable flags just set by one of the three branch
            // methods, so they must stay after that branch. A disabled fight closes the attacker
            // picker, and a disabled add hides the storage.
            if (!fightButton.interactable)
	        {
	            CloseSelection();
	        }
            if (!addUnitButton.interactable)
            {
                GameContext.i.Storage.Hide();
            }
	    }

        /// <summary>
        /// When the building object exists in the world, the camera zooms to it and the background
        /// fades from 0 to 0.772549 over 1.5 seconds. Otherwise the background appears at that
        /// alpha immediately.
        /// </summary>
        private void UpdateFormBackground(FArenaDetails details)
	    {
            var building = WorldContext.i.buildingController.GetBuildingObject(details.id);
            if (building != null)
            {
                Camera.main.GetComponent<CameraControl>().ZoomTo(building, new Vector3(0f, 53f, 50f));
                background.enabled = true;
                this.background.gameObject.SetAlpha(0);
                SmartCoroutine.Start(this, FadeBackground(0.772549f, 1.5f));
            }
            else
            {
                background.enabled = true;
                this.background.gameObject.SetAlpha(0.772549f);
            }
        }

        /// <summary>
        /// Picks the library or arena wording with the required level. It disables all three
        /// buttons and hides both countdowns.
        /// </summary>
        private void UpdateFormNeedHigherLevel(FArenaDetails details)
        {
            ErrorBg.gameObject.SetActive(true);
            errorMsg.text = details.buildingType == BuildingType.LIBRARY
                ? LocalizationManager.GetLocalizedValue("key.error.needHigherLevelForLibrary", details.minUseLevel)
                : LocalizationManager.GetLocalizedValue("key.error.needHigherLevelForArena", details.minUseLevel);
            addUnitButton.interactable = false;
            fightButton.interactable = false;
            selectButton.interactable = false;
            attackDisabledCountdown.gameObject.SetActive(false);
            addUnitDisabledCountdown.gameObject.SetActive(false);
        }

        /// <summary>
        /// When a cooldown is set, the blocked message with the formatted cooldown wins over the
        /// distance message.
        /// </summary>
        private void UpdateFormTooFarOrBlocked(int libraryBlockedCooldown)
        {
            ErrorBg.gameObject.SetActive(true);
            errorMsg.text = libraryBlockedCooldown > 0
                ? LocalizationManager.GetLocalizedValue("key.error.libraryBlocked", libraryBlockedCooldown.ToUserString())
                : LocalizationManager.GetLocalizedValue("key.error.buildingTooFar");
            addUnitButton.interactable = false;
            fightButton.interactable = false;
            selectButton.interactable = false;
            attackDisabledCountdown.gameObject.SetActive(false);
            addUnitDisabledCountdown.gameObject.SetActive(false);
        }

        /// <summary>
        /// Adding is allowed unless the user's alliance equals the alliance barred from capture (a
        /// null on either side allows it), and only when near or with remote control. Fight and
        /// select need canAttack and no distance problem.
        /// </summary>
        private void UpdateFormDetails(FArenaDetails details, bool tooFar)
        {
            addUnitButton.interactable = (details.restrictedForAllianceToCapture == null
                                         || UserProfile.userInfo.alliance == null
                                         || details.restrictedForAllianceToCapture.Value != UserProfile.userInfo.alliance.Value)
                                        && (!tooFar || details.hasRemoteBuildingControlAction);
            fightButton.interactable = details.canAttack && !tooFar;
            selectButton.interactable = details.canAttack && !tooFar;
            // The add countdown is shown whenever add is disabled, whatever the cause. When the
            // timer ends, its callback hides it and enables the button.
            addUnitDisabledCountdown.gameObject.SetActive(!addUnitButton.interactable);
            addUnitDisabledCountdown.Init(
	            details.restrictedForAllianceToCaptureRemainingTime,
	            () =>
	            {
	                addUnitDisabledCountdown.gameObject.SetActive(false);
	                addUnitButton.interactable = true;
	            });
            // Protection countdown. On expiry it re-enables fight and select based on the tooFar
            // value captured when the form was built.
            attackDisabledCountdown.gameObject.SetActive(details.protectionRemainingTime > 0f);
            if (details.protectionRemainingTime > 0f)
	        {
	            attackDisabledCountdown.Init(
	                details.protectionRemainingTime,
	                () =>
	                {
	                    attackDisabledCountdown.gameObject.SetActive(false);
	                    fightButton.interactable = !tooFar;
	                    selectButton.interactable = !tooFar;
	                });
                // A building that cannot be attacked shows the protection error with a bare timer.
                // Otherwise the timer is prefixed with the ally-protected text on its own line.
                if (!details.canAttack)
                {
                    ErrorBg.gameObject.SetActive(true);
                    errorMsg.text = LocalizationManager.GetLocalizedValue("key.error.arenaUnderProtection");
                    attackDisabledCountdown.prefix = string.Empty;
                }
                else
                {
                    attackDisabledCountdown.prefix = LocalizationManager.GetLocalizedValue("key.arena.protected.ally") + '\n';
                }
            }
        }

        /// <summary>
        /// Uses real time, so the fade does not depend on the time scale. With endAlpha 0.772549
        /// and time 1.5, alpha is about 0.386 at 0.75 s. The final assignment lands exactly on
        /// endAlpha even if the last frame overshoots.
        /// </summary>
        private IEnumerator FadeBackground(float endAlpha, float time)
	    {
            var startTime = Time.realtimeSinceStartup;
            while (true)
            {
                var deltaTime = Time.realtimeSinceStartup - startTime;
                if (deltaTime > time)
                {
                    break;
                }

                this.background.gameObject.SetAlpha(deltaTime / time * endAlpha);
                yield return null;
            }
            this.background.gameObject.SetAlpha(endAlpha);
        }

        public void Close()
	    {
	        Hide();
	    }

	    /// <summary>
	    /// Undoes Show's effects: hides the background, re-enables world widgets, exits the zoom
	    /// only if the main camera has a CameraControl, and restores the common music.
	    /// </summary>
	    public override void OnHide()
	    {
            background.enabled = false;
	        WorldContext.i.SetWidgetActive(true);          
	        var cameraController = Camera.main.GetComponent<CameraControl>();
            if (cameraController != null)
	        {
	            cameraController.ExitZoom();
	        }
	        SoundManager.PlayMusic(MusicResources.music_common);
	    }

	    /// <summary>
	    /// At the capture limit it shows an arena- or library-specific error and opens nothing.
	    /// Otherwise it sets the back-button order between ArenaPanel and Storage and opens the
	    /// storage, filtered to creatures that can defend.
	    /// </summary>
	    public void AddUnit()
	    {
	        if (_data.capturableGeoPointsLimitReached)
	        {
	            FadeNotification.ShowError(_data.buildingType == BuildingType.ARENA
                    ? LocalizationManager.GetLocalizedValue("key.ServiceException.Cause.CAPTURED_ARENAS_LIMIT_REACHED")
                    : LocalizationManager.GetLocalizedValue("key.ServiceException.Cause.CAPTURED_LIBRARIES_LIMIT_REACHED"));
                return;
	        }
            BackButtonBehaviour.SetPriorityOrder("/ArenaPanel", "/Storage");
            GameContext.i.Storage.Show(creature => creature.CanDefend(), OnDefenderSelected, "add_defender");
	    }

        /// <summary>
        /// Hides the add button when the building is owned by an alliance other than the one just
        /// chosen.
        /// </summary>
        private void OnAllianceSelected(AllianceType type)
        {
            if (_data.ownerAlliance != null && _data.ownerAlliance.Value != type)
            {
                addUnitButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Asks for confirmation first. On confirm it hides the storage and sends the building id,
        /// coordinates, current location and creature id. On success it applies the server update
        /// and marks the creature as a defender for this building type; failures show an error.
        /// </summary>
        private void OnDefenderSelected(CreatureTileController creatureTile)
        {
            ModalDialog.Show(
                LocalizationManager.GetLocalizedValue("key.activeObjects.addUnit.question", creatureTile.UserCreature.GetDisplayName()),
                () =>
                {
                    GameContext.i.Storage.Hide();
                    Services.battle.AddDefenderToArena(new FBuildingRequest(_data.id, _data.coords, null), FClientRequest.CurrentLocation(), creatureTile.UserCreature.id)
                        .OnSuccess(u =>
                        {
                            u.OnServerUpdate();
                            Cache.UserCreatures.MarkAsDefender(_data.buildingType, creatureTile.UserCreature.id);
                        })
                        .OnFail(FadeNotification.ShowError);
                });
        }

	    /// <summary>
	    /// Sends only the non-null ids in _selectedAttackers, which is empty if the picker was
	    /// never opened. On success it opens the arena battle screen, enables orbit, closes this
	    /// panel and starts the battle coroutine with the same building request and result.
	    /// </summary>
	    public void Fight()
	    {
            CloseSelection();
            FBuildingRequest arenaRequest = new FBuildingRequest(_data.id, _data.coords, null);
            var future = Services.battle.AttackArena(new FAttackArenaRequest
            {
                buildingRequest = arenaRequest,
                selectedCreatures = _selectedAttackers.FindAll(id => id != null), 
                coords = GeoCoords.of(GameContext.i.locationManager.currentLocation)
            }).OnSuccess(
                fu =>
                {
                GameContext.i.ShowScreen(
                    Prefabs.screen.arenaBattle,
                    screen =>
                    {
                        WorldContext.i.goOrbit.orbitEnabled = true;
                        Close();
                        BattleController battleController = screen.GetComponent<BattleController>();
                        SmartCoroutine.Start(battleController, battleController.StartArenaBattle(arenaRequest, fu));
                    },
                    screen => { }
                );
                }
            );
	        // The failure handler is attached to the same future after the success handler.
	        future.OnFail(FadeNotification.ShowError);
	    }

	    /// <summary>
	    /// Fetches attackers from the server. It is also called again after healing a selected
	    /// creature, which rebuilds the grid and resets the selection.
	    /// </summary>
	    public void SelectCreatues()
	    {
	        Services.battle.GetPossibleArenaAttackers()
                .OnSuccess(ShowPossibleAttackers)
	            .OnFail(FadeNotification.ShowError);
	    }

	    /// <summary>
	    /// Rebuilds the grid, preselecting every returned creature in order. It then pads to six
	    /// cells with empty tiles that carry their own cell index. For example, 4 creatures fill
	    /// cells 0 to 3 and leave empty cells 4 and 5; with 6 or more, no padding is added.
	    /// </summary>
	    private void ShowPossibleAttackers(FUserCreaturesList creatures)
	    {
	        attackersList.ClearChildren();
            _selectedAttackers.Clear();
	        creatures.userCreatures.ForEach(
	            cr =>
	            {
	                var tile = Instantiate((GameObject) Prefabs.ui.items.creatureTile);
	                tile.SetActive(true);
	                tile.SetParent(attackersList);
	                var tileController = tile.GetComponent<CreatureTileController>();
	                tileController.Configure(true, true);
	                tileController.SetModel(cr);
	                // A filled cell passes -1, so OnCreatureClick finds its index by looking up
	                // the creature id.
	                tileController.Listener.onClick.AddListener(() => OnCreatureClick(tileController, cr, -1));
	                // The heal button's existing listeners are removed, so only the potion dialog
	                // below runs.
	                tileController.healBtn.onClick.RemoveAllListeners();
	                tileController.healBtn.onClick.AddListener(
	                    () => UsePotionPanel.ShowUsePotionDialog(
	                        tileController.UserCreature,
	                        gameObject,
	                        () =>
	                        {
	                            tileController.Refresh();
	                            if (_selectedAttackers.Contains(cr.id))
	                            {
	                                SelectCreatues();
	                            }
	                        })
	                    );
	                _selectedAttackers.Add(cr.id);
	            });
	        // With no creatures an error is shown and the panel stays closed, even though six
	        // empty tiles are still added.
	        if (_selectedAttackers.Count == 0)
	        {
                ErrorBg.gameObject.SetActive(true);
                errorMsg.text = LocalizationManager.GetLocalizedValue("key.error.noAliveCreaturesForAttack");
            }
	        else
	        {
	            attackersPanel.SetActive(true);
	        }
	        for (int i = 0; i < 6 - creatures.userCreatures.Count; i++)
	        {
	            var tile = Instantiate((GameObject) Prefabs.ui.items.creatureTile);
	            var tileController = tile.GetComponent<CreatureTileController>();
                tileController.Configure(true, true);
	            tileController.SetEmpty(true);
	            tile.SetParent(attackersList);
	            tile.SetActive(true);
	            int index = creatures.userCreatures.Count + i;
	            tileController.Listener.onClick.AddListener(() => OnCreatureClick(tileController, null, index));
                _selectedAttackers.Add(null);
	        }
	    }

	    /// <summary>
	    /// Uses the own-building sort tag only when both alliances are known and equal; otherwise
	    /// it uses the enemy one.
	    /// </summary>
	    private void OnCreatureClick(CreatureTileController tile, FUserCreature cr, int cellIndex)
	    {
            var sortOrderStorageTag = _data.ownerAlliance != null && UserProfile.userInfo.alliance != null
                && _data.ownerAlliance.Value == UserProfile.userInfo.alliance.Value ? "attack_own_building" : "attack_enemy_building";

            OnCreatureClick(tile, cr, cellIndex, _selectedAttackers, attackersList, sortOrderStorageTag);
        }

        /// <summary>
        /// Shared picker for an attacker grid. The clicked cell's index comes from the creature's
        /// position in the list, or from cellIndex for an empty cell. It sets back-button ordering
        /// for three screens, then opens the storage filtered to creatures that can attack.
        /// </summary>
        public static void OnCreatureClick(
            CreatureTileController tile,
            FUserCreature cr,
            int cellIndex,
            List<string> _selectedAttackers,
            GameObject attackersGrid,
            string sortOrderStorageTag)
        {
	        int index = cr != null ? _selectedAttackers.IndexOf(cr.id) : cellIndex;
	        BackButtonBehaviour.SetPriorityOrder("/WizardBattlesScreen", "/Storage");
	        BackButtonBehaviour.SetPriorityOrder("/ArenaPanel", "/Storage");
	        BackButtonBehaviour.SetPriorityOrder("/WorldScreen", "/Storage");	        
            GameContext.i.Storage.ShowCreatures(
	            creature => creature.CanAttack(),
                creatureTileController =>
                {
	                // A creature already placed in another cell swaps places with the clicked
	                // cell's creature, or leaves that cell empty with its own index. For example,
	                // with [A, B, null], clicking A and picking B gives [B, A, null].
	                if (_selectedAttackers.Contains(creatureTileController.UserCreature.id))
	                {
                        bool hasCr = cr != null;
	                    var prevIndex = _selectedAttackers.IndexOf(creatureTileController.UserCreature.id);
	                    _selectedAttackers[prevIndex] = hasCr ? cr.id : null;
	                    // The lookup finds the other cell because the clicked tile still shows its
	                    // old creature. Updating the clicked tile first would leave two tiles with
	                    // the picked id.
	                    var creatureTile = GetCreatureTile(creatureTileController.UserCreature, attackersGrid);
	                    // Listeners are replaced so that each click closure carries the tile's new
	                    // creature or index.
	                    creatureTile.Listener.onClick.RemoveAllListeners();
	                    if (hasCr)
	                    {
	                        creatureTile.SetModel(cr);
	                        creatureTile.Listener.onClick.AddListener(() => OnCreatureClick(creatureTile, cr, -1, _selectedAttackers, attackersGrid, sortOrderStorageTag));
                        }
                        else
	                    {
	                        creatureTile.SetEmpty(true);
	                        creatureTile.Listener.onClick.AddListener(() => OnCreatureClick(creatureTile, null, prevIndex, _selectedAttackers, attackersGrid, sortOrderStorageTag));
	                    }
                    }

                    var tileController = tile.GetComponent<CreatureTileController>();
                    tileController.SetModel(creatureTileController.UserCreature);
                    tileController.Listener.onClick.RemoveAllListeners();
                    tileController.Listener.onClick.AddListener(() => OnCreatureClick(tileController, creatureTileController.UserCreature, -1, _selectedAttackers, attackersGrid, sortOrderStorageTag));

                    _selectedAttackers[index] = creatureTileController.UserCreature.id;
                    GameContext.i.Storage.Hide();
                },
		        healTile => {
		            healTile.Refresh();
		            if (healTile.GetId() == tile.GetId())
		            {
		                tile.RefreshHp(healTile.UserCreature.hp);
		            }
                },
                _selectedAttackers, 
                tileBattleMode: true, 
                showBorder: false,
                sortOrderStorageTag: sortOrderStorageTag);
	    }

	    /// <summary>
	    /// Returns the first grid tile whose id matches. It throws when none does, so every
	    /// selected id needs a tile in the grid.
	    /// </summary>
	    private static CreatureTileController GetCreatureTile(FUserCreature creature, GameObject attackersGrid)
	    {
	        foreach (CreatureTileController creatureTileController in attackersGrid.GetComponentsInChildren<CreatureTileController>())
	        {
	            if (creatureTileController.GetId() == creature.id)
	            {
                    return creatureTileController;
                }
            }
	        throw new Exception("Can't find creature tile with id=" + creature.id);
	    }

	    public void CloseSelection()
	    {
	        attackersPanel.SetActive(false);
	    }


	    /// <summary>
	    /// A left swipe asks the markers for the next defender (direction 1) and draws it on the
	    /// hidden podium.
	    /// </summary>
	    public void OnSwipeLeft()
	    {
            OnSwipe(1, additionalPodium, _additionalCreatureUi);
        }

	    public void OnSwipeRight()
	    {
            // A right swipe uses direction -1.
            OnSwipe(-1, additionalPodium, _additionalCreatureUi);
        }

	    /// <summary>
	    /// Ignored while an animation runs. With no defenders it clears the model and avatar and
	    /// stops. Otherwise it fills the target labels, spawns the creature at 0.25 scale and the
	    /// avatar at 0.12 scale on the ArenaPanel layer, and animates only when the index changes.
	    /// </summary>
	    private void OnSwipe(int dir, CreaturePodiumComponent targetPodium, ArenaCreatureController targetUi)
	    {
	        if (_swipeInProgress)
	        {
	            return;
	        }
            arenaCreatureUi.gameObject.SetActive(_data.defenders.Count > 0);
            mainPodium.gameObject.SetActive(true);
	        additionalPodium.gameObject.SetActive(false);
	        var creaturePos = targetPodium.creaturePos.gameObject;
	        var avatarPos = targetPodium.avatarPos.gameObject;
	        avatarPos.ClearChildren();
	        if (_data.defenders.Count == 0)
	        {
	            creaturePos.gameObject.ClearChildren();
	            _creatureModel = null;
	            return;
	        }
	        int index = interfaceMarkers.SelectNext(dir);
	        FDefenderDetails defender = _data.defenders[index];
	        targetUi.creatureName.text = LocalizedTitles.Creature(defender.creatureAlias, defender.creatureName);
            targetUi.creatureCp.text = defender.creatureCp.ToString();
	        targetUi.ownerName.text = defender.ownerName;
            targetUi.ownerName.color = defender.allianceType == AllianceType.BLUE ? BlueOwnerName : RedOwnerName;
	        targetUi.ownerLevel.text = defender.ownerLevel.ToString();
            targetUi.ownerLevel.color = defender.allianceType == AllianceType.BLUE ? BlueOwnerName : RedOwnerName;
            targetUi.element.texture = Prefabs.sprites.GetElement(defender.elementType);

	        creaturePos.gameObject.ClearChildren();
	        _creatureModel = Prefabs.creatures.InstantiateCreature(defender.creatureName, creaturePos, null);
	        _creatureModel.transform.localScale = Vector3.one * 0.25f;
	        _creatureModel.SetLayersRecursively("ArenaPanel");
	        GameObject avatar;
            // A negative appearance value selects an alliance avatar. Other values select an
            // avatar by type and apply the style.
            if (defender.userAppearance < 0)
            {
                avatar = Prefabs.creatures.InstantiateAvatarByAlliance(defender.userAppearance, avatarPos.transform);
            }
            else
            {
	            avatar = Prefabs.creatures.InstantiateAvatarByType(FUserInfo.GetAvatarAppearType(defender.userAppearance), avatarPos.transform);
	            avatar.GetComponentInChildren<AvatarItemSetup>().UpdateStyle(defender.userAppearance);
            }
            avatar.transform.localScale = Vector3.one * 0.12f;
	        avatar.SetLayersRecursively("ArenaPanel");
            // When the markers return the current index, nothing moves and the content drawn on
            // the additional podium stays hidden.
            if (_currentIndex != index)
	        {
	            SmartCoroutine.Start(this, MovePodiums(index));
	        }
	    }

	    private bool _swipeInProgress;
	    /// <summary>
	    /// Slides the podiums over 0.5 seconds of real time, with direction taken from the index
	    /// comparison rather than the swipe. Moving left at alpha 0.5 puts the main labels at -0.5
	    /// and the incoming labels at 0.5. It then snaps both into place and swaps the references,
	    /// so the arrived podium becomes main.
	    /// </summary>
	    private IEnumerator MovePodiums(int newIndex)
	    {
	        _swipeInProgress = true;
	        additionalPodium.gameObject.SetActive(true);
	        _additionalCreatureUi.gameObject.SetActive(true);
	        float startTime = Time.realtimeSinceStartup;
	        const float swipeTime = 0.5f;
	        // A wrap-around, such as going from the last defender to index 0, slides right even
	        // after a left swipe.
	        bool moveLeft = newIndex > _currentIndex;
	        while (true)
	        {
	            var deltaTime = Time.realtimeSinceStartup - startTime;
	            if (deltaTime >= swipeTime)
	            {
	                break;
	            }
	            float alhpa = deltaTime / swipeTime;
	            mainPodium.transform.localPosition = Vector3.Lerp(_middlePodiumPos, moveLeft ? _leftPodiumPos : _rightPodiumPos, alhpa);
	            additionalPodium.transform.localPosition = Vector3.Lerp(moveLeft ? _rightPodiumPos : _leftPodiumPos, _middlePodiumPos, alhpa);
	            arenaCreatureUi.Move((moveLeft ? -1 : 1) * alhpa);
	            _additionalCreatureUi.Move((moveLeft ? -1 : 1) * (alhpa - 1));
	            yield return new WaitForEndOfFrame();
	        }
	        mainPodium.transform.localPosition = moveLeft ? _leftPodiumPos : _rightPodiumPos;
	        additionalPodium.transform.localPosition = _middlePodiumPos;
	        arenaCreatureUi.Move(moveLeft ? -1 : 1);
	        _additionalCreatureUi.Move(0);
	        _currentIndex = newIndex;
	        CreaturePodiumComponent tmpPodium = mainPodium;
	        mainPodium = additionalPodium;
	        additionalPodium = tmpPodium;
	        ArenaCreatureController tmpUi = arenaCreatureUi;
	        arenaCreatureUi = _additionalCreatureUi;
	        _additionalCreatureUi = tmpUi;
	        additionalPodium.gameObject.SetActive(false);
	        _additionalCreatureUi.gameObject.SetActive(false);
	        _swipeInProgress = false;
	    }
    }
}
