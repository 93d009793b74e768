/*
 * Keeps at most one dungeon shape on the map. CreateDungeon instantiates the prefab matching the
 * server update's shape, then rotates, places and scales it, and a change of location origin
 * re-places it from the stored update. Each frame a downward raycast at the avatar against the
 * dungeon collision layer tells the leave panel whether the avatar is inside. Leaving goes through
 * a confirmation dialog; ForceLeaveDungeon then removes the shape, clears building and chest state
 * and reports to the server.
 */
using Gen;
using ElriVex.Command;
using ElriVex.Component.Localization;
using GoShared;
using Service;
using ElriVex.Main;
using UnityEngine;
using UnityEngine.Events;
using ElriVex.UI;

namespace ElriVex.Controller
{
    public class DungeonController : MonoBehaviour
    {
        public GameObject circle;
        public GameObject square;
        public GameObject rect;

        private GameObject _dungeon;
        private FDungeonUpdate _update;

        void Start()
        {
            GameContext.i.locationManager.onOriginSet.AddListener(OnOriginSet);
        }

        public void CreateDungeon(FDungeonUpdate update)
        {
            // A second update while a dungeon exists is ignored until ForceLeaveDungeon clears it.
            if (_dungeon != null)
            {
                return;
            }
            _update = update;
            _dungeon = Instantiate(GetPrefab(update.type));
            // Rotation arrives in radians and is applied about the z axis in degrees.
            _dungeon.transform.Rotate(Vector3.forward, Mathf.Rad2Deg * update.rotation);
            UpdateLocation();
            _dungeon.transform.parent = transform;
            // Non-circle shapes get an extra 1.8 factor: size 2 multiplies the scale by 2 for a
            // circle and by 3.6 for a square or rectangle.
            _dungeon.transform.localScale *= update.size * (update.type == DungeonShapeType.CIRCLE
                                                  ? 1f
                                                  : 1.8f);
        }

        void OnOriginSet(Coordinates currentLocation)
        {
            if (_dungeon != null && _update != null)
            {
                UpdateLocation();
            }
        }

        void UpdateLocation()
        {
            Coordinates coords = new Coordinates(_update.coords.latitude, _update.coords.longitude, 0);
            _dungeon.transform.localPosition = coords.convertCoordinateToVector(0.5f);
        }

        GameObject GetPrefab(DungeonShapeType type)
        {
            switch (type)
            {
                case DungeonShapeType.CIRCLE:
                    return circle;
                case DungeonShapeType.SQUARE:
                    return square;
                case DungeonShapeType.RECTANGLE:
                    return rect;
                default:
                    return null;
            }
        }

        public void LeaveDungeon()
        {
            var leaveDungeonPanel = WorldContext.i.AvaSmallPanel.leaveDungeonPanel;
            // The leave panel is hidden while the dialog is open; cancelling restores it, and
            // confirming calls ForceLeaveDungeon.
            leaveDungeonPanel.Toogle(false);
            ModalDialog.Show(LocalizationManager.GetLocalizedValue("key.modal.doYouWantToLeaveDungeon"), ForceLeaveDungeon,
                () => { leaveDungeonPanel.Toogle(true); });
        }

        public void ForceLeaveDungeon()
        {
            // Local state is cleared before the server call and is not restored if the call fails.
            Destroy(_dungeon);
            _dungeon = null;
            WorldContext.i.buildingController.ClearState();
            WorldContext.i.chestController.ClearState();
            Services.map.LeaveDungeon(FClientRequest.CurrentLocation()).OnSuccess(u => u.OnServerUpdate()).OnFail(FadeNotification.ShowError);
        }

        protected void Update()
        {
            if (_dungeon == null)
            {
                return;
            }

            var pos = WorldContext.i.avatar.transform.position;
            // Casts from 1000 units up straight down for 2000 units and hits only colliders on the
            // DungeonCollision layer; shifting 1 by the layer index builds the mask.
            bool isInside = Physics.Raycast(new Vector3(pos.x, 1000, pos.z), Vector3.down, 2000,
                1 << LayerMask.NameToLayer("DungeonCollision"));
            WorldContext.i.AvaSmallPanel.leaveDungeonPanel.SetInsideState(isInside);
        }
    }
}
