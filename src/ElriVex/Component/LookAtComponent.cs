using UnityEngine;

namespace ElriVex.Component
{
    /// <summary>
    /// Keeps the object turned to the target each frame; none, it stays as it is.
    /// </summary>
    public class LookAtComponent : MonoBehaviour
    {
        public GameObject lookTarget;

        protected void LateUpdate()
        {
            if (lookTarget != null)
            {
                transform.LookAt(lookTarget.transform);
            }
        }
    }
}
