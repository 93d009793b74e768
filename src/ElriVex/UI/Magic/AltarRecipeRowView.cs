/*
 * Shows one row of the recipe list. SetData fills the image, title, description and one icon per
 * required rune. SetOnClick enables the button so that UseRecipe hands the stored recipe to the
 * callback.
 */
using System;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Localization;
using ElriVex.Main;
using Gen;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.UI.Magic {
  public class AltarRecipeRowView : MonoBehaviour {
    public RawImage recipeImg;
    public Text description;
    public Text recipeName;
    public GameObject grid;
    public Button button;
    
    private RecipeType _recipe;
    private Action<RecipeType> _onClick;

    public void SetData(RecipeType recipe) {
      _recipe = recipe;
      recipeImg.texture = Prefabs.sprites.GetRecipeByName(recipe.ToString());
      description.text = LocalizedTitles.RecipeDescr(recipe);
      recipeName.text = LocalizedTitles.Recipe(recipe);
      var runes = UserProfile.config.runes[recipe];
      // Old icons are removed first, so reusing a row for another recipe does not stack icons.
      grid.ClearChildren();
      foreach (var rune in runes) {
        var runeIcon = new GameObject();
        var image = runeIcon.AddComponent<RawImage>();
        image.texture = Prefabs.sprites.GetItemByName(rune.ToString());
        runeIcon.SetParent(grid);
      }
    }

    public void SetOnClick(Action<RecipeType> onClick) {
      // The button is enabled only here. Until a callback is set, UseRecipe does nothing.
      button.enabled = true;
      _onClick = onClick;
    }

    public void UseRecipe() {
      if (_onClick != null) {
        _onClick.Invoke(_recipe);
      }
    }
  }
}
