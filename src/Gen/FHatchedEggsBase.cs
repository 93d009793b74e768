/*
 * Serializes an incubator id, an FEgg and an FLoot after the base fields, in that order both ways.
 */
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FHatchedEggsBase : FBaseItemUpdate {
	public string incubatorId;
	public FEgg egg;
	public FLoot loot;

	public override void ReadExternal(FInputStream stream) {
		base.ReadExternal(stream);
		incubatorId = stream.ReadUtfString();
		egg = (FEgg)stream.ReadDynamicObject();
		loot = (FLoot)stream.ReadDynamicObject();
	}

	public override void WriteExternal(FOutputStream stream) {
		base.WriteExternal(stream);
		stream.WriteUtfString(incubatorId);
		stream.WriteDynamicObject(egg);
		stream.WriteDynamicObject(loot);
	}
}}
