/*
 * Building request whose id, coordinates and dungeon id are all set by its constructor.
 */
using System;
using Gen;

namespace ElriVex.Command {
	public class FBuildingRequest : FBuildingRequestBase
	{
		public FBuildingRequest(String id, GeoCoords coords, String dungeonId)
		{
			this.id = id;
			this.coords = coords;
			this.dungeonId = dungeonId;
		}
	}
}
