/*
 * Draws one egg slot. FillItem shows the egg type image, progress bar, text and hatching overlays
 * for an egg, makeEmptySlot hides the content for an unused slot, and MakeBroken swaps the
 * background for the broken overlay.
 */
using GoShared;
using ElriVex.Controller;
using Util;
using ElriVex.Command;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Controller
{
    public class EggItemController : MonoBehaviour
    {
        public Text progressValue;
        public GameObject hathingProgress;
        public VerticalLayoutGroup layout;
        public Image progressFiller;
        public Image eggImage1;
        public Image eggImage2;
        public Image eggImage3;
        public Image eggImage4;
        public GameObject overlayDragon;
        public GameObject overlayCommon;
        public GameObject overlayBroken;
        public Image backgroundImg;

        public void FillItem(FEgg egg)
        {
            // Shown first, then overwritten below by the hatching flag.
            hathingProgress.SetActive(true);
            progressValue.enabled = true;
            // One image per known egg type; any other type leaves all four hidden.
            eggImage1.enabled = egg.eggType == Gen.ItemType.EGG_KM_2;
            eggImage2.enabled = egg.eggType == Gen.ItemType.EGG_KM_5;
            eggImage3.enabled = egg.eggType == Gen.ItemType.EGG_KM_10;
            eggImage4.enabled = egg.eggType == Gen.ItemType.EGG_KM_0;
            progressFiller.enabled = true;
            progressFiller.fillAmount = egg.passedDistance / egg.totalDistance;
            hathingProgress.SetActive(egg.isHatching);
            backgroundImg.enabled = egg.isHatching && egg.incubatorId != null;
            overlayDragon.SetActive(egg.isHatching && egg.isEggForRoost && egg.incubatorId != null);
            overlayCommon.SetActive(egg.isHatching && !egg.isEggForRoost);
            // No distance text is shown for EGG_KM_0 or for a tiny target such as totalDistance
            // 0.05.
            if (egg.eggType == Gen.ItemType.EGG_KM_0 || egg.totalDistance < 0.1)
            {
                progressValue.text = string.Empty;
            }
            else
            {
                progressValue.text = egg.GetProgressTxt();
            }
        }

        /// <summary>
        /// Overlays are left as they were; only the egg content is hidden and the plain background
        /// shown.
        /// </summary>
        public void makeEmptySlot()
        {
            hathingProgress.SetActive(false);
            progressValue.enabled = false;
            eggImage1.enabled = false;
            eggImage2.enabled = false;
            eggImage3.enabled = false;
            eggImage4.enabled = false;
            progressFiller.enabled = false;
            backgroundImg.enabled = true;
        }

        public void MakeBroken()
        {
            // Neither FillItem nor makeEmptySlot hides overlayBroken again.
            backgroundImg.enabled = false;
            overlayCommon.SetActive(false);
            overlayDragon.SetActive(false);
            overlayBroken.SetActive(true);
        }
    }
}
