/*
 * Fills the artifact details view with one artifact's localized name, short and long descriptions
 * and icon, then brings it to the front.
 */
using ElriVex.Component.Localization;
using ElriVex.Component.Widget;
using ElriVex.Main;
using Gen;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.UI
{
    public class ArtifactDetailsPanel : MonoBehaviour
    {
        public Text artName;

        public Text description;

        public Text descriptionLong;

        public RawImage icon;

        public void Show(ArtifactName artifact)
        {
            artName.text = LocalizedTitles.Artifact(artifact);
            // Keys are built from the artifact name, such as key.artifact.<name>.description, and
            // the same key with .long appended.
            description.text = LocalizationManager.GetLocalizedValue("key.artifact." + artifact + ".description");
            descriptionLong.text = LocalizationManager.GetLocalizedValue("key.artifact." + artifact + ".description.long");

            // The icon arrives through a callback, so the texture may be set after the panel is
            // already visible.
            Prefabs.textures.LoadArtifactByName(artifact, img => icon.texture = img);

            gameObject.SetActive(true);
            gameObject.transform.SetAsLastSibling();
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

    }
}
