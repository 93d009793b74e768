/*
 * Serves as the base for dialog pages hosted in a tab navigator. It holds the navigator, title and
 * close button passed to SetTabNavigator, plus a bottom settings object, and hands them to
 * callers. IsTab is true once a navigator has been set.
 */
using ElriVex.Controller;
using ElriVex.Main;
using UnityEngine;
using UnityEngine.UI;
using Gen;
using Service;
using ElriVex.Screens;
using ElriVex.Component.Audio;

namespace ElriVex.Component.Widget
{
    public class TabPanel : DialogBehaviour
    {
        protected TabNavigator _tabNavigator;
        protected TabTitle _title;
        protected GameObject _bottomSettings;
        protected Button _closeButton;

        public bool IsTab()
        {
            return _tabNavigator != null;
        }

        public void SetTabNavigator(TabNavigator tabNavigator, TabTitle tabTitle, Button closeButton)
        {
            _tabNavigator = tabNavigator;
            _title = tabTitle;
            _closeButton = closeButton;
        }

        public TabNavigator GetTabNavigator()
        {
            return _tabNavigator;
        }

        public TabTitle GetTabTitle()
        {
            return _title;
        }

        public GameObject GetBottomSettings()
        {
            return _bottomSettings;
        }

        /// <summary>
        /// Virtual, so a page can react when its settings object is assigned.
        /// </summary>
        public virtual void SetBottomSettings(GameObject settings)
        {
            _bottomSettings = settings;
        }

        /// <summary>
        /// These overrides have no body, so the base dialog sound handling is not run unless a page
        /// overrides them again.
        /// </summary>
        protected override void PlayOnShowSound()
        {
            // To use particular sound on particular page
        }

        protected override void PlayOnCloseSound()
        {
            // To use particular sound on particular page
        }
    } 
}
