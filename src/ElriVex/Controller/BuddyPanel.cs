/*
 * Shows the current buddy creature: its name, walked distance, candy progress and a 3D model. The
 * panel refreshes itself when avatar updates arrive. With no buddy it sends the player to storage
 * to pick one and returns to the account screen after the server confirms the choice.
 */
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Localization;
using ElriVex.Main;
using ElriVex.Screens;
using ElriVex.UI;
using Service;
using Util;

namespace ElriVex.Controller {
  using System;
  using UnityEngine;
  using UnityEngine.UI;

  public class BuddyPanel : DialogBehaviour {
    public Text buddyName;
    public Image progressFiller;
    public Text totalDistance;
    public Text progressText;
    public GameObject container;
    public Text totalCandies;
    public Text candyType;
    public Text description;
    public RawImage candyImg;

    CreatureWrapper _creatureModel = null;

    #region unity life circle
    protected void Start() {
      // Updates coming from the event bus are ignored while the panel is inactive or has no buddy.
      EventBus.AVATAR_UPDATE.Subscribe(ava => {
        if (ava.buddy != null && gameObject.activeSelf)
          UpdateBuddy(ava.buddy);
      });
    }
    #endregion

    public override void OnShow() {
      // With no buddy the panel opens storage selection and hides itself, so OnHide brings back
      // the account screen.
      if (UserProfile.avaUpdate.buddy == null) {
        SelectBuddy();
        gameObject.SetActive(false);
        OnHide();
        return;
      }
      var buddy = UserProfile.avaUpdate.buddy;
      buddyName.text = LocalizedTitles.Creature(buddy.alias, buddy.creature.ToString());

      UpdateBuddy(buddy);
      
      candyImg.texture = Prefabs.sprites.GetCandyByName(buddy.candyType);
      candyType.text = LocalizedTitles.Candie(buddy.candyType);
      description.text = LocalizationManager.GetLocalizedValue("key.buddy.walkDescription", LocalizedTitles.Candie(buddy.candyType));

      // The model is rebuilt only when the buddy's creature type changes, so reopening the panel
      // for the same buddy keeps the existing model.
      if (_creatureModel == null || _creatureModel.type != buddy.creature) {
        container.ClearChildren();

        var creatureName = UserProfile.avaUpdate.buddy.creature.ToString();
        // Position and scale come from per-creature settings keyed by the creature enum name; a
        // missing entry falls back to the origin and unit scale and logs a warning.
        if (GameContext.i.creaturePositionSettings.ContainsKey(creatureName)) {
          container.transform.localPosition = GameContext.i.creaturePositionSettings[creatureName].pos;
          container.transform.localScale = Vector3.one * GameContext.i.creaturePositionSettings[creatureName].scale;
        } else {
          container.transform.localPosition = Vector3.zero;
          container.transform.localScale = Vector3.one;
          Debug.LogWarning("No position for buddy " + creatureName);
        }

        _creatureModel = Prefabs.creatures.InstantiateCreature(UserProfile.avaUpdate.buddy.creature, container, null);
        _creatureModel.SetLayersRecursively("CreatureDetails");
      }
    }

    void UpdateBuddy(FBuddy buddy) {
      totalDistance.text = LocalizationManager.GetLocalizedValue("key.buddy.totalWalked", FormatMeters(buddy.totalWalkedF));
      
      // The fill is the fraction walked toward the next candy: 1500 of 3000 metres gives 0.5 and
      // the text "1.5 / 3 km".
      progressFiller.fillAmount = buddy.currentWalkedF / buddy.distanceForCandies;
      progressText.text = FormatMeters(buddy.currentWalkedF) + " / " + FormatMeters(buddy.distanceForCandies) + " km";
      totalCandies.text = buddy.totalCandies.ToString();
    }
    
    /// <summary>
    /// Converts metres to kilometres rounded to two decimals: 1234 becomes 1.23.
    /// </summary>
    static double FormatMeters(float meters) {
      return Math.Round(meters / 1000f, 2);  
    }

    public void OnCreatureClick() {
      // Assumes OnShow has already created a model.
      _creatureModel.TriggerAnimation("Exp");      
    }

    public void RefreshBuddy() {
      if (UserProfile.avaUpdate.buddy != null) {
        // Asks for confirmation only when a buddy exists, because switching loses the current
        // progress.
        ModalDialog.Show(LocalizationManager.GetLocalizedValue("key.modal.youWillLoseBuddyProgress"), SelectBuddy);
      }
    }

    void SelectBuddy() {
      // Registers Storage in back-button priority relative to the buddy panel and the account
      // screen before storage opens over them.
      BackButtonBehaviour.SetPriorityOrder("/BuddyPanel", "/Storage");
      BackButtonBehaviour.SetPriorityOrder("/AccountScreen", "/Storage");
      GameContext.i.Storage.Show(
        creature => !creature.isArenaDefender,
        creatureTileController => {
          Services.player.SelectBuddy(creatureTileController.UserCreature.id)
            .OnSuccess(update => {
              // The server update is applied before OnShow runs again, so OnShow reads the new
              // buddy.
              update.Handle();
              GameContext.i.Storage.Hide();
              OnShow();
              // When selection began from the empty state the panel is inactive, so the account
              // screen has to be reopened here.
              if (!gameObject.activeSelf)
                OnHide();
            })
            .OnFail(FadeNotification.ShowError);
        },
        CreaturePanel.CREATURE_LIST_SORT_PERSIST_TAG_BUDDY_SELECT
      );
    }

    public override void OnHide() {
      GameContext.i.ShowScreen<AccountPanelScreen>(Prefabs.screen.account).Prepare(true);
    }
  }
}
