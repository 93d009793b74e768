/*
 * Serializes a building after the FBaseItemUpdate fields: id, type, coordinates, dungeon id, a
 * flag and an expiry, then three nested objects for pitstop, arena and altar. The type enum and
 * the three nested slots are sent independently. The code does not tie which slot is filled to the
 * type value.
 */
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FBuildingBase : FBaseItemUpdate {
	public string id;
	public BuildingType type;
	public GeoCoords coords;
	public string dungeonId;
	public bool casted;
	public long expirationTime;
	public FPitstop pitstop;
	public FArena arena;
	public FAltar altar;

	public override void ReadExternal(FInputStream stream) {
		base.ReadExternal(stream);
		id = stream.ReadUtfString();
		type = (BuildingType)stream.ReadEnum(typeof(BuildingType));
		coords = (GeoCoords)stream.ReadDynamicObject();
		dungeonId = stream.ReadUtfString();
		casted = stream.ReadBoolean();
		expirationTime = stream.ReadInt64();
		// The nested reads cast to FPitstop, FArena and FAltar, so the stream must hold objects of
		// those types or their subclasses in these positions.
		pitstop = (FPitstop)stream.ReadDynamicObject();
		arena = (FArena)stream.ReadDynamicObject();
		altar = (FAltar)stream.ReadDynamicObject();
	}

	public override void WriteExternal(FOutputStream stream) {
		base.WriteExternal(stream);
		stream.WriteUtfString(id);
		stream.WriteEnum(type);
		stream.WriteDynamicObject(coords);
		stream.WriteUtfString(dungeonId);
		stream.WriteBoolean(casted);
		stream.WriteInt64(expirationTime);
		stream.WriteDynamicObject(pitstop);
		stream.WriteDynamicObject(arena);
		stream.WriteDynamicObject(altar);
	}
}}
