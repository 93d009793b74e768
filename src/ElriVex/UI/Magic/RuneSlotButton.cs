using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Component.Audio;
using ElriVex.Component.Localization;
using ElriVex.Main;
using Service;
using Gen;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.UI.Magic {
  /// <summary>
  /// One altar slot, showing the rune the recipe needs there and who placed it.
  /// </summary>
  public class RuneSlotButton : MonoBehaviour {
    public Text owner;
    public RawImage rune;
    public Image bg;

    private static readonly Color HalfAlpa = new Color(1f, 1f, 1f, 0.5f);
    private int _slot;
    private string _altarPasswordHash;
    private FAltarDetails _altarDetails;

    public void SetData(FAltarDetails altarDetails, string altarPasswordHash, int slot) {
      _altarDetails = altarDetails;
      _altarPasswordHash = altarPasswordHash;
      _slot = slot;
      List<object> runes = UserProfile.config.runes[_altarDetails.recipeName];
      // when altar is available it has no rune owners (neither rune), thus we disable display
      // certain slots to indicate rune type and owner. Past the end of list, no rune type expected
      if (runes.Count <= slot) {
        rune.gameObject.SetActive(false);
        owner.text = string.Empty;
        bg.color = HalfAlpa;
        return;
      }
      rune.gameObject.SetActive(true);
      // display owner
      ItemType runeType = (ItemType) runes[slot];
      string runeOwner;
      // A slot with an owner name counts as filled; otherwise the empty-slot icon for the needed
      // type shows.
      if (altarDetails.runeOwnerNames.TryGetValue(slot, out runeOwner)) {
        // display owner if has rune type and owner
        owner.text = runeOwner;
        rune.texture =
          Prefabs.sprites.GetItemByName(runeType.ToString());
        bg.color = Color.white;
        return;
      }
      // display rune empty slot if there's no other user's type
      rune.texture = Prefabs.sprites.GetRuneSlot(runeType.ToString());
      owner.text = string.Empty;
      bg.color = HalfAlpa;
    }

    public void PutOrTakeRune() {
      string runeOwner;
      // bag-rune to place on altar
      if (!_altarDetails.runeOwners.TryGetValue(_slot, out runeOwner)) {
        Services.magic.PutRune(
          new FBuildingRequest(_altarDetails.buildingId, _altarDetails.coords, null),
          _altarPasswordHash, _slot)
          .OnSuccess(u => {
            u.OnServerUpdate();
            SoundManager.PlaySound(SoundResources.click);
          })
          .OnFail(e => {
            // The failure may carry fresh altar details; they are handled before the error shows,
            // so the view catches up.
            if (e.args.Length > 0 && e.args[0] is FAltarDetails) {
              ((FAltarDetails) e.args[0]).Handle();
            }
            FadeNotification.ShowError(e);
          });
        return;
      }
      // altar-rune to remove from altar
      if (runeOwner != UserProfile.userInfo.userId) {
        FadeNotification.ShowError(LocalizationManager
            .GetLocalizedValue("key.error.cantTakeAnotherUsersRune"));
        return;
      }
      Services.magic.TakeRune(
          new FBuildingRequest(_altarDetails.buildingId, _altarDetails.coords, null),
          _altarPasswordHash, _slot)
        .OnSuccess(u => {
          u.OnServerUpdate();
          SoundManager.PlaySound(SoundResources.state_change);
        })
        .OnFail(FadeNotification.ShowError);
    }
  }
}
