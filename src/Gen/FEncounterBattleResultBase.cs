/*
 * Serializes a battle outcome after the base fields: a victory flag, a nested FLoot and a float
 * resultScreenDelay, read and written in that order.
 */
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FEncounterBattleResultBase : FBaseItemUpdate {
	public bool victory;
	public FLoot loot;
	public float resultScreenDelay;

	public override void ReadExternal(FInputStream stream) {
		base.ReadExternal(stream);
		victory = stream.ReadBoolean();
		loot = (FLoot)stream.ReadDynamicObject();
		resultScreenDelay = stream.ReadFloat();
	}

	public override void WriteExternal(FOutputStream stream) {
		base.WriteExternal(stream);
		stream.WriteBoolean(victory);
		stream.WriteDynamicObject(loot);
		stream.WriteFloat(resultScreenDelay);
	}
}}
