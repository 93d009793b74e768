/*
 * UI references for a wizard battle result row: creature image and HP fill bar.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Arena
{
    public class WizardBattleResultCreatureItem : MonoBehaviour
    {
        public RawImage creature;
        public Image hpFiller;
    }
}
