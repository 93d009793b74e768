/*
 * Drives the panel shown for a single pitstop building. ShowPitstop hides the world widget,
 * character and creatures, reads the FBuilding from the object's PitstopData, and runs the
 * distance check once. After that, a once-per-second check switches the error state whenever the
 * player moves across the activation radius. UpdateInfo fills the labels, lure timer and button
 * states, and OnPick and InsertLure send server requests for the stored building. Hide puts the
 * world objects back. ShowPitstop must run before the other members, because they read buildingObj
 * and _building.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Gen;
using ElriVex;
using ElriVex.Command;
using ElriVex.Controller;
using ElriVex.Component;
using ElriVex.Component.Audio;
using ElriVex.Component.Localization;
using ElriVex.Main;
using ElriVex.Data;
using ElriVex.Controller.ActiveObjects;

namespace ElriVex.UI
{
	public class ActivePointPanel : MonoBehaviour
	{
		private Util.SavableValue<bool> isFirstSpin;
		public Text positionLatitude;
		public Text positionLongitude;
		public PersonalizationPanel personalizationContainer;
		public GameObject personalizationBtn;
		public TextTimer lureTimeLeftText;
		public Text lureBy;
		public GameObject lureGroup;
		public GameObject personalizationGroup;
		public RectTransform personalizationRect;
		public RawImage personalizationImage;
		public GameObject errorContainer;
		public Text errorText;
		public Button insertLureBtn;
		public DropAnimComponent dropAnim;
		public RotateStopCrystal rotateCrystal;
		public GameObject hintUsage;

		/// <summary>
		/// Replaced by each UpdateInfo call, so it holds the latest server state of the building on
		/// display.
		/// </summary>
		private FBuilding _building;
		private Action<GameObject> _onExit;

		[HideInInspector]
		public GameObject buildingObj;

		/// <summary>
		/// Holds the last distance state already applied, so UpdateLabels only reacts when that
		/// state changes.
		/// </summary>
		private bool prevIsTooFar;

		protected void Awake ()
		{
			isFirstSpin = new Util.SavableValue<bool> ("Gogame.ActivePointPanel.isFirstSpin", true);
		}

		protected void Start ()
		{
			InvokeRepeating ("UpdateLabels", 1f, 1f);
		}

		private void UpdateLabels ()
		{
			// The activeSelf test is evaluated first, so isTooFar, which needs buildingObj, only
			// runs while the panel is showing.
			if (gameObject.activeSelf && prevIsTooFar != isTooFar ()) {
				// The state differs from prevIsTooFar here, so its negation is the new value.
				onTooFarChanged (!prevIsTooFar);
			}
		}

		private void onTooFarChanged (bool tooFar)
		{
			prevIsTooFar = tooFar;
			if (tooFar) {
				ShowError (LocalizationManager.GetLocalizedValue ("key.error.buildingTooFar"));
				GameContext.i.ItemsPanel.Close ();
				personalizationContainer.Hide ();
			} else {
				ShowError (null);
				// Example: with the first spin not yet done, level 3 and a hint threshold of 5,
				// the usage hint appears.
				hintUsage.SetActive (isFirstSpin.Value && UserProfile.avaUpdate.level <= UserProfile.config.stopUsageHintTillLevel);
			}
			// ShowPitstop assigns _building before calling this method, so this call gets the
			// current building.
			UpdateInfo (_building, tooFar);
		}

		public void ShowPitstop (GameObject building, Action<GameObject> onExit)
		{
			_onExit = onExit;
			buildingObj = building;
			gameObject.SetActive (true);
			dropAnim.Reset ();
			rotateCrystal.Reset ();
			personalizationContainer.Hide ();
			lureTimeLeftText.gameObject.SetActive (false);
			errorContainer.gameObject.SetActive (false);
			WorldContext.i.SetWidgetActive (false);
			WorldContext.i.Character.SetActive (false);
			WorldContext.i.creatureController.gameObject.SetActive (false);
			_building = buildingObj.GetComponent<PitstopData> ().building;
			// Runs the distance check at once, which also sets prevIsTooFar so the repeating check
			// starts from the current state.
			onTooFarChanged (isTooFar ());

			if (isTooFar ()) {
                SoundManager.PlaySound(SoundResources.error);
			}
		}

		public bool isTooFar ()
		{
			return GameContext.i.locationManager.isFartherThanActivationRadius (
				GoShared.Coordinates.Of (buildingObj.GetComponent <PitstopData> ().transform.position));
		}

		public void UpdateInfo (FBuilding building, bool tooFar)
		{
			_building = building;
			var pitstopData = buildingObj.GetComponent<PitstopData> ();
			pitstopData.SetState (building);

			// A lureBy value containing a dot is treated as a localization key; any other value is
			// shown unchanged.
			lureBy.text = (
				_building.pitstop.lureBy != null && _building.pitstop.lureBy.Contains (".")
					? LocalizationManager.GetLocalizedValue (_building.pitstop.lureBy)
					: _building.pitstop.lureBy);
			lureGroup.SetActive (_building.pitstop.lureBy != null);
			personalizationGroup.SetActive (_building.pitstop.personalized != null);
			if (_building.pitstop.personalized != null) {
				personalizationImage.texture = Prefabs.sprites.GetPersonalization (_building.pitstop.personalized.Value);
			}

			// When the lure group is visible, the personalization block moves down 300 units so
			// the two do not overlap.
			personalizationRect.anchoredPosition = _building.pitstop.lureBy != null
				? new Vector2 (0, -300)
				: Vector2.zero;

			// The personalization button is hidden only for a casted building that is outside a
			// dungeon.
			personalizationBtn.SetActive (!_building.casted || _building.dungeonId != null);

			// Example: with lureTimeFinish at 500 and the real time at 440, 60 seconds remain, so
			// the timer shows and the insert button stays disabled.
			float lureTimeLeft = pitstopData.lureTimeFinish - Time.realtimeSinceStartup;
			lureTimeLeftText.gameObject.SetActive (lureTimeLeft > 0);
			insertLureBtn.gameObject.SetActive (!_building.casted);
			personalizationBtn.GetComponent<Button>().interactable = !tooFar;
			insertLureBtn.interactable = !tooFar && lureTimeLeft <= 0 && !_building.casted && _building.dungeonId == null;
			// When the countdown ends, the callback re-enables lure insertion using the tooFar
			// value passed to this call, not a fresh distance check.
			lureTimeLeftText.Init (lureTimeLeft, delegate {
				insertLureBtn.interactable = !tooFar && !_building.casted && _building.dungeonId == null;
				lureTimeLeftText.gameObject.SetActive (false);
			});
			// The "###.000" format always gives three decimals, and a value under 1 has no leading
			// zero, so 0.5 becomes ".500".
			positionLatitude.text = _building.coords.latitude.ToString ("###.000");
			positionLongitude.text = _building.coords.longitude.ToString ("###.000");
			
			SoundManager.PlaySound(SoundResources.screen_open);
		}

		public void OnClose ()
		{
			Hide();
			// The exit callback runs after Hide has restored the world objects and receives the
			// building that was shown.
			_onExit(buildingObj);
			GameContext.i.lootController.DoShowDelayed();
		}
		
		public void OnPick ()
		{
			if (isTooFar ()) {
				return;
			}

			// A full bag blocks the pick, except at an egg-personalized stop while the egg bag
			// still has room.
			if (UserProfile.avaUpdate.isBagFull) {
				// Workaround to be able to pick eggs from corresponding pitstop
				if (!_building.pitstop.personalized.HasValue ||
				    !_building.pitstop.personalized.Equals (PersonalizedStop.EGGS) ||
				    UserProfile.avaUpdate.isEggBagFull) {
					FadeNotification.ShowError (LocalizationManager.GetLocalizedValue ("key.error.bagIsFull"));
					return;
				}
			}
			// A visible error, such as the too-far message, blocks the request.
			if (errorContainer.activeSelf) {
				return;
			}

			// Clearing this flag keeps the usage hint hidden on later distance changes.
			isFirstSpin.Value = false;
			hintUsage.SetActive (false);
			Service.Services.map.TryUseBuilding (FClientRequest.CurrentLocation (), new FBuildingRequest (_building.id, _building.coords, _building.dungeonId))
				.OnSuccess (u => {
					// On success, the server update is applied before the sound plays; failures go
					// straight to the error notification.
					u.OnServerUpdate ();
					SoundManager.PlaySound(SoundResources.item_appeared);
				}).OnFail (FadeNotification.ShowError);
		}

		public void ShowError (string text)
		{
			// Passing null hides the error container, and OnPick checks that state.
			errorContainer.SetActive (text != null);
			errorText.text = text;
		}

		public void MakeHide ()
		{
			// Skips Hide on an inactive panel, which avoids re-enabling world objects and playing
			// the click sound again.
			if (gameObject.activeSelf) {
				Hide ();
			}
		}

		public void Hide ()
		{
			WorldContext.i.SetWidgetActive (true);
			WorldContext.i.Character.SetActive (true);
			WorldContext.i.creatureController.gameObject.SetActive (true);
			gameObject.SetActive (false);

			SoundManager.PlaySound(SoundResources.click);
		}

		public void OpenPersonalizationPanel ()
		{
			personalizationContainer.Show (_building);
		}

		public void InsertLure ()
		{
			// A disabled button gives a dungeon message or an "already has lure" message; when the
			// player is too far away and not in a dungeon, nothing is shown.
			if (insertLureBtn.interactable == false) {
				if (_building.dungeonId != null) {
					FadeNotification.ShowError (LocalizationManager.GetLocalizedValue ("key.error.cannotUseLureInDungeon"));
				} else if (!isTooFar ()) {
					FadeNotification.ShowError (LocalizationManager.GetLocalizedValue ("key.error.alreadyHasLure"));
				}
				return;
			}

			// Gives the items panel a place in the back-button order above this panel while it is
			// open.
			Util.BackButtonBehaviour.SetPriorityOrder ("/ActivePointPanel", "/ItemsPanel");
			GameContext.i.ItemsPanel.Show (
				delegate(FBagItem bi) {
					// Only lure items with a positive count are offered.
					return bi.count > 0 && bi.type == ItemType.LURE;
				} , "key.text.noLureItems", delegate(ItemType t) {
					// The lure is removed from the local bag cache before the server request is
					// sent, and put back if the request fails.
					var lure = Cache.Bag.GetCachedItem (ItemType.LURE);
					Cache.Bag.RemoveFromCache (ItemType.LURE, 1);

					Service.Services.map.InsertLure (new FBuildingRequest (_building.id, _building.coords, _building.dungeonId))
						.OnSuccess (delegate(FBuilding update) {
							UpdateInfo (update, isTooFar ());
							WorldContext.i.buildingController.OnBuildingUpdate (update);
							FadeNotification.Show (LocalizationManager.GetLocalizedValue ("key.notification.done"));
						})
						.OnFail (delegate(FServiceError error) {
							// The lure is restored only when a cached item existed before the
							// removal.
							if (lure != null) {
								Cache.Bag.AddToCache (lure, 1);
							}
							FadeNotification.ShowError (error);
						});
					// The items panel closes as soon as the request is sent, without waiting for
					// the response.
					GameContext.i.ItemsPanel.Close ();
				});
		}

		public void TryUpdateBuilding (FBuilding building)
		{
			// Updates for other buildings, or updates arriving before any building has been shown,
			// are ignored.
			if (_building != null && _building.id == building.id) {
				UpdateInfo (building, isTooFar ());
			}
		}

		public GameObject GetCrystalMesh ()
		{
			// Returns null when no building has been shown; otherwise returns the crystal of the
			// StopAnimController in the building's children.
			return buildingObj != null ? buildingObj.GetComponentInChildren <StopAnimController> ().crystal : null;
		}
	}
}
