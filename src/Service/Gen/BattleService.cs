/*
 * Builds call descriptors for battles. Each method only constructs a new Async whose type argument
 * is the expected reply, passing the service name, the method name and its arguments in parameter
 * order. Renaming a method or reordering its parameters therefore changes the strings and the
 * argument order the Async receives. The class holds no state of its own.
 */
using System.Collections.Generic;
using ElriVex.Command;

namespace Service.Gen
{
    public class BattleService
    {
        /// <summary>
        /// Both possible-attacker calls send no arguments and expect the same FUserCreaturesList
        /// reply type; only the method name string differs.
        /// </summary>
        public Async<FUserCreaturesList> GetPossibleArenaAttackers() => new Async<FUserCreaturesList>("BattleService", "GetPossibleArenaAttackers");

        public Async<FUserCreaturesList> GetPossibleWizardAttackers() => new Async<FUserCreaturesList>("BattleService", "GetPossibleWizardAttackers");

        public Async<FFightUpdate> AttackArena(FAttackArenaRequest request) => new Async<FFightUpdate>("BattleService", "AttackArena", request);

        public Async<FUpdate> AddDefenderToArena(FBuildingRequest arena, FClientRequest clientRequest, string creatureId) => new Async<FUpdate>("BattleService", "AddDefenderToArena", arena, clientRequest, creatureId);

        public Async<FWizardBattleInfo> GetWizardBattleInfo() => new Async<FWizardBattleInfo>("BattleService", "GetWizardBattleInfo");

        /// <summary>
        /// Unlike AttackArena, this call takes the arena's building request beside the fight
        /// request and expects an FArenaBattleResult.
        /// </summary>
        public Async<FArenaBattleResult> UpdateArenaBattle(FBuildingRequest arena, FFightRequest request) => new Async<FArenaBattleResult>("BattleService", "UpdateArenaBattle", arena, request);

        public Async<FWizardBattleInfo> EnhanceWizardLimit() => new Async<FWizardBattleInfo>("BattleService", "EnhanceWizardLimit");

        /// <summary>
        /// The attacker ids are forwarded as a single list argument.
        /// </summary>
        public Async<FFightUpdate> FindWizardBattle(List<string> attackerIds) => new Async<FFightUpdate>("BattleService", "FindWizardBattle", attackerIds);

        /// <summary>
        /// Async&lt;object&gt; marks a call that expects no typed reply.
        /// </summary>
        public Async<object> StartedWizardBattle() => new Async<object>("BattleService", "StartedWizardBattle");

        public Async<FWizardBattleResult> UpdateWizardBattle(FFightRequest request) => new Async<FWizardBattleResult>("BattleService", "UpdateWizardBattle", request);
    }
}
