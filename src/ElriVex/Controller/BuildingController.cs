/*
 * Keeps the map's building objects matched to the tiles cached from the server. Tile updates go
 * into a cache, and UpdateBuildingsFromCache rebuilds the visible set from it. It keeps buildings
 * of the player's current dungeon that are within the vision radius, updates children that still
 * match, destroys the rest and creates the new ones. That rebuild also runs when the map origin is
 * set and when the player has moved over 50 meters since the last one, and it ends by reapplying
 * arena battle effects. Single-building, battle-state and spell-effect updates act only on
 * existing children.
 */
using System.Collections;
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Data;
using ElriVex.Main;
using ElriVex.UI;
using Gen;
using UnityEngine;
using UnityEngine.UI;
using GoShared;
using ElriVex.Component.Audio;
using Service;
using Util;
using Material = UnityEngine.Material;
using Object = UnityEngine.Object;


namespace ElriVex.Controller
{
    /// <summary>
    /// Keeps the map's buildings in sync with cached server tiles. Its direct children are the
    /// building objects, each carrying a BuildingData, and short-lived hit effects without one.
    /// </summary>
    public class BuildingController : MonoBehaviour
    {
        public GameObject stop;
        public GameObject library;
        public GameObject altar;
        public GameObject stadium;
        public GameObject roost;
        public GameObject obelisk;
        public GameObject elementalFire;
        public GameObject elementalWater;
        public GameObject elementalWind;
        public GameObject elementalEarth;
        public GameObject elementalDungeon;

        /// <summary>
        /// Set while a building is in pick mode. EnterPickMode refuses to start another until
        /// ExitPickMode clears it, and a rebuild that destroys this object leaves pick mode first.
        /// </summary>
        [HideInInspector] public GameObject currentPickModeBuilding;

        /// <summary>
        /// Tile states keyed by tile and dungeon id, created with a capacity of 64.
        /// </summary>
        public LRUCache<FTile, FTileState> BuildingsCache = new LRUCache<FTile, FTileState>(64);

        /// <summary>
        /// Ids of arenas and libraries that currently have a battle. Each battle-state update
        /// replaces the whole set, and every rebuild reapplies it.
        /// </summary>
        private HashSet<string> _arenaWithBattleCache = new HashSet<string>();

        /// <summary>
        /// Realtime in seconds of the last hit effect per building id, used for a 60-second
        /// cooldown.
        /// </summary>
        private readonly Dictionary<string, float> armageddonHitTimes = new Dictionary<string, float>();

        /// <summary>
        /// Where the last rebuild happened. It stays null until the first rebuild, so Update does
        /// nothing before then.
        /// </summary>
        private Coordinates _lastLocation;

        private void Start()
        {
            GameContext.i.locationManager.onOriginSet.AddListener(OnOriginSet);
        }

        /// <summary>
        /// Stores every tile from the update in the cache, then rebuilds the shown buildings from
        /// the whole cache, not just the changed tiles.
        /// </summary>
        public void OnBuildingsUpdate(FBuildingUpdate update)
        {
            foreach (var tileBuilding in update.tileBuildings)
            {
                BuildingsCache.Put(tileBuilding.Key, tileBuilding.Value);
            }

            UpdateBuildingsFromCache();
        }
        
        /// <summary>
        /// Empties only the cache. Shown objects stay until a rebuild, which ClearState triggers
        /// right after.
        /// </summary>
        public void ClearStateCache()
        {
            BuildingsCache.Clear();
        }

        public void ClearState()
        {
            ClearStateCache();
            UpdateBuildingsFromCache();
        }

        /// <summary>
        /// A new origin changes where coordinates land in map space, so every building is rebuilt
        /// and repositioned.
        /// </summary>
        private void OnOriginSet(Coordinates currentLocation)
        {
            UpdateBuildingsFromCache();
        }

