/*
 * Base for components that report whether they are active and give a current world position.
 */
using UnityEngine;

namespace ElriVex.Controller.Avatar
{
    public abstract class IPositionController : MonoBehaviour
    {
        public abstract bool IsActive();
        public abstract Vector3 GetCurrentPosition();
    }
}
