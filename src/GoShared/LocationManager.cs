/*
 * Keeps the device position and a GPS health state current for a Unity scene and reflects both in
 * the UI. StartService starts two repeating loops: one polls the Android activity for the GPS
 * access status, and the other runs updateLocationAndState followed by updateUi on every tick.
 * updateLocationAndState turns the access status and the latest reading from fineLocationService
 * into a GpsState. Along the way it rejects mock positions, applies grace periods for a lost
 * signal or poor accuracy, stores accepted positions, and either fires onLocationChanged or rolls
 * the position back. The fields currentLocation, previusLocation, _gpsState, lastGpsOkTime and
 * fakePositionStatusTill carry these decisions from one tick to the next.
 */
namespace GoShared
{
    using System;
    using System.Collections;

    using ElriVex.Command;

    using ElriVex.Component.Localization;

    using ElriVex;

    using JetBrains.Annotations;

    using ElriVex.Main;

    using ElriVex.UI;

    using Service.Location;

    using UnityEngine;
    using UnityEngine.UI;

    using Util;

    public class LocationManager : MonoBehaviour
    {
        #region Locations

        public static readonly Coordinates NewYork = new Coordinates(40.783435, -73.966249);

        public static readonly Coordinates NewYork2 = new Coordinates(40.70193632375534, -74.01628977185595);

        public static readonly Coordinates Rome = new Coordinates(41.910509366663945, 12.476284503936768);

        public static readonly Coordinates Venice = new Coordinates(45.433184, 12.336831);

        public static readonly Coordinates SanFrancisco = new Coordinates(37.80724101305343, -122.42086887359619);

        public static readonly Coordinates Berlin = new Coordinates(52.521123, 13.409396);

        public static readonly Coordinates Dubai = new Coordinates(25.197469, 55.274366);

        public static readonly Coordinates Kiev = new Coordinates(50.452521, 30.597710);

        #endregion

        #region constants

        /// <summary>
        /// Speeds in metres per second, the unit noted on gpsSimulationMotionSpeed;
        /// makeLocationProvider uses MOTION_SPEED_CAR as the simulation default.
        /// </summary>
        public static readonly float MOTION_SPEED_RACE_CAR = 50f;

        public static readonly float MOTION_SPEED_CAR = 20f;

        public static readonly float MOTION_SPEED_BIKE = 5f;

        public static readonly float MOTION_SPEED_WALK = 1.4f;

        public static readonly float MOTION_SPEED_SLOW_WALK = .8f;

        public static readonly float MOTION_SPEED_CONVERSION_MULTIPLIER = 1.23f;

        #endregion

        /// <summary>
        /// Null until the first accepted reading. StartService clears it so that the next reading
        /// goes through SetOrigin again.
        /// </summary>
        [CanBeNull]
        public Coordinates currentLocation;

        /// <summary>
        /// The origin snapped to a tile centre by SetOrigin, and null after ProceedWithoutOrigin.
        /// </summary>
        [CanBeNull]
        internal Coordinates startLocation;

        internal int baseZoom = 16;

        /// <summary>
        /// With isGpsSimulation false, updateLocationAndState reads positions from
        /// fineLocationService.
        /// </summary>
        internal LocationProviderConfig locationProviderConfig = makeLocationProvider();

        internal float updateEvery = .5f;

        internal float checkLocationAccessEvery = 3f;

        /// <summary>
        /// A copy of currentLocation taken at the start of each tick while access is OK, so it
        /// holds the previous tick's position. It is used for change detection, rollback and speed.
        /// </summary>
        internal Coordinates previusLocation;

        internal bool isOriginSet;

        private string gpsTrackFile;

        private int trackSimulatorPosition = 0;

        #region Gps State

        /// <summary>
        /// Starts as OK and changes only when a tick computes a different state; each change runs
        /// OnGpsStateChange.
        /// </summary>
        private GpsState _gpsState = GpsState.OK;

        /// <summary>
        /// The silent states are problems still inside their grace period, so they count as
        /// playable: world objects stay active and no GPS banner is shown.
        /// </summary>
        public static bool isPlayableGpsState(GpsState state)
        {
            return state == GpsState.OK
                   || state == GpsState.GPS_LOW_ACCURACY_SILENT
                   || state == GpsState.GPS_NO_SIGNAL_SILENT;
        }

