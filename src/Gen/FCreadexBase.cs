/*
 * Transfers a list of FCreadexEntry items as a single dynamic object in both directions.
 */
using System.Collections.Generic;
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FCreadexBase : FObject {
	public List<FCreadexEntry> entries;

	public void ReadExternal(FInputStream stream) {
		entries = (List<FCreadexEntry>)stream.ReadDynamicObject();
	}

	public void WriteExternal(FOutputStream stream) {
		stream.WriteDynamicObject(entries);
	}
}}
