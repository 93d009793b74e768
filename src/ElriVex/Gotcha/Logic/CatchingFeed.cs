using System;
using ElriVex.Main;
using Gen;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ElriVex.Gotcha.Logic
{
    /// <summary>
    /// The food picked from the items, shown in place of the ball; a tap gives it to the creature.
    /// </summary>
    public class CatchingFeed : MonoBehaviour, IPointerClickHandler
    {
        public RawImage food;

        private ItemType _type;
        private Action<ItemType> _onFeed;

        public void CreateFood(ItemType type, Action<ItemType> onFeed)
        {
            _type = type;
            _onFeed = onFeed;
            food.texture = Prefabs.sprites.GetItemByName(type);
            gameObject.SetActive(true);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            gameObject.SetActive(false);
            _onFeed(_type);
        }
    }
}