        #endregion

        private static LocationProviderConfig makeLocationProvider()
        {
            return new LocationProviderConfig
                   {
                       isGpsSimulation = false,
                       GpsSimulationAccessStatus = GpsAccessStatus.OK,
                       gpsSimulationMotionSpeed = MOTION_SPEED_CAR,
                       gpsSimulationAccuracy = 1f,
                       gpsSimulationStartLocation = SanFrancisco,
                       gpsSimulationLocationChangePeriod = 2f
                   };
        }

        public GameObject banner;

        public Text bannerText;

        public GameObject bannerButton;

        /// <summary>
        /// Receives the raw coordinates, not the tile-centred startLocation.
        /// </summary>
        public GOLocationEvent onOriginSet;

        public GOLocationEvent onLocationChanged;

        public LocationServiceBehaviour fineLocationService;

        /// <summary>
        /// Null until the first CheckLocationAccess completes; updateLocationAndState treats null
        /// as OK.
        /// </summary>
        private GpsAccessStatus? _gpsAccessStatus;

        /// <summary>
        /// Gyro Euler angles from the previous tick, used to tell whether the device has rotated
        /// since then.
        /// </summary>
        private Vector3 previousGyroState;

        /// <summary>
        /// Clearing currentLocation first makes the next accepted reading become the origin. Access
        /// polling runs every checkLocationAccessEvery seconds and the update loop every
        /// updateEvery seconds.
        /// </summary>
        public void StartService()
        {
            this.currentLocation = null;
            SmartCoroutine.IntervalExecute(this, CheckLocationAccess, 0, this.checkLocationAccessEvery);
            SmartCoroutine.Start(this, this.LocationCheck(this.updateEvery));
        }

        private IEnumerator CheckLocationAccess()
        {
            // Enum.Parse throws if the native string matches no GpsAccessStatus name, ignoring
            // case.
            this._gpsAccessStatus = (GpsAccessStatus)Enum.Parse(
                    typeof(GpsAccessStatus),
                    Service.Native.AndroidNative.PlayerActivity.Call<string>("getGpsStatus"),
                    ignoreCase: true
                 );

            yield return null;
        }

        /// <summary>
        /// updateUi runs after the state update so the banner reflects the current tick. The wait
        /// is a WaitForSeconds, which follows Time.timeScale.
        /// </summary>
        private IEnumerator LocationCheck(float repeatTime)
        {
            while (true)
            {
                this.updateLocationAndState();
                this.updateUi();

                yield return new WaitForSeconds(repeatTime);
            }
        }

