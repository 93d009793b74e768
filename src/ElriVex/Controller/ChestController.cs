/*
 * Shows chests from server updates after a delay and handles opening a chest. ServerUpdate stores
 * the update as pending and starts the display timer if none is running. It then removes chest
 * objects the update no longer lists, except the one being opened, and refreshes the rest while
 * flagging their entries as shown. Update waits for the timer, then ShowChests creates every
 * unflagged chest and clears the pending update and the timer. An origin change repositions shown
 * chests and reapplies the pending update.
 */
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Audio;
using ElriVex.Data;
using ElriVex.Main;
using Service;
using ElriVex.UI;
using GoShared;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Controller
{
    public class ChestController : MonoBehaviour
    {
        public GameObject chestPrefab;
        /// <summary>
        /// The chest whose opening the server accepted. It is kept even when an update no longer
        /// lists it.
        /// </summary>
        private GameObject currentPickModeChest;
        /// <summary>
        /// Latest update not yet displayed. A newer update replaces it.
        /// </summary>
        private FChestUpdate _pendingUpdate;
        public GameObject appearEffect;
        /// <summary>
        /// Realtime at which pending chests may appear. Zero means no timer is running, so updates
        /// arriving during the wait do not push it back.
        /// </summary>
        private float _chestsShowTime = 0;

        /// <summary>
        /// Ids seen so far, used only for the logging below outside the editor.
        /// </summary>
        private readonly HashSet<string> _chestIds = new HashSet<string>();

        void Start()
        {
            GameContext.i.locationManager.onOriginSet.AddListener(OnOriginSet);
        }

        public void ServerUpdate(FChestUpdate update)
        {
            _pendingUpdate = update;

            if (_chestsShowTime == 0)
            {
                _chestsShowTime = Time.realtimeSinceStartup + UserProfile.config.creaturesDelayVisibility;
            }

            if (!Application.isEditor)
            {
                Debug.Log($"[T] Received {update.chests.Count} chests from the server");
                foreach (var updateChest in update.chests)
                {
                    if (!_chestIds.Contains(updateChest.id))
                    {
                        Debug.Log($"[T] New chest: id={updateChest.id}, coords={updateChest.coords.ToUserString()}");
                        _chestIds.Add(updateChest.id);
                    }
                }
                Debug.Log($"[T] Total chests: {_chestIds.Count}");
            }

            foreach (Transform child in transform)
            {
                var id = child.gameObject.GetComponent<ChestData>().chest.id;
                var chest = update.chests.Find(it => it.id == id);
                if (chest == null)
                {
                    if (child.gameObject == currentPickModeChest)
                    {
                        // Activate on opening 
                        continue;
                    }

                    Destroy(child.gameObject);
                    continue;
                }

                child.gameObject.GetComponent<ChestData>().chest = chest;
                UpdatePosition(child.gameObject, chest);
                // Marks the entry as already shown so ShowChests does not create a duplicate
                // object.
                chest.skip = true;
            }
        }

        /// <summary>
        /// A new origin shifts map space, so the shown chests are repositioned and the pending
        /// update is reapplied.
        /// </summary>
        void OnOriginSet(Coordinates currentLocation)
        {
            foreach (Transform child in transform)
            {
                UpdatePosition(child.gameObject, child.gameObject.GetComponent<ChestData>().chest);
            }
            if (_pendingUpdate != null)
            {
                ServerUpdate(_pendingUpdate);
            }
        }

        public void ClearState()
        {
            gameObject.ClearChildren();
        }

        void Update()
        {
            if (_pendingUpdate == null || _chestsShowTime > Time.realtimeSinceStartup)
            {
                return;
            }

            ShowChests(_pendingUpdate);
            _pendingUpdate = null;
            _chestsShowTime = 0;
        }

        private void ShowChests(FChestUpdate update)
        {
            bool hasNewChest = false;
            foreach (var chest in update.chests)
            {
                if (chest.skip) continue; // Already created

                hasNewChest = true;
                GameObject chestObject = Instantiate(chestPrefab);
                chestObject.transform.RotateAround(Vector3.zero, Vector3.up, Random.Range(-180, 180));
                UpdatePosition(chestObject, chest);
                chestObject.transform.parent = transform;
                chestObject.AddMapRigidBody();
                chestObject.name = "chest:" + chest.id;
                chestObject.GetComponent<ChestData>().chest = chest;
                var effect = Instantiate(appearEffect, chestObject.transform);
                Destroy(effect, 2.0f);
                SoundManager.PlaySound(SoundResources.monster_appeared_near);
            }

            // Vibrates once per batch, however many chests are new, and only when vibration is
            // enabled.
            if (hasNewChest && GameContext.i.audioController.IsVibration)
            {
                Handheld.Vibrate();
            }
        }

        private void UpdatePosition(GameObject go, FChest chest)
        {
            var coords = new Coordinates(chest.coords.latitude, chest.coords.longitude, 0);
            go.transform.localPosition = coords.convertCoordinateToVector(0);
        }

        /// <summary>
        /// Does nothing while another chest is being opened. Otherwise it asks the server to start
        /// opening. On success the caller's callback runs and the chest is recorded; on failure
        /// pick mode ends and the error is shown.
        /// </summary>
        public void EnterPickMode(GameObject chest, System.Action onStarted)
        {
            if (currentPickModeChest != null)
            {
                return;
            }

            Services.map.StartOpeningChest(chest.GetComponent<ChestData>().chest).OnSuccess(_ =>
            {
                onStarted();
                currentPickModeChest = chest;
            }).OnFail(error =>
            {
                ExitPickMode();
                FadeNotification.ShowError(error);
            });
        }

        public void ExitPickMode()
        {
            currentPickModeChest = null;
            Camera.main.GetComponent<CameraControl>().ExitZoom();
        }
    }
}
