using UnityEngine;

namespace ElriVex.Component.Marker
{
    /// <summary>
    /// Marks the root of the battle scene, under which attack effects are placed.
    /// </summary>
    public class BattleWorldMarker : MonoBehaviour
    {
    }
}
