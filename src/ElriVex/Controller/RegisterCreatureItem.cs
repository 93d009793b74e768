/*
 * Shows one creature cell of a register: icon, silhouette or nothing, tinted by how far the player
 * has got with that creature.
 */
using ElriVex.Component;
using ElriVex.Main;
using UnityEngine;
using UnityEngine.UI;
using Gen;

namespace ElriVex.Controller
{
    public class RegisterCreatureItem : MonoBehaviour
    {

        public RawImage image;

        public Text index;

        private static readonly Color Transparent = GameObjectEx.IntToColor(0xA1A1A1, 80);
        private static readonly Color SeenColor = GameObjectEx.IntToColor(0xE0C3FF);


        public void Init(CreatureType creature, bool seen, bool caught, int idx)
        {
            // An unseen creature keeps whatever texture the image already had.
            if (seen)
            {
                image.texture = caught
                    ? Prefabs.creatures.GetIconByName(creature)
                    : Prefabs.creatures.GetSilhouetteByName(creature);
            }

            image.color = caught ? Color.white : seen ? SeenColor : GetTransColor();

            // The index shows only for unseen creatures, zero-padded to three digits: 7 gives 007.
            index.gameObject.SetActive(!seen);
            index.text = string.Format("{0:D3}", idx);
        }

        protected virtual Color GetTransColor()
        {
            return Transparent;
        }
    }
}
