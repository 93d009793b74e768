/*
 * Encodes an arena attack request: a building reference, a list of chosen creature ids as strings,
 * and coordinates. Both methods use the order buildingRequest, selectedCreatures, coords, and each
 * must keep it to stay compatible with the other.
 */
using System.Collections.Generic;
using ElriVex.Serializer;
using ElriVex.Command;


namespace Gen {
public abstract class FAttackArenaRequestBase : FObject {
	public FBuildingRequest buildingRequest;
	public List<string> selectedCreatures;
	public GeoCoords coords;

	public void ReadExternal(FInputStream stream) {
		buildingRequest = (FBuildingRequest)stream.ReadDynamicObject();
		selectedCreatures = (List<string>)stream.ReadDynamicObject();
		coords = (GeoCoords)stream.ReadDynamicObject();
	}

	public void WriteExternal(FOutputStream stream) {
		stream.WriteDynamicObject(buildingRequest);
		stream.WriteDynamicObject(selectedCreatures);
		stream.WriteDynamicObject(coords);
	}
}}
