/*
 * Gives Creadex data equality and hashing that are both derived from its entries sequence, so the
 * two stay consistent with each other.
 */
using System;
using Gen;
using UnityEngine;
using Object = System.Object;
using Util;
using Service;

namespace ElriVex.Command
{
    public class FCreadex : FCreadexBase
    {
        protected Boolean Equals(FCreadexBase other)
        {
            return entries.EnumerableEquals(other.entries);
        }

        public override Boolean Equals(Object obj)
    	{
    		if (ReferenceEquals(null, obj)) return false;
    		if (ReferenceEquals(this, obj)) return true;
    		// The runtime types must match exactly before the entries are compared.
    		if (obj.GetType() != GetType()) return false;
    		return Equals((FCreadexBase)obj);
    	}

    	public override int GetHashCode()
    	{
            return entries.EnumerableHashCode();
    	}
    }
}
