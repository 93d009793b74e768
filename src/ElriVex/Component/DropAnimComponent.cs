using UnityEngine;

namespace ElriVex.Component
{
    /// <summary>
    /// The drop a picked stop plays in its panel, run by the Animator; Reset rewinds it for the
    /// next stop.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class DropAnimComponent : MonoBehaviour
    {
        public void Reset()
        {
            GetComponent<Animator>().Play("Idle");
        }
    }
}
