/*
 * Carries a tile-to-state dictionary after the base fields. As keys, FTile instances rely on their
 * own equality and hash code to keep entries distinct.
 */
using System.Collections.Generic;
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FBuildingUpdateBase : FBaseItemUpdate {
	public Dictionary<FTile, FTileState> tileBuildings;

	public override void ReadExternal(FInputStream stream) {
		base.ReadExternal(stream);
		tileBuildings = (Dictionary<FTile, FTileState>)stream.ReadDynamicObject();
	}

	public override void WriteExternal(FOutputStream stream) {
		base.WriteExternal(stream);
		stream.WriteDynamicObject(tileBuildings);
	}
}}
