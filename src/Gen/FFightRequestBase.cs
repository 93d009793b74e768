/*
 * Serializes a fight request: a list of FFightItem exchanges, leave and timeout flags, and three
 * int counters.
 */
using System.Collections.Generic;
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FFightRequestBase : FObject {
	public List<FFightItem> items;
	public bool leaveBattle;
	public bool timeout;
	public int dodges;
	public int successfulDodges;
	public int chargedAttacksByAi;

	public void ReadExternal(FInputStream stream) {
		items = (List<FFightItem>)stream.ReadDynamicObject();
		leaveBattle = stream.ReadBoolean();
		timeout = stream.ReadBoolean();
		// The counters are transferred as-is. Nothing checks successfulDodges against dodges, so
		// both 3 of 5 and 6 of 5 round-trip.
		dodges = stream.ReadInt32();
		successfulDodges = stream.ReadInt32();
		chargedAttacksByAi = stream.ReadInt32();
	}

	public void WriteExternal(FOutputStream stream) {
		stream.WriteDynamicObject(items);
		stream.WriteBoolean(leaveBattle);
		stream.WriteBoolean(timeout);
		stream.WriteInt32(dodges);
		stream.WriteInt32(successfulDodges);
		stream.WriteInt32(chargedAttacksByAi);
	}
}}
