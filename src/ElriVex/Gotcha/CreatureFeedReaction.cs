using ElriVex.Main;
using Gen;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Gotcha
{
    /// <summary>
    /// The creature's reaction to food: the food's icon and, for candy food, the creature's candy.
    /// </summary>
    public class CreatureFeedReaction : MonoBehaviour
    {
        public RawImage food;
        public RawImage candy;

        public void SetTypes(ItemType foodType, CreatureType candyType)
        {
            food.texture = Prefabs.sprites.GetItemByName(foodType);
            candy.texture = Prefabs.sprites.GetCandyByName(candyType);
            candy.gameObject.SetActive(foodType == ItemType.FOOD_MORE_CANDIES);
        }
    }
}
