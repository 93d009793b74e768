/*
 * Passes received altar details to the altar dialog so it can refresh what it shows.
 */
using Gen;
using UnityEngine;
using ElriVex.Main;

namespace ElriVex.Command
{
    public class FAltarDetails : FAltarDetailsBase
    {
        public override void Handle()
        {
            WorldContext.i.AltarDialog.UpdateDetails(this);
        }
    }
}
