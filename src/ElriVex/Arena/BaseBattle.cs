/*
 * Abstract battle state shared by all battle types. It holds the attacker and defender line-ups
 * and the indices of the currently fighting pair, computes and applies damage, and collects
 * per-pair damage totals into FFightItem records. Subclasses decide what happens when a creature
 * dies, when a creature is swapped in and when the battle ends. The Mark methods and OnEnable set
 * the lifecycle flags.
 */
using System;
using System.Collections.Generic;

using ElriVex.Component.Audio;
using ElriVex.Command;
using Util;
using UnityEngine;

namespace ElriVex.Arena {
    public abstract class BaseBattle {
        public BattleType type;
        public int dodges;
        public int successfulDodges;
        public int chargedAttacks;
        public List<FFightCreature> attackers;
        public List<FFightCreature> defenders;
        /// <summary>
        /// These indices select the current pair for every damage and record call. Subclasses move
        /// them on death or swap, and they must stay within the bounds of their lists.
        /// </summary>
        protected int defenderIdx;
        protected int attackerIdx;
        /// <summary>
        /// Damage received since the last saved record, split by side. AddFightItem flushes both
        /// totals and resets them to 0.
        /// </summary>
        protected float roundDamageAttacker;
        protected float roundDamageDefender;

        protected List<FFightItem> items = new List<FFightItem>();

        public bool IsFinishing { get; private set; }

        public bool Finished { get; private set; }

        public bool LeftBattle { get; private set; }

        public bool Timeout { get; private set; }

        public bool Started { get; private set; }

        protected BaseBattle(BattleType type) {
            this.type = type;
        }

        public FFightCreature GetCurrentAttacker() {
            return attackers[attackerIdx];
        }

        public FFightCreature GetCurrentDefender() {
            return defenders[defenderIdx];
        }

        public float CalculateDamage(bool fromAttacker, bool chargedAttack, bool dodge) {
            var attacking = fromAttacker ? GetCurrentAttacker() : GetCurrentDefender();
            var defending = fromAttacker ? GetCurrentDefender() : GetCurrentAttacker();
            return CalculateDamage(attacking, defending, chargedAttack, dodge);
        }

        private static float CalculateDamage(FFightCreature from, FFightCreature to, bool chargedAttack,
            bool dodge) {
            // For a base hit the damage is dps times cast speed. For example, dps 10 and speed 1.5
            // give 15, and a specAttackCoef of 1.2 raises that to 18. For a charged hit the hold
            // time is added to the speed, so dps 20, speed 1 and hold 0.5 give 30.
            var result = chargedAttack
                ? from.chargedSkillDps*(from.chargedSkillSpeed + from.holdTimeForChargedSkill)
                : from.mainSkillDps*from.mainSkillSpeed;
            result *= from.specAttackCoef;

            if (dodge) {
                // A dodged hit is scaled by the receiver's dodgeDamageRatio. At 0.5, the 18 from
                // the example above becomes 9.
                result *= to.dodgeDamageRatio;
            }

            // Only one element coefficient can apply: increasedDmgTo is checked before
            // decreasedDmgTo.
            if (from.increasedDmgTo == to.type) {
                result *= from.rightElementAttackCoef;
            }
            else if (from.decreasedDmgTo == to.type) {
                result *= from.wrongElementAttackCoef;
            }

            return result;
        }

        /// <summary>
        /// The damage record is saved before the subclass swaps creatures. AddFightItem reads the
        /// current ids, so reversing the order would credit the damage to the incoming creature.
        /// </summary>
        public void AttackerDead(Action onAttackerChange) {
            AddFightItem();
            OnAttackerDeath(onAttackerChange);
        }

        public void DefenderDead(Action onDefenderChange) {
            AddFightItem();
            OnDefenderDeath(onDefenderChange);
        }

        public abstract void FinishBattle();

        public abstract void OnAttackerDeath(Action onAttackerChange);

        public abstract void OnDefenderDeath(Action onDefenderChange);

        public abstract void ChangeAttacker(FFightCreature attacker);

        /// <summary>
        /// Resets only Finished and LeftBattle. Started, IsFinishing and Timeout keep their values.
        /// </summary>
        public void OnEnable() {
            Finished = false;
            LeftBattle = false;
            SoundManager.PlayMusic(MusicResources.music_fight);
        }

        public void MarkStarted() {
            Started = true;
        }

        public void MarkFinishing() {
            IsFinishing = true;
        }

        public void MarkFinished() {
            Finished = true;
        }

        /// <summary>
        /// The pending damage is recorded before FinishBattle so the final exchange is included in
        /// items.
        /// </summary>
        public void LeaveBattle(bool timeout) {
            LeftBattle = true;
            Timeout = timeout;
            AddFightItem();
            FinishBattle();
        }

        protected void AddFightItem() {
            AddFightItem(GetCurrentAttacker().id, GetCurrentDefender().id);
        }

        /// <summary>
        /// A record is added only if either side took damage, so a pair that never exchanged hits
        /// produces no entry.
        /// </summary>
        protected void AddFightItem(string attackerId, string defenderId) {
            if (roundDamageAttacker > 0 || roundDamageDefender > 0) {
                items.Add(new FFightItem {
                    attackerId = attackerId,
                    defenderId = defenderId,
                    attackerDamageReceived = roundDamageAttacker,
                    defenderDamageReceived = roundDamageDefender
                });
                Log.Debug("Saved damage for attacker {0}: {1}", attackerId, roundDamageAttacker);
                Log.Debug("Saved damage for defender {0}: {1}", defenderId, roundDamageDefender);
                roundDamageAttacker = 0;
                roundDamageDefender = 0;
            }
        }

        public float HitDefender(bool chargedAttack, bool fullDmg) {
            return Hit(true, chargedAttack, fullDmg);
        }

        public float HitMyCreature(bool chargedAttack, bool fullDmg) {
            return Hit(false, chargedAttack, fullDmg);
        }

        /// <summary>
        /// fullDmg false means the hit was dodged. The amount TakeDamage returns, rather than the
        /// computed damage, is what goes into the receiving side's round total.
        /// </summary>
        public float Hit(bool fromAttacker, bool chargedAttack, bool fullDmg) {
            var dodge = !fullDmg;
            var damage = this.CalculateDamage(fromAttacker, chargedAttack, dodge);
            var total = fromAttacker
                ? GetCurrentDefender().TakeDamage(damage)
                : GetCurrentAttacker().TakeDamage(damage);
            if (fromAttacker) {
                roundDamageDefender += total;
            }
            else {
                roundDamageAttacker += total;
            }

            return total;
        }

        public void ForEachAttacker(Action<FFightCreature> action) {
            attackers.ForEach(action);
        }
    }
}
