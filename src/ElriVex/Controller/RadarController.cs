/*
 * Runs the creature radar: a small icon for one nearby creature and a slide-up panel that lists up
 * to nine creatures, nearest first. UpdateCreaturesOnRadar replaces the creature list and picks
 * the icon, preferring the creature pointer over the nearest creature. The remove methods shrink
 * the same list and rebuild the panel. Tapping an entry puts a pointer on the building nearest
 * that creature, moves the camera there with input blocked, and closes the panel;
 * RadarItemController holds one entry and forwards its tap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Audio;
using ElriVex.Data;
using ElriVex.Main;
using ElriVex.UI;
using GoShared;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Gen;
using Util;

namespace ElriVex.Controller
{
    public class RadarController : DialogBehaviour
    {
        private const float SmoothTime = 0.25f;
        
        public RectTransform detailedPannelBg;
        public RectTransform detailedPannelContent;

        public RadarItemController itemTemplate;
        public GameObject gridPanel;
        
        public RawImage radarIcon;
        public GameObject descriptionForEmpty;

        public Button openDetailsButton;
        

        private List<FWildCreature> _creatures = new List<FWildCreature>();
        /// <summary>
        /// Type of the creature shown in the icon, or null when no icon is shown; removing any
        /// creature of this type clears the icon.
        /// </summary>
        private CreatureType? _selectedCreatureType;
        /// <summary>
        /// The running slide-down started by CloseDetailedPannelClick, kept so a reopen can stop
        /// it.
        /// </summary>
        private Coroutine _slideDown;

        public void UpdateCreaturesOnRadar(List<FWildCreature> creatures)
        {
            Log.DebugMobile("[T] UpdateCreaturesOnRadar(), creatures: " + creatures.Count);
            if (!gameObject.activeSelf)
            {
                Show();
            }

            _creatures = creatures;

            // The icon is cleared first, so it stays hidden if neither a pointer creature nor any
            // other creature is found.
            UpdateRadarIcon(null); //first set blank icon
            FWildCreature creaturePointer = BuildingData.GetCreaturePointerCreature();
            bool pointerFound = creaturePointer != null;

            if (creaturePointer != null)
            {
                pointerFound = UpdateRadarIconFromCreaturePointer(creatures, creaturePointer);
            }

            if (!pointerFound)
            {
                var otherCreatures = _creatures.Count > 0;
                if (otherCreatures)
                {
                    int minDist = int.MaxValue;
                    FWildCreature closestCreature = null;
                    Vector3 userPos = GameContext.i.locationManager.currentLocation.convertCoordinateToVector();
                    foreach (FWildCreature creature in _creatures)
                    {
                        Vector3 crPos = new Coordinates(creature.coords.latitude, creature.coords.longitude, 0)
                            .convertCoordinateToVector();
                        // Squared distance times 100, truncated to int. Squared distances below
                        // 0.01 all become 0, and on a tie the earlier creature in the list stays
                        // chosen.
                        int dist = (int)((crPos - userPos).sqrMagnitude * 100);
                        if (dist < minDist)
                        {
                            minDist = dist;
                            closestCreature = creature;
                        }
                    }

                    UpdateRadarIcon(closestCreature);
                }
            }

            if (detailedPannelBg.gameObject.activeSelf)
            {
                UpdateView();
            }
        }

        private bool UpdateRadarIconFromCreaturePointer(List<FWildCreature> creatures, FWildCreature creaturePointerCreature)
        {
            // If the pointer's creature is no longer in the list, the pointer is removed and false
            // sends the caller on to pick the nearest creature.
            FWildCreature creature = creatures.Find(c => c.id == creaturePointerCreature.id);
            if (creature == null)
            {
                BuildingData.RemoveCreaturePointer(creaturePointerCreature.id);
                return false;
            }
            return UpdateRadarIcon(BuildingData.GetCreaturePointerCreature());
        }

         public bool UpdateRadarIcon(FWildCreature creature)
        {
            if (creature != null)
            {
                _selectedCreatureType = (CreatureType?) creature.name;
                // A creature caught at least once shows its icon; any other shows its silhouette.
                radarIcon.texture = creature.entry != null && creature.entry.caughtQuantity > 0
                    ? Prefabs.creatures.GetIconByName(creature.name)
                    : Prefabs.creatures.GetSilhouetteByName(creature.name);
            }
            else
            {
                _selectedCreatureType = null;
            }
            radarIcon.gameObject.SetActive(creature != null);
            // Returns whether an icon is now shown.
            return creature != null;
        }

        public void RemoveCreatureFromRadar(List<string> creatureId)
        {
            // Removes every creature whose id is in the list, then rebuilds the panel, which
            // clears the icon if no creature is left.
            _creatures.RemoveAll(cr => creatureId.Contains(cr.id));
            Log.DebugMobile("[T] RemoveCreatureFromRadar()-1, creatures left: " + _creatures.Count);
            UpdateView();
        }

        public void RemoveCreatureFromRadar(string creatureId, CreatureType creatureType)
        {
            _creatures.RemoveAll(cr => cr.id == creatureId);
            Log.DebugMobile("[T] RemoveCreatureFromRadar()-2, creatures left: " + _creatures.Count);
            UpdateView();
            
            // The match is by type, not by id, so removing any creature of the shown type clears
            // the icon.
            if (_selectedCreatureType.HasValue && _selectedCreatureType.Value == creatureType)
            {
                UpdateRadarIcon(null);
            }
        }

        public void OpenDetailedPannelClick()
        {
            if (!WorldContext.i.IsGpsAvailable())
            {
                return;
            }
            
            if (GameContext.CameraMoving)
            {
                return;
            }

            transform.SetAsLastSibling();

            // A slide down still running is stopped, so it cannot hide the reopened list.
            if (_slideDown != null)
            {
                StopCoroutine(_slideDown);
                _slideDown = null;
                detailedPannelBg.gameObject.SetActive(false);
            }

            // A stopped slide-down has just hidden the panel, so a reopen always replays the
            // slide-up; an already open panel is only refreshed.
            if (!detailedPannelBg.gameObject.activeSelf)
            {
                detailedPannelBg.gameObject.SetActive(true);
                
                SmartCoroutine.Start(this, SmoothMove(true));
            }

            Show();
            UpdateView();
        }

        private IEnumerator SmoothMove(bool up)
        {
            // Moves the content over SmoothTime seconds of real time. Sliding up goes from -height
            // to 0: with height 400, at 0.125 s y is -400 × 0.125 / 0.25 = -200. Sliding down ends
            // at -height and then hides the panel.
            float height = detailedPannelContent.sizeDelta.y;
            detailedPannelContent.anchoredPosition =
                new Vector2(detailedPannelContent.anchoredPosition.x, (up ? -1 : 1)*height);

            float startTime = Time.realtimeSinceStartup;
            float deltaTime;
            while ((deltaTime = Time.realtimeSinceStartup - startTime) < SmoothTime)
            {
                detailedPannelContent.anchoredPosition =
                    new Vector2(detailedPannelContent.anchoredPosition.x,
                        -height*(up ? SmoothTime - deltaTime : deltaTime)/SmoothTime);
                yield return new WaitForEndOfFrame();
            }
            detailedPannelContent.anchoredPosition =
                new Vector2(detailedPannelContent.anchoredPosition.x, up ? 0 : -height);
            if (!up)
            {
                detailedPannelBg.gameObject.SetActive(false);
            }
        }

        public void CloseDetailedPannelClick()
        {
            // The handle is kept so OpenDetailedPannelClick can stop this slide.
            _slideDown = SmartCoroutine.Start(this, SmoothMove(false));

            PlayOnCloseSound();
        }

        private void SortByDistance()
        {
            Vector3 userPos = GameContext.i.locationManager.currentLocation.convertCoordinateToVector();
            _creatures.Sort((c1, c2) =>
            {
                Vector3 c1Pos = new Coordinates(c1.coords.latitude, c1.coords.longitude, 0).convertCoordinateToVector();
                Vector3 c2Pos = new Coordinates(c2.coords.latitude, c2.coords.longitude, 0).convertCoordinateToVector();
                // Compares the distance difference times 100, truncated, so creatures whose
                // distances differ by less than 0.01 units compare as equal.
                return (int)((Vector3.Distance(userPos, c1Pos) - Vector3.Distance(userPos, c2Pos)) * 100);
            });
        }

        private void UpdateView()
        {
            // The grid is rebuilt from scratch each time; with no creatures the empty text shows
            // and the icon is cleared.
            gridPanel.ClearChildren();

            descriptionForEmpty.SetActive(_creatures.Count <= 0);

            if (_creatures.Count <= 0)
            {
                UpdateRadarIcon(null);
                return;
            }

            SortByDistance();

            // At most nine entries are made from the sorted list, so they are the nine nearest.
            for (int i = 0; i < 9; i++)
            {
                if (i >= _creatures.Count)
                {
                    //hide blank icons
                    break;
                }

                RadarItemController item = Instantiate(itemTemplate);
                item.gameObject.SetParent(gridPanel);

                FWildCreature creature = _creatures[i];
                // The tap handler places the pointer on the building nearest the creature. The
                // EventSystem stays disabled until the ShowBuilding callback turns it back on,
                // which blocks other input while the camera moves.
                item.SetupItem(creature, wc =>
                {
                    BuildingData building =
                        WorldContext.i.buildingController.GetNearestBuilding(wc.coords);

                    EventSystem eventSystem = EventSystem.current;
                    eventSystem.enabled = false;

                    FWildCreature currentCreature = creature;

                    building.DisplayCreaturePointer(currentCreature);
                    UpdateRadarIcon(currentCreature);

                    Camera.main.GetComponent<CameraControl>().ShowBuilding(building.gameObject,
                        () => { eventSystem.enabled = true; });
                    CloseDetailedPannelClick();
                });
            }
        }

        protected override void PlayOnShowSound()
        {
            SoundManager.PlaySound(SoundResources.list_open);
        }

        protected override void PlayOnCloseSound()
        {
            SoundManager.PlaySound(SoundResources.list_close);
        }
    }

    public class RadarItemController : MonoBehaviour
    {
        public RawImage creatureImage;

        private FWildCreature _creature;
        private Action<FWildCreature> _onClick;

        public void SetupItem(FWildCreature creature, Action<FWildCreature> onClick)
        {
            gameObject.SetActive(true);

            _creature = creature;
            _onClick = onClick;

            if (creature != null)
            {
                creatureImage.texture = creature.entry != null && creature.entry.caughtQuantity > 0
                    ? Prefabs.creatures.GetIconByName(creature.name)
                    : Prefabs.creatures.GetSilhouetteByName(creature.name);
            }
            else
            {
                // A null creature hides the image, but the entry itself stays active.
                creatureImage.gameObject.SetActive(false);
            }
        }


        public void OnClick()
        {
            // Passes the stored creature to the handler given in SetupItem, which must run before
            // a tap.
            _onClick(_creature);
        }
    }
}
