/*
 * Abstract base for item update commands that requires every subclass to implement Handle.
 */
using System;
using UnityEngine;
using Object = System.Object;
using Gen;
using Util;
using ElriVex.UI;
using ElriVex.Main;

namespace ElriVex.Command
{
    public abstract class FBaseItemUpdate : FBaseItemUpdateBase
    {
        public abstract void Handle();
    }
}
