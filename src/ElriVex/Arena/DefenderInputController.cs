/*
 * Turns the defender's creature each frame to face the attacker, unless it is in a main attack
 * whose skill has no aim flag, or in an unaimed charged attack more than 0.35 s after the last
 * charged attack. The time since that charged attack picks how the turn runs. Just after it, the
 * turn is a per-frame partial slerp. A little later it snaps at once. Otherwise it is a timed
 * slerp from the rotation captured when the turn began. The three private fields hold that turn's
 * start time, start rotation and target, and are reset once the yaw is within one degree.
 */
using Util;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Arena
{
    public class DefenderInputController : FighterAnimator
    {
        public DefenderController defender;
        public AttackerController attacker;

        /// <summary>
        /// Zero means no timed turn is running. It is set when a yaw gap over one degree first
        /// appears and cleared when the gap closes.
        /// </summary>
        private float _startRotationTime;
        private Quaternion _startTargetRotation;
        private Quaternion _startRotation;

        private const float AfterChargedAttackStateDuration = 0.25f;
        private const float PostChargedAttackStateDuration = 0.1f;

        protected void Update()
        {
            if (attacker == null || defender == null)
            {
                return;
            }

            // True for 0.25 s after the last charged attack. The next flag covers 0.35 s, so the
            // snap branch below runs only between 0.25 s and 0.35 s.
            var inAfterChargedAttackState = defender.lastChargedAttackTime + AfterChargedAttackStateDuration >
                                            Time.realtimeSinceStartup;
            var inPostChargedAttackState = defender.lastChargedAttackTime + 0.35f >
                                           Time.realtimeSinceStartup;
            // An unaimed main attack always blocks turning. An unaimed charged attack blocks it
            // only once the 0.35 s window has passed.
            if (defender.IsAttackingMain() && !defender.GetFighter().mainSkillAim
                || defender.IsAttackingCharged() && !defender.GetFighter().chargedSkillAim && !inPostChargedAttackState)
            {
                return;
            }

            var dir = attacker.GetCreatureObject().transform.position - defender.GetCreatureObject().transform.position;
            var rotation = Quaternion.LookRotation(dir);
            var angle = defender.GetCreatureObject().transform.eulerAngles.y;
            // Compares yaw angles in the 0 to 360 range. For example, 350 versus 10 counts as a
            // 340-degree gap, and the branch is entered.
            if (Mathf.Abs(angle - rotation.eulerAngles.y) > 1)
            {
                // Restarts the timed turn when none is running or when the target has changed
                // since the last capture, for example because the attacker moved.
                if (_startRotationTime <= 0 || _startTargetRotation != rotation)
                {
                    _startRotationTime = Time.realtimeSinceStartup;
                    _startTargetRotation = rotation;
                    _startRotation = defender.GetCreatureObject().transform.rotation;
                }

                if (inAfterChargedAttackState)
                {
                    // Uses the constant 0.1 from the current rotation each frame, so each frame
                    // closes a tenth of the remaining gap instead of finishing in a fixed time.
                    defender.GetCreatureObject().transform.rotation = Quaternion.Slerp(
                        defender.GetCreatureObject().transform.rotation,
                        rotation,
                        PostChargedAttackStateDuration
                    );
                }
                else if (inPostChargedAttackState)
                {
                    defender.GetCreatureObject().transform.rotation = rotation;
                }
                else
                {
                    float factor;
                    if (defender.IsAttackingMain() && defender.GetFighter().mainSkillAim
                        || defender.IsAttackingCharged() && defender.GetFighter().chargedSkillAim)
                    {
                        // An aimed attack faces the attacker at once.
                        factor = 1f;
                    }
                    else
                    {
                        // Linear progress over dodgeMoveTime. For example, 0.15 s after the start
                        // with a dodgeMoveTime of 0.3 gives 0.5, which is halfway.
                        // Quaternion.Slerp clamps the factor at 1, so after dodgeMoveTime the
                        // creature stays on the target.
                        factor = (Time.realtimeSinceStartup - _startRotationTime) /
                                 defender.GetFighter().dodgeMoveTime;
                    }

                    defender.GetCreatureObject().transform.rotation = Quaternion.Slerp(_startRotation, rotation, factor);
                }
            }
            else
            {
                // Once within one degree, the turn ends, so the next gap starts a fresh timed turn
                // from the rotation at that moment.
                _startRotationTime = 0;
            }
        }
    }
}
