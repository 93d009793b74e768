/*
 * Plays a hit flash. Show starts the halo particles and records the time. Update then tints every
 * material on the child skinned meshes from startColor toward color over the first half of time,
 * and back over the second half. When time has passed, the materials get startColor again and the
 * timestamp is cleared, so Update stays idle until the next Show.
 */
using UnityEngine;

namespace ElriVex.Arena
{
    public class OnHitAnimator : MonoBehaviour
    {
        public ParticleSystem halo;

        public Color startColor = new Color(1, 1, 1);
        public Color color = new Color(1, 0, 0);
        public float time = 1.0f;

        /// <summary>
        /// Null while no flash is running. Calling Show during a flash restarts the ramp from the
        /// new time.
        /// </summary>
        private float? _startShowTime;


        public void Show()
        {
            halo.Play();
            _startShowTime = Time.realtimeSinceStartup;
        }

        protected void Update()
        {
            if (_startShowTime == null)
            {
                return;
            }

            // The renderers are looked up again on every frame while the flash runs.
            var meshRenderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();

            // Worked example with the defaults (white to red, time 1): at delta 0.25 the tint is
            // (1,1,1) + (0,-1,-1) * 0.25 / 0.5 = (1, 0.5, 0.5).
            var maxColor = color - startColor;
            var halfTime = time / 2;
            var delta = Time.realtimeSinceStartup - _startShowTime.Value;
            if (delta < halfTime)
            {
                ChangeMaterialsColor(meshRenderers, startColor + maxColor * delta / halfTime);
            }
            else if (delta < time)
            {
                // The return ramp: the colour moves from startColor + maxColor back to startColor
                // as delta goes from halfTime to time.
                ChangeMaterialsColor(meshRenderers, startColor + maxColor * (time - delta) / halfTime);
            }
            else
            {
                ChangeMaterialsColor(meshRenderers, startColor);
                _startShowTime = null;
            }
        }

        private void ChangeMaterialsColor(System.Collections.Generic.IEnumerable<Renderer> renderers, Color color)
        {
            // Renderer.materials returns this renderer's own material instances, so only this
            // object's meshes are tinted.
            foreach (var skinnedMeshRenderer in renderers)
            {
                foreach (var material in skinnedMeshRenderer.materials)
                {
                    material.color = color;
                }
            }
        }
    }
}
