/*
 * Roost building: each new state is kept as a request built from its id, coordinates and dungeon
 * id, and a tap opens the roost panel with that request and this building.
 */
using ElriVex.Command;
using ElriVex.Main;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ElriVex.Data
{
    public class RoostData : BuildingData
    {
        private FBuildingRequest _thisBuilding;
        
        protected override void UpdateState(FBuilding newBuilding)
        {
            _thisBuilding = new FBuildingRequest(newBuilding.id, newBuilding.coords, newBuilding.dungeonId);
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            Debug.Log("Clicked on roost building. Start to open it");
            
            WorldContext.i.RoostPanel.Show(_thisBuilding, this);
        }
    }
}
