/*
 * Runs the AI for the defending creature. A Think loop, started on the first Init and rescheduled
 * through the animator's SmartCoroutine, picks a base or a charged attack. The charged attack is
 * chosen with random thresholds for energy segments and for base attacks still to make. In wizard
 * fights the controller can also jump to dodge a charged attack.
 */
using System;
using ElriVex.Component.Localization;
using UnityEngine;

namespace ElriVex.Arena
{
	public class DefenderController : BaseFighterController
	{
		private const float ThinkTime = 1f;

		private ActResultInfoComponent _actInfo;

		private int _segmentsForChargedAttack;

		private int _baseAttackLeftBeforeCharged;

		private bool _thinking;

		public DefenderController(GameObject creatureObject)
			: base(creatureObject)
		{
		}

		public void Init(FighterInterface ui, global::ElriVex.Command.FFightCreature creature, ActResultInfoComponent actInfo, Action<bool, bool> onHitReceived, bool loaded)
		{
			Init(ui, creature, onHitReceived, null, loaded);
			_actInfo = actInfo;
			ThinkAboutChargedAttack();
			// The first decision comes one second after the first setup, and Think then reschedules
			// itself for good, also for the defenders placed later.
			if (!_thinking)
			{
				_thinking = true;
				Util.SmartCoroutine.DelayedExecute(base._fighterAnimator, new Action(Think), ThinkTime);
			}
		}

		public override void SetPause(bool paused)
		{
			base.SetPause(paused);
		}

		protected override float GetChargedSkillCastTime()
		{
			return fighter.chargedSkillSpeed + fighter.holdTimeForChargedSkill;
		}

		/// <summary>
		/// While the defender is dead, paused, dodging or attacking, Think only checks again one
		/// second later. After it starts an attack, it waits ThinkTime plus the length of that
		/// attack before deciding again.
		/// </summary>
		private void Think()
		{
			if (fighter.IsDead() || IsPaused() || dodging || IsAttacking())
			{
				Util.SmartCoroutine.DelayedExecute(base._fighterAnimator, new Action(Think), ThinkTime);
				return;
			}
			bool charged = ThinkChargedAttack();
			if (charged)
			{
				StartChargedAttack();
				_actInfo.ShowActResult(LocalizationManager.GetLocalizedValue("key.battlePopup.chargedAttack", fighter.GetDisplayName(), LocalizationManager.GetLocalizedValue("skill.charge." + fighter.chargedSkill, new object[0])), true);
			}
			else
			{
				StartBaseAttack();
			}
			Util.SmartCoroutine.DelayedExecute(base._fighterAnimator, new Action(Think), ThinkTime + ((!charged) ? fighter.mainSkillSpeed : GetChargedSkillCastTime()));
		}

		/// <summary>
		/// First it waits until the energy reaches the random number of segments, then the segment
		/// count is zeroed so that gate passes from then on. Next it makes the random number of
		/// base attacks, then needs full charged energy. If the energy is short, it rolls new
		/// thresholds. For example, 2 segments of 50 energy wait for 100 energy, then one more base
		/// attack if 1 was rolled.
		/// </summary>
		private bool ThinkChargedAttack()
		{
			if (fighter.GetEnergy() < fighter.GetEnergyInSegment() * (float)_segmentsForChargedAttack)
			{
				return false;
			}
			_segmentsForChargedAttack = 0;
			if (_baseAttackLeftBeforeCharged > 0)
			{
				_baseAttackLeftBeforeCharged--;
				return false;
			}
			if (!fighter.IsEnoughEnergyForChargedAttack())
			{
				ThinkAboutChargedAttack();
				return false;
			}
			return true;
		}

		private void ThinkAboutChargedAttack()
		{
			// The int Range excludes its upper bound, so this rolls 1 to energySegments and Min to
			// Max inclusive.
			_segmentsForChargedAttack = UnityEngine.Random.Range(1, fighter.energySegments + 1);
			_baseAttackLeftBeforeCharged = UnityEngine.Random.Range(UserProfile.config.defenderBaseAttackBeforeChargedMin, UserProfile.config.defenderBaseAttackBeforeChargedMax + 1);
			Util.Log.DebugMobile("Defender think about changed attack: wait_segments={0}, baseAttackBeforeCharged={1}", _segmentsForChargedAttack, _baseAttackLeftBeforeCharged);
		}

		/// <summary>
		/// A roll at or below dodgeChance jumps at chargedSkillSpeed minus half of dodgeMoveTime.
		/// For example, with 1.0 and 0.4 the jump comes at 0.8 s. Otherwise, half the time there is
		/// no jump. In the other half the jump comes either at 1.1 s or at 0.5 s, so it ends at 0.9
		/// s.
		/// </summary>
		public void TryDodgeChargedAttack(float chargedSkillSpeed)
		{
			if (UnityEngine.Random.value > UserProfile.wizardFight.dodgeChance)
			{
				if ((double)UnityEngine.Random.value > 0.5)
				{
					Util.SmartCoroutine.DelayedExecute(base._fighterAnimator, new Action(PlayDodgeAnim), ((double)UnityEngine.Random.value <= 0.5) ? (chargedSkillSpeed + 0.1f) : (chargedSkillSpeed - fighter.dodgeMoveTime - 0.1f));
				}
			}
			else
			{
				Util.SmartCoroutine.DelayedExecute(base._fighterAnimator, new Action(PlayDodgeAnim), chargedSkillSpeed - fighter.dodgeMoveTime / 2f);
			}
		}

		private void PlayDodgeAnim()
		{
			// No dodge is shown while the defender is in its own charged attack. Otherwise the
			// popup appears and defenderDodgeStartTime is set before the Jump trigger.
			if (!IsAttackingCharged())
			{
				_actInfo.ShowActResult(LocalizationManager.GetLocalizedValue("key.battlePopup.dodge", new object[0]));
				defenderDodgeStartTime = Time.realtimeSinceStartup;
				if (animator != null)
				{
					animator.SetTrigger("Jump");
				}
			}
		}
	}
}
