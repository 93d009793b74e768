/*
 * Holds the text and image fields of an arena creature marker and slides the marker horizontally
 * by a fraction.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Controller
{
    public class ArenaCreatureController : MonoBehaviour
    {
        public RectTransform rectTransform;
        public Text creatureName;
        public Text creatureCp;
        public Text ownerName;
        public Text ownerLevel;
        public RawImage element;

        /// <summary>
        /// отображение прогресса стелка в соответствии с указанным процентом
        /// </summary>
        public void Move(float alpha)
        {
            // The x offset is alpha times the rect's own width, so width 200 and alpha 0.5 give
            // 100; y stays 0.
            rectTransform.anchoredPosition = new Vector2(rectTransform.sizeDelta.x * alpha, 0);
        }
    }
}
