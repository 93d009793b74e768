using UnityEngine.UI;

namespace ElriVex.Component
{
    /// <summary>
    /// The press target of a creature tile: a tap invokes onClick while it is interactable.
    /// </summary>
    public class LongPress : Button
    {
    }
}