        private void updateLocationAndState()
        {
            GpsState newState;
            // Unlisted enum values throw here. DENIED, OFF and DISABLED skip all location work
            // below and go straight to the state comparison.
            switch (this._gpsAccessStatus)
            {
                case GpsAccessStatus.OK:
                case null:
                    newState = GpsState.OK;
                    break;
                case GpsAccessStatus.DENIED:
                    newState = GpsState.GPS_DENIED;
                    break;
                case GpsAccessStatus.OFF:
                case GpsAccessStatus.DISABLED:
                    newState = GpsState.GPS_DISABLED;
                    break;
                default:
                    throw new Exception("Invalid state: " + this._gpsAccessStatus);
            }

            if (newState == GpsState.OK)
            {
                if (this.currentLocation != null)
                {
                    // The first snapshot is allocated once; later ticks copy into it in place.
                    if (this.previusLocation == null)
                    {
                        this.previusLocation = new Coordinates(
                                this.currentLocation.latitude, this.currentLocation.longitude, this.currentLocation.altitude, true
                             );
                    }
                    else
                    {
                        this.previusLocation.copyLocation(this.currentLocation);
                    }
                }

                if (this.locationProviderConfig.isGpsSimulation)
                {
                }
                else
                {
                    LocationUpdate fineLocation = this.fineLocationService.GetFineLocation();
                    bool isGyroStateUnchanged = getGyroState().Equals(this.previousGyroState);
                    this.previousGyroState = getGyroState();

                    // fromMockProvider is read as bit flags. Bit 1 alone marks the position as
                    // fake, while bit 2 counts only if the gyro did not move. For example, a value
                    // of 2 on a still phone is fake, 2 on a rotating phone is accepted, and 3 is
                    // always fake.
                    bool isMockProviderInPass1 = (fineLocation.fromMockProvider & 1) == 1;
                    bool isMockProviderInPass2 = (fineLocation.fromMockProvider & 2) == 2;

                    bool withoutGps = isMockProviderInPass1 || (isMockProviderInPass2 && isGyroStateUnchanged);
                    // Hidden on every tick and shown again only for a permanent denial.
                    this.bannerButton.SetActive(false);
                    if ("PERMANENTLY_DENIED".Equals(fineLocation.status))
                    {
                        Log.Debug("fineLocation.status = permanently denined. Show button to open application settings");
                        this.bannerButton.SetActive(true);
                        newState = GpsState.GPS_DENIED;
                    }
                    else if (!"STARTED".Equals(fineLocation.status))
                    {
                        Log.Debug("fineLocation.status = {0}", fineLocation.status);
                        newState = GpsState.GPS_NO_SIGNAL;
                    }
                    else if (withoutGps || this.fakePositionStatusTill > Time.realtimeSinceStartup)
                    {
                        // Each detection pushes fakePositionStatusTill forward, so the state stays
                        // fake for the whole delay after the last detection. For example, with a
                        // delay of 10 and a detection at t=100, a clean reading at t=105 is still
                        // rejected and not stored.
                        if (withoutGps)
                        {
                            this.fakePositionStatusTill = Time.realtimeSinceStartup + UserProfile.config.delayToDisableGameBecauseOfLowGPSAccuracy;
                        }

                        newState = GpsState.GPS_FAKE_POSITION;
                    }
                    else
                    {
                        // This is the only branch that stores a new position; altitude is always
                        // 0.
                        this.setCurrentLocation(
                                new Coordinates(
                                        fineLocation.latitude,
                                         fineLocation.longitude,
                                         altitude: 0,
                                         horizontalAccuracy: fineLocation.accuracy,
                                         timestamp: fineLocation.time
                                      )
                             );
                    }
                }

                // temporal gps ok
                if (newState == GpsState.GPS_NO_SIGNAL && this.lastGpsOkTime + UserProfile.config.delayToDisableGameBecauseOfLowGPSAccuracy > Time.realtimeSinceStartup)
                {
                    // Within the delay after the last good-accuracy tick, a lost signal stays
                    // silent. For example, with lastGpsOkTime 50 and a delay of 10, t=55 gives
                    // GPS_NO_SIGNAL_SILENT and t=61 gives GPS_NO_SIGNAL. Because lastGpsOkTime
                    // starts at 0, the first delay seconds after startup are covered as well.
                    newState = GpsState.GPS_NO_SIGNAL_SILENT;
                }

                // temporal gps accuracy
                else if (newState == GpsState.OK && this.currentLocation != null)
                {
                    // A null accuracy counts as good. Accuracy worse than desiredGpsAccuracy is
                    // silent until the delay since lastGpsOkTime has passed; a good accuracy
                    // refreshes lastGpsOkTime instead.
                    if (this.currentLocation.horizontalAccuracy != null && this.currentLocation.horizontalAccuracy > UserProfile.config.desiredGpsAccuracy)
                    {
                        newState = this.lastGpsOkTime + UserProfile.config.delayToDisableGameBecauseOfLowGPSAccuracy < Time.realtimeSinceStartup
                                           ? GpsState.GPS_LOW_ACCURACY
                                           : GpsState.GPS_LOW_ACCURACY_SILENT;
                        Log.DebugMobile("Low GPS accuracy. currentLocation.horizontalAccuracy={0}", this.currentLocation.horizontalAccuracy);
                    }
                    else
                    {
                        this.lastGpsOkTime = Time.realtimeSinceStartup;
                    }
                }

                if (this.currentLocation == null)
                {
                    // This runs on every tick with OK access until the first position arrives.
                    this.ProceedWithoutOrigin();
                }
                else if (this.currentLocation != null && this.previusLocation != null)
                {
                    if (newState == GpsState.OK)
                    {
                        // On the first tick with a position, previusLocation is still null, so no
                        // change event fires; SetOrigin's onOriginSet covers that tick.
                        if (this.previusLocation.Equals(this.currentLocation) == false || !NumericEx.Equal(this.previusLocation.horizontalAccuracy, this.currentLocation.horizontalAccuracy) || this.previusLocation.timestampLastUpdate != this.currentLocation.timestampLastUpdate)
                        {
                            if (this.onLocationChanged != null)
                            {
                                this.onLocationChanged.Invoke(this.currentLocation);
                            }
                        }
                    }
                    else
                    {
                        // Every non-OK state, including the silent ones, restores the previous
                        // position and timestamp. horizontalAccuracy is not copied back, so the
                        // new accuracy remains.
                        Log.DebugMobile("currentLocation reset to previusLocation");
                        this.currentLocation.latitude = this.previusLocation.latitude;
                        this.currentLocation.longitude = this.previusLocation.longitude;
                        this.currentLocation.altitude = this.previusLocation.altitude;
                        this.currentLocation.timestampLastUpdate = this.previusLocation.timestampLastUpdate;
                    }
                }
            }

            // compare new state to previous
            if (this._gpsState != newState)
            {
                Log.DebugMobile("gpsState changed: {0}->{1}", this._gpsState, newState);
                // A tracking event fires only for transitions into or out of denied, disabled or
                // fake; other transitions are only logged.
                if (this._gpsState == GpsState.GPS_DENIED
                    || newState == GpsState.GPS_DENIED
                    || this._gpsState == GpsState.GPS_DISABLED
                    || newState == GpsState.GPS_DISABLED
                    || this._gpsState == GpsState.GPS_FAKE_POSITION
                    || newState == GpsState.GPS_FAKE_POSITION)
                {
                    new ClientTracking.GpsStateChange(newState, this._gpsState).Fire();
                }

                this._gpsState = newState;
                this.OnGpsStateChange(newState);
            }
        }

