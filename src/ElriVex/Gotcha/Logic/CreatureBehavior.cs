using ElriVex.Command;
using Gen;
using UnityEngine;

namespace ElriVex.Gotcha.Logic
{
    /// <summary>
    /// The wild creature in the catch scene: every few seconds it plays its attack, and a ball
    /// reaching it meanwhile bounces off; the sight hides for that time. Calm-down food keeps it
    /// quiet while the food lasts.
    /// </summary>
    public class CreatureBehavior : MonoBehaviour
    {
        private const float MinPause = 3f;
        private const float MaxPause = 6f;

        public bool enabledBehavior = true;

        private Animator _animator;
        private string _attackClip;
        private float _attackLength = 1f;
        private float _nextAttackTime;
        private float _attackEndTime;
        private float _calmUntil;
        private SightComponent _sight;

        /// <summary>
        /// The attack clip is found by name as in the arena ("attack", or the spelling "atack").
        /// </summary>
        public void Init(FCatchingCreature creature)
        {
            _animator = GetComponentInChildren<Animator>();
            if (_animator != null)
            {
                foreach (var clip in _animator.runtimeAnimatorController.animationClips)
                {
                    if (clip.name.ToLower() == "attack" || clip.name.ToLower() == "atack")
                    {
                        _attackClip = clip.name;
                        _attackLength = clip.length;
                    }
                }
            }

            _nextAttackTime = Time.time + Random.Range(MinPause, MaxPause);
            if (creature.feedFoodType == ItemType.FOOD_CALM_DOWN)
            {
                SetCalmDownTime(creature.feedLeftTime);
            }
        }

        public bool CanCatch()
        {
            return Time.time >= _attackEndTime;
        }

        /// <summary>
        /// The time is in milliseconds, as the server sends it.
        /// </summary>
        public void SetCalmDownTime(long leftTime)
        {
            _calmUntil = Time.time + leftTime / 1000f;
        }

        protected void Update()
        {
            if (enabledBehavior && Time.time >= _nextAttackTime && Time.time >= _calmUntil)
            {
                if (_attackClip != null)
                {
                    _animator.Play(_attackClip);
                }

                _attackEndTime = Time.time + _attackLength;
                _nextAttackTime = _attackEndTime + Random.Range(MinPause, MaxPause);
            }

            // The sight is found as the ball finds it, beside this model; a replaced one is
            // looked up again.
            if (_sight == null)
            {
                _sight = transform.parent.GetComponentInChildren<SightComponent>();
            }

            if (_sight != null)
            {
                _sight.Attacking = !CanCatch();
            }
        }
    }
}
