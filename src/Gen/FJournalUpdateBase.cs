/*
 * Reads and writes the journal record list as one dynamic object. The cast on read needs the
 * stream to give back a List<FJournalRecord>.
 */
using System.Collections.Generic;
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FJournalUpdateBase : FObject {
	public List<FJournalRecord> records;

	public void ReadExternal(FInputStream stream) {
		records = (List<FJournalRecord>)stream.ReadDynamicObject();
	}

	public void WriteExternal(FOutputStream stream) {
		stream.WriteDynamicObject(records);
	}
}}
