/*
 * Adds a buff config to a loot item, stored as a dynamic object after the base item's fields. Read
 * and write keep that order.
 */
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FLootItemBuffBase : FBaseLootItem {
	public BuffConfig buff;

	public override void ReadExternal(FInputStream stream) {
		base.ReadExternal(stream);
		buff = (BuffConfig)stream.ReadDynamicObject();
	}

	public override void WriteExternal(FOutputStream stream) {
		base.WriteExternal(stream);
		stream.WriteDynamicObject(buff);
	}
}}
