/*
 * Builds Async calls to start an encounter, give it up, or send fight progress. Only
 * UpdateEncounterDetails expects a battle result, and GiveUpEncounter expects no typed reply.
 */
using ElriVex.Command;

namespace Service.Gen
{
    public class EncounterService
    {
        public Async<FEncounterUpdate> StartEncounter(FStartEncounterRequest request) => new Async<FEncounterUpdate>("EncounterService", "StartEncounter", request);

        public Async<object> GiveUpEncounter() => new Async<object>("EncounterService", "GiveUpEncounter");

        public Async<FEncounterBattleResult> UpdateEncounterDetails(FFightRequest request) => new Async<FEncounterBattleResult>("EncounterService", "UpdateEncounterDetails", request);
    }
}
