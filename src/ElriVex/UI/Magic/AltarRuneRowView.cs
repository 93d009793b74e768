/*
 * Shows one inventory row per rune type. SetData shows the held count and allows conversion at
 * three or more. Convert asks the service to convert, then passes the resulting bag update to the
 * enclosing RuneListController for redrawing and shows a done notice.
 */
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Audio;
using ElriVex.Component.Localization;
using ElriVex.Controller;
using ElriVex.Main;
using Gen;
using Service;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.UI.Magic {
  public class AltarRuneRowView : MonoBehaviour {
    public RawImage runeType;
    public Text runesCountText;
    public Text description;
    public InteractiveButton convertButton;

    private ItemType _type;

    public ItemType Type {
      get { return _type; }
    }

    public void SetData(ItemType type, int count) {
      _type = type;
      runeType.texture = Prefabs.sprites.GetItemByName(type.ToString());
      runesCountText.text = count.ToString();
      description.text = LocalizationManager.GetLocalizedValue("key.altar.rune.descr." + type);

      // hide for RUNE_6
      convertButton.gameObject.SetActive(!ItemType.RUNE_6.Equals(type));
      
      // Conversion needs three runes: with a count of 2 the button stays non-interactable and
      // Convert shows cannotConvert, while a count of 3 lets the request go out.
      convertButton.interactable = count >= 3;
    }

    public void Convert() {
      if (!convertButton.interactable) {
        FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("error.altar.cannotConvert"));
        return;
      }
      Services.magic.ConvertRunes(_type)
        .OnSuccess(u => {
          ServerUpdate(u);
          SoundManager.PlaySound(SoundResources.state_change);
        })
        .OnFail(FadeNotification.ShowError);
    }

    private void ServerUpdate(FBagUpdate update) {
      // This needs a RuneListController among the row's ancestors. The list redraws, not the row.
      gameObject.GetComponentInParent<RuneListController>().UpdateRunes(update);
      FadeNotification.Show(LocalizationManager.GetLocalizedValue("key.notification.done"));
    }
  }
}
