using ElriVex.Component.Widget;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Component
{
    /// <summary>
    /// A window of pages side by side in a paging scroll, one title per page. A page that is a
    /// TabPanel learns its navigator, title, bottom bar and the window's close button on Awake.
    /// </summary>
    public class TabNavigator : MonoBehaviour
    {
        public TabTitle[] Tabs;
        public Button closeButton;

        protected void Awake()
        {
            foreach (var title in Tabs)
            {
                var panel = title.content.GetComponent<TabPanel>();
                if (panel != null)
                {
                    panel.SetTabNavigator(this, title, closeButton);
                    panel.SetBottomSettings(title.bottomSettings);
                }
            }
        }

        public GameObject getTabContent(int index)
        {
            return Tabs[index].content;
        }

        /// <summary>
        /// Pages to the title's tab; a disabled navigator stays where it is.
        /// </summary>
        public void Select(TabTitle title)
        {
            if (enabled)
            {
                GetComponentInChildren<MultiScrollSnapRect>(true).page = System.Array.IndexOf(Tabs, title);
            }
        }
    }
}
