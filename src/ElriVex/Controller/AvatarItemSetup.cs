/*
 * Applies a packed appearance value to a character's material. The int carries seven 3-bit indexes
 * for skin, hair, eyes, jacket, trousers, shoes and backpack, and each index picks an entry from
 * the matching color or texture array.
 */
using UnityEngine;
using ElriVex;

namespace ElriVex.Controller
{
	public class AvatarItemSetup : MonoBehaviour
	{
        public Color[] SkinColor;
        public Color[] HairColor;
        public Color[] EyesColor;

        public Texture2D[] JacketTextures;
        public Color[] JacketColors;

        public Texture2D[] TrousersTextures;
        public Color[] TrousersColors;

        public Texture2D[] ShoesTextures;
        public Color[] ShoesColors;

        public Texture2D[] BackpackTextures;
        public Color[] BackpackColors;

        public Vector3 smallPanelPos;

        public int[] UpdateStyle(int appearDetails)
        {
            // Fields start at bit 3 and are 3 bits apart, so each index is 0 to 7 and bits 0–2 are
            // not read here. For example, 336 = (2 << 3) | (5 << 6) gives skin 2, hair 5 and 0 for
            // the rest.
            var skinType = (appearDetails >> 3) & 7;
            var hairType = (appearDetails >> 6) & 7;
            var eyesType = (appearDetails >> 9) & 7;
            var jacketType = (appearDetails >> 12) & 7;
            var trousersType = (appearDetails >> 15) & 7;
            var shoesType = (appearDetails >> 18) & 7;
            var backpackType = (appearDetails >> 21) & 7;

            UpdateStyle(skinType, hairType, eyesType, jacketType, trousersType, shoesType, backpackType);
            // Returns the decoded indexes in the same order as the parameters of the overload
            // below.
            return new int[]{skinType, hairType, eyesType, jacketType, trousersType, shoesType, backpackType};
        }

        public void UpdateStyle(int skinIndex, int hairIndex, int eyesIndex, int jacketIndex, int trousersIndex, int shoesIndex, int backpackIndex)
        {
            // Writes to the shared material of the first SkinnedMeshRenderer, so every renderer
            // using that material changes too.
            var material = GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial;
            material.SetColor("_SkinColor", SafeColor(SkinColor, skinIndex));
            material.SetColor("_HairColor", SafeColor(HairColor, hairIndex));
            material.SetColor("_EyesColor", SafeColor(EyesColor, eyesIndex));
            material.SetTexture("_JacketStyle", SafeTexture(JacketTextures, jacketIndex));
            material.SetTexture("_TrousersStyle", SafeTexture(TrousersTextures, trousersIndex));
            material.SetTexture("_BackpackStyle", SafeTexture(BackpackTextures, backpackIndex));
            material.SetTexture("_ShoesStyle", SafeTexture(ShoesTextures, shoesIndex));
        }

        private Color SafeColor(Color[] arr, int index)
        {
            // An index outside the array falls back to the first entry; an empty array throws.
            return index >= 0 && index < arr.Length ? arr[index] : arr[0];
        }

        private Texture2D SafeTexture(Texture2D[] arr, int index)
        {
            return index >= 0 && index < arr.Length ? arr[index] : arr[0];
        }
    }
}
