/*
 * Button that reacts only to left clicks and lets any listener stop the rest of the onClick call
 * by throwing StopInvocationException, which is caught here and dropped.
 */
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ElriVex.UI
{
    public class InteractiveButton : Button
    {
        public override void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            try
            {
                // The listeners are invoked directly, without going through the base class click
                // handling.
                onClick.Invoke();
            }
            catch (Util.StopInvocationException)
            {
                // ignore this exception, it's only here to interrupt event invocation  
            }
        }
    }
}
