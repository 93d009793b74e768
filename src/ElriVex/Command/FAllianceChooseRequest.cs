/*
 * Handles a server request to choose an alliance by showing the alliance selection panel once the
 * game allows an unprompted dialog. Handle waits one second before the first attempt.
 */
using System;
using Gen;
using UnityEngine;
using Object = System.Object;
using Util;
using ElriVex.UI;
using Service;
using ElriVex.Main;

namespace ElriVex.Command
{
    public class FAllianceChooseRequest : FAllianceChooseRequestBase
    {
        /// <summary>
        /// Set only when an alliance is picked, so a later pending retry does not reopen the panel.
        /// Skipping leaves it false.
        /// </summary>
        private Boolean isHandled;

        public override void Handle()
        {
            Util.SmartCoroutine.DelayedExecuteGlobal(TryShowChooseScreen, 1.0f);
        }

        private void TryShowChooseScreen()
        {
            // While sudden dialogs are blocked, the check is repeated every three seconds until it
            // passes.
            if (!GameContext.i.CanShowSuddenDialog())
            {
                Util.SmartCoroutine.DelayedExecuteGlobal(TryShowChooseScreen, 3.0f);
                return;
            }

            if (isHandled)
            {
                return;
            }

            GameContext.i.FlashingPanelChange(() =>
            {
                Action<AllianceType> onSelect = v => isHandled = true;
                // Skipping reports the screen as seen to the server instead of setting isHandled.
                Action onSkip = () => 
                    Services.player.MarkAllianceChooseScreenSeen().OnFail(FadeNotification.ShowError);
                
                GameContext.i.SelectAlliancePanel.Show(this, onSelect, onSkip, false);
            });
        }
    }
}
