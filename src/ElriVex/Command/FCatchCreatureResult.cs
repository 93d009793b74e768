/*
 * Catch result command whose Handle does nothing when the message arrives.
 */
using System;
using Gen;
using Object = System.Object;
using UnityEngine;

namespace ElriVex.Command
{
    public class FCatchCreatureResult : FCatchCreatureResultBase
    {
        public override void Handle()
        {
        }
    }
}
