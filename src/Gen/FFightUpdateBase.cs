/*
 * Serializes fight state after the base fields: attacker and defender creature lists, the defender
 * nickname and a float dodge chance.
 */
using System.Collections.Generic;
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FFightUpdateBase : FBaseItemUpdate {
	public List<FFightCreature> attackers;
	public List<FFightCreature> defenders;
	public string defenderNickname;
	public float dodgeChance;

	public override void ReadExternal(FInputStream stream) {
		base.ReadExternal(stream);
		// attackers and defenders share one list type, so their order is the only marker; a swap
		// in one method exchanges the sides without error.
		attackers = (List<FFightCreature>)stream.ReadDynamicObject();
		defenders = (List<FFightCreature>)stream.ReadDynamicObject();
		defenderNickname = stream.ReadUtfString();
		dodgeChance = stream.ReadFloat();
	}

	public override void WriteExternal(FOutputStream stream) {
		base.WriteExternal(stream);
		stream.WriteDynamicObject(attackers);
		stream.WriteDynamicObject(defenders);
		stream.WriteUtfString(defenderNickname);
		stream.WriteFloat(dodgeChance);
	}
}}