        private void UpdateBuildingsFromCache()
        {
            // Collects buildings by id. A building found in several cached tiles ends up here
            // once, and the last tile seen wins.
            Dictionary<string, FBuilding> buildingDictionary = new Dictionary<string, FBuilding>();
            List<FTileState> buildingsByTiles =
                BuildingsCache.GetValues(tile => UserProfile.avaUpdate.dungeonId == tile.dungeonId);
            Coordinates currentLocation = GameContext.i.locationManager.currentLocation;
            foreach (FTileState state in buildingsByTiles)
            {
                foreach (FBuilding building in state.buildings)
                {
                    // Roosts are kept at any distance. Other buildings are kept only within the
                    // configured vision radius, measured from the building's ground-level point.
                    if (building.coords.toGroundLevel().DistanceToInMeters(currentLocation) <=
                        UserProfile.config.buildingsVisionRadius || building.type == BuildingType.ROOST)
                    {
                        buildingDictionary[building.id] = building;
                    }
                }
            }

            // A child whose id is still wanted gets the new state and position, and its id leaves
            // the dictionary so it is not created twice. Any other child is destroyed, including
            // hit effects that carry no BuildingData.
            foreach (Transform child in transform)
            {
                BuildingData buildingData = child.gameObject.GetComponent<BuildingData>();
                if (buildingData != null && buildingDictionary.TryGetValue(buildingData.building.id, out var buildingDto))
                {
                    buildingData.SetState(buildingDto);
                    buildingDictionary.Remove(buildingData.building.id);
                    UpdatePosition(child, buildingDto);
                }
                else
                {
                    // Before a building in pick mode is destroyed, pick mode ends and the panel
                    // hides, so neither the camera nor the panel keeps referring to it.
                    if (currentPickModeBuilding == child.gameObject)
                    {
                        ExitPickMode(child.gameObject);
                        WorldContext.i.ActivePointPanel.MakeHide();
                    }
                    Destroy(child.gameObject);
                }
            }

            // Whatever is left in the dictionary has no object yet.
            foreach (FBuilding building in buildingDictionary.Values)
            {
                GameObject buildingObject = Instantiate(GetPrefabByType(building.type));

                // Arena and library objects get their own material copies, so changes to one
                // building's materials do not show on every instance that shares the prefab
                // material.
                if (building.type == BuildingType.ARENA || building.type == BuildingType.LIBRARY)
                {
                    StadiumData stadiumData = buildingObject.GetComponent<StadiumData>();
                    var newMaterial = new Material(stadiumData.stadiumMaterial);
                    foreach (Renderer renderer in stadiumData.stadiumRenderers)
                    {
                        renderer.sharedMaterial = newMaterial;
                    }

                    if (stadiumData.rayHighRenderer != null && stadiumData.rayHighMaterial != null)
                    {
                        stadiumData.rayHighRenderer.sharedMaterial = new Material(stadiumData.rayHighMaterial);
                    }
                }

                // Random.Range with integers excludes the upper bound, so the yaw lies between
                // -180 and 179 degrees.
                buildingObject.transform.RotateAround(Vector3.zero, Vector3.up, Random.Range(-180, 180));
                UpdatePosition(buildingObject.transform, building);
                buildingObject.transform.parent = transform;
                buildingObject.name = $"{building.type}:{building.id}";
                buildingObject.GetComponent<BuildingData>().SetState(building);
            }

            // Stored as a new object, so later changes to the location manager's instance do not
            // move this reference point.
            _lastLocation = new Coordinates(currentLocation.latitude, currentLocation.longitude,
                currentLocation.altitude);
            // Rebuilt and new arenas may lack the battle effect, so it is reapplied from the
            // cached set.
            OnArenaBattleStateUpdateFromCache();
        }

        /// <summary>
        /// Uses only latitude and longitude, with altitude 0.
        /// </summary>
        private void UpdatePosition(Transform child, FBuilding building)
        {
            var coords = new Coordinates(building.coords.latitude, building.coords.longitude, 0);
            child.localPosition = coords.convertCoordinateToVector(0);
        }

