/*
 * Serializes one fight exchange: attacker and defender ids and the damage each received. The two
 * float damages must keep the same order on both sides; swapping them would silently credit damage
 * to the wrong creature.
 */
using ElriVex.Serializer;


namespace Gen {
public abstract class FFightItemBase : FObject {
	public string attackerId;
	public string defenderId;
	public float attackerDamageReceived;
	public float defenderDamageReceived;

	public void ReadExternal(FInputStream stream) {
		attackerId = stream.ReadUtfString();
		defenderId = stream.ReadUtfString();
		attackerDamageReceived = stream.ReadFloat();
		defenderDamageReceived = stream.ReadFloat();
	}

	public void WriteExternal(FOutputStream stream) {
		stream.WriteUtfString(attackerId);
		stream.WriteUtfString(defenderId);
		stream.WriteFloat(attackerDamageReceived);
		stream.WriteFloat(defenderDamageReceived);
	}
}}
