using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ElriVex.Component
{
    /// <summary>
    /// A tab's title with its counter; a tap pages its navigator to the tab's content.
    /// </summary>
    public class TabTitle : MonoBehaviour, IPointerClickHandler
    {
        public Text counter;
        public GameObject content;
        public GameObject bottomSettings;

        public void UpdateCounter(string text)
        {
            counter.text = text;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            GetComponentInParent<TabNavigator>().Select(this);
        }
    }
}
