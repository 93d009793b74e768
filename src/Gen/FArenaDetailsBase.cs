/*
 * Reads and writes an arena's detailed state as a fixed sequence of stream fields, placed after
 * whatever FBaseItemUpdate contributes. ReadExternal and WriteExternal walk the same fields in the
 * same order, so that order is the wire format. Adding, removing or reordering a field on one side
 * only shifts every later value and misreads the rest of the record. Primitives use fixed-width
 * calls. Nullable enums, lists and nested objects go through the dynamic-object calls, which take
 * no type argument, so the stream itself must identify each object's type.
 */
using System.Collections.Generic;
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FArenaDetailsBase : FBaseItemUpdate {
	public string id;
	public GeoCoords coords;
	public int combinedName;
	public BuildingType buildingType;
	public int level;
	public int currentExp;
	public int nextLevelExp;
	public int minUseLevel;
	public AllianceType? ownerAlliance;
	public List<FDefenderDetails> defenders;
	public bool canAddDefender;
	public bool canAttack;
	public bool hasRemoteBuildingControlAction;
	public int libraryBlockedCooldown;
	public AllianceType? restrictedForAllianceToCapture;
	public long restrictedForAllianceToCaptureRemainingTime;
	public long protectionRemainingTime;
	public bool capturableGeoPointsLimitReached;
	public FAllianceChooseRequest allianceChooseRequest;

	/// <summary>
	/// base.ReadExternal must run first because the base writer emits its fields before these;
	/// leaving it out would misalign every read below.
	/// </summary>
	public override void ReadExternal(FInputStream stream) {
		base.ReadExternal(stream);
		id = stream.ReadUtfString();
		coords = (GeoCoords)stream.ReadDynamicObject();
		combinedName = stream.ReadInt32();
		buildingType = (BuildingType)stream.ReadEnum(typeof(BuildingType));
		level = stream.ReadInt32();
		currentExp = stream.ReadInt32();
		nextLevelExp = stream.ReadInt32();
		minUseLevel = stream.ReadInt32();
		// Unboxing to AllianceType? turns a null object into a null value rather than a default
		// enum member; a non-null object of an unrelated type throws InvalidCastException.
		ownerAlliance = (AllianceType?)stream.ReadDynamicObject();
		defenders = (List<FDefenderDetails>)stream.ReadDynamicObject();
		canAddDefender = stream.ReadBoolean();
		canAttack = stream.ReadBoolean();
		hasRemoteBuildingControlAction = stream.ReadBoolean();
		libraryBlockedCooldown = stream.ReadInt32();
		// Same nullable pattern as ownerAlliance: a null object yields a null field.
		restrictedForAllianceToCapture = (AllianceType?)stream.ReadDynamicObject();
		restrictedForAllianceToCaptureRemainingTime = stream.ReadInt64();
		protectionRemainingTime = stream.ReadInt64();
		capturableGeoPointsLimitReached = stream.ReadBoolean();
		allianceChooseRequest = (FAllianceChooseRequest)stream.ReadDynamicObject();
	}

	/// <summary>
	/// Mirrors ReadExternal line for line; WriteEnum here pairs with ReadEnum(typeof(BuildingType))
	/// on the reading side.
	/// </summary>
	public override void WriteExternal(FOutputStream stream) {
		base.WriteExternal(stream);
		stream.WriteUtfString(id);
		stream.WriteDynamicObject(coords);
		stream.WriteInt32(combinedName);
		stream.WriteEnum(buildingType);
		stream.WriteInt32(level);
		stream.WriteInt32(currentExp);
		stream.WriteInt32(nextLevelExp);
		stream.WriteInt32(minUseLevel);
		stream.WriteDynamicObject(ownerAlliance);
		stream.WriteDynamicObject(defenders);
		stream.WriteBoolean(canAddDefender);
		stream.WriteBoolean(canAttack);
		stream.WriteBoolean(hasRemoteBuildingControlAction);
		stream.WriteInt32(libraryBlockedCooldown);
		stream.WriteDynamicObject(restrictedForAllianceToCapture);
		stream.WriteInt64(restrictedForAllianceToCaptureRemainingTime);
		stream.WriteInt64(protectionRemainingTime);
		stream.WriteBoolean(capturableGeoPointsLimitReached);
		stream.WriteDynamicObject(allianceChooseRequest);
	}
}}
