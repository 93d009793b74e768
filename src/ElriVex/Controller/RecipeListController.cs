/*
 * Lists the player's recipes as rows, rebuilt from the profile each time the panel is enabled. A
 * row tap dispatches the altar-recipe-selected event unless SelectionMode has replaced the handler
 * on the existing rows.
 */
using System;
using System.Collections.Generic;
using ElriVex.Component;
using ElriVex.Component.Widget;
using ElriVex.UI.Magic;
using Gen;
using UnityEngine;
using Util;

namespace ElriVex.Controller
{
    public class RecipeListController : TabPanel
    {
        public GameObject recipesList;
        public GameObject noRecipesText;

        public AltarRecipeRowView rowPrefab;

        private void OnEnable()
        {
            UpdateRecipes(UserProfile.avaUpdate.recipes);
        }

        private void UpdateRecipes(List<RecipeType> recipes)
        {
            // A null or empty list shows the no-recipes text; only a non-null list clears and
            // rebuilds the rows.
            noRecipesText.SetActive(recipes == null || recipes.Count == 0);
            if (recipes != null)
            {
                recipesList.ClearChildren();
                
                foreach (RecipeType recipeType in recipes)
                {
                    AltarRecipeRowView row = Instantiate(rowPrefab);
                    row.SetData(recipeType);
                    row.gameObject.SetParent(recipesList);

                    row.SetOnClick(EventBus.ALTAR_RECIPE_SELECTED.Dispatch);
                }
            }

            StartCoroutine(gameObject.DelayAutoLayout());
        }

        public void SelectionMode(Action<RecipeType> onSelect)
        {
            // Affects only rows already built; the next enable rebuilds them with the event
            // handler again.
            foreach (Transform child in recipesList.transform)
            {
                child.GetComponent<AltarRecipeRowView>().SetOnClick(onSelect);
            }
        }
    }
}
