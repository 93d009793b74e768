/*
 * Request naming the defender and the attacker of an encounter, written as two UTF strings with
 * the defender first; ReadExternal reads them back in that order.
 */
using ElriVex.Serializer;

namespace ElriVex.Command
{
    public class FStartEncounterRequest : FObject
    {
        public string defenderId;
        public string attackerId;

        public void ReadExternal(FInputStream stream)
        {
            defenderId = stream.ReadUtfString();
            attackerId = stream.ReadUtfString();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteUtfString(defenderId);
            stream.WriteUtfString(attackerId);
        }
    }
}
