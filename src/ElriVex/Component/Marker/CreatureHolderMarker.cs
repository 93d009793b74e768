using UnityEngine;

namespace ElriVex.Component.Marker
{
    /// <summary>
    /// Marks the stand-in model shown while a creature's model downloads; on the map it is shown
    /// at map size.
    /// </summary>
    public class CreatureHolderMarker : MonoBehaviour
    {
        public float mapScale = 1f;

        public void AdaptForMap()
        {
            transform.localScale = Vector3.one * mapScale;
        }
    }
}
