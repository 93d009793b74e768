/*
 * Turns the player's touch or mouse input into attacker actions. A long hold fires a charged
 * attack, a horizontal swipe dispatches a dodge, and a plain tap or release fires a base attack.
 * Input is ignored while the attacker is dead, paused or dodging, or while the pointer is over UI.
 */
using System;
using ElriVex.Component.Audio;
using Util;
using UnityEngine;

namespace ElriVex.Arena {
    public class AttackerInputController : FighterAnimator {
        private Vector2 _firstPressPos;
        private Vector2 _secondPressPos;
        private float _acumTime;
        private bool _usedChargedSkill;
        public AttackerController attacker;
        public ChargeProgressBar chargeBar;

        protected void Update() {
            if (attacker == null) {
                return;
            }
            if (attacker.fighter.IsDead() || attacker.IsPaused() || attacker.dodging ||
                ScreenHelper.IsPointerOverUI()) return;

            // The first touch takes precedence. The mouse is only read when there are no touches,
            // and only on frames where the left button is pressed, held or released.
            if (Input.touches.Length > 0) {
                var t = Input.GetTouch(0);
                ProcessInput(new Vector2(t.position.x, t.position.y), t.phase == TouchPhase.Began,
                    t.phase == TouchPhase.Ended);
            }
            else {
                var began = Input.GetMouseButtonDown(0);
                var ended = Input.GetMouseButtonUp(0);
                var moving = Input.GetMouseButton(0);
                if (began || ended || moving) {
                    ProcessInput(new Vector2(Input.mousePosition.x, Input.mousePosition.y), began, ended);
                }
            }
        }

        private void ProcessInput(Vector2 position, bool began, bool ended) {
            // A press resets the hold timer and the charged flag and remembers the start point for
            // swipe detection. Every later frame of the same press, whether held or released, goes
            // to the else branch.
            if (began) {
                _firstPressPos = position;
                _usedChargedSkill = false;
                _acumTime = 0;
            }
            else {
                var timeToCharge = attacker.GetFighter().holdTimeForChargedSkill;
                // Hold time builds up only while the fighter has enough energy and is not already
                // attacking. It is frame time summed across held frames.
                if (attacker.fighter.IsEnoughEnergyForChargedAttack() && !attacker.IsAttacking()) {
                    _acumTime += Time.deltaTime;
                    chargeBar.UpdateValue(_acumTime, timeToCharge);

                    // Once the hold exceeds holdTimeForChargedSkill, the charged attack fires
                    // immediately without waiting for release. The flag then stops the release
                    // from also firing a base attack.
                    if (_acumTime > timeToCharge) {
                        _acumTime = 0;
                        _usedChargedSkill = true;

                        EventBus.ARENA_DODGE.Dispatch(null);
                        attacker.StartChargedAttack();
                        return;
                    }
                }

                if (!_usedChargedSkill && ended) {
                    _acumTime = 0;
                    _secondPressPos = position;

                    var dx = _secondPressPos.x - _firstPressPos.x;
                    var direction = new Vector3(dx, _secondPressPos.y - _firstPressPos.y);
                    
                    // A swipe counts only when its horizontal distance exceeds 10% of the screen
                    // width, for example 108 pixels on a 1080-wide screen.
                    if (Math.Abs(dx) > Screen.width * 0.1f && !attacker.dodging) {
                        _firstPressPos = _secondPressPos;
                        direction.Normalize();
                        // The direction must be mostly horizontal after normalizing. A swipe of
                        // (-200, 50) normalizes to about (-0.97, 0.24) and dispatches true. A
                        // swipe of (200, 300) gives about (0.55, 0.83), fails the |y| < 0.5 test,
                        // and falls through to a base attack.
                        if (direction.x < -0.5 && (Mathf.Abs(direction.y) < 0.5)) {
                            EventBus.ARENA_DODGE.Dispatch(true);
                            return;
                        }

                        if (direction.x > 0.5 && (Mathf.Abs(direction.y) < 0.5)) {
                            EventBus.ARENA_DODGE.Dispatch(false);
                            return;
                        }
                    }

                    if (!attacker.IsAttacking()) {
                        EventBus.ARENA_DODGE.Dispatch(null);
                        attacker.StartBaseAttack();
                    }
                }
            }
        }
    }
}
