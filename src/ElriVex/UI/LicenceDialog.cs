/*
 * Show gets the panel, stores the accept callback, turns the accept buttons back on, activates the
 * panel and moves it last among its siblings so it draws on top. Callers that want it read-only
 * call HideAcceptButtons after Show.
 */
using System;
using UnityEngine;

namespace ElriVex.UI
{
    /// <summary>
    /// The licence text, with accept and decline buttons unless shown read-only.
    /// </summary>
    public class LicenceDialog : MonoBehaviour
    {
        public GameObject acceptButtons;

        private Action _onAccept;

        public static LicenceDialog Show(Action onAccept)
        {
            var dialog = GameContext.i.GetPanel<LicenceDialog>(Main.Prefabs.ui.licenceDialog);
            dialog._onAccept = onAccept;
            dialog.acceptButtons.SetActive(true);
            dialog.gameObject.SetActive(true);
            dialog.transform.SetAsLastSibling();
            return dialog;
        }

        public void HideAcceptButtons()
        {
            acceptButtons.SetActive(false);
        }

        public void Accept()
        {
            // Closes before running the callback, so the callback may open other panels or show
            // this one again.
            Close();
            _onAccept();
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
