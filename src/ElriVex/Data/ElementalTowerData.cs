/*
 * Elemental tower building that ignores taps and new state and only places the creature pointer at
 * 40 instead of the base 65.
 */
using ElriVex.Command;
using UnityEngine.EventSystems;

namespace ElriVex.Data
{
    public class ElementalTowerData : BuildingData
    {
        protected override void UpdateState(FBuilding newBuilding)
        {
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
        }

        protected override int GetCreaturePointerElevation()
        {
            return 40;
        }
    }
}
