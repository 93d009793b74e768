/*
 * Builds a request for a wild creature that carries only its id and the veryFirst flag.
 */
using System;
using Gen;

namespace ElriVex.Command
{
    public class FCreatureRequest : FCreatureRequestBase
    {
        public static FCreatureRequest of(FWildCreature creature, Boolean veryFirst)
        {
            return new FCreatureRequest { id = creature.id, veryFirst = veryFirst };
        }
    }
}
