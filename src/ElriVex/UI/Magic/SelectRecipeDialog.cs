/*
 * Opens the dialog, replaces its content with a new copy of the recipe list prefab and puts that
 * list into selection mode with the given callback.
 */
using Gen;
using ElriVex.Component;
using ElriVex.Controller;
using ElriVex.Main;
using UnityEngine;

namespace ElriVex.UI.Magic {
  public class SelectRecipeDialog : DialogBehaviour {
    public GameObject recipeList;
    public GameObject content;

    public void Show(System.Action<RecipeType> onSelect) {
      Show();
      content.ClearChildren();
      GameObject child = Instantiate(recipeList);
      child.SetParent(content);
      child.GetComponent<RecipeListController>().SelectionMode(onSelect);
    }
  }
}
