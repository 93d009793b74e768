/*
 * Serializes a dungeon's shape type, rotation, size and coordinates after the base fields.
 */
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FDungeonUpdateBase : FBaseItemUpdate {
	public DungeonShapeType type;
	public float rotation;
	public float size;
	public GeoCoords coords;

	public override void ReadExternal(FInputStream stream) {
		base.ReadExternal(stream);
		type = (DungeonShapeType)stream.ReadEnum(typeof(DungeonShapeType));
		// rotation and size are adjacent floats, so reordering them in only one method would
		// exchange them silently.
		rotation = stream.ReadFloat();
		size = stream.ReadFloat();
		coords = (GeoCoords)stream.ReadDynamicObject();
	}

	public override void WriteExternal(FOutputStream stream) {
		base.WriteExternal(stream);
		stream.WriteEnum(type);
		stream.WriteFloat(rotation);
		stream.WriteFloat(size);
		stream.WriteDynamicObject(coords);
	}
}}
