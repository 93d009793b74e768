/*
 * Opens the main menu only when no additional window is already open in WorldContext.
 */
using ElriVex.Main;
using ElriVex.UI;
using UnityEngine;

namespace ElriVex.Controller
{
    public class MainMenuButton : MonoBehaviour
    {
        public void OpenMainMenu()
        {
            if (!WorldContext.i.IsAnyAdditionalWindowOpened())
            {
                WorldContext.i.MainMenu.Show();
            }
        }
    }
}
