/*
 * Identifies a building by id, coordinates and dungeon id, in that order for both reading and
 * writing. FAttackArenaRequestBase nests it as buildingRequest.
 */
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FBuildingRequestBase : FObject {
	public string id;
	public GeoCoords coords;
	public string dungeonId;

	public void ReadExternal(FInputStream stream) {
		id = stream.ReadUtfString();
		coords = (GeoCoords)stream.ReadDynamicObject();
		dungeonId = stream.ReadUtfString();
	}

	public void WriteExternal(FOutputStream stream) {
		stream.WriteUtfString(id);
		stream.WriteDynamicObject(coords);
		stream.WriteUtfString(dungeonId);
	}
}}
