/*
 * Shows or hides the leave-dungeon button and tints its background GreenColor while inside,
 * RedColor otherwise. Toogle always resets the tint to inside.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Controller {
	public class LeaveDungeonButton : MonoBehaviour {
		static readonly Color GreenColor= Component.GameObjectEx.UintToColor(0x36AD25FF);
		static readonly Color RedColor = Component.GameObjectEx.UintToColor(0xE35251FF);

		public Image backImg;

		public void Toogle(bool visible) {
			gameObject.SetActive(visible);
			SetInsideState(true); //always start with inside state
		}



		public void SetInsideState(bool isInside) {
			backImg.color = isInside ? GreenColor:RedColor;
		}
	}
}
