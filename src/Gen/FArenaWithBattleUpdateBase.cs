/*
 * Carries a set of string identifiers after the FBaseItemUpdate fields, read and written as one
 * dynamic object. Because it is a HashSet, duplicate strings collapse into one entry.
 */
using System.Collections.Generic;
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FArenaWithBattleUpdateBase : FBaseItemUpdate {
	public HashSet<string> arenaWithBattle;

	public override void ReadExternal(FInputStream stream) {
		base.ReadExternal(stream);
		arenaWithBattle = (HashSet<string>)stream.ReadDynamicObject();
	}

	public override void WriteExternal(FOutputStream stream) {
		base.WriteExternal(stream);
		stream.WriteDynamicObject(arenaWithBattle);
	}
}}
