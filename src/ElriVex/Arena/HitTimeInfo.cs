/*
 * Per-object attack timing, defaulting to a hit at half the animation and normal speed.
 */
using UnityEngine;

namespace ElriVex.Arena
{
    public class HitTimeInfo : MonoBehaviour
    {
        public static float DefaultHitAt = 0.5f;
        public static float DefaultAttackAnimationSpeed = 1.0f;

        public float HitAtPercent = DefaultHitAt;
        public float AttackAnimationSpeed = DefaultAttackAnimationSpeed;
    }
}
