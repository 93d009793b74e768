/*
 * Holds references to a raw image and a text label for one list entry; it has no behaviour of its
 * own.
 */
using UnityEngine;
using UnityEngine.UI;
using ElriVex.UI;
using ElriVex.Command;
using ElriVex.Component.Localization;
using Gen;
using Util;
using Service;
using ElriVex.Component.Audio;

namespace ElriVex.Controller {
	public class SaleSetItem : MonoBehaviour {
		public RawImage icon;
		public Text title;
	}
}