        public void OpenAndroidSettings()
        {
            Debug.Log("OpenAndroidSettings");
            // bannerButton, which is shown only for permanent denial, is the UI element tied to
            // this settings path.
            Service.Native.AndroidNative.PlayerActivity.Call("openApplicationPermissionSettings");
        }

        private void updateUi()
        {
            // report about various gps problems
            if (this._gpsState == GpsState.GPS_DENIED)
            {
                // The branches are in priority order, and the internet check is reached only in
                // playable states.
                this.ShowBannerWithText(true, LocalizationManager.GetLocalizedValue("key.error.gps.permission"));
            }
            else if (this._gpsState == GpsState.GPS_DISABLED)
            {
                this.ShowBannerWithText(true, LocalizationManager.GetLocalizedValue("key.error.gps.disabled"));
            }
            else if (this._gpsState == GpsState.GPS_NO_SIGNAL)
            {
                this.ShowBannerWithText(true, LocalizationManager.GetLocalizedValue("key.error.gps.signal.notFound"));
            }
            else if (this._gpsState == GpsState.GPS_FAKE_POSITION)
            {
                this.ShowBannerWithText(true, LocalizationManager.GetLocalizedValue("key.error.gps.fakePosition"));
            }
            else if (this._gpsState == GpsState.GPS_LOW_ACCURACY)
            {
                this.ShowBannerWithText(true, LocalizationManager.GetLocalizedValue("key.error.gps.signal.bad"));
            }
            else if (isPlayableGpsState(this._gpsState))
            {
                // report no internet aftern all big errors are handled
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    this.ShowBannerWithText(true, LocalizationManager.GetLocalizedValue("key.error.internet.notReachable"));
                }
                else
                {
                    this.ShowBannerWithText(false, string.Empty);
                }
            }
            else
            {
                // States outside this chain throw, which stops the loop's iterator.
                throw new Exception("Invalid state: " + this._gpsState);
            }

