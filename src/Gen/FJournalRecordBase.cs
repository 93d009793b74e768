/*
 * Serializes a journal entry: a 64-bit date, an EventLogType and a string-to-string details
 * dictionary. Dictionary keys are unique, so each details key can appear only once.
 */
using System.Collections.Generic;
using ElriVex.Serializer;


namespace Gen {
public abstract class FJournalRecordBase : FObject {
	public long date;
	public EventLogType type;
	public Dictionary<string, string> details;

	public void ReadExternal(FInputStream stream) {
		date = stream.ReadInt64();
		type = (EventLogType)stream.ReadEnum(typeof(EventLogType));
		details = (Dictionary<string, string>)stream.ReadDynamicObject();
	}

	public void WriteExternal(FOutputStream stream) {
		stream.WriteInt64(date);
		stream.WriteEnum(type);
		stream.WriteDynamicObject(details);
	}
}}
