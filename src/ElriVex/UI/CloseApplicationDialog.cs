using ElriVex.Component.Localization;
using ElriVex.Controller;

namespace ElriVex.UI
{
    /// <summary>
    /// The back key's question on the login, loading and world screens: quit the game?
    /// </summary>
    public static class CloseApplicationDialog
    {
        public static void Show()
        {
            ModalDialog.Show(LocalizationManager.GetLocalizedValue("key.modal.doYouWantToCloseApplication"), GameController.QuitApplication);
        }
    }
}
