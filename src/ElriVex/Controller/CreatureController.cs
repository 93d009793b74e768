/*
 * Keeps the wild creatures on the map in step with server updates, each drawn as a child object
 * that carries CreatureData. ServerUpdate stores the latest update as pending, removes children
 * whose id the update lacks, and refreshes the rest in place. It also updates the radar and the
 * seen list, but it spawns nothing. Update spawns the new creatures through ShowCreatures once a
 * visibility delay has passed, then clears the pending update. A change of map origin replays the
 * pending update, and removing a creature by id also strips it from the pending update so it is
 * not spawned afterwards.
 */
using System;
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Audio;
using ElriVex.Data;
using ElriVex.Main;
using ElriVex.UI;
using GoShared;
using UnityEngine;

namespace ElriVex.Controller {
    public class CreatureController: MonoBehaviour {
        public const float CreatureScale = 15.0f;

        public GameObject creatureCircleEffect;
        public GameObject monsterMapBirthEffect;
        public GameObject monsterMapExtintionEffect;
        public GameObject monsterMapTapEffect;

        // ----------------------------------------------------------------------
        // PRIVATE FIELDS
        // ----------------------------------------------------------------------

        private FCreatureUpdate     _pendingUpdate;
        /// <summary>
        /// Time of the latest ServerUpdate, stamped as liveFrom on both refreshed and newly created
        /// creatures.
        /// </summary>
        private float               _updateTime;
        /// <summary>
        /// Deadline for spawning the pending update; zero means no deadline is running.
        /// </summary>
        private float               _nextShowTime;
        // for debugging, count creatures
        private readonly HashSet<string>      creatureIds     = new HashSet<string>();


        // ----------------------------------------------------------------------
        // UNITY
        // ----------------------------------------------------------------------

        void Start() {
            GameContext.i.locationManager.onOriginSet.AddListener(OnOriginSet);
        }

        // ----------------------------------------------------------------------
        // PUBLIC METHODS
        // ----------------------------------------------------------------------

        public void ServerUpdate(FCreatureUpdate update) {
            _pendingUpdate = update;
            _updateTime = Time.realtimeSinceStartup;
            // Only the first update after a spawn starts the delay; later updates replace
            // _pendingUpdate but keep the deadline. For example, with a 2 s delay, updates at 10 s
            // and 11 s lead to the 11 s update being spawned once Update sees 12 s.
            if (Math.Abs(_nextShowTime) < 0.01)
                _nextShowTime = Time.realtimeSinceStartup + UserProfile.config.creaturesDelayVisibility;

            #region debug
            // creatureIds only grows, so the total counts every distinct creature received this
            // session, not the ones currently shown.
            if (!Application.isEditor) {
                Debug.Log("[T] Received " + update.wilds.Count + " wild creatures from the server");
                foreach (FWildCreature wild in update.wilds) {
                    if (!creatureIds.Contains(wild.id)) {
                        Debug.Log("[T] New creature " + wild.name + ": id=" + wild.id + ", coords=" + wild.coords.ToUserString() + ", incenseUserId=" + wild.incenseUserId + ", buildingId=" + wild.relatedBuildingId + ", isFirstCreature=" + wild.isFirstCreature + ", ttl=" + wild.ttl);
                        creatureIds.Add(wild.id);
                    }
                }
                Debug.Log("[T] Total creatures: " + creatureIds.Count);
            }
            #endregion


            List<string> removedCreatures = new List<string>();

            // Each child is matched by creature id against update.wilds. A child with no match is
            // removed along with its building pointer and radar entry, and every child is expected
            // to carry CreatureData.
            foreach (Transform child in transform) {
                FWildCreature wild = null;

                CreatureData data = child.gameObject.GetComponent<CreatureData>();
                if (data != null) {
                    string id = data.Creature.id;
                    wild = update.wilds.Find(it => it.id == id);
                }

                if (wild == null) { // remove creature
                    RemoveCreature(child.gameObject);
                    if (data != null) {
                        BuildingData.RemoveCreaturePointer(data.Creature.id);
                        removedCreatures.Add(data.Creature.id);
                    } else {
                        throw new Exception("null creature data");
                    }
                } else { // update creature data
                    Vector3 calculatedPosition = new Coordinates(wild.coords.latitude, wild.coords.longitude).convertCoordinateToVector();
                    // Only a drift of more than 100 units moves an existing creature, so small
                    // coordinate changes leave it where it stands.
                    if (Vector3.Distance(calculatedPosition, child.position) > 100.0f) {
                        child.position = calculatedPosition;
                    }
                    data.Creature = wild;
                    data.liveFrom = _updateTime;
                }
            }

            if (removedCreatures.Count > 0) {
                WorldContext.i.Radar.RemoveCreatureFromRadar(removedCreatures);
            }

            // Updates the radar.
            if (update.inRadar != null) {
                WorldContext.i.Radar.UpdateCreaturesOnRadar(update.inRadar);
            }

            // Sets the creatures as seen.
            Cache.Creadex.MarkAsSeen(update.wilds);
        }

