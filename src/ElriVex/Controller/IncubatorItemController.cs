/*
 * Fills one incubator list item. An incubator holding an egg shows the disabled overlay, and its
 * button is non-interactive with no click handler. A free one calls onSelect with its incubator
 * id. A roost building id selects the dragon overlay instead of the common one.
 */
using ElriVex.Command;
using ElriVex.Component.Widget;
using ElriVex.Component.Audio;
using ElriVex.Component.Localization;
using ElriVex.Main;
using ElriVex.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Controller {
    public class IncubatorItemController : MonoBehaviour {
        public GameObject eggImg;
        public Text usagesValue;
        public Button button; 
        public GameObject overlayDragon; 
        public GameObject overlayCommon; 
        public GameObject background;
        public GameObject disableState;

        public void Init(FIncubator inc, System.Action<string> onSelect) {
            disableState.SetActive(!string.IsNullOrEmpty(inc.eggId));
            // Counts above 100000 are shown as an infinity sign.
            usagesValue.text = inc.usagesLeft > 100000 ? "∞" : inc.usagesLeft.ToString();
            button.interactable = string.IsNullOrEmpty(inc.eggId);

            overlayCommon.SetActive(string.IsNullOrEmpty(inc.roostBuildingId));
            overlayDragon.SetActive(!string.IsNullOrEmpty(inc.roostBuildingId));

            if (string.IsNullOrEmpty(inc.eggId)) {
                // Listeners are only added, so calling Init again on a free item would stack a
                // second handler.
                button.onClick.AddListener(() => {
                    onSelect(inc.incubatorId);
                });    
            }
        }
    }
}
