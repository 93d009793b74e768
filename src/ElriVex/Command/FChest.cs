/*
 * Chest data with an extra skip flag, which is false unless set.
 */
using System;
using Gen;
using UnityEngine;
using ElriVex.Main;
using Object = System.Object;

namespace ElriVex.Command
{
    public class FChest : FChestBase
    {
        public Boolean skip;
    }
}
