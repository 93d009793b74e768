/*
 * Holds one fighter's UI references: health image, name, CP text, energy bar and element image.
 */
using ElriVex.Component;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Arena
{
    public class FighterInterface : MonoBehaviour
    {
        public Image health;
        public Text creatureName;
        public Text creatureCp;
        public EnergyBar energyBar;
        public RawImage elementImg;
    }
}
