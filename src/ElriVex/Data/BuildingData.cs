/*
 * Base for map buildings. Subclasses decide how a tap and a new server state are handled, while
 * this class keeps the current FBuilding, sends use requests, removes the object when the building
 * expires and manages a creature pointer. SetState is the entry point for new server data and
 * calls UpdateState before replacing the stored building, so overrides can compare old and new.
 * The pointer fields are static, so only one pointer exists across all buildings.
 */
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Main;
using ElriVex.UI;
using Service;
using UnityEngine;
using UnityEngine.EventSystems;
using Util;

namespace ElriVex.Data
{
    public abstract class BuildingData : MonoBehaviour, IPointerClickHandler
    {
        public FBuilding building;
        protected const float CHECK_PERIOD = 1.0f;
        private float _nextCheckTime;
        private static GameObject _creaturePointer;
        private static FWildCreature _creaturePointerCreature;

        /// <summary>
        /// Holds requests sent since the last accepted response. A response is applied only if its
        /// request is still in the set, and applying one clears the set, so later replies to older
        /// requests are dropped.
        /// </summary>
        private readonly HashSet<FBuildingRequest> validBuildingRequests = new HashSet<FBuildingRequest>();

        public abstract void OnPointerClick(PointerEventData eventData);
        protected abstract void UpdateState(FBuilding newBuilding);

        public void TryUseBuilding(FBuildingRequest fBuildingRequest)
        {
            if (!GameContext.i.CanShowSuddenDialog())
            {
                return;
            }

            validBuildingRequests.Add(fBuildingRequest);
            // CameraMoving stays true until the request either succeeds or fails.
            GameContext.CameraMoving = true;
            Services.map.TryUseBuilding(FClientRequest.CurrentLocation(), fBuildingRequest)
                .OnSuccess(update =>
                {
                    GameContext.CameraMoving = false;
                    if (validBuildingRequests.Contains(fBuildingRequest))
                    {
                        validBuildingRequests.Clear();
                        update.OnServerUpdate();
                    }
                })
                .OnFail(error =>
                {
                    FadeNotification.ShowError(error);
                    GameContext.CameraMoving = false;
                });
        }

        public void SetState(FBuilding newBuilding)
        {
            if (building != null && building.type != newBuilding.type && WorldContext.i.ActivePointPanel.gameObject.activeSelf)
            {
                WorldContext.i.ActivePointPanel.OnClose();
            }

            // While UpdateState runs, building still holds the previous state, or null on the
            // first call.
            UpdateState(newBuilding);
            building = newBuilding;
        }

        private void Update()
        {
            // An expirationTime of zero or less means the building never expires. Otherwise the
            // check runs at most once per CHECK_PERIOD seconds of real time.
            if (building == null || building.expirationTime <= 0 || Time.realtimeSinceStartup < _nextCheckTime)
                return;
            _nextCheckTime = Time.realtimeSinceStartup + CHECK_PERIOD;
            // Once server time reaches the expiry, listeners are notified before the object is
            // destroyed.
            if (building.expirationTime <= UserProfile.config.CurrentServerTime())
            {
                EventBus.BUILDING_DESTROY.Dispatch(this);
                Destroy(gameObject);
            }
        }

        protected virtual void OnDestroy()
        {
            // Removes the shared pointer only when it marks a creature tied to this building.
            if (building != null && _creaturePointerCreature != null && building.id == _creaturePointerCreature.relatedBuildingId)
            {
                DestroyCreaturePointer();
            }
        }

        public static FWildCreature GetCreaturePointerCreature()
        {
            return _creaturePointerCreature;
        }

        public void DisplayCreaturePointer(FWildCreature creature)
        {
            DestroyCreaturePointer();

            // The previous pointer was destroyed above, so the new one replaces it wherever it
            // was.
            _creaturePointer = new GameObject { name = "creature_pointer" };
            _creaturePointer.SetParent(gameObject);
            Texture2D texture = Prefabs.sprites.GetCommonTexture("creature_pointer");
            Rect rect = new Rect(0, 0, texture.width, texture.height);
            Vector2 pivot = new Vector2(0.5f, 0.5f);
            _creaturePointer.AddComponent<SpriteRenderer>().sprite = Sprite.Create(texture, rect, pivot);
            _creaturePointer.AddComponent<LookAtComponent>().lookTarget = Camera.main.gameObject;

            UpdateCreaturePointerPosition();

            _creaturePointerCreature = creature;
        }

        public static void RemoveCreaturePointer(string creatureId)
        {
            if (_creaturePointerCreature != null && _creaturePointerCreature.id == creatureId)
            {
                DestroyCreaturePointer();
            }
        }

        protected virtual int GetCreaturePointerElevation()
        {
            return 65;
        }

        protected virtual float GetCreaturePointerScale()
        {
            return 12;
        }

        protected void UpdateCreaturePointerPosition()
        {
            // Only the building that is the pointer's parent repositions it.
            if (_creaturePointer != null && _creaturePointer.transform.parent.gameObject == gameObject)
            {
                float parentScale = gameObject.transform.localScale.y;
                // Dividing by the parent's y scale keeps the pointer's world height and size
                // fixed: with elevation 65, scale 12 and a parent y scale of 5, it sits 13 units
                // up at local scale 2.4.
                _creaturePointer.transform.localPosition = new Vector3(0, GetCreaturePointerElevation() / parentScale, 0f);
                _creaturePointer.transform.localScale = Vector3.one * GetCreaturePointerScale() / parentScale;
            }
        }

        private static void DestroyCreaturePointer()
        {
            if (_creaturePointer != null)
            {
                Destroy(_creaturePointer);
                // Both static fields are cleared together, and only when a pointer object exists.
                _creaturePointer = null;
                _creaturePointerCreature = null;
            }
        }
    }
}
