/*
 * Obelisk building: a tap sends a use request with its id and coordinates and no dungeon id, and
 * new server state is ignored.
 */
using ElriVex.Command;
using ElriVex.Main;
using ElriVex.UI;
using UnityEngine.EventSystems;

namespace ElriVex.Data
{
    public class ObeliskData : BuildingData
    {
        public override void OnPointerClick(PointerEventData eventData)
        {
            TryUseBuilding(new FBuildingRequest(building.id, building.coords, null));
        }

        protected override void UpdateState(FBuilding newUpdate)
        {
        }
    }
}
