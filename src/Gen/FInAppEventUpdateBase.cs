/*
 * Carries a list of InAppEventInfo after the base fields as one dynamic object; base.ReadExternal
 * must stay first to match the writer.
 */
using System.Collections.Generic;
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FInAppEventUpdateBase : FBaseItemUpdate {
	public List<InAppEventInfo> events;

	public override void ReadExternal(FInputStream stream) {
		base.ReadExternal(stream);
		events = (List<InAppEventInfo>)stream.ReadDynamicObject();
	}

	public override void WriteExternal(FOutputStream stream) {
		base.WriteExternal(stream);
		stream.WriteDynamicObject(events);
	}
}}
