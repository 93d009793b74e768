/*
 * Runs a one-on-one encounter with a single defender and a single attacker taken from the
 * encounter update, and a death on either side ends it. Finishing sends the collected items, dodge
 * and charged-attack counts to the encounter service only once. The service's result is then
 * handled on success. On failure the error is shown and the game returns to the world screen.
 */
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.UI;

namespace ElriVex.Arena
{
    public class EncounterBattle : BaseBattle
    {
        public EncounterBattle(FEncounterUpdate encounter) : base(BattleType.ENCOUNTER)
        {
            defenders = new List<FFightCreature> {encounter.defender};
            attackers = new List<FFightCreature> {encounter.attacker};
        }

        public override void FinishBattle()
        {
            // This guard, together with MarkFinishing, makes repeat calls send no second request,
            // for example when both death callbacks fire.
            if (IsFinishing)
            {
                return;
            }

            MarkFinishing();
            Service.Services.encounter.UpdateEncounterDetails(new FFightRequest
            {
                items = items,
                leaveBattle = LeftBattle,
                timeout = Timeout,
                dodges = dodges,
                successfulDodges = successfulDodges,
                chargedAttacksByAi = chargedAttacks
            })
                .OnSuccess(encounterBattleResult => { encounterBattleResult.Handle(); }).OnFail(error =>
                {
                    FadeNotification.ShowError(error);
                    GameContext.i.ShowWorldScreen(true);
                })
                .RetryOnTryAgainLaterError(10);
        }

        /// <summary>
        /// The change callback is never invoked, because any death finishes the battle.
        /// </summary>
        public override void OnAttackerDeath(System.Action onAttackerChange)
        {
            FinishBattle();
        }

        public override void OnDefenderDeath(System.Action onDefenderChange)
        {
            FinishBattle();
        }

        /// <summary>
        /// Left empty, so a request to swap the attacker changes nothing in an encounter.
        /// </summary>
        public override void ChangeAttacker(FFightCreature attacker)
        {
        }
    }
}
