/*
 * Gives bag updates equality over allowed size, items and locked runes, so two separately received
 * updates can be compared with Equals and hashed consistently.
 */
using System;
using Gen;
using UnityEngine;
using Util;
using Object = System.Object;

namespace ElriVex.Command
{
    public class FBagUpdate : FBagUpdateBase
    {

        protected Boolean Equals(FBagUpdate other)
        {
            return allowedItemsSize == other.allowedItemsSize && Equals(items, other.items) && Equals(lockedRunes, other.lockedRunes);
        }

        public override bool Equals(Object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact same runtime type, so a subclass instance never equals a plain
            // FBagUpdate.
            if (obj.GetType() != GetType()) return false;
            return Equals((FBagUpdate) obj);
        }

        public override int GetHashCode()
        {
            // Overflow wraps inside unchecked. Null lists contribute 0, and each step multiplies
            // the running hash by 397 before mixing in the next field.
            unchecked
            {
                int hashCode = allowedItemsSize;
                hashCode = (hashCode*397) ^ (items != null ? items.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (lockedRunes != null ? lockedRunes.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
