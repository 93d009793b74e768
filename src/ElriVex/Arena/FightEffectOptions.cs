using System.Collections;
using ElriVex.Command;
using Gen;
using UnityEngine;

namespace ElriVex.Arena
{
    /// <summary>
    /// Sits on an attack effect and lands its hit when the effect's time to live is over. The aim
    /// is the target spot, or else where the enemy stood when the effect appeared; an enemy that
    /// has since moved more than half the skill angle away from it, seen from the attacker, or
    /// that is in its dodge jump, takes the dodged hit.
    /// </summary>
    public class FightEffectOptions : MonoBehaviour
    {
        public void Init(Vector3 from, bool charged, Vector3? target, BaseFighterController enemy, ElementType element,
            float angle, float ttl)
        {
            var aim = target ?? enemy.GetCreatureObject().transform.position;
            StartCoroutine(Hit(from, aim, charged, enemy, enemy.GetFighter(), element, angle, ttl));
        }

        private IEnumerator Hit(Vector3 from, Vector3 aim, bool charged, BaseFighterController enemy,
            FFightCreature aimedAt, ElementType element, float angle, float ttl)
        {
            yield return new WaitForSeconds(ttl);
            // A creature swapped in meanwhile is not the one aimed at.
            if (enemy.GetFighter() == aimedAt)
            {
                var now = enemy.GetCreatureObject().transform.position;
                var movedAway = now != aim && Vector3.Dot((aim - from).normalized, (now - from).normalized) <
                                Mathf.Cos(angle / 2 * Mathf.Deg2Rad);
                var jumping = enemy.defenderDodgeStartTime > 0 &&
                              Time.realtimeSinceStartup - enemy.defenderDodgeStartTime < aimedAt.dodgeMoveTime;
                enemy.OnHitReceived(charged, element, !movedAway && !jumping);
            }

            Destroy(gameObject);
        }
    }
}
