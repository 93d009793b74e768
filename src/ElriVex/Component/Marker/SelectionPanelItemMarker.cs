using UnityEngine;

namespace ElriVex.Component.Marker
{
    /// <summary>
    /// Marks the template row of a SelectionPanel.
    /// </summary>
    public class SelectionPanelItemMarker : MonoBehaviour
    {
    }
}
