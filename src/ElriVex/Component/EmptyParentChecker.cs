using UnityEngine;

namespace ElriVex.Component
{
    /// <summary>
    /// Removes a wrapper object once its last child (the model it holds) is gone.
    /// </summary>
    public class EmptyParentChecker : MonoBehaviour
    {
        void LateUpdate()
        {
            if (transform.childCount == 0)
            {
                Destroy(gameObject);
            }
        }
    }
}
