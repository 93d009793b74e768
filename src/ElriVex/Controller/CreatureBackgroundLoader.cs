using System;
using UnityEngine;

namespace ElriVex.Controller {
    public class CreatureBackgroundLoader: MonoBehaviour {
        private float _lastLoadTime = -1;

        public void Update() {
            // Runs at most once every 30 seconds and not before 60 seconds after startup, so
            // preloading stays out of the early session.
            if (_lastLoadTime + 30 < Time.realtimeSinceStartup && Time.realtimeSinceStartup > 60) {
                _lastLoadTime = Time.realtimeSinceStartup;
                foreach(Gen.CreatureType creature in Enum.GetValues(typeof(Gen.CreatureType))) {
                    if (!Main.Prefabs.creatures.IsModelLoaded(creature)) {
                        var container = new GameObject();
                        // The container is inactive so the preloaded model never shows in the
                        // scene; it is destroyed at its first model, even the placeholder: a
                        // download goes on and caches the model without it, and a model that
                        // never loads leaves no container behind.
                        container.SetActive(false);
                        Main.Prefabs.creatures.InstantiateCreature(
                            creature,
                            container,
                            (model, loaded) => {
                                Destroy(container);
                            });
                        // Only one unloaded model is requested per pass; the rest wait for later
                        // passes.
                        break;
                    }
                }
            }
        }
    }
}
