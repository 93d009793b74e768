/*
 * Builds Async calls for map actions. These fetch the map update, use or scout buildings, leave a
 * dungeon, open chests, and change a building with a lure or a personalization. Calls that change
 * a single building expect that FBuilding back. The rest expect an FUpdate, except
 * StartOpeningChest, which expects no typed reply.
 */
using ElriVex.Command;
using Gen;

namespace Service.Gen
{
    public class MapService
    {
        public Async<FUpdate> GetUpdate(FUpdateRequest request) => new Async<FUpdate>("MapService", "GetUpdate", request);

        /// <summary>
        /// The client request goes before the building request, in that order.
        /// </summary>
        public Async<FUpdate> TryUseBuilding(FClientRequest clientRequest, FBuildingRequest buildingRequest) => new Async<FUpdate>("MapService", "TryUseBuilding", clientRequest, buildingRequest);

        public Async<FUpdate> Scout(FScoutRequest request) => new Async<FUpdate>("MapService", "Scout", request);

        public Async<FUpdate> LeaveDungeon(FClientRequest clientRequest) => new Async<FUpdate>("MapService", "LeaveDungeon", clientRequest);

        public Async<object> StartOpeningChest(FChest chest) => new Async<object>("MapService", "StartOpeningChest", chest);

        public Async<FBuilding> InsertLure(FBuildingRequest buildingRequest) => new Async<FBuilding>("MapService", "InsertLure", buildingRequest);

        /// <summary>
        /// The personalization kind is sent after the building request; cancelling sends the
        /// building request only.
        /// </summary>
        public Async<FBuilding> PersonalizeBuilding(FBuildingRequest buildingRequest, PersonalizedStop type) => new Async<FBuilding>("MapService", "PersonalizeBuilding", buildingRequest, type);

        public Async<FBuilding> CancelBuildingPersonalization(FBuildingRequest buildingRequest) => new Async<FBuilding>("MapService", "CancelBuildingPersonalization", buildingRequest);
    }
}
