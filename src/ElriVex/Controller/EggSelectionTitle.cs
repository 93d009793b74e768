/*
 * Empty marker component that EggPanel finds by type to locate its selection title.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Controller {

    public class EggSelectionTitle : MonoBehaviour {
        
    }
}
