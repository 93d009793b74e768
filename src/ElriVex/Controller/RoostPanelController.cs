/*
 * Drives a panel that shows three egg slots for one roost building and lets the player put an egg
 * into a slot. Show stores the building and calls RefreshData, which rebuilds the slots as empty
 * buttons and then requests hatching info. UpdateHatchingInfo uses that reply to fill occupied
 * slots and to mark broken incubators. Timers started in Start re-request the info every ten
 * seconds and check the distance every second. Clicking a slot lists eligible eggs, and picking
 * one starts hatching and rebuilds on success.
 */
namespace ElriVex.Controller
{
	using System;
	using UnityEngine;
	using System.Collections.Generic;
	using Main;
	using ElriVex.Component;
	using ElriVex.Data;
	using ElriVex.Command;
	using Component.Audio;
	using UI;
	using UnityEngine.UI;
	using Component.Localization;

	public class RoostPanelController : MonoBehaviour
	{
		public GameObject eggsInRoostList;
		public GameObject myEggsList;
		public GameObject myEggsPanel;
		public GameObject eggsSelectionPanel;
		public GameObject errorBg;
		public Text errorText;

		/// <summary>
		/// Holds exactly three slot objects after each RefreshData, in slot order, so
		/// incubator.slotIndex can index it directly.
		/// </summary>
		private readonly List<GameObject> _slots = new List<GameObject>();

		private FBuildingRequest _thisBuilding;
		private FUserHatchingInfo _hatchingInfo;
		/// <summary>
		/// Last seen too-far state, which UpdateLabels compares against so that RefreshData runs
		/// only when the state changes.
		/// </summary>
		private bool prevIsTooFar;

		protected void Start()
		{
			// Unity finds these methods by name, so renaming them silently stops the timers.
			// Labels are checked first after 1 s and then every 1 s; eggs after 10 s and then
			// every 10 s.
			InvokeRepeating("UpdateLabels", 1, 1);
			InvokeRepeating("UpdateEggs", 10, 10);
		}

		private void UpdateEggs()
		{
			// The timer keeps firing while the panel is hidden, so this check keeps a hidden panel
			// from sending requests.
			if (gameObject.activeSelf)
			{
				Service.Services.userCreature.GetHatchingInfo().OnSuccess(UpdateHatchingInfo).OnFail(FadeNotification.ShowError);
			}
		}

		private void UpdateLabels()
		{
			if (gameObject.activeSelf && _thisBuilding != null)
			{
				if (prevIsTooFar != isTooFar())
				{
					// The state differed from the new isTooFar result, so flipping the flag makes
					// it equal that result.
					prevIsTooFar = !prevIsTooFar;
					onTooFarChanged(prevIsTooFar);
				}
			}
		}

		private void onTooFarChanged(bool tooFar)
		{
			RefreshData(tooFar);
		}

		private bool isTooFar()
		{
			return GameContext.i.locationManager.isFartherThanActivationRadius(_thisBuilding.coords.toGroundLevel());
		}

