/*
 * Chain link in the details screen that forwards taps to its assigned action. It supplies a white
 * at 30% alpha as the base item's transparent color.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace ElriVex.Controller
{
    public class CreadexEvolveChain : RegisterCreatureItem
    {
        public GameObject arrow;
        public Action onClick;
        public Text label;


        private static readonly Color Transparent = new Color(1f, 1f, 1f, 0.3f);

        public void OnCreatureClick()
        {
            if (onClick != null)
            {
                onClick();
            }
        }

        protected override Color GetTransColor()
        {
            return Transparent;
        }
    }
}
