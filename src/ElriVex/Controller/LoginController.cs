/*
 * Drives the login screen: nickname entry, social sign-in through Facebook or Google, and a dev
 * sign-in panel. _authData holds an existing account handed in from outside; while it is set, the
 * create button enters the game with it instead of validating a new nickname. Network and sign-in
 * calls disable the controls through EnableInteractableControls and re-enable them in their
 * callbacks. UpdateAuthStatus is the shared callback that redraws the social panels.
 */
using ElriVex.Command;
using ElriVex.Component.Localization;
using ElriVex.Main;
using Service;
using ElriVex.UI;
using Gen;
using UnityEngine;
using UnityEngine.UI;
using ElriVex.Component;
using Util;
using ClientTracking = Util.ClientTracking;

namespace ElriVex.Controller {
	public class LoginController : ScreenBehavior {
		public InputField NicknameInput;
		public Text NicknameValidationError;
		public GameObject NicknameBusyWarn;
		public GameObject NicknameProposal;
		public GameObject NicknameDeviceId;
		public Text PossibleNickname;
		public Button CreateBtn;
		public GameObject inputNicknameObj;

		public GameObject SocialLogInPanel;
		public GameObject SocialConnectedPanel;
		public Text SocialConnectedTitle;
		public GameObject SocialConnectedFacebook;
		public GameObject SocialConnectedGoogle;
		public Button FbBtn;
		public Button GoogleBtn;
		public Button LogOutBtn;
		public GameObject DevSignInPanel;
		public Text DevCurrentAuthTypeText;
		public Text DevCurrentNicknameText;
		public Button DevLoginButton;
		public InputField DevLoginInput;
		
		private FAuthData _authData;



		void Awake(){
			Init();
		}

		/// <summary>
		/// Resets the panels and fields to their starting state, clears _authData and redraws from
		/// the current auth data. Awake calls it, and licenceAccepted keeps its value across calls.
		/// </summary>
		public void Init(){
			NicknameValidationError.gameObject.SetActive(false);
			NicknameBusyWarn.SetActive(false);
			NicknameProposal.SetActive(false);
			NicknameDeviceId.SetActive(false);

			SocialLogInPanel.SetActive(true);
			SocialConnectedPanel.SetActive(false);
			
			DevSignInPanel.SetActive(false);

			// Test environments prefill a fixed nickname; otherwise the field starts empty.
			NicknameInput.text = Options.IsTestEnv ? "Draconius" : string.Empty;
			NicknameInput.interactable = true;
			_authData = null;

			UpdateAuthStatus();

			var devInfoPanel = GetComponentInChildren<DevInfoPanel>(true);
			if (devInfoPanel != null) {
				devInfoPanel.gameObject.SetActive(Options.IsTestEnv);
				if (Options.IsTestEnv) devInfoPanel.UpdateInfo();
			}
			if (GameContext.i.LoadingScreen != null) {
				GameContext.i.LoadingScreen.Reset();
			}
		}

		public void ValidateNicknameAndCreateAccount() {
			// With _authData set, the existing account is entered directly. Otherwise the typed
			// nickname is validated and may lead to sign-up.
			if (_authData != null) {
				GameContext.i.auth.EnterGame(_authData);
				return;
			}

			DoValidateNicknameAndCreateAccount();
		}


		private void DoValidateNicknameAndCreateAccount() {
			EnableInteractableControls(false);
			var nickname = NicknameInput.text;
			new ClientTracking.ValidateNickname(nickname).Fire();
			Services.auth
				.ValidateNickname(nickname)
				.OnSuccess(vr => {
					EnableInteractableControls(true);
					if (vr == null) {
						SignUp();
						return;
					}

					if (vr.error != null) {
						new ClientTracking.ValidateNicknameError(vr.error.Value).Fire();
						// A DUPLICATE error shows the busy warning instead of the validation text.
						// Any other error shows the localized text with the suggested nickname as
						// its argument. The proposal row appears only when a suggestion exists.
						var dup = vr.error == FNicknameValidationError.DUPLICATE;
						NicknameValidationError.gameObject.SetActive(!dup);
						NicknameValidationError.text = LocalizationManager.GetLocalizedValue("error.nickname.validation." + vr.error, vr.suggestedNickname);
						NicknameBusyWarn.SetActive(dup);
						NicknameProposal.SetActive(vr.suggestedNickname != null);
						PossibleNickname.text = vr.suggestedNickname;
					}
					
				}).OnFail(error => {
					// On failure the controls are re-enabled and the error is shown as a fade
					// notification.
					new ClientTracking.ValidateNicknameFail(error).Fire();
					EnableInteractableControls(true);
					FadeNotification.ShowError(error);
				});
			
		}

		/// <summary>
		/// Controls stay disabled until the sign-in flow calls UpdateAuthStatus back; Google
		/// sign-in and SignOut work the same way.
		/// </summary>
		public void StartFacebookSignIn() {
			EnableInteractableControls(false);
			new ClientTracking.StartFacebookSignIn().Fire();
			GameContext.i.auth.FacebookSignIn(UpdateAuthStatus);
		}
		public void StartGoogleSignIn() {
			EnableInteractableControls(false);
			new ClientTracking.StartGoogleSignIn().Fire();
			GameContext.i.auth.GoogleSignIn(UpdateAuthStatus);
		}


