/*
 * Fight update whose Handle does nothing. Its ToString prints the attackers and defenders on
 * separate lines.
 */
using System;
using Gen;
using Object = System.Object;

namespace ElriVex.Command
{
    public class FFightUpdate : FFightUpdateBase
    {
        public override void Handle()
        {
        }

        public override String ToString()
        {
            return "FFightUpdate(attackers = " + attackers + "\ndefenders=" + defenders + ")";
        }
    }
}
