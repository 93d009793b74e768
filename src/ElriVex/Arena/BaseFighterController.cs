/*
 * Drives one fighter's creature model in battle: its animations, attack timing, visual effects and
 * UI bars. Init must run before attacks, because it binds the UI and callbacks and reads animation
 * timing from the model. SetEnemy links the two fighters so hit effects can target the opponent.
 * Attacks are tracked by flags that are cleared by delayed callbacks. Each delayed hit checks the
 * fighter id captured when the attack started, and returns early once the enemy link has been
 * cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Marker;
using ElriVex.Main;
using Util;
using Gen;
using UnityEngine;
using Random = System.Random;

using Prefabs = ElriVex.Main.Prefabs;

namespace ElriVex.Arena {
    public abstract class BaseFighterController {
        public float defenderDodgeStartTime;
        public Animator animator;

        public FFightCreature fighter;
        /// <summary>
        /// Pausing is counted, so every SetPause(true) needs a matching SetPause(false) before
        /// IsPaused returns false again.
        /// </summary>
        protected int pauseCounter;
        private bool _attackingMain = false;
        private bool _attackingCharged;

        public bool dodging;
        private float _dodgeAnimDuration = 0.4f;

        private BaseFighterController _enemy;
        private FighterInterface _ui;

        private Action<bool, bool> _onHitReceived;
        private Action<bool> _onHitPrepare;
        private OnHitAnimator _onHitAnimator;

        protected FighterAnimator _fighterAnimator;
        protected GameObject _creatureObject;
        private float _attackAnimationDuration;
        private string _attackAnimationName;
        private float _attackAnimationSpeed;
        private float _hitAtPercent;
        protected HitTimeInfo _hitTime;
        /// <summary>
        /// The position locked when a non-aimed charged attack starts. ShowHitEffect uses it and
        /// then clears it, so later hits do not reuse it.
        /// </summary>
        private Vector3? _chargedTargetPos;
        private GameObject _chargingEffect;
        public float lastChargedAttackTime;

        protected BaseFighterController(GameObject creatureObject) {
            SetCreatureObject(creatureObject);
        }

        public void SetCreatureObject(GameObject creatureObject) {
            _creatureObject = creatureObject;
        }

        public GameObject GetCreatureObject() {
            return _creatureObject;
        }

        public void Init(FighterInterface ui, FFightCreature creature, Action<bool, bool> onHitReceived,
            Action<bool> onHitPrepare, bool loaded) {
            _attackingMain = false;
            _attackingCharged = false;
            dodging = false;

            fighter = creature;
            // Energy starts at zero for every creature that enters, and all attack and dodge flags
            // are reset.
            fighter.SetEnergy(0);

            _ui = ui;
            _ui.gameObject.SetActive(true);
            _ui.creatureName.text = creature.GetDisplayName();
            _ui.creatureCp.text = creature.cp.ToString();
            _ui.elementImg.texture = Prefabs.sprites.GetElement(creature.type);
            RefreshHpBar();

            _hitTime = _creatureObject.GetComponent<HitTimeInfo>();

            if (_hitTime == null && loaded) {
                Debug.LogWarning("No 'HitTimeInfo' component for creature " + fighter.name);
            }

            // When the model has no HitTimeInfo, the default animation speed and hit-point
            // fraction from HitTimeInfo are used instead.
            _attackAnimationSpeed = _hitTime != null
                ? _hitTime.AttackAnimationSpeed
                : HitTimeInfo.DefaultAttackAnimationSpeed;
            _hitAtPercent = _hitTime != null ? _hitTime.HitAtPercent : HitTimeInfo.DefaultHitAt;

            animator = _creatureObject.GetComponent<Animator>();
            if (animator != null && loaded) {
                // Clip names are matched case-insensitively. An attack clip's effective duration
                // is its length divided by the attack animation speed; for example, a 1.2 second
                // clip at speed 1.2 lasts 1.0 second. A dodge clip replaces the 0.4 second default
                // duration.
                foreach (var clip in animator.runtimeAnimatorController.animationClips) {
                    if (clip.name.ToLower() == "attack" || clip.name.ToLower() == "atack") {
                        _attackAnimationDuration = clip.length / _attackAnimationSpeed;
                        _attackAnimationName = clip.name;
                    }
                    else if (clip.name.ToLower() == "dodgel" || clip.name.ToLower() == "dodger") {
                        _dodgeAnimDuration = clip.length;
                    }
                }
            }

            if (_ui.energyBar != null) {
                _ui.energyBar.Init(creature.energySegments);
            }

            _onHitReceived = onHitReceived;
            _onHitPrepare = onHitPrepare;
            _onHitAnimator = _creatureObject.GetComponentInParent<OnHitAnimator>();
            _fighterAnimator = _creatureObject.GetComponentInParent<FighterAnimator>();
        }

        public void RefreshHpBar() {
            _ui.health.fillAmount = fighter.hp/fighter.totalHp;
        }

        public virtual void SetPause(bool paused) {
            if (paused) {
                pauseCounter++;
            }
            else {
                pauseCounter--;
            }
        }

        public bool IsPaused() {
            return pauseCounter > 0;
        }

        public bool IsAttacking() {
            return _attackingMain || _attackingCharged;
        }

        public bool IsAttackingMain() {
            return _attackingMain;
        }

        public bool IsAttackingCharged() {
            return _attackingCharged;
        }

        public FFightCreature GetFighter() {
            return fighter;
        }

        protected abstract float GetChargedSkillCastTime();

        /// <summary>
        /// This method does not check whether an attack is already running; callers are expected to
        /// check IsAttacking first. The charged flag stays set for the full charged cast time.
        /// </summary>
        public void StartChargedAttack() {
            SmartCoroutine.StartGlobal(PlayChargedAttack());

            if (_onHitPrepare != null) {
                _onHitPrepare.Invoke(true);
            }

            _attackingCharged = true;

            SmartCoroutine.DelayedExecute(_fighterAnimator, () => { _attackingCharged = false; },
                GetChargedSkillCastTime());
        }

        private IEnumerator PlayChargedAttack() {
            // When the charged skill is not aimed, the target is fixed at the enemy's position at
            // the moment the attack starts.
            if (!fighter.chargedSkillAim) {
                _chargedTargetPos = _enemy.GetCreatureObject().transform.position;
            }

            fighter.SpendEnergyOnChargedAttack();
            UpdateEnergyBar();

            // The id is captured so that a delayed hit is dropped if a different creature has been
            // put into this controller in the meantime.
            var currentId = fighter.id;

            // When the cast takes longer than the animation, a charging effect fills the gap
            // first. For example, a 2.0 second cast with a 1.2 second animation gives 0.8 seconds
            // of charging and camera shake before the animation plays.
            if (GetChargedSkillCastTime() > _attackAnimationDuration) {
                yield return ShowChargingEffect(true);
            }

            PlayAttackAnimation(true);
            // The hit effect appears partway through the animation, at duration times
            // hitAtPercent. For example, 1.0 seconds times 0.6 gives 0.6 seconds.
            SmartCoroutine.DelayedExecute(_fighterAnimator,
                () => {
                    ShowHitEffect(true, currentId);
                    lastChargedAttackTime = Time.realtimeSinceStartup;
                },
                _attackAnimationDuration*_hitAtPercent);
        }

        public void StartBaseAttack() {
            // A new base attack is ignored while the previous one is still running. The flag
            // clears after mainSkillSpeed seconds.
            if (_attackingMain) {
                return;
            }

            if (_onHitPrepare != null) {
                _onHitPrepare.Invoke(false);
            }

            var energyBefore = fighter.GetEnergy();
            fighter.AddEnergyForBaseAttack();
            
            Log.DebugMobile(
                $"[T] {GetType().Name} energy changed: was={energyBefore}, delta={fighter.incomingEnergyOnAttack}, new={fighter.GetEnergy()}");
            
            UpdateEnergyBar();
            PlayBaseAttack();

            _attackingMain = true;

            SmartCoroutine.DelayedExecute(_fighterAnimator, () => { _attackingMain = false; },
                fighter.mainSkillSpeed);
        }

        private void PlayBaseAttack() {
            PlayAttackAnimation(false);
            var currentId = fighter.id;
            SmartCoroutine.DelayedExecute(_fighterAnimator,
                () => { ShowHitEffect(false, currentId); },
                _attackAnimationDuration*_hitAtPercent);
        }

        private IEnumerator ShowChargingEffect(bool charged) {
            var effect = Prefabs.gameEffects.GetChargingEffect(fighter.type, false);
            var from = _creatureObject.GetComponentInChildren<SightPlaceholder>();
            var go = CreateEffect(effect, from, null, true);
            _chargingEffect = go;
            var waitTime = (charged ? GetChargedSkillCastTime() : fighter.mainSkillSpeed) - _attackAnimationDuration;
            CameraEx.ShakeCamera(Camera.main, waitTime);
            yield return new WaitForSeconds(waitTime);
            UnityEngine.Object.Destroy(go);
            _chargingEffect = null;
        }

        private void PlayAttackAnimation(bool charged) {
            if (animator == null) {
                return;
            }

            var castTime = charged ? GetChargedSkillCastTime() : fighter.mainSkillSpeed;

            var animationSpeed = _attackAnimationSpeed;

            // The animation is sped up only when the cast is shorter than the animation. For
            // example, a 1.2 second animation with a 0.8 second cast plays at speed 1.5. This does
            // not happen for creatures whose model is missing.
            if (castTime < _attackAnimationDuration && !Prefabs.creatures.IsModelMissing(fighter.name)) {
                animationSpeed = _attackAnimationDuration/castTime;
            }

            animator.speed = animationSpeed;
            animator.Play(_attackAnimationName);


            // A changed animator speed is set back to 1 once the scaled animation has finished
            // playing.
            if (Math.Abs(animator.speed - 1) > 0.01) {
                SmartCoroutine.DelayedExecute(_fighterAnimator, () => { animator.speed = 1; },
                    _attackAnimationDuration/animationSpeed);
            }
        }

        private void ShowHitEffect(bool charged, String effectOwnerId) {
            // Hits are skipped after MarkDead has cleared the enemy, or when the captured id no
            // longer matches the current fighter.
            if (_enemy == null || fighter.id != effectOwnerId) {
                return;
            }

            var effect = Prefabs.gameEffects.GetAttackEffect(charged, fighter.type,
                charged ? fighter.chargedSkillQuality : fighter.mainSkillQuality, fighter.energySegments);

            // A charged effect starts from the enemy's sight point, while a base effect starts
            // from this creature's own sight point.
            var from = charged
                ? _enemy._creatureObject.GetComponentInChildren<SightPlaceholder>()
                : _creatureObject.GetComponentInChildren<SightPlaceholder>();

            var effectInstance = CreateEffect(effect, from, _chargedTargetPos, false);
            var fightEffectOptions = effectInstance.GetComponent<FightEffectOptions>();

            if (_enemy != null) {
                fightEffectOptions.Init(_creatureObject.transform.position, charged, _chargedTargetPos,
                    _enemy, fighter.type, charged ? fighter.chargedSkillAngle : fighter.mainSkillAngle,
                    charged ? fighter.chargedSkillTtl : fighter.mainSkillTtl);
            }
            else {
                Debug.LogWarning("No enemy for effect");
                UnityEngine.Object.Destroy(effectInstance, 2);
            }

            _chargedTargetPos = null;
        }

        /// <summary>
        /// The effect is parented under the BattleWorldMarker ancestor. It is placed at the target
        /// if one is given, otherwise at the creature. Ground-based effects get y set to 0, and
        /// untargeted effects take the sight point's height.
        /// </summary>
        private GameObject CreateEffect(GameObject effect, UnityEngine.Component sight, Vector3? targetPos, bool groundBased) {
            var go = UnityEngine.Object.Instantiate(effect,
                _creatureObject.GetComponentInParent<BattleWorldMarker>().transform);
            go.transform.rotation = _creatureObject.transform.rotation;
            go.transform.position = targetPos ?? _creatureObject.transform.position;

            if (groundBased) {
                go.transform.position = new Vector3(go.transform.position.x, 0, go.transform.position.z);
            }
            else if (!targetPos.HasValue && (sight != null)) {
                go.transform.position = new Vector3(go.transform.position.x, sight.transform.position.y,
                    go.transform.position.z);
            }

            go.SetActive(true);
            return go;
        }

        public void OnHitReceived(bool charged, ElementType element, bool fullDmg) {
            if (fighter.IsDead()) {
                return;
            }

            _onHitAnimator.Show();
            _onHitReceived.Invoke(charged, fullDmg);

            // A dodged hit uses the dodge variant of the element's impact effect. The impact
            // instance is destroyed after 2 seconds.
            var impact = Prefabs.gameEffects.GetImpact(element, !fullDmg);
            var instance = UnityEngine.Object.Instantiate(impact, _creatureObject.transform, false);
            instance.SetActive(true);

            UnityEngine.Object.Destroy(instance, 2);
        }

        private void UpdateEnergyBar() {
            if (_ui.energyBar != null) {
                _ui.energyBar.UpdateEnergyBar(fighter.GetEnergy(), fighter.GetEnergyInSegment());
            }
        }

        public void SetEnemy(BaseFighterController enemy) {
            _enemy = enemy;
        }

        public float GetDodgeAnimDuration() {
            return _dodgeAnimDuration;
        }

        /// <summary>
        /// Hides the model and any active charging effect, then drops the enemy link so that
        /// pending hit callbacks do nothing.
        /// </summary>
        public void MarkDead() {
            GetCreatureObject().SetActive(false);
            
            if (_chargingEffect != null) {
                _chargingEffect.SetActive(false);
            }

            SetEnemy(null);
        }
    }
}
