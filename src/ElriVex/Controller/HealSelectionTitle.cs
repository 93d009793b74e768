/*
 * UI references for a heal selection header: title, item image, quantity text and its container.
 */
using ElriVex.Command;
using ElriVex.Component;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Controller {

    public class HealSelectionTitle : MonoBehaviour {

        public Text title;
        public RawImage itemImg;
        public Text quantity;
        public GameObject quantityObj;
    }
}
