/*
 * A quest progress update with a path of ids and coordinates and a building to highlight. It is
 * handled by the quest controller in WorldContext rather than GameContext. Both members follow the
 * base fields in the same order for reading and writing.
 */
using System.Collections.Generic;
using ElriVex.Main;
using ElriVex.Serializer;

namespace ElriVex.Command
{
    public class FQuestUpdate : FBaseItemUpdate
    {
        public List<IdAndCoords> path;
        public IdAndCoords highlightBuilding;

        public override void Handle()
        {
            WorldContext.i.QuestController.OnQuestUpdate(this);
        }

        public override void ReadExternal(FInputStream stream)
        {
            base.ReadExternal(stream);
            path = (List<IdAndCoords>)stream.ReadDynamicObject();
            highlightBuilding = (IdAndCoords)stream.ReadDynamicObject();
        }

        public override void WriteExternal(FOutputStream stream)
        {
            base.WriteExternal(stream);
            stream.WriteDynamicObject(path);
            stream.WriteDynamicObject(highlightBuilding);
        }
    }
}
