/*
 * Dialog that lists every creadex entry as a grid slot, with a caught count. On enable it hides
 * the slot template and asks the creadex cache for data, and the callback rebuilds the grid from
 * that template.
 */
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Main;
using Service;
using UnityEngine.UI;
using Gen;
using UnityEngine;


namespace ElriVex.Controller
{
    public class CreadexController : DialogBehaviour
    {

        public GameObject itemPanel;
        public Text monstersCountText;
        public GameObject gridPanel;

        protected void OnEnable()
        {
            itemPanel.gameObject.SetActive(false);
            Cache.Creadex.Update(UpdateCreadex);
        }

        private void UpdateCreadex(FCreadex creadex)
        {
            gridPanel.ClearChildren();
            int caught = 0;
            int index = 0;
            foreach (FCreadexEntry creadexItem in creadex.entries)
            {
                // Numbering starts at 1, matching the number on each slot and in the details
                // screen.
                index++;
                GameObject item = Instantiate(itemPanel);
                item.SetParent(gridPanel);
                item.GetComponent<CreadexSlotController>().UpdateItem(index, creadexItem, creadex);
                if (creadexItem != null && creadexItem.caughtQuantity > 0)
                {
                    caught++;
                }
                item.SetActive(true);
            }
            // For example, 12 caught out of 150 entries reads "12 / 150". Null entries count
            // toward the total only.
            monstersCountText.text = caught + " / " + creadex.entries.Count;
        }

        protected override bool DeactivateWorld(){
            return true;
        }

        public override void OnShow()
        {
            base.OnShow();
            gridPanel.ScrollToTop();
        }
    }
}
