/*
 * Shows a quest reward popup with the first loot entry of a completed quest and, on close, passes
 * any golden egg on to be handled. Show must run before Close, since Close reads the result that
 * Show stored.
 */
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Main;
using UnityEngine;
using UnityEngine.UI;
using Gen;
using ElriVex.Controller;

namespace ElriVex.Arena
{
    public class QuestResultController : MonoBehaviour
    {
        public Text lootItemText;
        public Text title;
        public RawImage lootItemIcon;
        public Text lootItemQuantity;

        private FQuestCompleted _questResult;

        public void Close()
        {
            gameObject.SetActive(false);
            
            // The golden egg is handled only after the popup is hidden, and the main menu is
            // hidden silently first.
            if (_questResult.goldenEgg != null)
            {
                WorldContext.i.MainMenu.HideSilent();
                _questResult.goldenEgg.Handle();
            }
        }

        public void Show(FQuestCompleted questResult)
        {
            _questResult = questResult;

            gameObject.SetActive(true);

            // Only the first loot entry is shown, so the list must hold at least one.
            FBaseLootItem baseLot = questResult.loot.lootList[0];
            LootController.LootItemViewData data = LootController.buildViewData(baseLot);

            data.item.SetSprite(lootItemIcon);
            
            lootItemText.text = data.title;
            
            lootItemQuantity.gameObject.SetActive(data.qty > 1);
            lootItemQuantity.text = data.qtyStr;
        }
    }
}
