/*
 * Loot tile that JournalRecordController clones: a quantity label and an icon image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Controller {
	public class JournalRecordItem : MonoBehaviour {
		public Text label;
		public RawImage image;
	}
}
