/*
 * Hosts the storage dialog, which holds a creature panel and an egg panel found among its
 * children. ShowAll fills both panels and turns the egg tab on, while ShowCreatures and its
 * shorter Show overload fill only the creature panel and turn the egg tab off. The panel fields
 * are set in OnShow, so the update and getter methods call OnShow themselves if the panels have
 * not been looked up yet.
 */
using System;
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Widget;
using ElriVex.Data;
using ElriVex.Main;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Controller
{
    public class StorageControllerMain : DialogBehaviour
    {
        private CreaturePanel _creaturePanel;
        private EggPanel _eggPanel;


        public override void OnShow()
        {
            base.OnShow();

            // Passing true includes inactive children, so the panels are found even while their
            // objects are hidden.
            _creaturePanel = gameObject.GetComponentInChildren<CreaturePanel>(true);
            _eggPanel = gameObject.GetComponentInChildren<EggPanel>(true);

        }

        /// <summary>
        /// Full storage view: every creature with the given click handler and sort tag, plus the
        /// egg list, with both lists scrolled back to the top.
        /// </summary>
        public void ShowAll(Action<CreatureTileController> onCreatureClick, string sortOrderStorageTag)
        {
            Show();

            _creaturePanel.Show(onCreatureClick, sortOrderStorageTag);
            _eggPanel.ShowEggs();

            EnableEggPanel(true);
            _creaturePanel.gameObject.ScrollToTop();
            _eggPanel.gameObject.ScrollToTop();
        }

        public void Show(Func<FUserCreature, bool> filter, Action<CreatureTileController> onCreatureClick, string sortOrderStorageTag)
        {
            // Plain filtered view with no heal-dialog callback, no marked ids, and battle tile
            // mode and border both off.
            ShowCreatures(filter, onCreatureClick, null, null, false, false, sortOrderStorageTag);
        }

        public void ShowCreatures(Func<FUserCreature, bool> filter, Action<CreatureTileController> onCreatureClick, Action<CreatureTileController> onHealDialogClose, List<string> markedIds, bool tileBattleMode, bool showBorder, string sortOrderStorageTag)
        {
            Show();

            _creaturePanel.Show(filter, onCreatureClick, onHealDialogClose, markedIds, tileBattleMode, showBorder, false, sortOrderStorageTag);

            // Creature-only views always hide the egg tab.
            EnableEggPanel(false);
        }

        public void UpdateCreaturesList(FUserCreaturesList data)
        {
            // The panel reference stays null until OnShow runs, so calling it here lets updates
            // that arrive before the dialog was opened still reach the panel.
            if (_creaturePanel == null)
            {
                OnShow();
            }
            _creaturePanel.UpdateCreaturesList(data);
        }

        public void UpdateCreature(FUserCreatureUpdate creatureUpdate)
        {
            if (_creaturePanel == null)
            {
                OnShow();
            }
            _creaturePanel.UpdateData(creatureUpdate);

        }

        public CreaturePanel GetCreaturePanel()
        {
            if (_creaturePanel == null)
            {
                OnShow();
            }
            return _creaturePanel;
        }

        /// <summary>
        /// Turns the egg tab on or off as a whole: the panel, its bottom settings, its tab title
        /// and the horizontal swiping between tabs in the tab navigator.
        /// </summary>
        private void EnableEggPanel(bool enable)
        {
            _eggPanel.gameObject.SetActive(enable);
            _eggPanel.OnHide();
            _eggPanel.GetBottomSettings().SetActive(enable);
            _eggPanel.GetTabTitle().gameObject.SetActive(enable);

            MultiScrollSnapRect multiScrollSnapRect = _eggPanel.GetTabNavigator().GetComponentInChildren<MultiScrollSnapRect>(true);
            ProxyScrollRect proxyScrollRect = _eggPanel.GetTabNavigator().GetComponentInChildren<ProxyScrollRect>(true);
            Scrollbar scrollbarHorizontal = _eggPanel.GetTabNavigator().GetComponentInChildren<Scrollbar>(true);

            // With swiping off, both scroll rects are disabled and lose their scrollbar link, so
            // they no longer move the shared horizontal scrollbar.
            multiScrollSnapRect.enabled = enable;
            multiScrollSnapRect.gameObject.GetComponent<ScrollRect>().enabled = enable;
            multiScrollSnapRect.gameObject.GetComponent<ScrollRect>().horizontalScrollbar = enable ? scrollbarHorizontal : null;

            proxyScrollRect.gameObject.GetComponent<ScrollRect>().enabled = enable;
            proxyScrollRect.gameObject.GetComponent<ScrollRect>().horizontalScrollbar = enable ? scrollbarHorizontal : null;

            // Unity scrollbars take value and size as fractions from 0 to 1: enabled gives a
            // full-length handle at the start, disabled a half-length handle at the middle.
            scrollbarHorizontal.value = enable ? 0f : 0.5f;
            scrollbarHorizontal.size = enable ? 1f : 0.5f;
        }

        protected override bool DeactivateWorld()
        {
            return true;
        }

        protected void OnDisable()
        {
            // OnDisable can run before OnShow has found the panel, hence the null check.
            if (_creaturePanel != null)
            {
                _creaturePanel.HideHealTitle();
            }
        }
    }
}
