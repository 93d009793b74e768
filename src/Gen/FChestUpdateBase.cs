/*
 * Carries a list of FChest entries after the base fields; the list and its elements travel as one
 * dynamic object.
 */
using System.Collections.Generic;
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FChestUpdateBase : FBaseItemUpdate {
	public List<FChest> chests;

	public override void ReadExternal(FInputStream stream) {
		base.ReadExternal(stream);
		chests = (List<FChest>)stream.ReadDynamicObject();
	}

	public override void WriteExternal(FOutputStream stream) {
		base.WriteExternal(stream);
		stream.WriteDynamicObject(chests);
	}
}}