            // speed limit warning
            if (WorldContext.i != null && GameContext.i != null && GameContext.i.CanShowSuddenDialog() && this.previusLocation != null && this.currentLocation != null && this.currentLocation.timestampLastUpdate > this.previusLocation.timestampLastUpdate)
            {
                // highSpeedDuration adds up timestamp gaps while the speed stays above
                // maxSpeedToPlay and resets on any slower sample. For example, with samples 2
                // apart at speed 15, a maximum of 10 and a required duration of 5, the third
                // sample brings the total to 6 and shows the dialog if the cooldown has passed.
                double elapsedTimeInSeconds = this.currentLocation.timestampLastUpdate - this.previusLocation.timestampLastUpdate;

                double currentSpeed = this.calcSpeed();
                if (currentSpeed > UserProfile.config.maxSpeedToPlay)
                {
                    this.highSpeedDuration += elapsedTimeInSeconds;
                    if (this.highSpeedDuration >= UserProfile.config.highSpeedDurationRequiredForWarning && Time.realtimeSinceStartup - WorldContext.i.lastTimeSpeedWarningShown > UserProfile.config.delayForCheckMaxSpeedToPlay)
                    {
                        WorldContext.i.ShowTooHighSpeedDialog();
                    }
                }
                else
                {
                    this.highSpeedDuration = 0;
                }
            }
        }

        /// <summary>
        /// Divides the distance between the two positions, projected by
        /// convertCoordinateToVector2D, by their timestamp gap. It returns 0 when either position
        /// is missing or the timestamp has not advanced, which avoids dividing by zero.
        /// </summary>
        public double calcSpeed()
        {
            if (this.previusLocation != null && this.currentLocation != null && this.currentLocation.timestampLastUpdate > this.previusLocation.timestampLastUpdate)
            {
                double timeBetweenPoints = this.currentLocation.timestampLastUpdate - this.previusLocation.timestampLastUpdate;

                var prevPosition = this.previusLocation.convertCoordinateToVector2D();
                var currPosition = this.currentLocation.convertCoordinateToVector2D();
                double distanceBetweenPoints = (prevPosition - currPosition).magnitude;

                return distanceBetweenPoints / timeBetweenPoints;
            }

            return 0;
        }

        private int fakeMoveSpeed = -1;

        private float fakeMoveSpeed_t1 = 0;

        private Vector2 fakeMoveSpeed_pos1 = Vector2.zero;

        private Vector2 fakeMoveSpeed_pos2 = Vector2.one;

        private void Update()
        {
        }

        /// <summary>
        /// The zoom from GetZoomLevel snaps the origin to a tile centre, and that centre is passed
        /// to Coordinates.setStartLocation before listeners are notified.
        /// </summary>
        public void SetOrigin(Coordinates coords)
        {
            Log.Debug("SetOrigin called. coords={0}", coords);
            this.isOriginSet = true;

            int defaultZoom = GetZoomLevel(coords);
            this.startLocation = coords.tileCenter(defaultZoom);
            Coordinates.setStartLocation(this.startLocation);
            if (this.onOriginSet != null)
            {
                this.onOriginSet.Invoke(coords);
            }
        }

        /// <summary>
        /// Called on each tick while no position exists, so the avatar update request goes out on
        /// every call while UserProfile.avaUpdateTime is still 0.
        /// </summary>
        public void ProceedWithoutOrigin()
        {
            this.isOriginSet = false;
            this.startLocation = null;

            // try proceed without location
            WorldContext.i.UpdateLoadingScreen();

            // send Ava-update (for the first time)
            if (UserProfile.avaUpdateTime == 0)
            {
                Service.Services.player.GetAvaUpdate()
                    .OnSuccess(delegate (FAvaUpdate update) { update.Handle(); })
                    .OnFail(
                            delegate (FServiceError error) { FadeNotification.ShowError(error); }
                         );
            }
        }

        /// <summary>
        /// Takes the tile row at zoom 15 for these coordinates, passes it to Tile.calcZoom and adds
        /// one.
        /// </summary>
        public static int GetZoomLevel(Coordinates coords)
        {
            return Tile.calcZoom((int)coords.tileCoordinates(15).y) + 1;
        }

        /// <summary>
        /// Returns false when there is no position yet. The distance check is inclusive, so exactly
        /// activationRadius metres counts as farther.
        /// </summary>
        public bool isFartherThanActivationRadius(Coordinates coords)
        {
            if (this.currentLocation == null)
            {
                return false;
            }

            return this.currentLocation.DistanceToInMeters(coords) >= UserProfile.avaUpdate.activationRadius;
        }

        private void OnDestroy()
        {
            this.isOriginSet = false;
        }

