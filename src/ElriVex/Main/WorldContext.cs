/*
 * Drives the live world view: it sets a static instance, applies fog, camera and map-tile
 * distances from the user config in Awake, and tracks two readiness flags (map tiles loaded,
 * server update received). Each flag's setter calls UpdateLoadingScreen, which removes the loading
 * screen once IsLoaded holds; IsLoaded is also true whenever GPS is not in a playable state.
 * Panels are created on first request from prefab assets, cached by asset path and parented under
 * a container. IsMapVisible and IsAnyAdditionalWindowOpened decide whether the map is uncovered by
 * checking the orbit camera, the loading state, the radar details and the active children of the
 * panels container.
 */
using System.Collections.Generic;
using ElriVex.Component;
using ElriVex.Component.Localization;
using ElriVex.Controller;
using ElriVex.Controller.ActiveObjects;
using ElriVex.Controller.Avatar;
using ElriVex.Data;
using ElriVex.Screens;
using ElriVex.UI;
using ElriVex.UI.Magic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ElriVex.Main
{

    public class WorldContext : ScreenBehavior
    {
        /// <summary>
        /// Cache of created panels, keyed by asset path. A path must always be requested with the
        /// same component type, because the cached entry is cast straight to T.
        /// </summary>
        private readonly Dictionary<string, MonoBehaviour> _panels = new Dictionary<string, MonoBehaviour>();

        /// <summary>
        /// Assigned in both Awake and Start, so it points to the most recently initialised
        /// instance.
        /// </summary>
        public static WorldContext i;

		public GameObject map3d;
        public GameObject clouds;
        public GameObject avatar;
        public GameObject worldObjects;
        public GameObject worldCanvas;

        public BuildingController buildingController;
        public CreatureController creatureController;

        /// <summary>
        /// Both flags must be true for IsLoaded, unless GPS is unplayable. Set them through
        /// MapLoaded and UpdateReceived so that the loading screen is re-checked.
        /// </summary>
        bool _mapLoaded = false;
        bool _updateReceived = false;

        [SerializeField] GameObject worldWidgetContainer;
		public GameObject rightWidgetContainer;
		public GameObject buffWidget;
        public GameObject worldPanelsContainer;
        public AvatarController avatarController;
		public DungeonController dungeonController;
        public ChestController chestController;
        public EffectController effectController;

		public QuestController QuestController;

		public GameObject mainMenuButton;
        
        public GoShared.GOOrbit goOrbit;

        /// <summary>
        /// Every assignment re-runs UpdateLoadingScreen, so whichever of the two flags becomes true
        /// last is the one that dismisses the loading screen.
        /// </summary>
        public bool MapLoaded
        {
            get { return _mapLoaded; }

            set
            {
                _mapLoaded = value;
                UpdateLoadingScreen();
            }
        }

        public bool UpdateReceived
        {
            get { return _updateReceived; }

            set
            {
                _updateReceived = value;
                UpdateLoadingScreen();
            }
        }

        public void Start()
        {
            i = this;
        }

		public void Awake()
		{
			i = this;

			// Runs before the map client is configured, so the location service is initialised
			// before the rest of Awake.
			GameContext.i.locationManager.InitializeService();

		    RenderSettings.fogStartDistance = UserProfile.config.fogStartDistance;
		    RenderSettings.fogEndDistance = UserProfile.config.fogEndDistance;
		    GetComponentInChildren<Camera>().fieldOfView = UserProfile.config.cameraFieldOfView;
            GetComponentInChildren<Assets.Core.Map_Builders.GOMapClient>().distanceToLoadTiles = UserProfile.config.distanceToLoadTiles;
            GetComponentInChildren<Assets.Core.Map_Builders.GOMapClient>().distanceToUnloadTiles = UserProfile.config.distanceToUnloadTiles;
            // MapLoaded is true only when loaded equals total. For example, 12 of 12 sets it true,
            // while a later 11 of 12 sets it back to false. A report of 0 of 0 also counts as
            // loaded.
            GetComponentInChildren<Assets.Core.Map_Builders.GOMapClient>().OnTilesLoaded += (loaded, total) =>
            {
                if (GameContext.i.LoadingScreen != null) GameContext.i.LoadingScreen.UpdateLoadedTiles(loaded, total);
                MapLoaded = loaded == total;
            };
            // Derived from the configured delay: a delay of 10 gives 20. ShowTooHighSpeedDialog
            // later overwrites it with the real time the dialog was shown.
            lastTimeSpeedWarningShown = 30f - UserProfile.config.delayForCheckMaxSpeedToPlay;
		}

        /// <summary>
        /// Returns true at the first matching case: the orbit is disabled, the world is not loaded,
        /// the radar details background is active, or any world panel is active. Reading Radar
        /// creates the radar panel if it does not exist yet.
        /// </summary>
        public bool IsAnyAdditionalWindowOpened()
        {
            if (goOrbit != null && !goOrbit.orbitEnabled)
            {
                return true;
            }

            if (!IsLoaded())
            {
                return true;
            }

            if (Radar.detailedPannelBg.gameObject.activeSelf)
            {
                return true;
            }

            return !IsMapVisible();

        }

        /// <summary>
        /// Checks only direct children, and activeSelf ignores the state of the parents, so a
        /// single active panel object hides the map.
        /// </summary>
        public bool IsMapVisible()
        {
            foreach (Transform child in worldPanelsContainer.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    return false;
                }
            }

            return true;

        }
        
        public void SetWidgetActive(bool isActive)
        {
            worldWidgetContainer.SetActive(isActive);
            buffWidget.SetActive(isActive);

	        RectTransform rt = rightWidgetContainer.GetComponent<RectTransform>();
	        // The right container's top edge sits 120 units below its anchor while the widgets are
	        // active and 360 units below while they are hidden.
	        rt.offsetMax = new Vector2(rt.offsetMax.x, isActive ? -120 : -360);
        }

		public void UpdateRightWidgetContainer()
		{
			// Rebuilds the layout in the same frame instead of waiting for Unity's deferred layout
			// pass.
			LayoutRebuilder.ForceRebuildLayoutImmediate(rightWidgetContainer.GetComponent<RectTransform>());
		}

        /// <summary>
        /// Panels requested through this overload go under worldPanelsContainer, so they count
        /// toward IsMapVisible.
        /// </summary>
        public T GetPanel<T>(GameObjectAsset asset) where T : MonoBehaviour
        {
            return GetPanel<T>(asset, worldPanelsContainer);
        }

        /// <summary>
        /// The parent applies only when the panel is first created; a cached panel is returned
        /// wherever it was placed.
        /// </summary>
        private T GetPanel<T>(GameObjectAsset asset, GameObject parent) where T : MonoBehaviour
        {
            MonoBehaviour panel;
            if (_panels.TryGetValue(asset.path, out panel))
            {
                return (T)panel;
            }

            GameObject instance = GameObject.Instantiate((GameObject)asset);
            instance.SetParent(parent);
            // New instances start inactive, so the caller must activate the panel to show it.
            instance.SetActive(false);
            
            T component = instance.GetComponent<T>();
            _panels[asset.path] = component;
            return component;
        }

        public AvaSmallPanel AvaSmallPanel
        {
            get
            {
                // Parented under the widget container rather than the panels container, so this
                // panel does not affect IsMapVisible.
                return GetPanel<AvaSmallPanel>(Prefabs.ui.avaSmallPanel, worldWidgetContainer);
            }
        }

        public GameObject Character
        {
            get { return avatarController.GetCurrentCharacter(); }
        }

        public RadarController Radar
        {
            get { return GetPanel<RadarController>(Prefabs.ui.radarPanel, worldWidgetContainer); }
        }

        public MainMenuDialog MainMenu
        {
            get { return GetPanel<MainMenuDialog>(Prefabs.ui.mainMenuDialog); }
        }

        public ActivePointPanel ActivePointPanel
        {
            get { return GetPanel<ActivePointPanel>(Prefabs.ui.activePointPanel); }
        }

        public ActiveObjectsPanel ActiveObjectsList
        {
            get { return GetPanel<ActiveObjectsPanel>(Prefabs.ui.activeObjectsList); }
        }

        public ChestPanel ChestPanel
        {
            get { return GetPanel<ChestPanel>(Prefabs.ui.chestPanel); }
        }

        public MagicDialog MagicMenu
        {
            get { return GetPanel<MagicDialog>(Prefabs.ui.magicDialog); }
        }

        public PutAltarDialog PutAltarPanel
        {
            get { return GetPanel<PutAltarDialog>(Prefabs.ui.putAltarPanel); }
        }

        public AltarController AltarDialog
        {
            get { return GetPanel<AltarController>(Prefabs.ui.altarPanel); }
        }

        public PasswordDialog PasswordDialog
        {
            get { return GetPanel<PasswordDialog>(Prefabs.ui.passwordPanel); }
        }

        public RoostPanelController RoostPanel
        {
            get { return GetPanel<RoostPanelController>(Prefabs.ui.roost); }
        }

        public HatchedEggData HatchedEgg
        {
            get { return GetPanel<HatchedEggData>(Prefabs.ui.hatchedEgg); }
        }

        public SelectRecipeDialog SelectRecipe
        {
            get { return GetPanel<SelectRecipeDialog>(Prefabs.ui.selectRecipe); }
        }

        public StadiumPanelController Arena
        {
            get { return GetPanel<StadiumPanelController>(Prefabs.ui.arenaPanel); }
        }

        public LevelUpPanelController LevelUpPanel
        {
            get { return GetPanel<LevelUpPanelController>(Prefabs.ui.levelUpPanel); }
        }
		
		public LayerUpPanel LayerUpPanel
		{
			get { return GetPanel<LayerUpPanel>(Prefabs.ui.layerUpPanel); }
		}

        public CreadexController CreadexPanel
        {
            get { return GetPanel<CreadexController>(Prefabs.ui.creadexPanel); }
        }

        public void UpdateLoadingScreen()
        {
            // Acts only when loading is complete and the loading screen is still shown. The
            // loading screen is destroyed inside the flashing transition's callback.
            if (IsLoaded() && GameContext.i.IsScreenShown(Prefabs.screen.loading))
            {
                GameContext.i.FlashingPanelChange(() => GameContext.i.DestroyLoadingScreen());
            }
        }

        void OnEnable()
        {
            // Runs on every enable and requires goOrbit to be assigned.
            goOrbit.UpdateOrbit(false);
        }

        public bool IsLoaded()
        {
            // When GPS is not playable, the world counts as loaded, so the loading screen does not
            // wait for tiles or an update.
            return (_mapLoaded && _updateReceived) || !IsGpsAvailable();
        }
        
        public void SetActiveWorld(bool value)
        {
            // The map needs a current location in addition to value. The world objects and the
            // radar details button need playable GPS.
            map3d.SetActive(value && GameContext.i.locationManager.currentLocation != null);
            clouds.SetActive(value);
            avatar.SetActive(value);
            worldObjects.SetActive(value && IsGpsAvailable());
            Radar.openDetailsButton.gameObject.SetActive(value && IsGpsAvailable());
        }
        
        public override bool IsDestroyable()
        {
            return false;
        }

        public void ShowTooHighSpeedDialog()
        {
            // realtimeSinceStartup is not affected by Time.timeScale.
            lastTimeSpeedWarningShown = Time.realtimeSinceStartup;
            toMachSpeedDialog.SetActive(true);
        }
        public void CloseToMachSpeedDialog()
        {
            toMachSpeedDialog.SetActive(false);
        }

        public bool IsWorldScreenAvailable()
        {
            // Requires both an enabled orbit camera and playable GPS.
            return goOrbit.orbitEnabled && IsGpsAvailable();
        }

        public bool IsGpsAvailable()
        {
            return GoShared.LocationManager.isPlayableGpsState(
                GameContext.i.locationManager.GetGpsState()
            );     
        }

        public GameObject toMachSpeedDialog;
        public float lastTimeSpeedWarningShown;
    }
}
