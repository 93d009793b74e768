/*
 * Wraps the user's creature list so the whole list travels as a single dynamic-object field.
 */
using System.Collections.Generic;
using ElriVex.Serializer;

namespace ElriVex.Command
{
    public class FUserCreaturesList : FObject
    {
        public List<FUserCreature> userCreatures;

        public void ReadExternal(FInputStream stream)
        {
            userCreatures = (List<FUserCreature>)stream.ReadDynamicObject();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteDynamicObject(userCreatures);
        }
    }
}
