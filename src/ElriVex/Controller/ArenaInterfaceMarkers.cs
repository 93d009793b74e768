/*
 * Builds a row of marker images, one per place, and highlights the active one, with separate
 * textures for the player's own places. SelectNext shifts the active index and re-textures every
 * child.
 */
using System.Collections.Generic;
using ElriVex.Component;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Controller
{
    public class ArenaInterfaceMarkers : MonoBehaviour
    {
        public Texture2D commonActive;
        public Texture2D commonInactive;
        public Texture2D ownActive;
        public Texture2D ownInactive;

        private int _active;
        private List<bool> _isOwnPlace;

        public void Init(List<bool> isOwnPlace, int activePos)
        {
            gameObject.ClearChildren();
            _active = activePos;
            _isOwnPlace = isOwnPlace;
            for (var i = 0; i < isOwnPlace.Count; i++)
            {
                var marker = new GameObject("Img" + (i + 1));
                var image = marker.AddComponent<RawImage>();
                image.texture = getTexture(isOwnPlace, i);
                // Each image is sized to its texture's pixel size.
                image.rectTransform.sizeDelta = new Vector2(image.texture.width, image.texture.height);
                image.gameObject.SetParent(gameObject);
            }
        }

        private Texture2D getTexture(List<bool> isOwnPlace, int i)
        {
            // Own places and other places each have an active and an inactive texture, chosen by
            // comparing the index with _active.
            if (isOwnPlace[i])
                return i == _active ? ownActive : ownInactive;
            return i == _active ? commonActive : commonInactive;
        }

        public int SelectNext(int dir)
        {
            var count = gameObject.transform.childCount;
            // Clamped to the range 0 to count-1: active 2 of 3 with dir +1 stays 2. With no
            // children the result is -1, the loop does nothing and -1 is returned.
            _active = Mathf.Min(Mathf.Max(0, _active + dir), count - 1);
            for (var i = 0; i < count; i++)
            {
                var image = gameObject.transform.GetChild(i).GetComponent<RawImage>();
                image.texture = getTexture(_isOwnPlace, i);
            }
            return _active;
        }
    }
}
