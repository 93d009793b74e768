/*
 * Carries two FWildCreature lists after the base fields, wilds first and then inRadar. Both have
 * the same type, so swapping the order in one method would silently exchange the lists.
 */
using System.Collections.Generic;
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FCreatureUpdateBase : FBaseItemUpdate {
	public List<FWildCreature> wilds;
	public List<FWildCreature> inRadar;

	public override void ReadExternal(FInputStream stream) {
		base.ReadExternal(stream);
		wilds = (List<FWildCreature>)stream.ReadDynamicObject();
		inRadar = (List<FWildCreature>)stream.ReadDynamicObject();
	}

	public override void WriteExternal(FOutputStream stream) {
		base.WriteExternal(stream);
		stream.WriteDynamicObject(wilds);
		stream.WriteDynamicObject(inRadar);
	}
}}
