/*
 * Serializes one arena defender: creature type, alias, cp, element, owner name and level, alliance
 * and an appearance int. Unlike ownerAlliance in FArenaDetailsBase, allianceType here is a
 * non-nullable enum read with ReadEnum, so every defender carries a value.
 */
using ElriVex.Serializer;


namespace Gen {
public abstract class FDefenderDetailsBase : FObject {
	public CreatureType creatureName;
	public string creatureAlias;
	public int creatureCp;
	public ElementType elementType;
	public string ownerName;
	public int ownerLevel;
	public AllianceType allianceType;
	public int userAppearance;

	public void ReadExternal(FInputStream stream) {
		creatureName = (CreatureType)stream.ReadEnum(typeof(CreatureType));
		creatureAlias = stream.ReadUtfString();
		creatureCp = stream.ReadInt32();
		elementType = (ElementType)stream.ReadEnum(typeof(ElementType));
		ownerName = stream.ReadUtfString();
		ownerLevel = stream.ReadInt32();
		// The writer must keep WriteEnum at exactly the three enum positions to match the ReadEnum
		// calls here.
		allianceType = (AllianceType)stream.ReadEnum(typeof(AllianceType));
		userAppearance = stream.ReadInt32();
	}

	public void WriteExternal(FOutputStream stream) {
		stream.WriteEnum(creatureName);
		stream.WriteUtfString(creatureAlias);
		stream.WriteInt32(creatureCp);
		stream.WriteEnum(elementType);
		stream.WriteUtfString(ownerName);
		stream.WriteInt32(ownerLevel);
		stream.WriteEnum(allianceType);
		stream.WriteInt32(userAppearance);
	}
}}
