/*
 * Runs one battle screen for wizard, arena and encounter fights. Each Start method builds a
 * BaseBattle, keeps only its own kind of fight in UserProfile and runs Refresh. Refresh preloads
 * the models, places both creatures and starts a countdown that unpauses the two fighter
 * controllers. During play, the hit callbacks from those controllers pass damage to the battle and
 * swap in the next creature when one dies. Update drives the round timer and pending dodges. The
 * result events, the timeout and the leave path all end the battle through the BaseBattle it
 * holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Localization;
using ElriVex.Controller;
using ElriVex.Main;
using ElriVex.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Util;

namespace ElriVex.Arena
{
	public class BattleController : ScreenBehavior
	{
		public int SyncUpTime = 5;

		public int CountDownSec = 3;

		public Text CountDownText;

		public Text TimerText;

		public GameObject CanvasBtn;

		public GameObject ChangeAttackerButton;

		public Button LeaveButton;

		public GameObject attackerPos;

		public GameObject defenderPos;

		public FighterInterface attackerUi;

		public FighterInterface defenderUi;

		public BattleCanvasVSController BattleVSController;

		public ArenaBattleResultController BattleResultController;

		public GameObject AttackersList;

		public GameObject AttackersPanel;

		public ActResultInfoComponent actionInfoAttacker;

		public ActResultInfoComponent actionInfoDefender;

		public AttackerInputController attackerInputController;

		public DefenderInputController defenderInputController;

		private CreatureWrapper _attackerGo;

		private CreatureWrapper _defenderGo;

		public GameObject deathFx;

		public ChargeProgressBar chargeBar;

		private BaseBattle _battle;

		private DefenderController _defenderController;

		private AttackerController _attackerController;

		private Quaternion _defenderStartRotation;

		private Quaternion _attackerStartRotation;

		private Vector3 _attackerStartPosition;

		private bool _pause;

		private float _roundTimeLeft;

		private float _pauseStarted;

		/// <summary>
		/// Pending dodge from the ARENA_DODGE event: null means none, true means left. Update
		/// consumes it.
		/// </summary>
		private bool? _dodgeRequested;

		/// <summary>
		/// The start transforms are cached here so that Refresh can undo the rotation and movement
		/// that Dodge applies to attackerPos.
		/// </summary>
		protected void Awake()
		{
			EventBus.ARENA_DODGE.Subscribe(new Observer<bool?>.GenericEventHandler(OnDodgeRequest));
			_defenderStartRotation = defenderPos.transform.rotation;
			_attackerStartRotation = attackerPos.transform.rotation;
			_attackerStartPosition = attackerPos.transform.position;
			LeaveButton.interactable = true;
			BattleResultController.gameObject.SetActive(false);
		}

		private void OnDodgeRequest(bool? dodgeLeft)
		{
			_dodgeRequested = dodgeLeft;
		}

		/// <summary>
		/// A second dodge request is ignored while one is still running. Only dodges that actually
		/// start are counted in the battle's stats.
		/// </summary>
		private void OnDodge(bool dodgeLeft)
		{
			if (!_attackerController.dodging)
			{
				StartCoroutine(Dodge(dodgeLeft));
				_battle.dodges++;
			}
		}

		/// <summary>
		/// Wizard fights alone show the two-second VS splash before Refresh. They also notify the
		/// server once the screen is set up, and a failure shows an error notification.
		/// </summary>
		public IEnumerator StartWizardBattle(FFightUpdate wizardFight)
		{
			_battle = new WizardBattle(wizardFight);
			UserProfile.wizardFight = wizardFight;
			UserProfile.arenaFight = null;
			UserProfile.encounter = null;
			AttackersPanel.SetActive(false);
			CanvasBtn.SetActive(false);
			ClearAttacker();
			ClearDefender();
			yield return BattleVSController.ShowVS(wizardFight);
			yield return Refresh();
			Service.Services.battle.StartedWizardBattle().OnSuccess(delegate
			{
			}).OnFail(FadeNotification.ShowError).RetryOnTryAgainLaterError(10);
			// Unsubscribe runs before Subscribe, so a result handler left by an earlier start of
			// this kind is removed before it is added again.
			EventBus.SHOW_WIZARD_BATTLE_RESULT.Unsubscribe(new Observer<FWizardBattleResult>.GenericEventHandler(HandleWizardBattleResult));
			EventBus.SHOW_WIZARD_BATTLE_RESULT.Subscribe(new Observer<FWizardBattleResult>.GenericEventHandler(HandleWizardBattleResult));
		}

		/// <summary>
		/// Marks the battle finished and freezes both controllers at once, then opens the result
		/// screen after the delay the result carries.
		/// </summary>
		private void HandleWizardBattleResult(FWizardBattleResult battleResult)
		{
			_battle.MarkFinished();
			SetControllerPause(true);
			SmartCoroutine.DelayedExecute(this, delegate
			{
				BattleResultController.ShowWizard(battleResult);
			}, battleResult.resultScreenDelay);
		}

		public IEnumerator StartArenaBattle(FBuildingRequest arenaRequest, FFightUpdate arenaFight)
		{
			// Clearing the other fight kinds matters: HandleEncounterBattleResult reads
			// UserProfile.encounter, and DefenderController reads UserProfile.wizardFight for its
			// dodge chance.
			_battle = new ArenaBattle(arenaRequest, arenaFight, BattleType.ARENA);
			UserProfile.arenaFight = arenaFight;
			UserProfile.encounter = null;
			UserProfile.wizardFight = null;
			yield return Refresh();
			EventBus.SHOW_ARENA_BATTLE_RESULT.Unsubscribe(new Observer<FArenaBattleResult>.GenericEventHandler(HandleArenaBattleResult));
			EventBus.SHOW_ARENA_BATTLE_RESULT.Subscribe(new Observer<FArenaBattleResult>.GenericEventHandler(HandleArenaBattleResult));
		}

		private void HandleArenaBattleResult(FArenaBattleResult battleResult)
		{
			_battle.MarkFinished();
			SetControllerPause(true);
			SmartCoroutine.DelayedExecute(this, delegate
			{
				BattleResultController.ShowArena(battleResult);
			}, battleResult.resultScreenDelay);
		}

		public IEnumerator StartEncounter(FEncounterUpdate encounter)
		{
			// Only the encounter path clears stray "MONSTER_" root objects from the scene before
			// it builds the battle.
			PrepapreBattle();
			_battle = new EncounterBattle(encounter);
			UserProfile.arenaFight = null;
			UserProfile.wizardFight = null;
			UserProfile.encounter = encounter;
			yield return Refresh();
			EventBus.SHOW_ENCOUNTER_BATTLE_RESULT.Unsubscribe(new Observer<FEncounterBattleResult>.GenericEventHandler(HandleEncounterBattleResult));
			EventBus.SHOW_ENCOUNTER_BATTLE_RESULT.Subscribe(new Observer<FEncounterBattleResult>.GenericEventHandler(HandleEncounterBattleResult));
		}

		/// <summary>
		/// Preloads every model by instantiating and discarding it, then waits until all report
		/// loaded. A model that has no bundle is counted at once, as it never loads; an empty list
		/// returns at once.
		/// </summary>
		private IEnumerator LoadCreatureModels(List<FFightCreature> creatures)
		{
			// The container is inactive, so preloaded models are never shown before they are
			// destroyed.
			GameObject container = new GameObject();
			container.SetActive(false);
			int count = 0;
			creatures.ForEach(delegate(FFightCreature creature)
			{
				if (Prefabs.creatures.IsModelLoaded(creature.name))
				{
					count++;
				}
				else
				{
					Prefabs.creatures.InstantiateCreature(creature.name, container, delegate(GameObject model, bool loaded)
					{
						if (loaded)
						{
							count++;
							UnityEngine.Object.Destroy(model.gameObject);
						}
					});
					if (Prefabs.creatures.IsModelMissing(creature.name))
					{
						count++;
					}
				}
			});
			// Waits one frame at a time until the count of loaded or missing models reaches the
			// list size.
			while (count < creatures.Count)
			{
				yield return null;
			}
			UnityEngine.Object.Destroy(container);
		}

		private void PrepapreBattle()
		{
			GameObject[] rootGameObjects = SceneManager.GetActiveScene().GetRootGameObjects();
			foreach (GameObject rootObject in rootGameObjects)
			{
				if (rootObject.name.StartsWith("MONSTER_"))
				{
					Debug.LogWarning("Removed root creature: " + rootObject.name);
					UnityEngine.Object.Destroy(rootObject);
				}
			}
		}

		private void HandleEncounterBattleResult(FEncounterBattleResult battleResult)
		{
			_battle.MarkFinished();
			SetControllerPause(true);
			SmartCoroutine.DelayedExecute(this, delegate
			{
				BattleResultController.ShowEncounter(battleResult, UserProfile.encounter.defender.name);
			}, battleResult.resultScreenDelay);
		}

		private void OnDestroy()
		{
			EventBus.ARENA_DODGE.Unsubscribe(new Observer<bool?>.GenericEventHandler(OnDodgeRequest));
			EventBus.SHOW_WIZARD_BATTLE_RESULT.Unsubscribe(new Observer<FWizardBattleResult>.GenericEventHandler(HandleWizardBattleResult));
			EventBus.SHOW_ARENA_BATTLE_RESULT.Unsubscribe(new Observer<FArenaBattleResult>.GenericEventHandler(HandleArenaBattleResult));
			EventBus.SHOW_ENCOUNTER_BATTLE_RESULT.Unsubscribe(new Observer<FEncounterBattleResult>.GenericEventHandler(HandleEncounterBattleResult));
		}

		/// <summary>
		/// Stores the flag that Update checks for the round timer and passes the same state to both
		/// controllers. Both controllers must already exist when this is called.
		/// </summary>
		private void SetControllerPause(bool pause)
		{
			_pause = pause;
			_attackerController.SetPause(pause);
			_defenderController.SetPause(pause);
		}

		/// <summary>
		/// Swings attackerPos around the defender: a left dodge rotates about Vector3.up and a
		/// right one about Vector3.down. The animator speed stretches the dodge clip to fit
		/// dodgeMoveTime. For example, dodgeAngle 60 and dodgeMoveTime 0.5 give 120 degrees per
		/// second, so the loop ends after about half a second of frames.
		/// </summary>
		private IEnumerator Dodge(bool dodgeLeft)
		{
			Vector3 dir = (!dodgeLeft) ? Vector3.down : Vector3.up;
			_attackerController.animator.speed = _attackerController.GetDodgeAnimDuration() / _attackerController.GetFighter().dodgeMoveTime;
			_attackerController.animator.SetTrigger((!dodgeLeft) ? "DodgeR" : "DodgeL");
			float passedDegrees = 0f;
			_attackerController.dodging = true;
			float dodgeRotationSpeed = _attackerController.GetFighter().dodgeAngle / _attackerController.GetFighter().dodgeMoveTime;
			while (passedDegrees < _attackerController.GetFighter().dodgeAngle)
			{
				float deg = Time.deltaTime * dodgeRotationSpeed;
				attackerPos.transform.RotateAround(_defenderGo.transform.position, dir, deg);
				passedDegrees += deg;
				yield return new WaitForEndOfFrame();
			}
			_attackerController.dodging = false;
			_attackerController.animator.speed = 1f;
		}

		/// <summary>
		/// Resets the UI and the start transforms, then loads defender models before attacker
		/// models. The creatures are placed only after both loads finish, and then the countdown
		/// starts.
		/// </summary>
		protected IEnumerator Refresh()
		{
			AttackersPanel.SetActive(false);
			CanvasBtn.SetActive(true);
			_battle.OnEnable();
			LeaveButton.interactable = true;
			ChangeAttackerButton.SetActive(_battle.attackers.Count > 1);
			defenderPos.transform.rotation = _defenderStartRotation;
			attackerPos.transform.rotation = _attackerStartRotation;
			attackerPos.transform.position = _attackerStartPosition;
			TimerText.text = LocalizationManager.GetLocalizedValue("key.loading", new object[0]);
			yield return LoadCreatureModels(_battle.defenders);
			yield return LoadCreatureModels(_battle.attackers);
			UpdateAttacker();
			UpdateDefender();
			StartCoroutine(CountDown());
		}

		/// <summary>
		/// With CountDownSec 3 this shows 3, 2 and 1 for one second each, then GO for one more
		/// second, so the controllers stay paused for about four seconds. Only the first countdown
		/// marks the battle started and sets the round timer. Later countdowns, after a change of
		/// attacker or a cancelled leave, keep the time that is left.
		/// </summary>
		private IEnumerator CountDown()
		{
			SetControllerPause(true);
			CountDownText.gameObject.SetActive(true);
			TimerText.gameObject.SetActive(false);
			int secondsLeft = CountDownSec;
			while (secondsLeft > 0)
			{
				CountDownText.fontSize = 220;
				CountDownText.text = secondsLeft.ToString();
				secondsLeft--;
				yield return new WaitForSeconds(1f);
			}
			CountDownText.fontSize = 320;
			CountDownText.text = "GO";
			yield return new WaitForSeconds(1f);
			CountDownText.text = string.Empty;
			CountDownText.gameObject.SetActive(false);
			if (!_battle.Started)
			{
				_battle.MarkStarted();
				_roundTimeLeft = UserProfile.config.timeLimitPerDefender;
			}
			SetControllerPause(false);
		}

		private void Update()
		{
			// A dodge waits while the attacker is mid-attack. In the frame that consumes it, the
			// timer logic is skipped.
			if (_dodgeRequested.HasValue && !attackerInputController.attacker.IsAttacking())
			{
				OnDodge(_dodgeRequested.Value);
				_dodgeRequested = null;
			}
			else
			{
				if (_battle == null || !_battle.Started || _battle.LeftBattle)
				{
					return;
				}
				TimerText.gameObject.SetActive(true);
				// Time runs only when the controllers are not paused and the countdown text is
				// hidden.
				if (!_pause && !CountDownText.gameObject.activeSelf)
				{
					_roundTimeLeft -= Time.deltaTime;
				}
				// The shown value is cut to whole seconds and never goes below zero. For example,
				// 0.4 seconds left shows 0, and the leave fires only once the value drops below
				// zero.
				TimerText.text = ((int)Math.Max(0f, _roundTimeLeft)).ToString();
				if (_roundTimeLeft < 0f)
				{
					Debug.Log("Battle round timer finished.");
					DoLeave(false, true);
				}
			}
		}

		/// <summary>
		/// Uses real time, because game time does not advance while the application is suspended.
		/// For example, if maxClientPauseDuration is 30 and the app comes back after 45 seconds,
		/// the battle is left as a timeout.
		/// </summary>
		protected void OnApplicationPause(bool pause)
		{
			if (_battle == null || _battle.LeftBattle || _battle.Finished)
			{
				return;
			}
			if (pause)
			{
				_pauseStarted = Time.realtimeSinceStartup;
				return;
			}
			float pauseDuration = Time.realtimeSinceStartup - _pauseStarted;
			if (pauseDuration > UserProfile.config.maxClientPauseDuration)
			{
				Debug.Log("Pause was too long (" + pauseDuration + " s). Leaving battle.");
				DoLeave(false, true);
			}
		}

		protected void OnDisable()
		{
			_battle.MarkFinished();
			_battle.dodges = 0;
			_battle.successfulDodges = 0;
			_battle.chargedAttacks = 0;
		}

		/// <summary>
		/// The attacker controller is created once and reused; later creatures only swap its model.
		/// In the load callback, the old model is destroyed before the new one is bound to the
		/// input controller and the charge bar.
		/// </summary>
		internal void UpdateAttacker()
		{
			FFightCreature creature = _battle.GetCurrentAttacker();
			_attackerGo = Prefabs.creatures.InstantiateCreature(creature.name, attackerPos, delegate(GameObject model, bool loaded)
			{
                ClearAttacker();
                if (_attackerController == null)
				{
					_attackerController = new AttackerController(model);
				}
				else
				{
					_attackerController.SetCreatureObject(model);
				}
				_attackerController.Init(attackerUi, creature, OnHitMyCreature, OnEnemyCreatureHitPrepare, loaded);
				attackerInputController.attacker = _attackerController;
				attackerInputController.chargeBar = chargeBar;
			});
			_attackerGo.transform.SetParent(attackerPos.transform, false);
			// UpdateCurrentEnemy checks each controller for null, so it also works before the
			// other side has been created.
			UpdateCurrentEnemy();
		}

		private void ClearAttacker()
		{
			if (_attackerController != null)
			{
				attackerInputController.attacker = null;
				Destroy(_attackerController.GetCreatureObject());
			}
		}

		/// <summary>
		/// Only wizard battles let the defender try to dodge a charged attack. The defender gets
		/// the attacker's chargedSkillSpeed to time its jump.
		/// </summary>
		private void OnEnemyCreatureHitPrepare(bool chargedAttack)
		{
			if (chargedAttack && _battle.type == BattleType.WIZARD)
			{
				_defenderController.TryDodgeChargedAttack(_attackerController.GetFighter().chargedSkillSpeed);
			}
		}

		/// <summary>
		/// Handles damage to the defender. On a kill, the controllers stay paused until
		/// BaseBattle.DefenderDead calls back. One second later the next defender is placed and
		/// play resumes.
		/// </summary>
		private void OnHitEnemyCreature(bool chargedAttack, bool fullDmg)
		{
			bool dodge = !fullDmg;
			float hpBefore = _defenderController.GetFighter().hp;
			float damageReceived = _battle.HitDefender(chargedAttack, fullDmg);
			// Format indexes {3}/{2} and {4}/{2} print hp before and after the hit against total
			// hp.
			Log.DebugMobile("[T] Enemy received hit: charged={0}, dodge={1}, was={3}/{2}, new={4}/{2}, damage received={5}", chargedAttack, dodge, _defenderController.GetFighter().totalHp, hpBefore, _defenderController.GetFighter().hp, damageReceived);
			_defenderController.RefreshHpBar();
			if (_defenderController.GetFighter().IsDead())
			{
				PlayDeathFx(_defenderController.GetCreatureObject());
				_defenderController.MarkDead();
				SetControllerPause(true);
				_battle.DefenderDead(delegate
				{
					SmartCoroutine.DelayedExecute(this, delegate
					{
						UpdateDefender();
						SetControllerPause(false);
					}, 1f);
				});
			}
			ShowActionMessage(false, dodge, chargedAttack, _battle);
		}

		/// <summary>
		/// Turns the new defender toward attackerPos and gives each defender a full
		/// timeLimitPerDefender round.
		/// </summary>
		internal void UpdateDefender()
		{
			FFightCreature creature = _battle.GetCurrentDefender();
			_defenderGo = Prefabs.creatures.InstantiateCreature(creature.name, defenderPos, delegate(GameObject model, bool loaded)
			{
                ClearDefender();
                if (_defenderController == null)
				{
					_defenderController = new DefenderController(model);
				}
				else
				{
					_defenderController.SetCreatureObject(model);
				}
				_defenderController.Init(defenderUi, creature, actionInfoDefender, OnHitEnemyCreature, loaded);
				defenderInputController.defender = _defenderController;
				defenderInputController.attacker = _attackerController;
			});
			_defenderGo.transform.SetParent(defenderPos.transform, false);
			_defenderGo.transform.rotation = Quaternion.LookRotation(attackerPos.transform.position - _defenderGo.transform.position);
			_roundTimeLeft = UserProfile.config.timeLimitPerDefender;
			UpdateCurrentEnemy();
		}

		private void ClearDefender()
		{
			if (_defenderController != null)
			{
				defenderInputController.defender = null;
				defenderInputController.attacker = null;
				Destroy(_defenderController.GetCreatureObject());
			}
		}

		/// <summary>
		/// Handles damage to the player's creature and counts the charged hits and the avoided hits
		/// it receives. Any hit that is not full damage counts as a successful dodge.
		/// </summary>
		private void OnHitMyCreature(bool chargedAttack, bool fullDmg)
		{
			if (chargedAttack)
			{
				_battle.chargedAttacks++;
			}
			bool dodge = !fullDmg;
			if (dodge)
			{
				_battle.successfulDodges++;
			}
			float hpBefore = _attackerController.GetFighter().hp;
			float damageReceived = _battle.HitMyCreature(chargedAttack, fullDmg);
			Log.DebugMobile("[T] My creature {0} received hit: charged={1}, dodge={2}, was={4}/{3}, new={5}/{3}, damage received={6}", _attackerController.GetFighter().name, chargedAttack, dodge, _attackerController.GetFighter().totalHp, hpBefore, _attackerController.GetFighter().hp, damageReceived);
			_attackerController.RefreshHpBar();
			// On death, the controllers stay paused until BaseBattle.AttackerDead calls back. One
			// second later the next attacker is placed.
			if (_attackerController.GetFighter().IsDead())
			{
				SetControllerPause(true);
				PlayDeathFx(_attackerController.GetCreatureObject());
				_attackerController.MarkDead();
				_battle.AttackerDead(delegate
				{
					SmartCoroutine.DelayedExecute(this, delegate
					{
						UpdateAttacker();
						SetControllerPause(false);
					}, 1f);
				});
			}
			ShowActionMessage(true, dodge, chargedAttack, _battle);
			SoundManager.PlaySound(ElriVex.Component.Audio.SoundResources.monster_agression);
		}

		private void UpdateCurrentEnemy()
		{
			if (_defenderController != null)
			{
				_defenderController.SetEnemy(_attackerController);
			}
			if (_attackerController != null)
			{
				_attackerController.SetEnemy(_defenderController);
			}
		}

		public void CloseResultScreen()
		{
			Close();
			BattleResultController.Close();
		}

		/// <summary>
		/// Wizard battles throw here. The request is ignored before the start and once the battle
		/// is finishing or finished.
		/// </summary>
		public void ChangeAttacker()
		{
			if (!(_battle is ArenaBattle) && !(_battle is EncounterBattle))
			{
				throw new Exception("Can be used only for ArenaBattle or EncounterBattle");
			}
			if (_battle.IsFinishing || _battle.Finished || !_battle.Started)
			{
				return;
			}
			AttackersList.ClearChildren();
			_battle.ForEachAttacker(delegate(FFightCreature attacker)
			{
				GameObject tile = UnityEngine.Object.Instantiate((GameObject)Prefabs.ui.items.creatureTile);
				tile.SetParent(AttackersList);
				tile.SetActive(true);
				CreatureTileController tileController = tile.GetComponent<CreatureTileController>();
				tileController.Configure(false, false);
				tileController.SetModel(attacker);
				// A tile can be picked only for a creature that is alive and is not the one now
				// fighting.
				tileController.Listener.interactable = (!attacker.IsDead() && attacker != _battle.GetCurrentAttacker());
				tileController.Listener.onClick.AddListener(delegate
				{
					CloseChangeCreature(true);
					_battle.ChangeAttacker(attacker);
					UpdateAttacker();
				});
			});
			AttackersPanel.SetActive(true);
			SetControllerPause(true);
		}

		public void CloseChangeCreature(bool isSelect)
		{
			if (_battle.Started)
			{
				AttackersPanel.SetActive(false);
				if (isSelect)
				{
					StartCoroutine(CountDown());
				}
				SetControllerPause(false);
			}
		}

		public void Close()
		{
			GameContext.i.ShowWorldScreen(true);
		}

		/// <summary>
		/// Does nothing once the battle is finishing or finished. Before the start, leaving only
		/// returns to the world screen. After the start, the battle's own LeaveBattle runs with the
		/// timeout flag.
		/// </summary>
		private void DoLeave(bool confirm, bool timeout)
		{
			if (_battle.IsFinishing || _battle.Finished)
			{
				return;
			}
			Action leaveAction = delegate
			{
				LeaveButton.interactable = false;
				if (_battle.Started)
				{
					_battle.LeaveBattle(timeout);
				}
				else
				{
					GameContext.i.ShowWorldScreen(true);
				}
			};
			if (!confirm)
			{
				leaveAction();
			}
			else
			{
				// The confirmation text depends on whether the battle is an encounter.
				string key = (UserProfile.encounter == null) ? "key.confirm.giveUpBattle" : "key.confirm.giveUpEncounter";
				if (_battle.Started)
				{
					SetControllerPause(true);
				}
				ModalDialog.Show(LocalizationManager.GetLocalizedValue(key, new object[0]), delegate
				{
					leaveAction();
				}, delegate
				{
					if (_battle.Started)
					{
						StartCoroutine(CountDown());
						SetControllerPause(false);
					}
				});
			}
		}

		public void Leave()
		{
			DoLeave(true, false);
		}

		/// <summary>
		/// forAttacker true means the player's creature was hit, so the current defender is the one
		/// hitting. A dodge popup is written in capitals for a charged hit. Otherwise it shows
		/// strongHit or weakHit when the hitter's increasedDmgTo or decreasedDmgTo matches the
		/// target's type, and nothing when neither matches.
		/// </summary>
		private void ShowActionMessage(bool forAttacker, bool dodge, bool charged, BaseBattle battle)
		{
			if (dodge)
			{
				ActResultInfoComponent actResultInfoComponent = (!forAttacker) ? actionInfoDefender : actionInfoAttacker;
				string text = LocalizationManager.GetLocalizedValue("key.battlePopup.dodge", new object[0]);
				if (charged)
				{
					text = text.ToUpper();
				}
				actResultInfoComponent.ShowActResult(text);
			}
			else
			{
				FFightCreature attacker = battle.GetCurrentAttacker();
				FFightCreature defender = battle.GetCurrentDefender();
				if (!forAttacker && attacker.increasedDmgTo == defender.type)
				{
					actionInfoDefender.ShowActResult(LocalizationManager.GetLocalizedValue("key.battlePopup.strongHit", new object[0]));
				}
				else if (!forAttacker && attacker.decreasedDmgTo == defender.type)
				{
					actionInfoDefender.ShowActResult(LocalizationManager.GetLocalizedValue("key.battlePopup.weakHit", new object[0]));
				}
				else if (forAttacker && defender.increasedDmgTo == attacker.type)
				{
					actionInfoAttacker.ShowActResult(LocalizationManager.GetLocalizedValue("key.battlePopup.strongHit", new object[0]));
				}
				else if (forAttacker && defender.decreasedDmgTo == attacker.type)
				{
					actionInfoAttacker.ShowActResult(LocalizationManager.GetLocalizedValue("key.battlePopup.weakHit", new object[0]));
				}
			}
		}

		private void PlayDeathFx(GameObject container)
		{
			SightPlaceholder sight = container.GetComponentInChildren<SightPlaceholder>();
			// The effect goes to the creature's SightPlaceholder when it has one, else to this
			// controller's own position. It is destroyed after two seconds.
			Vector3 position = (!(sight != null)) ? base.transform.position : sight.transform.position;
			GameObject fx = UnityEngine.Object.Instantiate(deathFx);
			fx.transform.position = position;
			UnityEngine.Object.Destroy(fx, 2f);
		}

		public override bool IsDestroyable()
		{
			return true;
		}
	}
}