		/// <summary>
		/// The licence dialog is shown until it is accepted once for this controller. The dialog
		/// callback reads the nickname field at the moment it runs.
		/// </summary>
		private bool licenceAccepted = false;
		private void SignUp() {
			if (licenceAccepted) {
				GameContext.i.auth.SignUp(NicknameInput.text);
			}
			else {
				LicenceDialog.Show(() => {
					licenceAccepted = true;
					GameContext.i.auth.SignUp(NicknameInput.text);
				});
			}
		}

		public void SignOut() {
			EnableInteractableControls(false);
			GameContext.i.auth.SignOutSocial(UpdateAuthStatus);
		}

		/// <summary>
		/// Re-enables the controls and shows the connected panel only for social auth data.
		/// Switching to social clears _authData, and it empties the nickname field only when that
		/// field was showing an existing account's nickname.
		/// </summary>
		private void UpdateAuthStatus() {
			EnableInteractableControls(true);
			var auth = GameContext.i.auth.GetCurrentAuthData();
			var isSocial = auth != null && auth.IsSocial();
			SocialLogInPanel.SetActive(!isSocial);
			SocialConnectedPanel.SetActive(isSocial);
			if (isSocial) {
				SocialConnectedTitle.text = LocalizationManager.GetLocalizedValue("auth.login.social.connected", auth.authType);
				SocialConnectedFacebook.SetActive(auth.authType == AuthType.FACEBOOK);
				SocialConnectedGoogle.SetActive(auth.authType == AuthType.GOOGLE);
				NicknameInput.interactable = true;
				if (_authData != null) NicknameInput.text = string.Empty;
				_authData = null;
				NicknameDeviceId.SetActive(false);
			}
				
			UpdatePlatformDepended(isSocial);
		}


		private void EnableInteractableControls(bool enable) {
			NicknameInput.interactable = enable;
			CreateBtn.interactable = enable;
			FbBtn.interactable = enable;
			GoogleBtn.interactable = enable;
			LogOutBtn.interactable = enable;
		}

		/// <summary>
		/// Shows an existing account by locking its nickname into the field and showing the
		/// device-id note. Passing null unlocks an empty field. In both cases the create button and
		/// the input stay visible.
		/// </summary>
		public void ShowCurrentNickname(FAuthData authData) {
			_authData = authData;
			NicknameInput.text = authData != null ? authData.info.nickname : string.Empty;
			NicknameInput.interactable = authData == null;
			NicknameDeviceId.SetActive(authData != null);
			NicknameValidationError.gameObject.SetActive(false);
			
			DevSignInPanel.SetActive(false);

			UpdatePlatformDepended(true);
		}

		/// <summary>
		/// The non-social state hides the nickname input and create button and moves the social
		/// login panel to anchored position (0, 500).
		/// </summary>
		private void UpdatePlatformDepended(bool isSocial) {
			if (isSocial) {
				CreateBtn.gameObject.SetActive(true);
				inputNicknameObj.SetActive(true);
			}
			else {
				RectTransform rect = (RectTransform)SocialLogInPanel.transform;
				rect.anchoredPosition = new Vector2(0, 500);
				CreateBtn.gameObject.SetActive(false);
				inputNicknameObj.SetActive(false);
			}
		}

		/// <summary>
		/// With dev auth data, the login button is enabled and the input is cleared. Without it,
		/// the button is disabled and the input gets the test nickname. The auth type label reads
		/// GetCurrentAuthData directly.
		/// </summary>
		public void ShowDevSignIn(FAuthData devAuthData) {
			_authData = devAuthData;

			DevSignInPanel.SetActive(true);

			DevCurrentAuthTypeText.text = GameContext.i.auth.GetCurrentAuthData().authType.ToString();
			DevCurrentNicknameText.text = devAuthData != null ? devAuthData.info.nickname : null;
			DevLoginButton.interactable = devAuthData != null;
			DevLoginInput.text = devAuthData != null ? null : "Draconius";
		}

		public void DevSignInContinue() {
			GameContext.i.auth.EnterGame(_authData);
		}

		public void DevSignIn() {
			GameContext.i.auth.DevSignIn(DevLoginInput.text, true);
		}

		

		public void SetNicknameToProposed() {
			NicknameInput.text = PossibleNickname.text;
		}
		public void OnLoginInputChanged() {
			NicknameBusyWarn.SetActive(false);
		}

		public override bool IsDestroyable() {
			return true;
		}

		/// <summary>
		/// Releasing Escape with no modal dialog open suppresses the back-button handling and opens
		/// the close-application dialog.
		/// </summary>
		protected  void Update() {
			if (Input.GetKeyUp(KeyCode.Escape) && !ModalDialog.IsOpen) {
				BackButtonBehaviour.Suppress();
				CloseApplicationDialog.Show();
			}
		}
	}
}
