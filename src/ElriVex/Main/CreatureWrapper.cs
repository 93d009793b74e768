/*
 * Keeps a persistent wrapper GameObject and swaps the model child inside it, so a placeholder can
 * be replaced when the real model arrives. The layer and animation trigger last set are
 * remembered. After the init callback runs, they are applied again to each new model.
 */
using System;
using ElriVex.Component;
using Gen;
using UnityEngine;

namespace ElriVex.Main
{
    public class CreatureWrapper : BaseLoadResourceWrapper
    {
        public readonly CreatureType type;
        private readonly GameObject _wrapperGameObject;
        private readonly Action<GameObject, bool> _init;
        private GameObject _modelGameObject;
        private string _layer;
        private string _anim;
        
        public CreatureWrapper(CreatureType type, GameObject wrapperGameObject, GameObject modelGameObject, bool modelLoaded, Action<GameObject, bool> init)
        {
            this.type = type;
            _wrapperGameObject = wrapperGameObject;
            _init = init;
            // Going through ChangeModel means the init callback also runs for the first model.
            ChangeModel(modelGameObject, modelLoaded);
        }

        public Transform transform
        {
            get { return _wrapperGameObject.transform; }
        }

        public void SetLayersRecursively(string layer)
        {
            // Recorded so ChangeModel can apply it to later models.
            _modelGameObject.SetLayersRecursively(layer);
            _layer = layer;
        }

        public void TriggerAnimation(string anim)
        {
            _modelGameObject.GetComponent<Animator>().SetTrigger(anim);
            _anim = anim;
        }

        public void ChangeModel(GameObject newModelGameObject, bool modelLoaded)
        {
            // Unity reports a destroyed object as null. The incoming model is then destroyed
            // rather than left orphaned in the scene.
            if (_wrapperGameObject == null)
            {
                // Wrapper is already destroyed
                UnityEngine.Object.Destroy(newModelGameObject);
                return;
            }
            if (_modelGameObject != null)
            {
                UnityEngine.Object.Destroy(_modelGameObject);
            }

            _modelGameObject = newModelGameObject;
            _modelGameObject.SetParent(_wrapperGameObject);
            // init runs before the layer and trigger are applied again, so those stored values
            // override anything init sets.
            if (_init != null)
            {
                _init(_modelGameObject, modelLoaded);
            }
            if (_layer != null)
            {
                _modelGameObject.SetLayersRecursively(_layer);
            }
            if (_anim != null)
            {
                _modelGameObject.GetComponent<Animator>().SetTrigger(_anim);
            }
        }
    }
}
