/*
 * Serializes a creature record with its alias, candy type and walked-distance counters, as seven
 * fields in a fixed order.
 */
using ElriVex.Serializer;


namespace Gen {
public abstract class FBuddyBase : FObject {
	public CreatureType creature;
	public string alias;
	public CreatureType candyType;
	public float currentWalkedF;
	public float distanceForCandies;
	public float totalWalkedF;
	public int totalCandies;

	public void ReadExternal(FInputStream stream) {
		// creature and candyType are both CreatureType values, each read with its own ReadEnum
		// call. They are independent fields and may differ.
		creature = (CreatureType)stream.ReadEnum(typeof(CreatureType));
		alias = stream.ReadUtfString();
		candyType = (CreatureType)stream.ReadEnum(typeof(CreatureType));
		// Three floats follow in a row. Swapping any two in only one method would silently
		// exchange their values rather than fail, since they share the same width.
		currentWalkedF = stream.ReadFloat();
		distanceForCandies = stream.ReadFloat();
		totalWalkedF = stream.ReadFloat();
		totalCandies = stream.ReadInt32();
	}

	public void WriteExternal(FOutputStream stream) {
		stream.WriteEnum(creature);
		stream.WriteUtfString(alias);
		stream.WriteEnum(candyType);
		stream.WriteFloat(currentWalkedF);
		stream.WriteFloat(distanceForCandies);
		stream.WriteFloat(totalWalkedF);
		stream.WriteInt32(totalCandies);
	}
}}
