/*
 * Runs a wizard arena battle, taking the defender and attacker lists straight from the fight
 * update. FinishBattle sends the collected items, dodge and charged-attack counts to the battle
 * service only once. On success a non-null update is handled, and the used items are applied to
 * the cached user creatures. On failure the error is shown and the world screen returns.
 */
using ElriVex.Command;
using ElriVex.UI;

namespace ElriVex.Arena
{
    public class WizardBattle : ArenaBattle
    {
        public WizardBattle(FFightUpdate fightUpdate) : base(null, fightUpdate, BattleType.WIZARD)
        {
            defenders = fightUpdate.defenders;
            attackers = fightUpdate.attackers;
        }

        public override void FinishBattle()
        {
            // Together with MarkFinishing, this guard keeps repeat calls from sending a second
            // request.
            if (IsFinishing)
            {
                return;
            }

            MarkFinishing();
            Service.Services.battle.UpdateWizardBattle(new FFightRequest
                {
                    items = items,
                    leaveBattle = LeftBattle,
                    timeout = Timeout,
                    dodges = dodges,
                    successfulDodges = successfulDodges,
                    chargedAttacksByAi = chargedAttacks
                })
                .OnSuccess(update =>
                {
                    // A null update skips both handling and item application, so the cached
                    // creatures stay unchanged.
                    if (update != null)
                    {
                        update.Handle();
                        Cache.UserCreatures.ApplyBattleItems(items);
                    }
                }).OnFail(error =>
                {
                    FadeNotification.ShowError(error);
                    GameContext.i.ShowWorldScreen(true);
                })
                .RetryOnTryAgainLaterError(10);
        }
    }
}
