/*
 * Abstract base for loot entries. Subclasses draw their icon into a RawImage and may refine the
 * grouping key.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Util;
using Gen;

namespace ElriVex.Command
{
    public abstract class FBaseLootItem : FBaseLootItemBase
    {
        public abstract void SetSprite(RawImage rawImage);

        /// <summary>
        /// Defaults to the full runtime type name, so all loot of one class gets the same key
        /// unless a subclass overrides this.
        /// </summary>
        public virtual String GetLootGroup()
        {
            return GetType().FullName;
        }
    }
}
