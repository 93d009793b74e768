/*
 * Fills one bag entry with the item's localized title, description, count, icon and delete button,
 * and can grey the entry out depending on an item type passed in from outside.
 */
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Localization;
using ElriVex.Main;
using Gen;

namespace ElriVex.Controller {
  using UnityEngine;
  using UnityEngine.UI;

 public class BagItemSlot : MonoBehaviour {
    public RawImage icon;
    public Image rulerLine;
    public Text title;
    public Text description;
    public Text count;
    public Button deleteButton;

    public FBagItem item;

    public List<GameObject> disabledCovers;

    /// <summary>
    /// The item is stored before the null check, so a slot without a title text still carries its
    /// item. Heal icons are sized 300, resurrection icons 260, other non-rune items 240, and runes
    /// keep the prefab size.
    /// </summary>
    public void SetData(FBagItem item, int quantity) {
      this.item = item;
      if (title == null) return;

      title.text = LocalizedTitles.Item(item.type);
      description.text = LocalizedTitles.ItemDescription(item.type);
      count.text = quantity.ToString();

      var rimg = icon.gameObject.GetComponent<RawImage>();
      rimg.texture = Prefabs.sprites.GetItemByName(item.type.ToString());
      rimg.enabled = true;

      // highly specific sizes
      if (item.type.IsHeal())
        icon.rectTransform.sizeDelta = new Vector2(300, 300);
      else if (item.type.IsResurrection())
        icon.rectTransform.sizeDelta = new Vector2(260, 260);
      else if (!item.type.IsRune())
        icon.rectTransform.sizeDelta = new Vector2(240, 240);

      deleteButton.gameObject.SetActive(item.removable);
      gameObject.SetActive(true);
    }

    /// <summary>
    /// The covers depend on the type argument, not on this slot's item. They show for every type
    /// except incense, heal, resurrection, super vision, experience booster and shovel.
    /// </summary>
    public void HandleDisableState(ItemType type) {
      disabledCovers.ForEach(go => go.SetActive(
        type != ItemType.INCENSE &&
        !type.IsHeal() &&
        !type.IsResurrection() &&
        type != ItemType.SUPER_VISION &&
        type != ItemType.EXPERIENCE_BOOSTER &&
        type != ItemType.SHOVEL)
      );
    }
  }
}
