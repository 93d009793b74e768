/*
 * Shows a dialog with an item's localized name, description and icon, and wires its buttons for
 * one use.
 */
namespace ElriVex.UI
{
    using ElriVex.Controller;
    using Gen;
    using Component.Localization;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;
    using Main;

    public class UseItemPanel : DialogBehaviour
    {
        public Text itemName;
        public Text description;
        public RawImage icon;

        public Button buttonUse;
        public Button buttonClose;

        public void Show(ItemType item, UnityAction onUseCallback)
        {
            itemName.text = LocalizedTitles.Item(item);
            description.text = LocalizedTitles.ItemDescription(item);
            icon.texture = Prefabs.sprites.GetItemByName(item.ToString());
            gameObject.SetActive(true);
            gameObject.transform.SetAsLastSibling();

            // Clears the listeners from earlier Show calls so older callbacks do not fire again.
            buttonUse.onClick.RemoveAllListeners();
            buttonUse.onClick.AddListener(onUseCallback);
            // Added after the caller's callback, so the callback runs before the dialog hides.
            buttonUse.onClick.AddListener(Close);

            buttonClose.onClick.RemoveAllListeners();
            buttonClose.onClick.AddListener(Close);
        }

        public void Close()
        {
            Hide();
        }

    }
}
