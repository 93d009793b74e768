using UnityEngine;

namespace ElriVex.Component.Marker
{
    /// <summary>
    /// Marks the container a SelectionPanel fills with rows.
    /// </summary>
    public class SelectionPanelLayoutMarker : MonoBehaviour
    {
    }
}
