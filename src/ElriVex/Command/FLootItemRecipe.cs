/*
 * A recipe loot entry. It adds the recipe type after the base fields and looks up the recipe's
 * image by the enum's name.
 */
using System;
using ElriVex.Main;
using ElriVex.Serializer;
using Gen;
using UnityEngine.UI;

namespace ElriVex.Command
{
    public class FLootItemRecipe : FBaseLootItem
    {
        public RecipeType recipe;

        public override void SetSprite(RawImage rawImage)
        {
            rawImage.texture = Prefabs.sprites.GetRecipeByName(recipe.ToString());
        }

        public override String GetLootGroup()
        {
            // The recipe is added to the key, so two different recipes are never merged into one
            // grouped entry.
            return base.GetLootGroup() + "/" + recipe;
        }

        public override void ReadExternal(FInputStream stream)
        {
            base.ReadExternal(stream);
            recipe = (RecipeType)stream.ReadEnum(typeof(RecipeType));
        }

        public override void WriteExternal(FOutputStream stream)
        {
            base.WriteExternal(stream);
            stream.WriteEnum(recipe);
        }
    }
}
