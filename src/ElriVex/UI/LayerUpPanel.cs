/*
 * Shows an arena layer-up popup. It picks the bronze, silver or gold texture for the layer index,
 * fills the localized description from the configured layer level thresholds, and hides the world
 * widget until Close restores it.
 */
using System.Collections.Generic;
using ElriVex.Component.Audio;
using ElriVex.Component.Localization;
using ElriVex.Main;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.UI
{
    public class LayerUpPanel : MonoBehaviour
    {
        public Texture2D bronzeImg;
        public Texture2D silverImg;
        public Texture2D goldImg;
        public Text description;
        public List<RawImage> images;
        
        public void Show(int layerIndex, int level)
        {
            Texture2D image;
            switch (layerIndex)
            {
                case 0:
                    image = bronzeImg;
                    break;
                case 1:
                    image = silverImg;
                    break;
                case 2:
                    image = goldImg;
                    break;
                // Any index other than 0, 1 or 2 clears the textures.
                default:
                    image = null;
                    break;
            }

            transform.gameObject.SetActive(true);
            images.ForEach(img => img.texture = image);

            // Thresholds beyond the end of the config array read as 0. For example, with
            // arenaLayerLevels {5, 10, 20}, layer 1 and level 12, the key ends in ".1" and gets
            // the arguments 12, 11 and 20.
            int levelsPassed = layerIndex < UserProfile.config.arenaLayerLevels.Length ? UserProfile.config.arenaLayerLevels[layerIndex] : 0;
            int nextLayerUpLevel = layerIndex + 1 < UserProfile.config.arenaLayerLevels.Length ? UserProfile.config.arenaLayerLevels[layerIndex + 1] : 0;
            description.text = LocalizationManager.GetLocalizedValue("key.layerUp.descr." + layerIndex, level, levelsPassed + 1, nextLayerUpLevel);

            WorldContext.i.SetWidgetActive(false);
        }

        public void Close()
        {
            gameObject.SetActive(false);
            WorldContext.i.SetWidgetActive(true);
        }
    }
}
