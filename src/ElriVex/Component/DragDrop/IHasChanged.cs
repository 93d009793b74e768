/*
 * Extending IEventSystemHandler lets Unity's ExecuteEvents deliver HasChanged calls to components
 * that implement it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace ElriVex.Component.DragDrop
{
    public interface IHasChanged : IEventSystemHandler
    {
        void HasChanged();
    }
}
