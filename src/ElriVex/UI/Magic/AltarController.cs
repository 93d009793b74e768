/*
 * Runs the altar dialog. ShowWithDetails stores the password hash, fills the view from
 * FAltarDetails, shows the dialog and switches the music. While the dialog is active, Update asks
 * the server for the altar details again every five seconds, using the request that UpdateDetails
 * built last, so UpdateDetails must run before the first poll. Whether the cast and change-spell
 * controls appear depends on comparing the user's nickname with the altar owner's. Casting and
 * changing the spell go through Services.magic, and their results come back through
 * OnSpellCastDone and UpdateDetails.
 */
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Component.Audio;
using ElriVex.Component.Localization;
using ElriVex.Controller;
using ElriVex.Main;
using Service;
using Gen;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace ElriVex.UI.Magic {
  public class AltarController : DialogBehaviour {
    /// <summary>
    /// The poll interval is measured with realtimeSinceStartup, so Unity's timeScale does not
    /// stretch it.
    /// </summary>
    const int UpdatePeriodSec = 5;

    public RawImage recipeImg;
    public Text spellName;
    public Text spellDescr;
    public List<RuneSlotButton> runeButtons;
    public InteractiveButton castButton;
    public InteractiveButton changeSpellButton;
    public Text ownerNickName;
    public GameObject ownerNickNameContainer;

    /// <summary>
    /// Set only by ShowWithDetails. It is sent with every poll and handed to each rune slot.
    /// </summary>
    private string _passwordHash;
    private FBuildingRequest _altarRequest;
    /// <summary>
    /// This starts at 0, so the first active Update after five seconds of runtime polls at once.
    /// </summary>
    private float _lastUpdateTime;

    public void ShowWithDetails(string passwordHash, FAltarDetails altarDetails) {
      _passwordHash = passwordHash;
      UpdateDetails(altarDetails);
      Show();
      SoundManager.PlayMusic(MusicResources.music_active_objects);
    }

    public override void OnHide() {
      base.OnHide();
      SoundManager.PlayMusic(MusicResources.music_common);
    }

    protected override void Update() {
      base.Update();
      if (gameObject.activeSelf && Time.realtimeSinceStartup - _lastUpdateTime >= UpdatePeriodSec) {
        // The timestamp is set before the request goes out, so a slow or failing request does not
        // cause another poll until the period has passed again.
        _lastUpdateTime = Time.realtimeSinceStartup;
        Services.magic
          .GetAltarDetailsV2(_altarRequest, _passwordHash)
          .OnSuccess(update => update.OnServerUpdate())
          .OnFail(FadeNotification.ShowError);
      }
    }

    public void UpdateDetails(FAltarDetails altarDetails) {
      // The request is rebuilt from each set of details, so polls, casts and spell changes target
      // the latest building id and coordinates. The dungeon argument is null here.
      _altarRequest = new FBuildingRequest(altarDetails.buildingId, altarDetails.coords, null);
      spellName.text = LocalizedTitles.Recipe(altarDetails.recipeName);
      spellDescr.text = LocalizedTitles.RecipeDescr(altarDetails.recipeName);

      // Update runes displaying
      for (int i = 0; i < runeButtons.Count; i++) {
        // Each slot gets its index. Slots beyond the recipe's rune count show themselves as
        // unused.
        runeButtons[i].SetData(altarDetails, _passwordHash, i);
      }

      // Ownership is decided by nickname equality, not by user id. It drives the four controls
      // below.
      bool isAltarOwner = UserProfile.userInfo.nickname.Equals(altarDetails.ownerNickname);
      castButton.gameObject.SetActive(isAltarOwner);

      List<object> recipeRunes = UserProfile.config.runes[altarDetails.recipeName];
      // Cast button active only if all x runes placed on altar. Owner only, of course.
      castButton.interactable = altarDetails.runeOwnerNames.Count == recipeRunes.Count;

      changeSpellButton.gameObject.SetActive(isAltarOwner);
      ownerNickNameContainer.SetActive(!isAltarOwner);
      ownerNickName.text = altarDetails.ownerNickname;
      recipeImg.texture = Prefabs.sprites.GetRecipeByName(altarDetails.recipeName.ToString());
    }

    public void CastSpell() {
      if (!castButton.interactable) {
        FadeNotification.ShowError(LocalizationManager
          .GetLocalizedValue("key.ServiceException.Cause.RUNES_MISSING"));
        return;
      }
      Services.magic
        .CastSpell(_altarRequest)
        .OnSuccess(OnSpellCastDone)
        .OnFail(FadeNotification.ShowError);
    }
    
    public void ChangeSpell() {
      if (!changeSpellButton.interactable) {
        FadeNotification.ShowError(LocalizationManager
          .GetLocalizedValue("key.error.youAreNotAltarOwner"));
        return;
      }
      BackButtonBehaviour.SetPriorityOrder("/AltarPanel", "/SelectRecipe");
      WorldContext.i.SelectRecipe.Show(DoChangeSpell);
    }

    private void DoChangeSpell(RecipeType recipeName) {
      // The spell changes only after the player confirms. The returned details then re-render this
      // dialog through UpdateDetails.
      ModalDialog.Show(
        LocalizationManager.GetLocalizedValue("key.altar.recipe.change"),
        delegate {
          WorldContext.i.SelectRecipe.Hide();
          Services.magic.ChangeAltarSpell(_altarRequest, recipeName)
            .OnSuccess(UpdateDetails)
            .OnFail(FadeNotification.ShowError);
        });
    }

    public void OnSpellCastDone(FUpdate update) {
      SmoothHide();
      SoundManager.PlaySound(SoundResources.magic_touch);
      // The update may be null. The dialog starts hiding before the update is applied.
      update?.OnServerUpdate();
      FadeNotification.Show(LocalizationManager.GetLocalizedValue("key.altar.castDone"));
    }

    public void SmoothHide() {
      // The base hide runs only when FlashingPanelChange invokes this callback.
      GameContext.i.FlashingPanelChange(delegate { base.SmoothHide(); });
    }
  }
}
