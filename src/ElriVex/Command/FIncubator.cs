/*
 * Client-side subclass of FIncubatorBase with no members of its own.
 */
using System;
using Gen;
using UnityEngine;
using Object = System.Object;

namespace ElriVex.Command
{
    public class FIncubator : FIncubatorBase
    {
    }
}
