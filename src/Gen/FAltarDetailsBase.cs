/*
 * After the base update's fields, carries the building id, coordinates, recipe, two int-keyed
 * string maps and the owner nickname. They are read in exactly the order they are written.
 */
using System.Collections.Generic;
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FAltarDetailsBase : FBaseItemUpdate {
	public string buildingId;
	public GeoCoords coords;
	public RecipeType recipeName;
	public Dictionary<int, string> runeOwnerNames;
	public Dictionary<int, string> runeOwners;
	public string ownerNickname;

	public override void ReadExternal(FInputStream stream) {
		base.ReadExternal(stream);
		buildingId = stream.ReadUtfString();
		coords = (GeoCoords)stream.ReadDynamicObject();
		recipeName = (RecipeType)stream.ReadEnum(typeof(RecipeType));
		// Both maps arrive as tagged MAP values whose type is named in the stream, so these casts
		// fail if a different dictionary type was written.
		runeOwnerNames = (Dictionary<int, string>)stream.ReadDynamicObject();
		runeOwners = (Dictionary<int, string>)stream.ReadDynamicObject();
		ownerNickname = stream.ReadUtfString();
	}

	public override void WriteExternal(FOutputStream stream) {
		base.WriteExternal(stream);
		stream.WriteUtfString(buildingId);
		stream.WriteDynamicObject(coords);
		stream.WriteEnum(recipeName);
		stream.WriteDynamicObject(runeOwnerNames);
		stream.WriteDynamicObject(runeOwners);
		stream.WriteUtfString(ownerNickname);
	}
}}
