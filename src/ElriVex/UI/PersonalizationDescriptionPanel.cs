/*
 * Fills a panel with the localized title and description for a personalized stop type, plus the
 * configured price. It stores the confirm action for DoBuy to run.
 */
using System;
using ElriVex.Component.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.UI
{
    public class PersonalizationDescriptionPanel : MonoBehaviour
    {
        public Text title;
        public Text description;
        public Text price;

        Action _onConfirm;

        public void Show(Gen.PersonalizedStop type, Action onConfirm)
        {
            title.text = LocalizedTitles.PersonalizationTitle(type);
            description.text = LocalizedTitles.PersonalizationDescription(type);
            price.text = UserProfile.config.personalizationPrice.ToString();
            _onConfirm = onConfirm;
            gameObject.SetActive(true);
        }


        public void DoBuy()
        {
            // Show must run first, because it is the only place _onConfirm is assigned. DoBuy does
            // not hide the panel.
            _onConfirm();
        }


        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