        /// <summary>
        /// Does nothing if either reference is unassigned. The text is replaced even when the
        /// banner is being hidden.
        /// </summary>
        private void ShowBannerWithText(bool show, string text)
        {
            if (this.banner == null || this.bannerText == null)
            {
                return;
            }

            this.bannerText.text = text;
            this.banner.gameObject.SetActive(show);
        }

        /// <summary>
        /// The first position also becomes the origin. Every position is queued to the server log
        /// under "gps_track", formatted with the invariant culture and followed by the local time.
        /// </summary>
        public void setCurrentLocation(Coordinates coords)
        {
            if (this.currentLocation == null)
            {
                this.currentLocation = coords;
                this.SetOrigin(coords);
            }
            else
            {
                this.currentLocation = coords;
            }

            string LogTrackGps = string.Format(System.Globalization.CultureInfo.InvariantCulture, "new [] {{{0},{1},{2},{3},{4},{5}}}, // ", coords.latitude, coords.longitude, coords.altitude, coords.horizontalAccuracy, coords.timestampLastUpdate, Time.realtimeSinceStartup) + System.DateTime.Now;
            Log.QueueLogMessageToServer("gps_track", LogTrackGps);
        }

        public GpsState GetGpsState()
        {
            return this._gpsState;
        }

        /// <summary>
        /// Only acts while the map is visible: map3d shows once a position exists, and world
        /// objects and the radar button follow isPlayableGpsState.
        /// </summary>
        private void OnGpsStateChange(GpsState state)
        {
            if (WorldContext.i.IsMapVisible())
            {
                WorldContext.i.map3d.SetActive(this.currentLocation != null);
                WorldContext.i.worldObjects.SetActive(isPlayableGpsState(state));
                WorldContext.i.Radar.openDetailsButton.gameObject.SetActive(isPlayableGpsState(state));
            }
        }

        /// <summary>
        /// A failed read returns zero. If the read always fails, every tick sees an unchanged gyro,
        /// so mock bit 2 on its own marks the position as fake.
        /// </summary>
        private static Vector3 getGyroState()
        {
            try
            {
                return Input.gyro.attitude.eulerAngles;
            }
            catch
            {
                // ignored
            }
            return Vector3.zero;
        }

        public void InitializeService()
        {
            this.fineLocationService.Init();
        }

        /// <summary>
        /// A running total of timestamp gaps spent above maxSpeedToPlay.
        /// </summary>
        private double highSpeedDuration;

        /// <summary>
        /// The realtimeSinceStartup of the last tick with acceptable accuracy; the grace periods
        /// are measured from it.
        /// </summary>
        private float lastGpsOkTime;

        /// <summary>
        /// Until this realtime, positions are rejected as fake even if the mock flags are clear.
        /// </summary>
        private float fakePositionStatusTill;

        #region Inner

        /// <summary>
        /// Simulation settings whose defaults come from makeLocationProvider.
        /// </summary>
        public class LocationProviderConfig
        {
            public bool isGpsSimulation;

            public GpsAccessStatus GpsSimulationAccessStatus;

            public Coordinates gpsSimulationStartLocation;

            public float gpsSimulationMotionSpeed; // m/s

            public float gpsSimulationLocationChangePeriod; // in seconds

            public float gpsSimulationAccuracy;

            public double[][] gpsTrack;
        }

        #region Permission

        /// <summary>
        /// The names must match, ignoring case, the strings returned by getGpsStatus, because
        /// CheckLocationAccess parses them. OFF and DISABLED both map to GPS_DISABLED.
        /// </summary>
        public enum GpsAccessStatus
        {
            OK,

            DENIED, // permission isn't granted

            DISABLED,

            OFF
        }


        /// <summary>
        /// Each _SILENT value is the grace-period form of the matching non-silent value and is
        /// treated as playable.
        /// </summary>
        public enum GpsState
        {
            GPS_DENIED,

            GPS_DISABLED,

            GPS_NO_SIGNAL,

            GPS_LOW_ACCURACY,

            GPS_FAKE_POSITION, // fake longitude and latitude

            GPS_LOW_ACCURACY_SILENT,

            GPS_NO_SIGNAL_SILENT,

            OK
        }

        #endregion

        #endregion
    }
}
