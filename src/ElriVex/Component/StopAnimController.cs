using Gen;
using UnityEngine;

namespace ElriVex.Component
{
    /// <summary>
    /// A stop's model states, played by its Animator: picked (zoomed in), used and waiting out its
    /// cooldown, and the glow of a personalized stop.
    /// </summary>
    public class StopAnimController : MonoBehaviour
    {
        public GameObject crystal;
        public GameObject chargeEffect;
        public Animator animator;

        public void ZoomIn()
        {
            animator.SetTrigger("ZoomIn");
        }

        public void ZoomOut()
        {
            animator.SetTrigger("ZoomOut");
        }

        public void SetChargeEffect(PersonalizedStop? personalized)
        {
            chargeEffect.SetActive(personalized != null);
        }

        /// <summary>
        /// Not animated, the model jumps to the state at once.
        /// </summary>
        public void SetCooldown(bool cooldown, bool animated)
        {
            animator.SetBool("Cooldown", cooldown);
            if (!animated)
            {
                animator.Play(cooldown ? "Cooldown" : "Idle");
            }
        }
    }
}