        private void Update()
        {
            // Update if we moved at least 50m from last update position
            if (_lastLocation != null &&
                GameContext.i.locationManager.currentLocation != null &&
                _lastLocation.DistanceToInMeters(GameContext.i.locationManager.currentLocation) > 50)
            {
                UpdateBuildingsFromCache();
            }
        }

        /// <summary>
        /// Linear scan over children. Returns null when no building with this id is shown.
        /// </summary>
        public GameObject GetBuildingObject(string id)
        {
            foreach (Transform child in transform)
            {
                var buildingData = child.gameObject.GetComponent<BuildingData>();
                if (buildingData != null && id.Equals(buildingData.building.id)) return child.gameObject;
            }

            return null;
        }


        /// <summary>
        /// Stops, portals and dungeon stops share one prefab. An unknown type logs an error and
        /// returns null.
        /// </summary>
        private GameObject GetPrefabByType(BuildingType buildingType)
        {
            switch (buildingType)
            {
                case BuildingType.ROOST: return roost;
                case BuildingType.LIBRARY: return library;
                case BuildingType.ALTAR: return altar;
                case BuildingType.ARENA: return stadium;
                case BuildingType.OBELISK: return obelisk;
                case BuildingType.STOP:
                case BuildingType.PORTAL:
                case BuildingType.DUNGEON_STOP:
                    return stop;
                case BuildingType.ELEMENTAL_FIRE: return elementalFire;
                case BuildingType.ELEMENTAL_WATER: return elementalWater;
                case BuildingType.ELEMENTAL_WIND: return elementalWind;
                case BuildingType.ELEMENTAL_EARTH: return elementalEarth;
                case BuildingType.ELEMENTAL_DUNGEON: return elementalDungeon;
            }

            Debug.LogError("GetPrefabByType: unknown building type " + buildingType);
            return null;
        }

        /// <summary>
        /// Coroutine that does nothing while another building is in pick mode. Otherwise it marks
        /// the building, plays its zoom-in and sets up the panel's crystal rotation. It shows the
        /// panel only after the camera zoom has finished, passing ExitPickMode as the panel's exit
        /// callback.
        /// </summary>
        public IEnumerator EnterPickMode(GameObject building)
        {
            if (currentPickModeBuilding != null)
            {
                yield break;
            }

            currentPickModeBuilding = building;
            building.GetComponentInChildren<StopAnimController>().ZoomIn();
            WorldContext.i.ActivePointPanel.rotateCrystal.InitRotation(building);
            CameraControl cameraControl = Camera.main.GetComponent<CameraControl>();
            yield return cameraControl.ZoomingTo(building, new Vector3(0, 39, 30), 0.6f);
            WorldContext.i.ActivePointPanel.ShowPitstop(building, ExitPickMode);
        }

        /// <summary>
        /// Clears pick mode without checking that this was the picked building, then reverses the
        /// zoom.
        /// </summary>
        public void ExitPickMode(GameObject building)
        {
            currentPickModeBuilding = null;
            building.GetComponentInChildren<StopAnimController>().ZoomOut();
            Camera.main.GetComponent<CameraControl>().ExitZoom();
        }

        /// <summary>
        /// Replaces the building in its cached tile, removing by id and then adding, so later
        /// rebuilds use the new state. It also updates a matching shown object in place. If the
        /// tile is not cached, only the shown object changes, and a building that is not shown gets
        /// no object here.
        /// </summary>
        public void OnBuildingUpdate(FBuilding update)
        {
            FTileState tileState = BuildingsCache.Get(new FTile {tile = update.coords.toTile(), dungeonId = update.dungeonId});
            if (tileState != null)
            {
                tileState.buildings.RemoveAll(b => b.id == update.id);
                tileState.buildings.Add(update);
            }
            foreach (Transform child in transform)
            {
                var buildingData = child.gameObject.GetComponent<BuildingData>();
                if (buildingData != null && buildingData.building.id.Equals(update.id))
                {
                    buildingData.SetState(update);
                }
            }
        }

        public void OnArenaBattleStateUpdate(FArenaWithBattleUpdate update)
        {
            _arenaWithBattleCache = update.arenaWithBattle;
            OnArenaBattleStateUpdateFromCache();
        }

