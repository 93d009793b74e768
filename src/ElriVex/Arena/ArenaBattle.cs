using System;
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.UI;

namespace ElriVex.Arena
{
    /// <summary>
    /// A fight against a building's defenders, one after another, with the player's team; the
    /// next living creature steps in after a death, and the fight ends when a side has none left.
    /// </summary>
    public class ArenaBattle : BaseBattle
    {
        private readonly FBuildingRequest _arena;

        public ArenaBattle(FBuildingRequest arena, FFightUpdate fightUpdate, BattleType type) : base(type)
        {
            _arena = arena;
            defenders = fightUpdate.defenders;
            attackers = fightUpdate.attackers;
        }

        /// <summary>
        /// Same single-request guard and retry behaviour as the encounter fight.
        /// </summary>
        public override void FinishBattle()
        {
            if (IsFinishing)
            {
                return;
            }

            MarkFinishing();
            Service.Services.battle.UpdateArenaBattle(_arena, new FFightRequest
                {
                    items = items,
                    leaveBattle = LeftBattle,
                    timeout = Timeout,
                    dodges = dodges,
                    successfulDodges = successfulDodges,
                    chargedAttacksByAi = chargedAttacks
                })
                .OnSuccess(result =>
                {
                    if (result != null)
                    {
                        result.Handle();
                        Cache.UserCreatures.ApplyBattleItems(items);
                    }
                }).OnFail(error =>
                {
                    FadeNotification.ShowError(error);
                    GameContext.i.ShowWorldScreen(true);
                })
                .RetryOnTryAgainLaterError(10);
        }

        public override void OnAttackerDeath(Action onAttackerChange)
        {
            var next = NextAlive(attackers, attackerIdx);
            if (next < 0)
            {
                FinishBattle();
                return;
            }

            attackerIdx = next;
            onAttackerChange();
        }

        public override void OnDefenderDeath(Action onDefenderChange)
        {
            var next = NextAlive(defenders, defenderIdx);
            if (next < 0)
            {
                FinishBattle();
                return;
            }

            defenderIdx = next;
            onDefenderChange();
        }

        /// <summary>
        /// The round so far is saved for the creature leaving the fight.
        /// </summary>
        public override void ChangeAttacker(FFightCreature attacker)
        {
            AddFightItem();
            attackerIdx = attackers.IndexOf(attacker);
        }

        /// <summary>
        /// The first living creature after the current one, wrapping round, since the player may
        /// have switched to a later one; -1 when none is left.
        /// </summary>
        private static int NextAlive(List<FFightCreature> creatures, int current)
        {
            for (var i = 1; i < creatures.Count; i++)
            {
                var next = (current + i) % creatures.Count;
                if (!creatures[next].IsDead())
                {
                    return next;
                }
            }

            return -1;
        }
    }
}
