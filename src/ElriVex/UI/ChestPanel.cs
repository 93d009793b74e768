using System;
using ElriVex.Component.Audio;
using ElriVex.Controller;
using UnityEngine;

namespace ElriVex.UI
{
    /// <summary>
    /// The chest the camera flew to: Open plays its opening; on close the caller learns whether it
    /// was opened, and the loot the server sent for it is shown.
    /// </summary>
    public class ChestPanel : DialogBehaviour
    {
        public GameObject openButton;

        private GameObject _chest;
        private bool _opened;

        public void ShowChest(GameObject chest, Action<bool> onClose)
        {
            _chest = chest;
            _opened = false;
            openButton.SetActive(true);
            Show();
            this.onClose = () => onClose(_opened);
        }

        public void OpenChest()
        {
            _opened = true;
            openButton.SetActive(false);
            _chest.GetComponentInChildren<Animator>().SetTrigger("Open");
            SoundManager.PlaySound(SoundResources.chest_open);
        }

        public override void OnHide()
        {
            GameContext.i.lootController.DoShowDelayed();
        }
    }
}
