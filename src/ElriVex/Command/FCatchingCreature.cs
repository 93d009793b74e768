/*
 * Creature being caught. SetNotFed clears its remaining feed time and its food type.
 */
using System;
using UnityEngine;
using Object = System.Object;
using Util;
using Gen;

namespace ElriVex.Command
{
    public class FCatchingCreature : FCatchingCreatureBase
    {
        public void SetNotFed()
        {
            feedLeftTime = 0;
            feedFoodType = null;
        }
    }
}
