/*
 * Adds the candy's creature type and a from-buddy flag to a loot item. They are serialized after
 * the base fields in a fixed order: the enum first, then the boolean.
 */
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FLootItemCandyBase : FBaseLootItem {
	public CreatureType candyType;
	public bool fromBuddy;

	public override void ReadExternal(FInputStream stream) {
		base.ReadExternal(stream);
		candyType = (CreatureType)stream.ReadEnum(typeof(CreatureType));
		fromBuddy = stream.ReadBoolean();
	}

	public override void WriteExternal(FOutputStream stream) {
		base.WriteExternal(stream);
		stream.WriteEnum(candyType);
		stream.WriteBoolean(fromBuddy);
	}
}}
