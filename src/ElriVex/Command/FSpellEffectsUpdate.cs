/*
 * Update item that carries the arenas a spell hit and, when handled, passes itself to
 * OnSpellEffectsUpdate on the buildingController reached through WorldContext.i.
 */
using System.Collections.Generic;
using ElriVex.Main;
using ElriVex.Serializer;

namespace ElriVex.Command
{
    public class FSpellEffectsUpdate : FBaseItemUpdate
    {
        public List<string> hitArenas;

        public override void Handle()
        {
            WorldContext.i.buildingController.OnSpellEffectsUpdate(this);
        }

        /// <summary>
        /// Base-class fields come first on the wire, then hitArenas; WriteExternal keeps the same
        /// order.
        /// </summary>
        public override void ReadExternal(FInputStream stream)
        {
            base.ReadExternal(stream);
            hitArenas = (List<string>)stream.ReadDynamicObject();
        }

        public override void WriteExternal(FOutputStream stream)
        {
            base.WriteExternal(stream);
            stream.WriteDynamicObject(hitArenas);
        }
    }
}
