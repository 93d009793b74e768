using System;
using ElriVex.Component.Localization;
using ElriVex.Main;
using Gen;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.UI
{
    /// <summary>
    /// One artifact in the list: picture, name, a mark when worn; a tap opens it, the delete
    /// button asks to remove it.
    /// </summary>
    public class ArtifactListSlot : MonoBehaviour
    {
        public RawImage icon;
        public Text title;
        public GameObject wearingMark;
        public Button deleteButton;

        public void SetData(ArtifactName artifact, bool wearing, bool showDeleteBtn, Action<ArtifactName> onClick, Action<ArtifactName> onRemove)
        {
            title.text = LocalizedTitles.Artifact(artifact);
            Prefabs.textures.LoadArtifactByName(artifact, img => icon.texture = img);
            wearingMark.SetActive(wearing);
            deleteButton.gameObject.SetActive(showDeleteBtn);
            deleteButton.onClick.AddListener(() => onRemove(artifact));
            GetComponent<Button>().onClick.AddListener(() => onClick(artifact));
        }
    }
}
