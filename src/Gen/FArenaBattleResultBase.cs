/*
 * Serializes a battle result after the base update's fields. Flags, counters and prestige values
 * go as fixed-size ints and booleans, loot as a tagged value that may be null, and
 * resultScreenDelay as a float. ReadExternal and WriteExternal list the same fields in the same
 * order, so a new field must be added at the same spot in both.
 */
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FArenaBattleResultBase : FBaseItemUpdate {
	public bool victory;
	public int combinedName;
	public int level;
	public int currentPrestige;
	public int nextLevelPrestige;
	public int prestigeChange;
	public int userExpGained;
	public int creaturesDefeated;
	public bool allyArena;
	public int prestigeBonusKillStronger;
	public int prestigeBonusKillAll;
	public FLoot loot;
	public float resultScreenDelay;

	public override void ReadExternal(FInputStream stream) {
		base.ReadExternal(stream);
		victory = stream.ReadBoolean();
		combinedName = stream.ReadInt32();
		level = stream.ReadInt32();
		currentPrestige = stream.ReadInt32();
		nextLevelPrestige = stream.ReadInt32();
		prestigeChange = stream.ReadInt32();
		userExpGained = stream.ReadInt32();
		creaturesDefeated = stream.ReadInt32();
		allyArena = stream.ReadBoolean();
		prestigeBonusKillStronger = stream.ReadInt32();
		prestigeBonusKillAll = stream.ReadInt32();
		// loot sits between fixed-size fields, so its whole tagged value must be read before
		// resultScreenDelay.
		loot = (FLoot)stream.ReadDynamicObject();
		resultScreenDelay = stream.ReadFloat();
	}

	public override void WriteExternal(FOutputStream stream) {
		base.WriteExternal(stream);
		stream.WriteBoolean(victory);
		stream.WriteInt32(combinedName);
		stream.WriteInt32(level);
		stream.WriteInt32(currentPrestige);
		stream.WriteInt32(nextLevelPrestige);
		stream.WriteInt32(prestigeChange);
		stream.WriteInt32(userExpGained);
		stream.WriteInt32(creaturesDefeated);
		stream.WriteBoolean(allyArena);
		stream.WriteInt32(prestigeBonusKillStronger);
		stream.WriteInt32(prestigeBonusKillAll);
		stream.WriteDynamicObject(loot);
		stream.WriteFloat(resultScreenDelay);
	}
}}
