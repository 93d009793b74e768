/*
 * Builds a popup menu from the Items array. Awake finds the child SelectionPanelEffect, takes the
 * first SelectionPanelItemMarker beneath it as a template and keeps a deactivated copy.
 * UpdateItems then fills the layout with one clone per item. Every item button runs its event and
 * then closes the menu; ShowPanel and HidePanel hand the animation to the effect component.
 */
using ElriVex.Component.Localization;
using ElriVex.Component.Marker;
using ElriVex.Main;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Component.Widget
{
    public class SelectionPanel : MonoBehaviour
    {

        private SelectionPanelEffect _panel;
        private GameObject _template;
        public MenuItem[] Items;
        public Sprite MainButton;
        public GameObject Parent;

        void Awake()
        {
            if (MainButton != null)
            {
                var image = transform.GetChild(0).GetComponent<Image>();
                image.sprite = MainButton;
                image.SetNativeSize();
            }

            _panel = gameObject.GetComponentInChildren<SelectionPanelEffect>(true);
            
            if (Parent != null)
            {
                // Optionally moves the panel under another object, so it is laid out there instead
                // of under this component.
                _panel.gameObject.SetParent(Parent);
            }
            
            GameObject template = _panel.GetComponentInChildren<SelectionPanelItemMarker>(true).gameObject;
            template.name += "_template";
            template.gameObject.SetActive(false);
            // If the template sits inside the layout, ClearChildren in UpdateItems removes it;
            // this separate copy keeps later rebuilds possible. Clones inherit the "_template"
            // name suffix.
            _template = Instantiate(template);

            UpdateItems();
            HidePanel();
        }

        public void UpdateItems()
        {
            Transform layout = _panel.GetComponentInChildren<SelectionPanelLayoutMarker>(true).transform;
            // Every call rebuilds the whole list, so UpdateItems must be called again after Items
            // changes.
            layout.gameObject.ClearChildren();

            foreach (MenuItem item in Items)
            {
                GameObject itemObj = Instantiate(_template);
                itemObj.SetActive(true);
                itemObj.SetParent(layout.gameObject);
                itemObj.GetComponentInChildren<LocalizedText>().capitel = true;
                itemObj.GetComponentInChildren<LocalizedText>().key = item.Name;

                if (item.Icon != null)
                {
                    itemObj.GetComponentInChildren<RawImage>().texture = item.Icon;
                }

                Button button = itemObj.GetComponentInChildren<Button>();
                // Items with a null event get no action listener, but their buttons still hide the
                // panel through the listener added below.
                var onClick = item.OnClick;
                if (onClick != null)
                {
                    button.onClick.AddListener(() => onClick.Invoke());
                }

                button.onClick.AddListener(HidePanel);
            }
        }

        public void ShowPanel()
        {
            _panel.transform.SetAsLastSibling();
            _panel.Show();
        }

        public void HidePanel()
        {
            _panel.Hide();
        }

        public void DebugPrint(string text)
        {
            Debug.Log(text);
        }

    }

    [System.Serializable]
    public class MenuItem
    {
        public string Name;
        public Texture2D Icon;
        public UnityEngine.Events.UnityEvent OnClick;
    }
}
