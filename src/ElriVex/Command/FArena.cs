/*
 * Arena data that records, when created, the seconds elapsed since app startup.
 */
using System;
using Gen;
using Object = System.Object;
using UnityEngine;

namespace ElriVex.Command
{
    public class FArena : FArenaBase
    {
        public float creationTime = Time.realtimeSinceStartup;
    }
}