		public void Show(FBuildingRequest building, RoostData roostData)
		{
			_thisBuilding = building;
			gameObject.SetActive(true);
			// Setting this before RefreshData keeps the next UpdateLabels tick from seeing a false
			// change and rebuilding again.
			prevIsTooFar = isTooFar();
			RefreshData(prevIsTooFar);
			if (prevIsTooFar) SoundManager.PlaySound(SoundResources.error);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void HideEggsSelectionPanel()
		{
			eggsSelectionPanel.SetActive(false);
		}

		public void PutEggsClick()
		{
		}

		private void RefreshData(bool tooFar)
		{
			eggsSelectionPanel.SetActive(false);
			myEggsPanel.SetActive(false);
			if (tooFar)
			{
				ShowError(LocalizationManager.GetLocalizedValue("key.error.buildingTooFar"));
			}
			else
			{
				ShowError(null);
			}

			eggsInRoostList.ClearChildren();
			// Cleared together with the children so that slot indexes always point at the newly
			// created objects.
			_slots.Clear();
			for (int i = 0; i < 3; i++)
			{
				GameObject egg = Instantiate(Prefabs.ui.items.egg);
				egg.GetComponent<EggItemController>().makeEmptySlot();
				_slots.Add(egg);
				egg.SetParent(eggsInRoostList);
				egg.SetActive(!tooFar);
				// Each listener gets its own copy of the index; capturing i directly would hand 3
				// to every slot.
				int index = i;
				egg.GetComponent<Button>().onClick.AddListener(() => slotClick(index));
			}

			Service.Services.userCreature.GetHatchingInfo().OnSuccess(UpdateHatchingInfo).OnFail(FadeNotification.ShowError);
		}

		private void slotClick(int slotIndex)
		{
			int howManyEggsCanHatch = 0;
			// An egg is eligible if it is a roost egg and is not hatching in an incubator. A
			// hatching egg with a null incubatorId still counts.
			Func<FEgg, bool> checkFn = egg => egg.isEggForRoost && !(egg.isHatching && egg.incubatorId != null);

			if (_hatchingInfo != null)
			{
				foreach (var egg in _hatchingInfo.eggs) {
					if (checkFn(egg)) howManyEggsCanHatch++;
				}
			}
			if (_hatchingInfo == null || howManyEggsCanHatch == 0)
			{
				FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.text.noHutEggs"));
				return;
			}

			eggsSelectionPanel.SetActive(true);
			myEggsPanel.SetActive(true);
			myEggsList.ClearChildren();
			if (_hatchingInfo != null)
			{
				_hatchingInfo.eggs.ForEach(egg =>
				{
					if (checkFn(egg))
					{
						GameObject eggGo = Instantiate(Prefabs.ui.items.egg);
						eggGo.GetComponent<EggItemController>().FillItem(egg);
						eggGo.SetParent(myEggsList);
						eggGo.GetComponent<Button>().onClick.AddListener(() =>
						{
							// On success the panel rebuilds with the stored distance state, which
							// closes both egg panels and fetches the info again.
							Service.Services.userCreature.StartHatchingEggInRoost(egg.id, _thisBuilding, slotIndex)
							.OnSuccess(_ => {RefreshData(prevIsTooFar);})
							.OnFail(FadeNotification.ShowError);
						});
					}
				});
			}
		}

		private void UpdateHatchingInfo(FUserHatchingInfo hatchingInfo)
		{
			_hatchingInfo = hatchingInfo;
			hatchingInfo.eggs.ForEach(egg =>
			{
				if (egg.isEggForRoost && egg.isHatching)
				{
					// Only incubators of this building match, and slotIndex must be 0 to 2, or the
					// lookup in _slots throws.
					FIncubator incubator = hatchingInfo.incubators.Find(i => i.eggId == egg.id && i.roostBuildingId == _thisBuilding.id);
					if (incubator != null)
					{
						GameObject eggGo = _slots[incubator.slotIndex];
						eggGo.GetComponent<EggItemController>().FillItem(egg);

						// freeze button
						eggGo.GetComponent<Button>().onClick.RemoveAllListeners();
						eggGo.GetComponent<Button>().onClick.AddListener(() =>
						{
							Debug.Log("Clicked to egg in roost! Ignore");
						});
					}
				}
			});

			// check for broken ones
			hatchingInfo.incubators.ForEach(inc => {
				// An incubator with usagesLeft of zero or less counts as broken. This loop runs
				// after the egg loop, so a broken slot replaces any egg shown there.
				if (inc.usagesLeft <= 0 && inc.roostBuildingId == _thisBuilding.id)
				{
					GameObject eggGo = _slots[inc.slotIndex];
					eggGo.GetComponent<EggItemController>().MakeBroken();

					// freeze button
					eggGo.GetComponent<Button>().onClick.RemoveAllListeners();
					eggGo.GetComponent<Button>().onClick.AddListener(() =>
					{
						FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.roostIncubatorBroken"));
					});
				}
			});
		}

		public void ShowError(string text)
		{
			// Null hides the background, while an empty string still shows it.
			errorBg.SetActive(text != null);
			errorText.text = text;
		}
	}
}
