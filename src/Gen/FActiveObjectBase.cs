/*
 * Reads and writes the fields in one fixed order, and both methods must stay identical when fields
 * are added or moved. allianceType and coords are sent as tagged dynamic values, so either may be
 * null. creatureName is sent as its enum member name.
 */
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FActiveObjectBase : FObject {
	public bool lost;
	public long timeLeft;
	public int level;
	public AllianceType? allianceType;
	public int combinedName;
	public int creatureCp;
	public string creatureAlias;
	public CreatureType creatureName;
	public int weaklyBonus;
	public string arenaId;
	public GeoCoords coords;

	public void ReadExternal(FInputStream stream) {
		lost = stream.ReadBoolean();
		timeLeft = stream.ReadInt64();
		level = stream.ReadInt32();
		// A NULL tag gives null, and a boxed AllianceType unboxes into the nullable.
		allianceType = (AllianceType?)stream.ReadDynamicObject();
		combinedName = stream.ReadInt32();
		creatureCp = stream.ReadInt32();
		creatureAlias = stream.ReadUtfString();
		creatureName = (CreatureType)stream.ReadEnum(typeof(CreatureType));
		weaklyBonus = stream.ReadInt32();
		arenaId = stream.ReadUtfString();
		coords = (GeoCoords)stream.ReadDynamicObject();
	}

	public void WriteExternal(FOutputStream stream) {
		stream.WriteBoolean(lost);
		stream.WriteInt64(timeLeft);
		stream.WriteInt32(level);
		stream.WriteDynamicObject(allianceType);
		stream.WriteInt32(combinedName);
		stream.WriteInt32(creatureCp);
		stream.WriteUtfString(creatureAlias);
		stream.WriteEnum(creatureName);
		stream.WriteInt32(weaklyBonus);
		stream.WriteUtfString(arenaId);
		stream.WriteDynamicObject(coords);
	}
}}
