/*
 * Serializes an egg: id, item type, passed and total distance, two state flags and an incubator
 * id.
 */
using ElriVex.Serializer;


namespace Gen {
public abstract class FEggBase : FObject {
	public string id;
	public ItemType eggType;
	public float passedDistance;
	public float totalDistance;
	public bool isEggForRoost;
	public bool isHatching;
	public string incubatorId;

	public void ReadExternal(FInputStream stream) {
		id = stream.ReadUtfString();
		eggType = (ItemType)stream.ReadEnum(typeof(ItemType));
		// The two distances are sent separately and progress is left to the consumer. For example,
		// 2.5 of 5 gives one half, but nothing here computes or checks it.
		passedDistance = stream.ReadFloat();
		totalDistance = stream.ReadFloat();
		isEggForRoost = stream.ReadBoolean();
		isHatching = stream.ReadBoolean();
		incubatorId = stream.ReadUtfString();
	}

	public void WriteExternal(FOutputStream stream) {
		stream.WriteUtfString(id);
		stream.WriteEnum(eggType);
		stream.WriteFloat(passedDistance);
		stream.WriteFloat(totalDistance);
		stream.WriteBoolean(isEggForRoost);
		stream.WriteBoolean(isHatching);
		stream.WriteUtfString(incubatorId);
	}
}}
