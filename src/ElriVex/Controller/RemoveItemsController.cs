/*
 * Dialog for choosing how many of one bag item to remove, from 1 up to the item's count; the
 * chosen amount goes to a callback. Show resets the quantity to 1, refreshes the label and
 * buttons, and re-enables confirm and cancel. onYesClicked disables both after invoking the
 * callback.
 */
using ElriVex.Component;
using ElriVex.Component.Audio;
using ElriVex.Command;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using ElriVex.Component.Localization;

namespace ElriVex.Controller
{
	public class RemoveItemsController : DialogBehaviour
	{
		public Text header;
		public Text qtyLabel;
		public Button minusButton;
		public Button plusButton;
		public Button confirmButton;
		public Button cancelButton;

		public FBagItem item;
		private int qty;
		UnityAction<int> callback;

		public void Show(FBagItem item, UnityAction<int> callback) {
			this.item = item;
			this.callback = callback;

			header.text = LocalizationManager.GetLocalizedValue("dialog.items.remove.header", LocalizedTitles.Item(item.type));
			qty = 1;
			qtyUpdated();
			Show();
            
			confirmButton.interactable = true;
			cancelButton.interactable = true;
		}

		/// <summary>
		/// Minus is off at 1 and plus is off at the item's count. For a count of 3, the dialog
		/// opens at 1 with only plus active, and after two plus clicks it reaches 3 with only minus
		/// active.
		/// </summary>
		public void qtyUpdated() {
			qtyLabel.text = qty.ToString();
			minusButton.interactable = qty > 1;
			plusButton.interactable = qty < item.count;
		}

		public void onMinusClicked() {
			// The clamp keeps qty within 0 to item.count, even if a click arrives on a disabled
			// button.
			qty = Math.Max(0, Math.Min(qty - 1, item.count));
			qtyUpdated();
		}

		public void onPlusClicked() {
			qty = Math.Max(0, Math.Min(qty + 1, item.count));
			qtyUpdated();
		}

		public void onYesClicked() {
			// Both buttons are then disabled, so a second confirm can't invoke the callback again
			// until Show is called.
			callback(qty);
			confirmButton.interactable = false;
			cancelButton.interactable = false;
		}

		public void onCancelClicked() {
			SmoothHide();
		}

		protected override void PlayOnShowSound() {
			SoundManager.PlaySound(SoundResources.list_open);
		}
	}
}
