/*
 * Keeps the map up to date. Location-origin and location-change events, plus a repeating timer,
 * call LoadDataImpl, which throttles requests and sends the map service the current location with
 * timestamps of still-valid cached tiles. Request and response times, in realtime seconds, track
 * whether a request is in flight and enforce cooldowns. The same timer flushes queued client log
 * records to the server. Update shows a close-application dialog on Escape when no other window is
 * open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.UI;
using GoShared;
using UnityEngine;
using Util;

namespace ElriVex.Controller {
    public class GameController : MonoBehaviour {
        /// <summary>
        /// Ten minutes (600000 ms); older tiles are left out of the cache sent with a request.
        /// </summary>
        private const int TileStateTtlMs = 10 * 60 * 1000;
        /// <summary>
        /// Meters; moving farther than this from the start location resets the origin instead of
        /// loading.
        /// </summary>
        private const double MaxDistanceFromWorldCenter = 20000;

        private float _lastRequestTime;
        private float _lastResponseTime;

        /// <summary>
        /// Starts at 0,0,0 and is overwritten each time a request is sent.
        /// </summary>
        private readonly Coordinates _lastCoords = new Coordinates(0, 0, 0);

        protected void Start() {
            GameContext.i.locationManager.onOriginSet.AddListener(LoadData);
            GameContext.i.locationManager.onLocationChanged.AddListener(LoadData);
            // The timer path calls LoadDataImpl with skipSmallDistanceChange false, so it ignores
            // the minimal distance.
            SmartCoroutine.IntervalExecuteGlobal(RequestUpdate, 0f, UserProfile.config.updateRequestPeriodSeconds);
        }

        protected void Update() {
            if (Input.GetKeyUp(KeyCode.Escape) && !ModalDialog.IsOpen && !GameContext.i.IsAnyAdditionalWindowOpened()) {
                BackButtonBehaviour.Suppress();
                CloseApplicationDialog.Show();
            }
        }

        public static void QuitApplication() {
            // Quits only on Android; on any other platform the call does nothing.
            if (Application.platform == RuntimePlatform.Android) {
                Application.Quit();
            }
        }

        private IEnumerator RequestUpdate() {
            // Does nothing until a WorldContext exists, which LoadDataImpl relies on.
            if (Main.WorldContext.i != null) {
                LoadDataImpl(GameContext.i.locationManager.currentLocation, false);
                SendClientLogQueue ();
            }
            yield return null;
        }

        private void SendClientLogQueue() {
            if (Log.sendLogQueue.Count > 0) {
                // The queue is copied and cleared before sending, so records logged during the
                // request stay queued separately; on failure the sent batch is appended back.
                var beingSent = new List<FClientLogRecord>();
                beingSent.AddRange(Log.sendLogQueue);
                Log.sendLogQueue.Clear();

                Service.Services.clientEvent.ClientLogRecords(beingSent)
                    .OnSuccess(update => { return; })
                    .OnFail(error => {
                        Log.sendLogQueue.AddRange (beingSent);
                        return;
                    });
            }
        }

        private void LoadData(Coordinates location) {
            // Too far from the start: the origin is moved to this location and no update is
            // requested from here.
            if (GameContext.i.locationManager.isOriginSet &&
                GameContext.i.locationManager.startLocation.DistanceToInMeters(location) > MaxDistanceFromWorldCenter) {
                GameContext.i.locationManager.SetOrigin(location);
                return;
            }

            LoadDataImpl(location);
        }

        private void LoadDataImpl(Coordinates location, bool skipSmallDistanceChange = true) {
            // Skips while a request is in flight, during cooldown, before the first location fix,
            // or without GPS.
            if (UpdateInProgress() || UpdateInCooldown() || !IsLocationUpdated() || !Main.WorldContext.i.IsGpsAvailable()) {
                return;
            }

            if (skipSmallDistanceChange && DistanceTooSmall(location)) {
                return;
            }

            // A fix with a larger horizontal accuracy value than the last one sent is ignored
            // until the configured period since the last response has passed.
            if (IsAccuracyWorse(location) && IsLastUpdateWithinPeriod(UserProfile.config.updateRequestIgnoreWorseAccuracyCooldownSeconds)) {
                return;
            }

            var tilesCache = new Dictionary<FTile, long>();
            // Only tiles in the user's current dungeon that are younger than the TTL and have no
            // pitstop on cooldown are reported as cached.
            foreach (var kv in Main.WorldContext.i.buildingController.BuildingsCache.Nodes()) {
                if (UserProfile.avaUpdate.dungeonId != kv.key.dungeonId) {
                    continue;
                }
                if (UserProfile.config.CurrentServerTime() - kv.value.time >= TileStateTtlMs) {
                    continue;
                }
                
                if (kv.value.buildings.Find(b => b.pitstop != null && b.pitstop.cooldown) != null) {
                    continue;
                }

                tilesCache[kv.key] = kv.value.time;
            }

            // Set before sending; UpdateInProgress stays true until either callback records a
            // response time.
            _lastRequestTime = Time.realtimeSinceStartup;
            
            Service.Services.map.GetUpdate(new FUpdateRequest {
                    clientRequest = new FClientRequest {
                        coordsWithAccuracy = GeoCoordsWithAccuracy.of(location)
                    }, clientPlatform = GetClientPlatform(), 
                    blackScreen = EnergySaver.i.IsOn(),
                    tilesCache = tilesCache
                })
                .OnSuccess(update => {
                    _lastResponseTime = Time.realtimeSinceStartup;
                    update.OnServerUpdate();
                    if (GameContext.i.LoadingScreen != null) GameContext.i.LoadingScreen.UpdateReceived();
                    Main.WorldContext.i.UpdateReceived = true;
                })
                .OnFail(error => {
                    // An unknown user is signed out; any failure still records the response time
                    // so requests can resume.
                    if (error.cause == "USER_NOT_FOUND") {
                        GameContext.i.SignOut(() => { });
                    }
                    _lastResponseTime = Time.realtimeSinceStartup;
                });

            // Recorded when the request is sent, not when it returns, so distance and accuracy
            // checks compare with the last attempt.
            _lastCoords.copyLocation(location);
        }

        private bool IsLocationUpdated() {
            return GameContext.i.locationManager.currentLocation != null && GameContext.i.locationManager.currentLocation.timestampLastUpdate > 0;
        }

        private bool UpdateInProgress() {
            // E.g. request at 100 s and last response at 95 s means a request is in flight.
            return _lastRequestTime > 0 && _lastResponseTime < _lastRequestTime;
        }

        private bool UpdateInCooldown() {
            // Cooldown runs from the later of request and response; with a 5 s cooldown, request
            // at 100 and response at 102, requests resume at 107.
            return _lastRequestTime > 0 && Time.realtimeSinceStartup - Math.Max(_lastRequestTime, _lastResponseTime) < UserProfile.config.updateRequestCooldownSeconds;
        }

        private bool IsLastUpdateWithinPeriod(float period) {
            return _lastResponseTime > 0 && Time.realtimeSinceStartup - _lastResponseTime < period;
        }

        private bool DistanceTooSmall(Coordinates location) {
            return _lastCoords.DistanceFromPoint(location) < UserProfile.config.updateRequestMinimalDistance;
        }

        private bool IsAccuracyWorse(Coordinates location) {
            // A larger value means a worse fix; if either side has no accuracy it never counts as
            // worse.
            return _lastCoords.horizontalAccuracy != null && location.horizontalAccuracy != null &&
                   _lastCoords.horizontalAccuracy < location.horizontalAccuracy;
        }

        private static Gen.ClientPlatform GetClientPlatform() {
            // Editors on all three desktop systems report UNITY; unlisted platforms report
            // UNKNOWN.
            switch (Application.platform) {
                case RuntimePlatform.IPhonePlayer:
                    return Gen.ClientPlatform.IOS;
                case RuntimePlatform.Android:
                    return Gen.ClientPlatform.ANDROID;
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.LinuxEditor:
                    return Gen.ClientPlatform.UNITY;
                default:
                    return Gen.ClientPlatform.UNKNOWN;
            }
        }
    }
}
