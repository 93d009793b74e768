using UnityEngine;

namespace ElriVex.Component
{
    /// <summary>
    /// The level-up effect around the avatar: Play starts all its particle systems.
    /// </summary>
    public class LvlUpFxActivator : MonoBehaviour
    {
        public void Play()
        {
            foreach (var particles in GetComponentsInChildren<ParticleSystem>(true))
            {
                particles.Play();
            }
        }
    }
}
