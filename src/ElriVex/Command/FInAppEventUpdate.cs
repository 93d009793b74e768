/*
 * Dispatches each received in-app event on the IN_APP_EVENT channel, one call per event, in list
 * order.
 */
using System;
using Gen;
using Object = System.Object;
using Util;

namespace ElriVex.Command
{
    public class FInAppEventUpdate : FInAppEventUpdateBase
    {
        public override void Handle()
        {
            foreach(InAppEventInfo eventInfo in events) {
                EventBus.IN_APP_EVENT.Dispatch(eventInfo);
            }
        }
    }
}