        private void OnOriginSet(Coordinates currentLocation) {
            if(_pendingUpdate != null) {
                // Replays the stored update so the children are checked again after the origin
                // changes; a show deadline that is already running is left as it was.
                ServerUpdate(_pendingUpdate);
            }
        }

        public void ClearState() {
            gameObject.ClearChildren();
        }


        // ----------------------------------------------------------------------
        // UNITY
        // ----------------------------------------------------------------------

        void Update() {
            // Spawning happens only here, once per deadline; resetting _nextShowTime to zero lets
            // the next ServerUpdate start a new delay.
            if (_pendingUpdate != null && _nextShowTime <= Time.realtimeSinceStartup) {
                ShowCreatures(_pendingUpdate);
                _pendingUpdate = null;
                _nextShowTime = 0;
            }
        }

        // ----------------------------------------------------------------------
        // PRIVATE METHODS
        // ----------------------------------------------------------------------

        private void ShowCreatures(FCreatureUpdate update) {
            // Shared by every onCreate closure in this batch, so at most one vibration and one
            // sound play per update. While a loading screen exists the flag stays false, so a
            // model that loads later can still notify.
            bool notified = false;
            foreach (FWildCreature wild in update.wilds) {
                // Creatures with a negative ttl are never spawned, although ServerUpdate keeps
                // such a creature if it is already on the map.
                if (wild.ttl < .0f)
                    continue;

                // If the creature has been already created, skip it.
                bool exists = false;
                foreach (Transform child in transform) {
                    CreatureData data = child.gameObject.GetComponent<CreatureData>();
                    if (data != null && data.Creature.id == wild.id) {
                        exists = true;
                        break;
                    }
                }
                if (exists) {
                    continue;
                }

                // Create the creature.

                System.Action onCreate = () => {
                    if (notified || GameContext.i.LoadingScreen != null) {
                        return;
                    }
                    notified = true;

                    if (GameContext.i.audioController.IsVibration) {
                        Handheld.Vibrate();
                    }

                    SoundManager.PlaySound(SoundResources.monster_appeared_near);
                };

                CreateBaseWildGameObject(wild, onCreate);
            }
        }


