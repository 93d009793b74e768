/*
 * Lets the player personalize a building's pitstop with one PersonalizedStop type. Show stores the
 * building and resets five item rows. If a personalization already exists, every apply button is
 * disabled except the current type's row, which gets a cancel control. Tapping a row cancels when
 * its type is current; otherwise it opens the description panel, whose confirm runs
 * ApplyPersonalization. That method checks coins against the configured price and opens the donate
 * description when the player is short. Otherwise it sends the request and, on success, deducts
 * the price locally, hides the panel and pushes the updated building to the point panel and the
 * building controller.
 */
using ElriVex.Command;
using ElriVex.Component.Localization;
using ElriVex.Controller;
using ElriVex.Main;
using Service;
using Gen;
using Util;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ElriVex.UI {
  public class PersonalizationPanel : DialogBehaviour {
    public Text balanceValue;
    public PersonalizedItem ballsItem;
    public PersonalizedItem healsItem;
    public PersonalizedItem resusrectionsItem;
    public PersonalizedItem eggsItem;
    public PersonalizedItem foodItem;

    public ActivePointPanel activePointPanel;
    public PersonalizationDescriptionPanel descriptionPanel;
    public ShopDontateDescription donateDescription;

    private FBuilding _building;
    private bool _processing;

    protected override void Awake() {
      base.Awake();
      EventBus.AVATAR_UPDATE.Subscribe(OnUpdateAvatar);
      // The direct call fills the balance label before the first AVATAR_UPDATE event arrives.
      OnUpdateAvatar(UserProfile.avaUpdate);
    }

    private void OnUpdateAvatar(FAvaUpdate avatar) {
      balanceValue.text = avatar.coins.ToString();
    }

    public void Show(FBuilding building) {
      _building = building;
      Show();
      // The balance is refreshed on every show because ApplyPersonalization lowers coins locally
      // without raising that event.
      OnUpdateAvatar(UserProfile.avaUpdate);

      // Rows are reset first so state from a building shown earlier does not carry over.
      ballsItem.ResetState();
      healsItem.ResetState();
      resusrectionsItem.ResetState();
      eggsItem.ResetState();
      foodItem.ResetState();

      if (building.pitstop.personalized != null) {
        ballsItem.DisableApply();
        healsItem.DisableApply();
        resusrectionsItem.DisableApply();
        eggsItem.DisableApply();
        foodItem.DisableApply();

        if (building.pitstop.personalized == PersonalizedStop.BALLS) {
          // SetCancel turns the apply button disabled above back on, so only the current type's
          // row stays tappable. Its tap reaches CancelPersonalization through
          // ShowDescriptionPanel.
          ballsItem.SetCancel();
        }
        else if (building.pitstop.personalized == PersonalizedStop.HEALS) {
          healsItem.SetCancel();
        }
        else if (building.pitstop.personalized == PersonalizedStop.RESURRECTIONS) {
          resusrectionsItem.SetCancel();
        }
        else if (building.pitstop.personalized == PersonalizedStop.EGGS) {
          eggsItem.SetCancel();
        }
        else if (building.pitstop.personalized == PersonalizedStop.FOODS) {
          foodItem.SetCancel();
        }
      }
    }

    public void MakeBallPersonalization() {
      ShowDescriptionPanel(PersonalizedStop.BALLS);
    }

    public void MakeHealsPersonalization() {
      ShowDescriptionPanel(PersonalizedStop.HEALS);
    }

    public void MakeRessurectionsPersonalization() {
      ShowDescriptionPanel(PersonalizedStop.RESURRECTIONS);
    }

    public void MakeEggsPersonalization() {
      ShowDescriptionPanel(PersonalizedStop.EGGS);
    }

    public void MakeFoodPersonalization() {
      ShowDescriptionPanel(PersonalizedStop.FOODS);
    }

    public void CancelPersonalization() {
      ModalDialog.Show(
        LocalizationManager.GetLocalizedValue("key.modal.doYouWantToDeletePersonalization"),
        delegate {
          // Cancelling uses the same refresh steps as applying but changes no coins.
          Services.map.CancelBuildingPersonalization(
            new FBuildingRequest(_building.id, _building.coords, _building.dungeonId))
            .OnSuccess(delegate(FBuilding update) {
              Hide();
              activePointPanel.UpdateInfo(update, activePointPanel.isTooFar());
              WorldContext.i.buildingController.OnBuildingUpdate(update);
              FadeNotification.Show(LocalizationManager.GetLocalizedValue("key.notification.done"));
            })
            .OnFail(FadeNotification.ShowError);
        });
    }

    private void ShowDescriptionPanel(PersonalizedStop type) {
      // The null check covers taps that arrive before any Show has stored a building.
      if (_building != null
          && _building.pitstop.personalized != null
          && _building.pitstop.personalized == type) {
        CancelPersonalization();
        return;
      }

      descriptionPanel.Show(type, delegate { ApplyPersonalization(type); });
    }

    private void ApplyPersonalization(PersonalizedStop type) {
      // Repeated confirms are ignored while a request is in flight. Both callbacks clear the flag.
      if (_processing) {
        return;
      }

      // For example, with a price of 100 and 80 coins, the shop config is fetched and the donate
      // description shows the price of 100. No personalization request is sent.
      if (UserProfile.avaUpdate.coins < UserProfile.config.personalizationPrice) {
        GameContext.i.ShopPanel.UpdateShopConfig(delegate(FShopConfig config) {
          donateDescription.Show(config, UserProfile.config.personalizationPrice);
        });
        return;
      }

      _processing = true;
      Services.map.PersonalizeBuilding(new FBuildingRequest(_building.id, _building.coords, _building.dungeonId), type)
        .OnSuccess(delegate(FBuilding update) {
          _processing = false;
          // The coin balance is lowered locally; this class raises no avatar event for it.
          UserProfile.avaUpdate.coins -= UserProfile.config.personalizationPrice;
          Hide();
          activePointPanel.UpdateInfo(update, activePointPanel.isTooFar());
          WorldContext.i.buildingController.OnBuildingUpdate(update);
          FadeNotification.Show(LocalizationManager.GetLocalizedValue("key.notification.done"));
        })
        .OnFail(delegate(FServiceError error) {
          _processing = false;
          FadeNotification.ShowError(error);
        });
    }

    public override void OnHide() {
      // Closes the subpanels and any open modal so none stays up after the panel closes.
      donateDescription.Close();
      descriptionPanel.Hide();
      ModalDialog.CloseModal();
    }
  }
}
