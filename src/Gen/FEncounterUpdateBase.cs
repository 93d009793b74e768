/*
 * Carries an attacker and then a defender as FFightCreature objects after the base fields. Both
 * share a type, so the order is the only thing that tells them apart in the stream.
 */
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FEncounterUpdateBase : FBaseItemUpdate {
	public FFightCreature attacker;
	public FFightCreature defender;

	public override void ReadExternal(FInputStream stream) {
		base.ReadExternal(stream);
		attacker = (FFightCreature)stream.ReadDynamicObject();
		defender = (FFightCreature)stream.ReadDynamicObject();
	}

	public override void WriteExternal(FOutputStream stream) {
		base.WriteExternal(stream);
		stream.WriteDynamicObject(attacker);
		stream.WriteDynamicObject(defender);
	}
}}
