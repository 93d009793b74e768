/*
 * Serializes an incubator entry: incubator id, egg id, remaining uses, roost building id and slot
 * index. Strings and ints alternate, and the order must match exactly between ReadExternal and
 * WriteExternal.
 */
using ElriVex.Serializer;


namespace Gen {
public abstract class FIncubatorBase : FObject {
	public string incubatorId;
	public string eggId;
	public int usagesLeft;
	public string roostBuildingId;
	public int slotIndex;

	public void ReadExternal(FInputStream stream) {
		incubatorId = stream.ReadUtfString();
		eggId = stream.ReadUtfString();
		usagesLeft = stream.ReadInt32();
		roostBuildingId = stream.ReadUtfString();
		slotIndex = stream.ReadInt32();
	}

	public void WriteExternal(FOutputStream stream) {
		stream.WriteUtfString(incubatorId);
		stream.WriteUtfString(eggId);
		stream.WriteInt32(usagesLeft);
		stream.WriteUtfString(roostBuildingId);
		stream.WriteInt32(slotIndex);
	}
}}
