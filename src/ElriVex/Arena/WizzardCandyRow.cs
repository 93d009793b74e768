/*
 * UI references for a row holding a title text and an icon image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Arena
{
    public class WizzardCandyRow : MonoBehaviour
    {
        public Text title;
        public RawImage icon;
    }
}
