/*
 * Forwards a received creature update to the creature controller's ServerUpdate method.
 */
using System;
using Gen;
using UnityEngine;
using Object = System.Object;
using ElriVex.Main;

namespace ElriVex.Command
{
    public class FCreatureUpdate : FCreatureUpdateBase
    {
        public override void Handle()
        {
            WorldContext.i.creatureController.ServerUpdate(this);
        }
    }
}