        private void CreateBaseWildGameObject(FWildCreature wild, System.Action onCreate) {
            Coordinates creatureCoords = new Coordinates(wild.coords.latitude, wild.coords.longitude);

            // Creatures at or beyond twice buildingsVisionRadius are not built. With a 100 m
            // radius, anything 200 m or more away is skipped and tried again the next time an
            // update is shown.
            if (creatureCoords.DistanceToInMeters(GameContext.i.locationManager.currentLocation) >= 2 * UserProfile.config.buildingsVisionRadius) {
                return;
            }
                
            CreatureWrapper creatureContainer = Main.Prefabs.creatures.InstantiateCreature(wild.name, gameObject, (model, loaded) => {
                // When loaded is false, the effects and the notification are skipped, but collider
                // scaling still applies.
                if (loaded) {
                    Instantiate(creatureCircleEffect, model.transform);
                    GameObject birthEffect = Instantiate(monsterMapBirthEffect, model.transform);
                    // The birth effect is removed after 2 seconds, while the circle effect stays
                    // with the model.
                    Destroy(birthEffect, 2);
                    onCreate();
                }
                model.ScaleColliders(wild.scaleCollider);
            });


            // Adapt the creature holder for the minimap.
            Component.Marker.CreatureHolderMarker holder = creatureContainer.transform.GetComponentInChildren<Component.Marker.CreatureHolderMarker>();
            if (holder != null) {
                holder.AdaptForMap();
            }

            creatureContainer.transform.gameObject.AddMapRigidBody();
            // This CreatureData is what ServerUpdate, RemoveCreature and HideFirstCreatures look
            // for on each child.
            CreatureData data = creatureContainer.transform.gameObject.AddComponent<CreatureData>();
            data.Creature = wild;
            data.liveFrom = _updateTime;
            data.TapEffect = monsterMapTapEffect;

            // compute real position
            creatureContainer.transform.RotateAround(
                Vector3.zero,
                Vector3.up,
                UnityEngine.Random.Range(-180, 180)
            );
            // Set after RotateAround, so only the random yaw from that rotation remains and the
            // position comes from the coordinates.
            creatureContainer.transform.localPosition = creatureCoords.convertCoordinateToVector();
            creatureContainer.transform.localScale *= CreatureScale;
            creatureContainer.transform.parent = transform;

            // add incense effect
            if (wild.incenseUserId != null) {
                // A creature with an incense user gets a particle effect at 0.4 scale, half a unit
                // above the container's origin.
                GameObject incenseEffect = (GameObject)Instantiate(
                                               Main.Prefabs.particles.incenseEffect,
                                               creatureContainer.transform
                                           );
                incenseEffect.SetActive(true);
                incenseEffect.transform.localPosition = new Vector3(0, 0.5f, 0);
                incenseEffect.transform.localScale = Vector3.one * 0.4f;
            }
        }

        /// <summary>
        /// Removes only the first child with this id. Pruning _pendingUpdate keeps Update from
        /// spawning the creature again from an out-of-date list.
        /// </summary>
        public void RemoveCreature(string creatureId) {
            foreach (Transform child in transform) {
                CreatureData data = child.gameObject.GetComponent<CreatureData>();
                if (data != null && data.Creature.id == creatureId) {
                    if (_pendingUpdate != null) {
                        _pendingUpdate.wilds.RemoveAll(creature => creature.id == creatureId);
                    }
                    RemoveCreature(child.gameObject);
                    BuildingData.RemoveCreaturePointer(creatureId);
                    WorldContext.i.Radar.RemoveCreatureFromRadar(data.Creature.id, data.Creature.name);
                    return;
                }
            }
        }

        private void RemoveCreature(GameObject creatureGameObject) {
            Instantiate(monsterMapExtintionEffect, creatureGameObject.transform);
            // The 0.4 s delay lets the extinction effect parented to the creature play briefly
            // before both are destroyed.
            Destroy(creatureGameObject, 0.4f);
        }

        /// <summary>
        /// Destroys first-creature children at once, with no extinction effect and without touching
        /// building pointers, the radar or the pending update.
        /// </summary>
        public void HideFirstCreatures() {
            foreach (Transform child in transform) {
                CreatureData data = child.gameObject.GetComponent<CreatureData>();
                if (data != null && data.Creature.isFirstCreature) {
                    Destroy(child.gameObject);
                }
            }
        }
    }
}
