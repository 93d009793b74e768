/*
 * Holds the creature behind one icon and tracks whether the icon is selected, using the enabled
 * state of the selection indicator image as the only selection flag.
 */
using ElriVex.Screens;
using ElriVex.Command;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Util;
using ElriVex.UI;
using ElriVex.Component.Localization;
using ElriVex.Component;
using ElriVex.Main;

namespace ElriVex.Controller
{
    public class CreatureIcon : MonoBehaviour
    {
        public Image selectionIndicator;
        public RawImage image;
        public Text cpValue;
        public Image flagImg;
        public Text title;
        public Text flagLabel;

        public LongPress longPress;

        private FUserCreature _creature;

        public FUserCreature GetCreature()
        {
            return _creature;
        }

        public void SetCreature(FUserCreature creature)
        {
            _creature = creature;
        }

        /// <summary>
        /// Flips the selection and returns the new state read back from the indicator, so true
        /// means the icon is now selected.
        /// </summary>
        public bool ToggleSelected()
        {
            SetSelected(!IsSelected());
            return IsSelected();
        }

        public bool IsSelected()
        {
            return selectionIndicator.enabled;
        }

        public void SetSelected(bool value)
        {
            selectionIndicator.enabled = value;
        }
    }
}
