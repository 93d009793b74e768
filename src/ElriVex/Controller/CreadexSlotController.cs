/*
 * Grid slot for one creadex entry. It shows only the entry's number until the entry is seen, then
 * the creature's icon if caught or its silhouette if not. The background is colored by tier and
 * caught state, and tapping a seen entry opens the details screen.
 */
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Main;
using Service;
using Gen;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Controller
{
    public class CreadexSlotController : MonoBehaviour
    {
        public RawImage creatureImage;
        public Text indexText;
        public Image background;

        /// <summary>
        /// Both color lists hold five colors indexed by entry tier, so tiers must fall between 0
        /// and 4.
        /// </summary>
        private static readonly List<Color> TierColorsCaught = new List<Color>
        { replaceColorAlpha(Color.gray, 0.25f),
            GameObjectEx.IntToColor(0xD8F4D0), GameObjectEx.IntToColor(0xDFE9F6), GameObjectEx.IntToColor(0xFCDADA), GameObjectEx.IntToColor(0xF0D7F3)
        };
        private static readonly List<Color> TierColorsUncaught = new List<Color>
        {
            replaceColorAlpha(Color.gray, 0.5f),
            GameObjectEx.IntToColor(0x9DD58D), GameObjectEx.IntToColor(0x95B7E2), GameObjectEx.IntToColor(0xF58585), GameObjectEx.IntToColor(0xCE79D8)
        };

        private FCreadexEntry _entry;
        private int _creadexIndex;
        private FCreadex _creadex;

        public void OnItemClick()
        {
            if (_entry == null || !_entry.seen)
            {
                return;
            }

            GameContext.i.ShowScreen(Prefabs.screen.creadexItem, screen =>
            {
                screen.GetComponent<CreadexDetailsController>().Prepare(_entry, _creadexIndex, _creadex);
            }, screen => { });
        }

        public static Color replaceColorAlpha(Color color, float alpha) {
            return new Color(color.r, color.g, color.b, alpha);
        }

        public void UpdateItem(int creadexIndex, FCreadexEntry creadexEntry, FCreadex creadex)
        {
            _entry = creadexEntry;
            _creadex = creadex;
            _creadexIndex = creadexIndex;

            // Null and unseen entries show the number only.
            indexText.gameObject.SetActive(_entry == null || !_entry.seen);
            indexText.text = string.Format("{0:D3}", creadexIndex);
            creatureImage.gameObject.SetActive(_entry != null && _entry.seen);
            if (_entry != null && _entry.seen)
            {
                creatureImage.texture = _entry.caughtQuantity > 0 ? Prefabs.creatures.GetIconByName(_entry.name) : Prefabs.creatures.GetSilhouetteByName(_entry.name);
            }

            // A null entry uses the first uncaught color. Otherwise the caught quantity picks the
            // list and the tier picks the color within it.
            background.color = _entry == null ? TierColorsUncaught[0] : _entry.caughtQuantity > 0 ? TierColorsCaught[_entry.tier] : TierColorsUncaught[_entry.tier];
        }
    }
}
