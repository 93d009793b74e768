using System;
using ElriVex.Command;

namespace ElriVex.Controller
{
    /// <summary>
    /// The picker for a heal or resurrection potion: a creature list whose taps the bag turns into
    /// potion uses, under a title with the potion and how many are left.
    /// </summary>
    public class CreaturesHealMain : DialogBehaviour
    {
        public void Show(Func<FUserCreature, bool> filter, Action<CreatureTileController> onCreatureClick, string sortOrderStorageTag)
        {
            Show();
            GetCreatureList().Show(filter, onCreatureClick, null, null, false, false, false, sortOrderStorageTag);
        }

        public CreaturePanel GetCreatureList()
        {
            return GetComponentInChildren<CreaturePanel>(true);
        }

        protected override bool DeactivateWorld()
        {
            return true;
        }
    }
}
