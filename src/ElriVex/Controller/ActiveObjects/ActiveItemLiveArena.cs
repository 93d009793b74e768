/*
 * Holds the UI elements of one arena row in the active objects list; ActiveObjectsPanel fills them
 * and shows weaklyBonusTxt only for a bonus above zero.
 */
using System;
using ElriVex.Command;
using ElriVex.Component.Localization;
using ElriVex.UI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ElriVex.Controller.ActiveObjects
{
 	/// <summary>
 	/// отображение арены в списке
 	/// </summary>
 	public class ActiveItemLiveArena : MonoBehaviour
	{
		public Text combinedName;
		public RawImage creatureImg;
		public Text creatureCp;
		public Text creatureName;
		public Text level;
		public RawImage levelImg;

		public Text weaklyBonusTxt;

    }
}
