using ElriVex.Command;
using ElriVex.Controller;
using Service;

namespace ElriVex.UI
{
    /// <summary>
    /// The artifacts window: the list tab, the doll tab and the confirmation for removing one.
    /// </summary>
    public class ArtifactsPanel : DialogBehaviour
    {
        public AllArtifactsPanel listPanel;
        public DollPanel dollPanel;
        public ShopItemDescription sellArtifactPanel;

        /// <summary>
        /// Opens on a fresh avatar update, whose artifacts and worn ones fill both tabs.
        /// </summary>
        public void OpenPanel()
        {
            Services.player.GetAvaUpdate().OnSuccess(ava =>
            {
                var update = new FArtifactsUpdate {avaUpdate = ava, artifacts = ava.artifacts, putOn = ava.wearArtifacts};
                listPanel.UpdateBag(update);
                UpdateModel(update);
                sellArtifactPanel.Close();
                ShowWithFadeEffect();
            }).OnFail(FadeNotification.ShowError);
        }

        public void UpdateModel(FArtifactsUpdate update)
        {
            dollPanel.Prepare(update);
        }

        protected override bool DeactivateWorld()
        {
            return true;
        }
    }
}
