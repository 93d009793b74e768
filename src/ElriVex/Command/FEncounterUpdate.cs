/*
 * Encounter update whose Handle does nothing. Its ToString prints the attacker and defender on
 * separate lines.
 */
using System;
using Gen;
using Object = System.Object;

namespace ElriVex.Command
{
    public class FEncounterUpdate : FEncounterUpdateBase
    {
        public override void Handle()
        {
        }

        public override String ToString()
        {
            return "FEncounterUpdate(attacker = " + attacker + "\ndefender=" + defender + ")";
        }
    }
}
