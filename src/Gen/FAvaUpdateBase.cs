/*
 * Serializes an update holding level and experience numbers, coins, dust, collections, bag-full
 * flags and several timed effects, appended after the FBaseItemUpdate fields. ReadExternal and
 * WriteExternal list the same thirty fields in identical order with matching widths. A float
 * written with WriteFloat must be read with ReadFloat, and a long with ReadInt64, or every later
 * field is misaligned. Collections, including the candy dictionary keyed by CreatureType, and
 * nested objects use the dynamic-object calls, while strings use the UTF string calls.
 */
using System.Collections.Generic;
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FAvaUpdateBase : FBaseItemUpdate {
	public int level;
	public float exp;
	public int currentExperience;
	public int nextLevelExperience;
	public long registerDate;
	public float totalDistanceF;
	public int coins;
	public int dust;
	public Dictionary<CreatureType, int> candies;
	public FBuddy buddy;
	public List<FBuff> buffs;
	public List<ArtifactName> artifacts;
	public List<ArtifactName> wearArtifacts;
	public float artifactDustFactor;
	public bool isArtifactsBagFull;
	public bool isBagFull;
	public bool isEggBagFull;
	public List<RecipeType> recipes;
	public GeoCoords altarCoords;
	public string dungeonId;
	public double activationRadius;
	public int slugLeftTime;
	public int scoutChargesLeft;
	public float scoutRadius;
	public long superVisionLeftTime;
	public long superVisionDuration;
	public GeoCoords superVisionCenter;
	public long incenseLeftTime;
	public long incenseDuration;
	public string incenseGenMonstersGroupName;

	/// <summary>
	/// base.ReadExternal runs first to consume the base fields the writer emitted before these.
	/// </summary>
	public override void ReadExternal(FInputStream stream) {
		base.ReadExternal(stream);
		level = stream.ReadInt32();
		// exp is a float while currentExperience and nextLevelExperience are ints; each is
		// transferred separately and nothing here derives one from another.
		exp = stream.ReadFloat();
		currentExperience = stream.ReadInt32();
		nextLevelExperience = stream.ReadInt32();
		registerDate = stream.ReadInt64();
		totalDistanceF = stream.ReadFloat();
		coins = stream.ReadInt32();
		dust = stream.ReadInt32();
		candies = (Dictionary<CreatureType, int>)stream.ReadDynamicObject();
		buddy = (FBuddy)stream.ReadDynamicObject();
		buffs = (List<FBuff>)stream.ReadDynamicObject();
		artifacts = (List<ArtifactName>)stream.ReadDynamicObject();
		wearArtifacts = (List<ArtifactName>)stream.ReadDynamicObject();
		artifactDustFactor = stream.ReadFloat();
		isArtifactsBagFull = stream.ReadBoolean();
		isBagFull = stream.ReadBoolean();
		isEggBagFull = stream.ReadBoolean();
		recipes = (List<RecipeType>)stream.ReadDynamicObject();
		altarCoords = (GeoCoords)stream.ReadDynamicObject();
		dungeonId = stream.ReadUtfString();
		// activationRadius is the only double in the record, so ReadDouble and WriteDouble must
		// stay paired at this exact position.
		activationRadius = stream.ReadDouble();
		// slugLeftTime is an int while the other left-times are longs; changing its width on one
		// side only would misread everything after it.
		slugLeftTime = stream.ReadInt32();
		scoutChargesLeft = stream.ReadInt32();
		scoutRadius = stream.ReadFloat();
		// Each timed effect arrives as a remaining value plus a total duration, so a consumer can
		// compute progress. For example, left 30000 of duration 120000 means a quarter remains.
		// This code does not fix the units.
		superVisionLeftTime = stream.ReadInt64();
		superVisionDuration = stream.ReadInt64();
		superVisionCenter = (GeoCoords)stream.ReadDynamicObject();
		incenseLeftTime = stream.ReadInt64();
		incenseDuration = stream.ReadInt64();
		incenseGenMonstersGroupName = stream.ReadUtfString();
	}

	public override void WriteExternal(FOutputStream stream) {
		base.WriteExternal(stream);
		stream.WriteInt32(level);
		stream.WriteFloat(exp);
		stream.WriteInt32(currentExperience);
		stream.WriteInt32(nextLevelExperience);
		stream.WriteInt64(registerDate);
		stream.WriteFloat(totalDistanceF);
		stream.WriteInt32(coins);
		stream.WriteInt32(dust);
		stream.WriteDynamicObject(candies);
		stream.WriteDynamicObject(buddy);
		stream.WriteDynamicObject(buffs);
		stream.WriteDynamicObject(artifacts);
		stream.WriteDynamicObject(wearArtifacts);
		stream.WriteFloat(artifactDustFactor);
		stream.WriteBoolean(isArtifactsBagFull);
		stream.WriteBoolean(isBagFull);
		stream.WriteBoolean(isEggBagFull);
		stream.WriteDynamicObject(recipes);
		stream.WriteDynamicObject(altarCoords);
		stream.WriteUtfString(dungeonId);
		stream.WriteDouble(activationRadius);
		stream.WriteInt32(slugLeftTime);
		stream.WriteInt32(scoutChargesLeft);
		stream.WriteFloat(scoutRadius);
		stream.WriteInt64(superVisionLeftTime);
		stream.WriteInt64(superVisionDuration);
		stream.WriteDynamicObject(superVisionCenter);
		stream.WriteInt64(incenseLeftTime);
		stream.WriteInt64(incenseDuration);
		stream.WriteUtfString(incenseGenMonstersGroupName);
	}
}}
