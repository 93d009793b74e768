/*
 * Dialog for placing an altar of a chosen recipe at the player's current location, optionally
 * shared and password protected. ShowWithRecipe stores the recipe before showing. PutAltar
 * validates the input, sends the request and locks the controls until the success or failure
 * callback unlocks them.
 */
using ElriVex.Command;
using ElriVex.Main;
using ElriVex.UI;
using Gen;
using UnityEngine;
using UnityEngine.UI;
using WorldContext = ElriVex.Main.WorldContext;

namespace ElriVex.Controller
{
	public class PutAltarDialog: DialogBehaviour
	{
		private const int PasswordMinLength = 4;
		
		public Toggle sharedCheckbox;
		public InputField passwordInputField;
		
		private RecipeType _recipeName;
		
		public void ShowWithRecipe(RecipeType recipeName)
		{
			_recipeName = recipeName;
			ShowWithFadeEffect();
		}
		
		public override void OnShow()
		{
			base.OnShow();
			sharedCheckbox.isOn = false;
			passwordInputField.text = string.Empty;
			EnableDialogComponents(true);
		}
		
		public void PutAltar()
		{
			bool shared = sharedCheckbox.isOn;
			string password = shared? passwordInputField.text : null;

			// An empty password is allowed even when shared and sends no hash; a non-empty one
			// shorter than four characters, such as "abc", is rejected.
			if (shared && !string.IsNullOrEmpty(password) && password.Length < PasswordMinLength)
			{
				FadeNotification.ShowError(Component.Localization.LocalizationManager.GetLocalizedValue("key.altar.pass.error", PasswordMinLength));
				return;
			}

			// The salted MD5 hash is sent instead of the password; non-shared altars always send
			// null.
			string passwordHash = string.IsNullOrEmpty(password) ? null : Util.MD5.Hash(Data.AltarData.ALTAR_PASSWORD_HASH_SALT + password);
			Service.Services.magic.PutAltar(GeoCoords.of(GameContext.i.locationManager.currentLocation), _recipeName, shared, passwordHash)
				.OnSuccess(OnPutAltarSuccess)
				.OnFail(OnPutAltarFail);
			EnableDialogComponents(false);
		}

		/// <summary>
		/// Applies the server update, then closes this dialog and the recipe, magic and main menus
		/// beneath it.
		/// </summary>
		private void OnPutAltarSuccess(FUpdate update)
		{
			EnableDialogComponents(true);
			update.OnServerUpdate();
			Hide();
			WorldContext.i.SelectRecipe.HideSilent();
			WorldContext.i.MagicMenu.HideSilent();
			WorldContext.i.MainMenu.HideSilent();
		}
		
		private void OnPutAltarFail(FServiceError error)
		{
			EnableDialogComponents(true);
			FadeNotification.ShowError(error.GetLocalizedMessage());
		}
		
		/// <summary>
		/// Only active Selectables are affected, since includeInactive is false.
		/// </summary>
		private void EnableDialogComponents(bool enable)
		{
			foreach (var component in this.GetComponentsInChildren<Selectable>(false))
			{
				component.interactable = enable;
			}
		}
		
		public void OnToggleChanged()
		{
			passwordInputField.gameObject.SetActive(sharedCheckbox.isOn);
			passwordInputField.ActivateInputField();
			SoundManager.PlaySound(Component.Audio.SoundResources.state_change);
		}
	}
}
