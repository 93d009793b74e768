using ElriVex.Command;
using ElriVex.Component;
using Gen;
using UnityEngine;

namespace ElriVex.Gotcha.Logic
{
    /// <summary>
    /// The target ring on the creature. It shrinks from full size to minSize over shrinkTime and
    /// starts again; the further it has shrunk when the ball is thrown, the better the throw. Its
    /// colour shows the catch chance of the current ball. It shows while the ball is aimed and
    /// the creature is not attacking.
    /// </summary>
    public class SightComponent : MonoBehaviour
    {
        public GameObject circle;
        /// <summary>
        /// A point on the ring's edge (beside the circle, not in it), so the ring's size on the
        /// screen can be measured.
        /// </summary>
        public GameObject sizeMarker;
        public float radius = 0.5f;
        public float minSize = 0.2f;
        public float shrinkTime = 1.5f;

        private float _time;
        private bool _paused;

        public bool Dragging { get; set; }

        public bool Attacking { get; set; }

        public float QualityOnPause { get; private set; }

        public void Setup(GameObject creature, FCatchingConfig config, ItemType? ballType)
        {
            transform.SetParent(creature.transform, false);
            var placeholder = creature.GetComponentInChildren<SightPlaceholder>();
            if (placeholder != null)
            {
                transform.position = placeholder.transform.position;
            }

            gameObject.SetLayersRecursively("Gotcha");
            if (ballType.HasValue)
            {
                UpdateSight(config, ballType.Value);
            }
        }

        /// <summary>
        /// The bands are those of the ball's shake: up to 0.33 is hard (red), up to 0.7 medium
        /// (yellow), above that easy (green).
        /// </summary>
        public void UpdateSight(FCatchingConfig config, ItemType ballType)
        {
            float chance;
            config.catchChances.TryGetValue(ballType, out chance);
            var color = chance <= 0.33f ? Color.red : chance <= 0.7f ? new Color(1f, 0.92f, 0.016f) : new Color(0f, 1f, 0f);
            foreach (var particles in GetComponentsInChildren<ParticleSystem>(true))
            {
                var main = particles.main;
                main.startColor = new ParticleSystem.MinMaxGradient(color);
            }
        }

        /// <summary>
        /// The ring stands still while the ball flies; the quality is the part of the shrink done.
        /// </summary>
        public void SetPause(bool pause)
        {
            _paused = pause;
            if (pause)
            {
                QualityOnPause = Shrunk();
            }
        }

        protected void Update()
        {
            if (!_paused)
            {
                _time += Time.deltaTime;
            }

            var size = 1 - (1 - minSize) * Shrunk();
            circle.transform.localScale = Vector3.one * size;
            sizeMarker.transform.localPosition = Vector3.right * (radius * size);
            circle.SetActive(Dragging && !Attacking);
            // Faces the camera, so the marker's offset is seen at full length.
            if (Camera.main != null)
            {
                transform.rotation = Camera.main.transform.rotation;
            }
        }

        private float Shrunk()
        {
            return _time % shrinkTime / shrinkTime;
        }
    }
}
