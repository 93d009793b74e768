/*
 * Forwards a received chest update to the chest controller's ServerUpdate method.
 */
using System;
using Gen;
using UnityEngine;
using Object = System.Object;
using ElriVex.Main;
using Util;

namespace ElriVex.Command
{
    public class FChestUpdate : FChestUpdateBase
    {
        public override void Handle()
        {
            WorldContext.i.chestController.ServerUpdate(this);
        }
    }
}
