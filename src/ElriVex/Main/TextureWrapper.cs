/*
 * Pairs a resource name with a callback for the loaded texture. OnLoadTexture logs the texture and
 * its name, then forwards it to the callback. Any exception from the callback is caught and logged
 * instead of reaching the caller.
 */
using ElriVex.Component;
using System;
using UnityEngine;

namespace ElriVex.Main {

    public class TextureWrapper : BaseLoadResourceWrapper {

        private readonly Action<Texture2D> _onLoad;
        private readonly String _name;

        public TextureWrapper(string name, Action<Texture2D> onLoad) {
            _onLoad = onLoad;
            _name = name;
        }

        public String GetName() {
            return _name;
        }

        public void OnLoadTexture(Texture2D img) {
            try {
                Debug.Log("img: " + img + " - " + (img == null));
                Debug.Log(img + " - " + ((img != null) ? img.name : "name is null"));
                _onLoad.Invoke(img);
            }
            catch (Exception e) {
                Debug.LogError(e);
            }
        }

    }

}