        /// <summary>
        /// Adds the battle effect to arenas and libraries whose id is in the set and removes it
        /// from the others.
        /// </summary>
        private void OnArenaBattleStateUpdateFromCache()
        {
            foreach (Transform child in transform)
            {
                var buildingData = child.gameObject.GetComponent<BuildingData>();
                if (buildingData != null && buildingData.building != null &&
                    (buildingData.building.type == BuildingType.ARENA ||
                    buildingData.building.type == BuildingType.LIBRARY))
                {
                    bool containsArenaWithBattle = _arenaWithBattleCache.Contains(buildingData.building.id);
                    GameObject capturableBattleEffectPrefab = (GameObject) Prefabs.particles.capturableBattleEffect;
                    // The effect is looked up by name, so a copy must carry exactly the prefab's
                    // name.
                    var existingEffect = child.Find(capturableBattleEffectPrefab.name);
                    if (containsArenaWithBattle && existingEffect == null)
                    {
                        GameObject newCapturableBattleEffect = Instantiate(capturableBattleEffectPrefab);
                        // Instantiate adds a clone suffix to the name. Renaming lets the Find
                        // above match this effect later, which keeps it from being added twice.
                        newCapturableBattleEffect.name = capturableBattleEffectPrefab.name;
                        newCapturableBattleEffect.SetParent(child.gameObject);
                    } else if (!containsArenaWithBattle && existingEffect != null)
                    {
                        Destroy(existingEffect.gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Plays a hit effect on arenas and libraries listed as hit, at most once per building
        /// every 60 seconds.
        /// </summary>
        public void OnSpellEffectsUpdate(FSpellEffectsUpdate spellEffectsUpdate)
        {
            foreach (Transform child in transform)
            {
                var buildingData = child.gameObject.GetComponent<BuildingData>();
                if (buildingData != null && buildingData.building != null &&
                    (buildingData.building.type == BuildingType.ARENA ||
                    buildingData.building.type == BuildingType.LIBRARY))
                {
                    bool isHit = spellEffectsUpdate.hitArenas.Contains(buildingData.building.id);
                    // Within 60 seconds of the last effect, the building is skipped whether it was
                    // hit or not. For example, a hit at 100 s blocks new effects until 160 s.
                    if (armageddonHitTimes.TryGetValue(buildingData.building.id, out float lastHitTime) &&
                        lastHitTime + 60 > Time.realtimeSinceStartup)
                    {
                        continue;
                    }

                    if (isHit)
                    {
                        armageddonHitTimes[buildingData.building.id] = Time.realtimeSinceStartup;
                        // The effect is parented to the controller at the building's world
                        // position and removed after 4 seconds. Because it has no BuildingData,
                        // any rebuild before then also destroys it.
                        var effect = Instantiate((GameObject) Prefabs.particles.armageddonHitEffect, transform, false);
                        effect.transform.position = child.transform.position;
                        effect.SetActive(true);
                        Destroy(effect, 4);
                    }
                }
            }
        }

        /// <summary>
        /// Compares distances in map space between converted coordinates. Returns null when no
        /// building is shown; otherwise the closest one under the starting bound wins.
        /// </summary>
        public BuildingData GetNearestBuilding(GeoCoords coords)
        {
            BuildingData minDistanceData = null;
            double minDistance = 99999999;
            var point = new Coordinates(coords.latitude, coords.longitude, 0).convertCoordinateToVector(0);
            foreach (Transform child in transform)
            {
                BuildingData buildingData = child.gameObject.GetComponent<BuildingData>();
                if (buildingData == null) continue;
                var dataBuildingCoords = buildingData.building.coords;
                var dataBuildingPoint = new Coordinates(dataBuildingCoords.latitude, dataBuildingCoords.longitude, 0).convertCoordinateToVector(0);
                float distance = Vector3.Distance(point, dataBuildingPoint);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    minDistanceData = buildingData;
                }
            }

            return minDistanceData;
        }
    }
}
