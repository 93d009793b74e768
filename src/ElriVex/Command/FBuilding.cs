/*
 * Applies a received building state, first to the active point panel and then to the building
 * controller.
 */
using System;
using Gen;
using UnityEngine;
using Object = System.Object;
using Util;
using ElriVex.Main;
using ElriVex.UI;

namespace ElriVex.Command
{
    public class FBuilding : FBuildingBase
    {
        public override void Handle()
        {
            WorldContext.i.ActivePointPanel.TryUpdateBuilding(this);
            WorldContext.i.buildingController.OnBuildingUpdate(this);
        }
    }
}
