/*
 * Hands a received building update message to the building controller's OnBuildingsUpdate.
 */
using System;
using Gen;
using UnityEngine;
using Object = System.Object;
using ElriVex.Main;
using Util;

namespace ElriVex.Command
{
    public class FBuildingUpdate : FBuildingUpdateBase
    {
        public override void Handle()
        {
            WorldContext.i.buildingController.OnBuildingsUpdate(this);
        }
    }
}
