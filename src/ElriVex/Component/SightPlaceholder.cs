using UnityEngine;

namespace ElriVex.Component
{
    /// <summary>
    /// Marks the point of a creature model that sights, effects and hits aim at.
    /// </summary>
    public class SightPlaceholder : MonoBehaviour
    {
    }
}
