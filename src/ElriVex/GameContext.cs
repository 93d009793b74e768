/*
 * Central scene object that owns screen and panel instances, the shared audio objects, per-frame
 * time values and the news prompt. Screens are kept by asset path and switched so that only the
 * requested one is active, and destroyable screens are torn down. Panels are created once under a
 * shared container and reused. A fader wraps screen switches and calls back once the screen is
 * swapped and again when the fade ends. News checks are throttled, run after the world screen
 * appears or after the startup dialogs, and skip showing while another window is open or the
 * camera is flying.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Audio;
using ElriVex.Component.Infrastructure;
using ElriVex.Component.Localization;
using ElriVex.Controller;
using ElriVex.Controller.Quest;
using Util;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ElriVex.Screens;
using Service;
using ElriVex.Main;
using ElriVex.Arena;
using Environment = System.Environment;
using Gen;
using ElriVex.UI;

namespace ElriVex
{
    public class GameContext : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; other classes reach this object through it.
        /// </summary>
        public static GameContext i;

        /// <summary>
        /// Set by ZoomInData while the camera flies; while it is true, CanShowSuddenDialog returns
        /// false.
        /// </summary>
        public static bool CameraMoving;

        [HideInInspector] public AuthController auth;
        [HideInInspector] public FirebaseController firebase;
        public GameObject transitionFader;
        public GameObject globalPanelsContainer;
        public GameObject globalCanvas;
        public GameObject fpsDisplay;
        public GameObject gpsDisplay;
        public GameObject LoadingIndicator;
        public GameObject closeEffect;
        
        public GoShared.LocationManager locationManager;

        public LootController lootController;

        public TextAsset creaturePositionJson;
        public TextAsset buddyPositionJson;

        /// <summary>
        /// Screen instances keyed by asset path; ShowScreen activates only the requested one of
        /// them.
        /// </summary>
        private readonly Dictionary<string, GameObject> _screens = new Dictionary<string, GameObject> ();
        /// <summary>
        /// Panel components keyed by asset path; GetPanel fills this on the first request and
        /// returns the same component afterwards.
        /// </summary>
        private readonly Dictionary<string, MonoBehaviour> _panels = new Dictionary<string, MonoBehaviour> ();
        private WebCamTexture _webCamTexture;
        // ReSharper disable once InconsistentNaming
        public Dictionary<string, CreaturePosition> creaturePositionSettings;
        public Dictionary<string, CreaturePosition> buddyPositionSettings;
        public IAudioController audioController;
        public IAudioPlayer audioPlayer;
        public IMusicPlayer musicPlayer;
        public int musicPlayingId;
        public MusicResources musicPlaying;
        public CreaturesInitializer creaturesInit;

        /// <summary>
        /// Refreshed in LateUpdate, so code in the next frame's Update reads the time captured at
        /// the end of the previous frame, and frameNumber holds that frame's count.
        /// </summary>
        public DateTime UtcNow;
        public int frameNumber;
        Util.SavableValue<string> seenNews;
        /// <summary>
        /// Realtime of the last throttled news request; because it starts at 0, TriggerCheckNews
        /// does nothing until the configured interval has passed since startup.
        /// </summary>
        private float lastTimeNewsRequested;

        void Awake ()
        {
            i = this;
            UpdateUtcNow ();
            // The auth and firebase components are added only when this callback runs, so both
            // fields stay null until then.
            Identifiers.Initialize (() =>
            {
                auth = gameObject.AddComponent<AuthController> ();
                firebase = gameObject.AddComponent<FirebaseController> ();
            });

            creaturePositionSettings =
                CreatureTransformEditor.LoadPositionSettings (creaturePositionJson.text);
            buddyPositionSettings =
                CreatureTransformEditor.LoadPositionSettings (buddyPositionJson.text);
            var loading = Instantiate (LoadingIndicator);
            loading.SetParent (globalCanvas);
            loading.transform.SetAsLastSibling ();
            // A controller assigned before Awake is kept; otherwise one AudioController serves as
            // the controller, the sound player and the music player.
            if ( audioController == null )
            {
                var ac = new AudioController ();
                audioController = ac;
                audioPlayer = ac;
                musicPlayer = ac;
            }

            // Seen news ids are stored as a list with a comma after each id, empty by default.
            seenNews = new Util.SavableValue<string>("Gogame.seenNews", string.Empty);
        }

        void Update ()
        {
            if ( EnergySaver.i != null )
            {
                EnergySaver.i.UpdateLockScreen ();
            }
        }

        void LateUpdate ()
        {
            UpdateUtcNow();
        }

        void UpdateUtcNow()
        {
            frameNumber = Time.frameCount;
            UtcNow = DateTime.UtcNow;
        }

        public void ShowWorldScreen ()
        {
            ShowWorldScreen(false);
        }

        public void ShowWorldScreen (bool fadeIn)
        {
            SoundManager.PlayMusic (MusicResources.music_common);
            // The news check waits until the world screen is shown, as the answer is dropped while
            // another screen is up.
            if (fadeIn)
                ShowScreen (Prefabs.screen.world, delegate { TriggerCheckNews(); }, delegate { });
            else
                ShowScreen (Prefabs.screen.world);
            // If the world is not loaded yet, the loading screen is put over the world screen.
            if ((WorldContext.i == null) || !WorldContext.i.IsLoaded ())
            {
                ShowLoadingScreenOnTop ();
            }
            // Without a fade the screen has already been switched, so the news check can run at
            // once.
            if (!fadeIn)
                TriggerCheckNews();
        }

        /// <summary>
        /// Lets the caller act on the world screen once it is swapped in; unlike the other
        /// overloads, this one starts no news check.
        /// </summary>
        public void ShowWorldScreen(UnityAction<GameObject> onFadeIn)
        {
            SoundManager.PlayMusic(MusicResources.music_common);
            ShowScreen(Prefabs.screen.world, onFadeIn, delegate { });
            if ((WorldContext.i == null) || !WorldContext.i.IsLoaded())
            {
                ShowLoadingScreenOnTop();
            }
        }

        /// <summary>
        /// Switches to the given screen: each other screen is destroyed if its ScreenBehavior
        /// allows it and is otherwise deactivated, and the target is created on first use. A
        /// ScreenBehavior's own SetActiveState is used in place of SetActive when present.
        /// </summary>
        public void ShowScreen (GameObjectAsset sceneAsset)
        {
            // Destroyable screens are removed from the dictionary after the loop because a
            // Dictionary cannot change while it is being enumerated.
            var unshownScreenNames = new List<string> ();
            foreach ( var item in _screens )
            {
                var screenBehavior = item.Value.GetComponent<ScreenBehavior> ();
                var shownActive = item.Key.Equals (sceneAsset.path);
                if ( !shownActive && screenBehavior != null && screenBehavior.IsDestroyable () )
                {
                    unshownScreenNames.Add (item.Key);
                    Destroy (screenBehavior.gameObject);
                }
                else if ( screenBehavior != null )
                {
                    screenBehavior.SetActiveState (shownActive);
                }
                else
                {
                    item.Value.SetActive (shownActive);
                }
            }

            foreach ( var unshownScreenName in unshownScreenNames )
            {
                _screens.Remove (unshownScreenName);
            }

            // A screen destroyed above is no longer in the dictionary, so asking for it later
            // creates a new instance.
            if ( !_screens.ContainsKey (sceneAsset.path) )
            {
                var instance = Instantiate ((GameObject) sceneAsset);
                _screens[sceneAsset.path] = instance;
            }
        }

        /// <summary>
        /// The swap happens inside the fader's FadeIn callback, while the view is covered; onFadeIn
        /// gets the new screen before FadeOut starts, and onFadeOut gets it after the fade ends.
        /// </summary>
        public void ShowScreen (GameObjectAsset sceneAsset, UnityAction<GameObject> onFadeIn,
            UnityAction<GameObject> onFadeOut)
        {
            transitionFader.GetComponent<SceneFade> ().FadeIn (delegate
            {
                ShowScreen (sceneAsset);
                var screen = _screens[sceneAsset.path];
                onFadeIn ( screen );
                transitionFader.GetComponent<SceneFade> ().FadeOut ( () => onFadeOut ( screen ) );
            });
        }

        public void ShowScreen (GameObjectAsset sceneAsset, UnityAction<GameObject> onFadeIn)
        {
            // An already shown screen gets its callback at once, with no fade.
            if ( IsScreenShown ( sceneAsset ) )
            {
                onFadeIn (_screens[sceneAsset.path]);
            }
            else
            {
                ShowScreen (sceneAsset, onFadeIn, delegate { });
            }
        }

        /// <summary>
        /// Runs the same fade sequence as the screen overload, for callers that change panels
        /// themselves.
        /// </summary>
        public void FlashingPanelChange (UnityAction onFadeIn, UnityAction onFadeOut)
        {
            transitionFader.GetComponent<SceneFade> ().FadeIn (delegate
            {
                onFadeIn ();
                transitionFader.GetComponent<SceneFade> ().FadeOut (onFadeOut);
            } );
        }

        public void FlashingPanelChange (UnityAction onFadeIn)
        {
            FlashingPanelChange (onFadeIn, delegate {});
        }

        public T ShowScreen<T> (GameObjectAsset sceneAsset)
        {
            ShowScreen (sceneAsset);
            return _screens[sceneAsset.path].GetComponent<T> ();
        }

        /// <summary>
        /// Unlike ShowScreen, this leaves the other screens as they are; the loading screen is
        /// created if missing and then brought to the end of its siblings and activated, whether
        /// new or reused.
        /// </summary>
        public void ShowLoadingScreenOnTop ()
        {
            var loading = Prefabs.screen.loading;
            if ( !_screens.ContainsKey ( loading.path) )
            {
                var instance = Instantiate ( (GameObject) loading );
                _screens[loading.path] = instance;
            }

            _screens[loading.path].transform.SetAsLastSibling ();
            _screens[loading.path].SetActive (true);
        }

        /// <summary>
        /// Removes the loading screen and then runs the startup dialogs: first a warning toast, and
        /// once that is closed either the licence dialog, when newLicense is above 0, or a news
        /// check.
        /// </summary>
        public void DestroyLoadingScreen ()
        {
            var loading = Prefabs.screen.loading;
            GameObject screen;
            _screens.TryGetValue (loading.path, out screen);
            if ( screen != null )
            {
                Destroy ( screen );
                _screens.Remove ( loading.path );
            }
            new ClientTracking.DestroyLoadingScreen().Fire();
            ToastDialog.Show(LocalizationManager.GetLocalizedValue("startup.warning"), () =>
            {
                // The licence text key ends in the licence number, so newLicense 3 reads
                // key.newLicence.text.3, and accepting sends that same number back.
                if ( UserProfile.userInfo.newLicense > 0 ) {
                    ToastDialog.Show (
                        LocalizationManager.GetLocalizedValue ("key.newLicence.title"),
                        LocalizationManager.GetLocalizedValue ("key.newLicence.text." + UserProfile.userInfo.newLicense),
                        LocalizationManager.GetLocalizedValue ("key.button.acquainted"),
                        () => Services.auth.AcceptLicence ( UserProfile.userInfo.newLicense)
                    );
                }
                else {
                    // This check passes false, so open windows do not hold it back, and it leaves
                    // lastTimeNewsRequested as it is.
                    CheckNews(false);
                }
            });
        }

        /// <summary>
        /// Throttled entry point: with an interval of 600 seconds and a last request at 100, a call
        /// at 650 does nothing, and one at 701 requests news and records 701.
        /// </summary>
        public void TriggerCheckNews()
        {
            if (Time.realtimeSinceStartup > lastTimeNewsRequested + UserProfile.config.newsCheckIntervalSeconds)
            {
                lastTimeNewsRequested = Time.realtimeSinceStartup;
                CheckNews(true);
            }
        }

        private void CheckNews(bool ensureWorldScreenOpen)
        {
            // The language goes to the server as its SystemLanguage enum name, along with the ids
            // already seen.
            Services.auth.GetNews(Enum.GetName(typeof(SystemLanguage), LocalizationManager.Language), seenNews.Value)
                .OnSuccess(article => ShowNews(article, ensureWorldScreenOpen)); //Just quit on fail
        }

        private void ShowNews(FNewsArticle article, bool ensureWorldScreenOpen)
        {
            if (string.IsNullOrEmpty(article.id))
            {
                return; //No news today
            }

            // A skipped article is not marked as seen, so a later request may return it again.
            if (ensureWorldScreenOpen && !CanShowSuddenDialog())
            {
                return; //Show next time
            }

            NewsDialog.Show(article.title, article.body, () => OnNewsRead(article));
        }

        /// <summary>
        /// Adds the read article to the seen list and drops ids that are no longer active; seen
        /// a,b, plus article c with active ids b and c gives b,c, and the empty piece after the
        /// trailing comma is skipped.
        /// </summary>
        private void OnNewsRead(FNewsArticle article)
        {
            string newSeenNews = string.Empty;
            string prevSeenNews = seenNews.Value + article.id + ",";
            foreach (var prevSeenNewsId in prevSeenNews.Split(','))
            { //Leave only still relevant news ids
                if (!string.IsNullOrEmpty(prevSeenNewsId)
                    && article.activeNewsIds.Contains(prevSeenNewsId))
                {
                    newSeenNews += prevSeenNewsId + ",";
                }
            }
            seenNews.Value = newSeenNews;
        }

        public bool CanShowSuddenDialog()
        {
            return !CameraMoving && !IsAnyAdditionalWindowOpened();
        }

        /// <summary>
        /// Counts as open when the world screen is not shown, when any panel under the global
        /// container is active, or when WorldContext reports one; panels from GetPanel live in that
        /// container unless they are given another parent.
        /// </summary>
        public bool IsAnyAdditionalWindowOpened()
        {
            if (!IsScreenShown(Prefabs.screen.world))
            {
                return true;
            }
            foreach (Transform panelTransform in globalPanelsContainer.transform)
            {
                if (panelTransform.gameObject.activeSelf)
                {
                    return true;
                }
            }
            return WorldContext.i.IsAnyAdditionalWindowOpened();
        }

        public bool IsScreenShown (GameObjectAsset sceneAsset)
        {
            GameObject screen;
            // An untracked screen counts as not shown; a ScreenBehavior decides for itself, and
            // otherwise the object's activeSelf decides.
            if ( _screens.TryGetValue ( sceneAsset.path, out screen ) )
            {
                ScreenBehavior behavior;
                if ( ( behavior = screen.GetComponent<ScreenBehavior> () ) != null )
                {
                    return behavior.IsActiveScreen ();
                }
                return screen.activeSelf;
            }
            return false;
        }

        public T GetPanel<T> (GameObjectAsset asset) where T : MonoBehaviour
        {
            return GetPanel<T> (asset, globalPanelsContainer);
        }

        /// <summary>
        /// Panels are cached by asset path and created inactive under the parent, so showing one is
        /// up to the caller. The parent matters only on first creation, and a cached panel is
        /// returned where it already is. Asking for a cached path with a different T throws on the
        /// cast.
        /// </summary>
        public T GetPanel<T> (GameObjectAsset asset, GameObject parent) where T : MonoBehaviour
        {
            MonoBehaviour panel;
            if ( _panels.TryGetValue ( asset.path, out panel ) )
            {
                return (T) panel;
            }

            var instance = Instantiate ( (GameObject) asset );
            instance.SetParent ( parent );
            instance.SetActive ( false );
            var component = instance.GetComponent<T> ();
            _panels[asset.path] = component;
            return component;
        }

        /// <summary>
        /// Clears the profile and world controller state at once, then signs out of the social
        /// account and, once that finishes, shows the login screen, passing onReady on. The shop
        /// config is invalidated without waiting for the sign-out.
        /// </summary>
        public void SignOut (System.Action onReady)
        {
            UserProfile.Reset ();
            WorldContext.i.AvaSmallPanel.gameObject.SetActive ( false );
            WorldContext.i.buildingController.ClearState ();
            WorldContext.i.chestController.ClearState ();
            WorldContext.i.creatureController.ClearState ();
            auth.SignOutSocial (() =>
            {
                Debug.Log ( "Signed out" );
                auth.ShowLoginScreenAfterLogout ( onReady );
            });

            // Reading ShopPanel creates the shop panel if it does not exist yet.
            ShopPanel.InvalidateShopConfig();
        }

        /// <summary>
        /// Each panel property goes through GetPanel, so the first read instantiates the panel,
        /// hidden, under the global container.
        /// </summary>
        public StorageControllerMain Storage {
            get { return GetPanel<StorageControllerMain> (Prefabs.ui.storagePanel); }
        }

        public CreaturesHealMain CreaturesHeal {
            get { return GetPanel<CreaturesHealMain> (Prefabs.ui.creaturesHeal); }
        }

        public EncounterPanelController Encounter {
            get { return GetPanel<EncounterPanelController>(Prefabs.ui.encounterPanel); }
        }

        public ShopController ShopPanel
        {
            get { return GetPanel<ShopController>(Prefabs.ui.shopPanel); }
        }

        public ItemsController ItemsPanel {
            get { return GetPanel<ItemsController> (Prefabs.ui.itemsPanel); }
        }

        public DebugPanel DebugPanel {
            get { return GetPanel<DebugPanel> (Prefabs.ui.debugPanel); }
        }

        public EggDetailsController EggDetails {
            get { return GetPanel<EggDetailsController> (Prefabs.ui.eggDetails); }
        }

        public ArtifactsPanel ArtifactsPanel {
            get { return GetPanel<ArtifactsPanel> (Prefabs.ui.artifacts); }
        }

        public SelectAllianceController SelectAlliancePanel
        {
            get { return GetPanel<SelectAllianceController>(Prefabs.ui.selectAlliancePanel); }
        }

        public CreatureAliasPanel CreatureAliasPanel
        {
            get { return GetPanel<CreatureAliasPanel>(Prefabs.ui.creatureAliasPanel); }
        }

        public JournalController JournalPanel
        {
            get { return GetPanel<JournalController>(Prefabs.ui.journalPanel); }
        }

        public BuddyPanel BuddyPanel
        {
            get { return GetPanel<BuddyPanel>(Prefabs.ui.buddyPanel); }
        }

        public ObeliskPanelController Obelisk
        {
            get { return GetPanel<ObeliskPanelController>(Prefabs.ui.quest.obeliskPanel); }
        }

        public QuestPanel QuestPanel
        {
            get { return GetPanel<QuestPanel>(Prefabs.ui.quest.infoPanel); }
        }

        public QuestResultController QuestResultController
        {
            get { return GetPanel<QuestResultController>(Prefabs.ui.quest.questResultScreen); }
        }

        public SettingsPanel SettingsPanel { get { return GetPanel<SettingsPanel>(Prefabs.ui.settingsPanel); } }

        /// <summary>
        /// Uses the first camera that is not front-facing, asks for the screen size as its
        /// resolution, and caches the texture; with no such camera it returns null and searches
        /// again on the next read.
        /// </summary>
        public WebCamTexture WebCamTexture
        {
            get
            {
                if (_webCamTexture != null)
                {
                    return _webCamTexture;
                }
                string rearCameraName = null;
                foreach ( var device in WebCamTexture.devices )
                {
                    if ( !device.isFrontFacing )
                    {
                        rearCameraName = device.name;
                        break;
                    }
                }
                if ( rearCameraName == null )
                {
                    return null;
                }
                _webCamTexture = new WebCamTexture ( rearCameraName, Screen.width, Screen.height );
                return _webCamTexture;
            }
        }

        /// <summary>
        /// Both lookups only read the dictionary and return null when the screen has not been
        /// created or has been removed.
        /// </summary>
        public LoadingScreen LoadingScreen
        {
            get
            {
                GameObject screen;
                _screens.TryGetValue (Prefabs.screen.loading.path, out screen);
                return screen != null ? screen.GetComponent<LoadingScreen>() : null;
            }
        } 
        
        public LoginController LoginController
        {
            get
            {
                GameObject screen;
                _screens.TryGetValue (Prefabs.screen.login.path, out screen);
                return screen != null ? screen.GetComponent<LoginController>() : null;
            }
        }
    }
}
