/*
 * Attacker-side fighter whose charged skill cast time is simply the creature's chargedSkillSpeed.
 */
using UnityEngine;

namespace ElriVex.Arena {
    public class AttackerController : BaseFighterController {
        public AttackerController(GameObject creatureObject) : base(creatureObject) {
        }

        protected override float GetChargedSkillCastTime() {
            return fighter.chargedSkillSpeed;
        }
    }
}
