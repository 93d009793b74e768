/*
 * Checks the battle arithmetic and round bookkeeping on WizardBattle and EncounterBattle directly.
 * It then drives a DefenderController, the ball spawner, the gyro tracker and a catch scene frame
 * by frame through Engine and Host. Every test starts from Engine.Reset in the constructor.
 * Dispose resets the engine again and puts back gravity, the profile's config, the wizard fight
 * and the hit subscription, because the tests write these shared statics. Battle results are read
 * from the private items list by reflection. The catch tests share one scene builder, Catching,
 * and one throw helper, Throw, which replays a swipe and waits for the hit event.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using ElriVex.Arena;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Localization;
using ElriVex.Gotcha.Logic;
using Gen;
using UnityEngine;
using Util;
using Xunit;

namespace ElriVex.Tests
{
	/// <summary>The rules the battle and the catch scene rest on, on the objects the screens build.</summary>
	public class BattleRuleTests : IDisposable
	{
		/// <summary>
		/// Saved before any test replaces UserProfile.config, so Dispose can restore it.
		/// </summary>
		private readonly FConfig _config = UserProfile.config;

		public BattleRuleTests()
		{
			Engine.Reset();
		}

		public void Dispose()
		{
			// _onHit is set only by Catching; unsubscribing keeps a later test's hits out of this
			// handler's list.
			if (_onHit != null) EventBus.GOTCHA_CREATURE_HIT.Unsubscribe(_onHit);
			Engine.Reset();
			// Gravity goes back to standard Earth gravity so no test inherits another's physics
			// settings.
			Physics.gravity = new Vector3(0f, -9.81f, 0f);
			UserProfile.config = _config;
			UserProfile.wizardFight = null;
		}

		/// <summary>Base hit 10 x 1.5 x 2 = 30, charged hit 20 x (1 + 0.5) x 2 = 60.</summary>
		private static FFightCreature Fighter(string id, ElementType type, float hp)
		{
			// Every fighter gets the same skills, and tests change single fields afterwards.
			// Dodged hits keep 0.25 of the damage, a strong element multiplies it by 1.5 and a
			// weak one by 0.5.
			return new FFightCreature
			{
				id = id, alias = id, type = type, hp = hp, totalHp = hp, mainSkillDps = 10, mainSkillSpeed = 1.5f, chargedSkillDps = 20, chargedSkillSpeed = 1,
				holdTimeForChargedSkill = 0.5f, specAttackCoef = 2, dodgeDamageRatio = 0.25f, rightElementAttackCoef = 1.5f, wrongElementAttackCoef = 0.5f
			};
		}

		private static List<string> Items(BaseBattle battle)
		{
			// Reads the private rounds list, where each entry is one saved round. It is written as
			// "attacker>defender attackerTaken/defenderTaken" with invariant culture, so 7.5
			// always prints with a dot.
			var items = (List<FFightItem>) typeof(BaseBattle).GetField("items", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(battle);
			return items.Select(i => string.Format(CultureInfo.InvariantCulture, "{0}>{1} {2}/{3}", i.attackerId, i.defenderId, i.attackerDamageReceived, i.defenderDamageReceived)).ToList();
		}

		[Fact]
		public void AHitDealsTheSkillDamageScaledByDodgeAndElementUpToTheHpLeft()
		{
			var mine = Fighter("mine", ElementType.FIRE, 1000);
			var enemy = Fighter("enemy", ElementType.WATER, 1000);
			enemy.mainSkillDps = 4;
			enemy.dodgeDamageRatio = 0.5f;
			var battle = new WizardBattle(new FFightUpdate { attackers = new List<FFightCreature> { mine }, defenders = new List<FFightCreature> { enemy } });

			// With neither increasedDmgTo nor decreasedDmgTo set yet, the element pair alone
			// changes nothing: 30 base and 60 charged.
			Assert.Equal(30, battle.HitDefender(false, true));
			Assert.Equal(60, battle.HitDefender(true, true));
			// A dodged hit is cut by the target's ratio.
			Assert.Equal(15, battle.HitDefender(false, false));
			// 1000 - 30 - 60 - 15 = 895.
			Assert.Equal(895, enemy.hp);
			// The enemy's lowered mainSkillDps gives 4 x 1.5 x 2 = 12, taken from mine's 1000.
			Assert.Equal(12, battle.HitMyCreature(false, true));
			Assert.Equal(988, mine.hp);

			// The strong element counts before the weak one.
			mine.increasedDmgTo = ElementType.WATER;
			mine.decreasedDmgTo = ElementType.WATER;
			// Both fields name WATER and the 1.5 factor wins: 30 x 1.5 = 45.
			Assert.Equal(45, battle.HitDefender(false, true));
			mine.increasedDmgTo = ElementType.EARTH;
			// Only the weak match is left: 30 x 0.5 = 15.
			Assert.Equal(15, battle.HitDefender(false, true));

			enemy.hp = 20;
			// A charged hit of 60 is cut to the 20 hp left, and the call returns that cut damage.
			Assert.Equal(20, battle.HitDefender(true, true));
			Assert.True(enemy.IsDead());
		}

		[Fact]
		public void EachRoundIsSavedForThePairThatFoughtItWhenOneSideDiesOrIsSwapped()
		{
			// a1 and a2 have 20 hp, d1 has 40 and d2 has 25, so each kill below lands on the cap
			// that a hit returns at most the hp left.
			var first = Fighter("a1", ElementType.FIRE, 20);
			var second = Fighter("a2", ElementType.FIRE, 20);
			var battle = new WizardBattle(new FFightUpdate
			{
				attackers = new List<FFightCreature> { first, second },
				defenders = new List<FFightCreature> { Fighter("d1", ElementType.WATER, 40), Fighter("d2", ElementType.WATER, 25) }
			});
			int changes = 0;
			Action changed = () => changes++;

			// d1 hits a1 dodged for 30 x a1's 0.25 = 7.5, leaving a1 at 12.5. Then a1 hits d1 for
			// 30, leaving d1 at 10.
			battle.HitMyCreature(false, false);
			battle.HitDefender(false, true);
			// Swapping saves the open round as a1>d1 7.5/30.
			battle.ChangeAttacker(second);
			// a2's 30 is capped to d1's last 10. DefenderDead saves a2>d1 0/10, brings d2 in and
			// calls the callback.
			battle.HitDefender(false, true);
			battle.DefenderDead(changed);
			Assert.Equal("d2", battle.GetCurrentDefender().id);

			// No damage since the last save: a swap back and forth records nothing.
			battle.ChangeAttacker(first);
			battle.ChangeAttacker(second);
			// d2's charged 60 is capped to a2's 20. AttackerDead saves a2>d2 20/0 and falls back
			// to a1, the only attacker still alive.
			battle.HitMyCreature(true, true);
			battle.AttackerDead(changed);
			Assert.Equal("a1", battle.GetCurrentAttacker().id);
			Assert.Equal(2, changes);
			Assert.False(battle.IsFinishing);

			// a1 has 12.5 left and no attacker comes after it. The round a1>d2 12.5/0 is saved,
			// the callback is not called and the battle is finishing.
			battle.HitMyCreature(true, true);
			battle.AttackerDead(changed);
			Assert.Equal(new[] { "a1>d1 7.5/30", "a2>d1 0/10", "a2>d2 20/0", "a1>d2 12.5/0" }, Items(battle));
			Assert.Equal(2, changes);
			Assert.True(battle.IsFinishing);
		}

		[Fact]
		public void LeavingOrTimingOutSavesTheRoundSoFarAndFinishes()
		{
			// mine deals 30 to wild, then wild's base hit, dodged by mine's 0.25, deals 7.5.
			// LeaveBattle(false) saves that round.
			var battle = new EncounterBattle(new FEncounterUpdate { attacker = Fighter("mine", ElementType.FIRE, 100), defender = Fighter("wild", ElementType.WIND, 100) });
			battle.HitDefender(false, true);
			battle.HitMyCreature(false, false);
			battle.LeaveBattle(false);
			Assert.Equal(new[] { "mine>wild 7.5/30" }, Items(battle));
			Assert.True(battle.LeftBattle && battle.IsFinishing);
			Assert.False(battle.Timeout);

			battle = new EncounterBattle(new FEncounterUpdate { attacker = Fighter("mine", ElementType.FIRE, 100), defender = Fighter("wild", ElementType.WIND, 100) });
			// With no hit since the start there is no round to save, but a timeout still marks the
			// battle left and finishing.
			battle.LeaveBattle(true);
			Assert.Empty(Items(battle));
			Assert.True(battle.LeftBattle && battle.Timeout && battle.IsFinishing);
		}

		/// <summary>The defender as BattleController.UpdateDefender sets it up: its model under the defender's place, the HUD and the action popup;
		/// placed again on the same controller when a death or a swap brings the next defender.</summary>
		private static DefenderController Defender(FFightCreature creature, out ActResultInfoComponent actInfo, out Animator animator, int placed = 1)
		{
			// Created first so that a SmartCoroutineRunner exists in the scene before the
			// controller starts.
			new GameObject("SmartCoroutine", typeof(SmartCoroutineRunner));
			var place = new GameObject("DefenderPos", typeof(DefenderInputController));
			var model = new GameObject("MONSTER_FIRE_1", typeof(HitTimeInfo));
			model.transform.SetParent(place.transform, false);
			animator = model.AddComponent<Animator>();
			// The attack clip lasts 2 s. Each attack restarts it, which the tests detect by a
			// normalizedTime of 0.
			animator.runtimeAnimatorController.animationClips = new[] { new AnimationClip { name = "attack", length = 2f } };
			var ui = PanelTests.Build<FighterInterface>("DefenderUi");
			actInfo = PanelTests.Build<ActResultInfoComponent>("ActionInfo");
			actInfo.gameObject.SetActive(true);
			var defender = new DefenderController(model);
			// Calling Init more than once mimics the same controller being placed again for a new
			// defender.
			for (int i = 0; i < placed; i++) defender.Init(ui, creature, actInfo, (charged, full) => { }, true);
			return defender;
		}

		[Fact]
		public void TheDefenderWaitsOutThePauseThenChargesOnlyAfterAFullBarAndTheConfiguredBaseAttacks()
		{
			// Min and max are both 2, which fixes the number of base attacks required, so the
			// attack sequence is deterministic.
			UserProfile.config = new FConfig { defenderBaseAttackBeforeChargedMin = 2, defenderBaseAttackBeforeChargedMax = 2 };
			var creature = Fighter("wild", ElementType.FIRE, 100);
			creature.chargedSkill = "FIRE_BLAST";
			creature.chargedSkillAim = true;
			// One segment only, and each attack adds 50 energy.
			creature.energySegments = 1;
			creature.incomingEnergyOnAttack = 50;
			ActResultInfoComponent actInfo;
			Animator animator;
			// Placed twice: a second attack loop would show up below as gaps shorter than 2.4 s.
			var defender = Defender(creature, out actInfo, out animator, 2);

			// While paused for 3 s, no attack may start.
			defender.SetPause(true);
			Engine.RunFor(3);
			Assert.False(defender.IsAttacking());

			defender.SetPause(false);
			// An attack starts its clip: the check after that frame sees it at its very start. Each comes a second after the base attack (1.5 s) before it.
			var attacks = new List<string>();
			var times = new List<float>();
			Assert.True(Engine.RunUntil(() =>
			{
				if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime == 0) { attacks.Add(defender.IsAttackingCharged() ? "charged" : "base"); times.Add(Time.time); }
				return defender.IsAttackingCharged();
			}, 30));
			// The charge comes only after four base attacks, which cover both filling the bar and
			// the configured base attacks.
			Assert.Equal(new[] { "base", "base", "base", "base", "charged" }, attacks);
			// Pairs each start time with the one before it. Every gap must exceed 2.4 s, just
			// under the expected 2.5 s.
			Assert.All(times.Skip(1).Zip(times, (next, last) => next - last), gap => Assert.True(gap > 2.4f, string.Join(" ", times)));
			// The charged attack spends all the energy.
			Assert.Equal(0, creature.GetEnergy());
			// Built from the creature's alias and the localized name of FIRE_BLAST.
			Assert.Equal("wild uses Fire Blast!", actInfo.text.text);
			Assert.True(actInfo.text.gameObject.activeSelf);
		}

		[Fact]
		public void TheDefenderDodgesACentredChargedHitWhenTheRollSucceedsButNotWhileCastingItsOwn()
		{
			// A dodge chance of 1 makes the roll always succeed.
			UserProfile.wizardFight = new FFightUpdate { dodgeChance = 1 };
			var creature = Fighter("wild", ElementType.FIRE, 100);
			creature.chargedSkillAim = true;
			creature.dodgeMoveTime = 1;
			ActResultInfoComponent actInfo;
			Animator animator;
			var defender = Defender(creature, out actInfo, out animator);
			// While paused the defender starts no attack of its own, so only a dodge can set an
			// animator parameter.
			defender.SetPause(true);

			defender.TryDodgeChargedAttack(2);
			Engine.RunFor(1.4f);
			// The check is made on both sides of the expected moment, so a dodge that comes too
			// early or too late fails.
			Assert.False(animator.parameters.ContainsKey("Jump"));
			Engine.RunFor(0.2f);
			Assert.True(animator.parameters.ContainsKey("Jump"));
			Assert.Equal("Dodged!", actInfo.text.text);

			// Cleared so the next check sees only parameters set after this point.
			animator.parameters.Clear();
			defender.TryDodgeChargedAttack(2);
			// While the defender casts its own charged attack, the pending dodge never jumps.
			defender.StartChargedAttack();
			Engine.RunFor(2);
			Assert.False(animator.parameters.ContainsKey("Jump"));
		}

		[Fact]
		public void ABallSpawnsUnderTheFingerAtItsDistanceBeforeATurnedCamera()
		{
			// The camera sits 1 m high, turned 90 degrees about y, so it looks along +x.
			var camera = new GameObject("Camera", typeof(Camera)) { tag = "MainCamera" };
			camera.transform.position = new Vector3(0, 1, 0);
			camera.transform.rotation = Quaternion.Euler(0, 90, 0);
			var spawner = PanelTests.Build<Gotcha.BallSpawner>("BallSpawner");
			spawner.prefab = new GameObject("Ball");
			spawner.gameObject.SetActive(true);
			// A press and a release at the same point, a frame apart, spawn one ball clone.
			Host.PointerDown(new Vector2(540, 960));
			Engine.Frame();
			Host.PointerUp(new Vector2(540, 960));
			Engine.Frame();
			// The clone is looked up by its name on the frame after the release.
			var ball = Host.Find("Ball(Clone)").transform;
			// The screen's centre, 2.6 m along the camera's view.
			Assert.Equal(0, Vector3.Distance(new Vector3(2.6f, 1, 0), ball.position), 3);
		}

		[Fact]
		public void TheGyroCameraStartsLookingTheSameWayWhicheverWayTheDeviceFaces()
		{
			Vector3? first = null;
			// The first heading sets the reference forward vector, and every other heading must
			// give nearly the same one.
			foreach (var heading in new[] { 0f, 45f, 90f, 180f, -60f })
			{
				// Held upright (tilted 80 degrees up from flat), turned about the vertical z axis of the gyro's frame.
				Host.SetGyro(Quaternion.Euler(0, 0, heading) * Quaternion.Euler(80, 0, 0), new Vector3(0, -1, 0));
				var camera = new GameObject("Camera").transform;
				// A fresh camera and tracker for each heading, so no state carries over between
				// headings.
				var tracker = new Gotcha.GyroTracker.OtherGyroTracker(camera);
				tracker.StartTracker();
				for (int i = 0; i < 100; i++) tracker.UpdateTracking();
				var forward = camera.rotation * Vector3.forward;
				if (first == null) first = forward;
				Assert.True(Vector3.Distance(first.Value, forward) < 0.01f, heading + ": " + forward + " against " + first);
			}
		}

		/// <summary>
		/// Holds what the catch tests inspect: the ball, the sight and the hit events collected
		/// from the bus.
		/// </summary>
		private sealed class CatchScene
		{
			public CatchBall ball;
			public SightComponent sight;
			public readonly List<HitInfo> hits = new List<HitInfo>();
		}

		/// <summary>
		/// The catch scene as CatchCreatureController.Prepare leaves it: the camera looking at the creature 6 m ahead
		/// (calmed with food, so it does not attack), the sight on its sight point, the ball readied by PrepareBall.
		/// </summary>
		private CatchScene Catching()
		{
			UserProfile.config = new FConfig { maxAngularVelocity = 20, angularDrag = 0.5f, spinGain = 1, xVelocityFactor = 1, xVelocityFactorSpin = 1, yVelocityFactor = 1, throwSensitivity = 1 };
			// Only MAGIC_BALL_SIMPLE has a catch chance, matching the ball type given to the sight
			// and the ball.
			var config = new FCatchingConfig { flyTime = 1, maxHeight = 2, catchChances = new Dictionary<ItemType, float> { { ItemType.MAGIC_BALL_SIMPLE, 0.5f } } };
			new GameObject("SmartCoroutine", typeof(SmartCoroutineRunner));
			var camera = new GameObject("Camera", typeof(Camera)) { tag = "MainCamera" };
			camera.transform.position = new Vector3(0, 1, 0);
			var container = new GameObject("CreatureContainer");
			container.transform.position = new Vector3(0, 0, 6);
			var creature = new GameObject("MONSTER_FIRE_1") { tag = "Creature" };
			creature.transform.SetParent(container.transform, false);
			// The collider spans x from -2.5 to 2.5 and y from 0 to 2 at z 6. A swipe a little to
			// the side still hits it, while a wide one passes it.
			creature.AddComponent<BoxCollider>().size = new Vector3(5, 2, 1);
			creature.GetComponent<BoxCollider>().center = new Vector3(0, 1, 0);
			new GameObject("SightPlaceholder", typeof(SightPlaceholder)).transform.SetParent(creature.transform, false);
			creature.GetComponentInChildren<SightPlaceholder>().transform.localPosition = new Vector3(0, 1, 0);
			creature.AddComponent<CreatureBehavior>().Init(new FCatchingCreature { feedFoodType = ItemType.FOOD_CALM_DOWN, feedLeftTime = 60000 });

			var scene = new CatchScene();
			scene.sight = PanelTests.Build<SightComponent>("FX_target");
			// The ring shrinks down to minSize 0.5 of its scale, and quality is measured on that
			// range.
			scene.sight.radius = 1;
			scene.sight.minSize = 0.5f;
			scene.sight.gameObject.SetActive(true);
			scene.sight.Setup(creature, config, ItemType.MAGIC_BALL_SIMPLE);

			var ball = new GameObject("Ball");
			ball.SetActive(false);
			ball.layer = LayerMask.NameToLayer("GotchaRaycast");
			ball.AddComponent<Rigidbody>();
			ball.AddComponent<SphereCollider>().radius = 0.1f;
			scene.ball = ball.AddComponent<CatchBall>();
			foreach (var kind in new[] { "simple", "normal", "good" })
			{
				var model = new GameObject(kind, typeof(Animator));
				model.transform.SetParent(ball.transform, false);
				// The models are assigned by reflection to CatchBall's public fields named simple,
				// normal and good.
				typeof(CatchBall).GetField(kind).SetValue(scene.ball, model);
			}
			// One empty curve serves all four power curves; only the creature height curve has a
			// key, with value 1.
			scene.ball.powerCurveTime = scene.ball.powerCurveDistance = scene.ball.powerCurveMaxHeight = scene.ball.powerCurveExtremum = new AnimationCurve();
			scene.ball.powerCurveCreatureHeight = new AnimationCurve { keys = new[] { new Keyframe { value = 1 } } };
			Host.FillPlaceholders(ball);
			// Init runs while the ball is inactive, so activating it afterwards starts it with the
			// type, config and container already set.
			scene.ball.Init(ItemType.MAGIC_BALL_SIMPLE, config, container);
			ball.SetActive(true);
			// Kept in a field so Dispose can unsubscribe the same delegate.
			_onHit = scene.hits.Add;
			EventBus.GOTCHA_CREATURE_HIT.Subscribe(_onHit);
			// Lets the scene run half a second before the first throw.
			Engine.RunFor(0.5f);
			return scene;
		}

		private Observer<HitInfo>.GenericEventHandler _onHit;

		/// <summary>The next ball readied as PrepareBall does, then a finger on it, along the points one frame each, and up.
		/// The ball's animator then holds only what the throw set.</summary>
		private static HitInfo Throw(CatchScene scene, params Vector2[] path)
		{
			// Puts the ball back in hand before each throw, so several throws in one test are
			// independent.
			scene.ball.Reset(true);
			scene.ball.simple.GetComponent<Animator>().parameters.Clear();
			scene.hits.Clear();
			// Every swipe starts at (540, 140), and Swipe builds its points from the same spot.
			Host.PointerDown(new Vector2(540, 140));
			Engine.Frame();
			foreach (var point in path)
			{
				Host.PointerMove(point);
				Engine.Frame();
			}
			Host.PointerUp(path.Last());
			// Waits up to 6 s for a hit event. A throw that reports none returns null.
			Engine.RunUntil(() => scene.hits.Count > 0, 6);
			return scene.hits.FirstOrDefault();
		}

		private static Vector2[] Swipe(float dx, float dy)
		{
			// Five points for i from 1 to 5, each one step of (dx, dy) further: Swipe(0, 100) runs
			// from (540, 240) to (540, 640).
			return Enumerable.Range(1, 5).Select(i => new Vector2(540 + dx * i, 140 + dy * i)).ToArray();
		}

		[Fact]
		public void AThrowTakesTheSightsQualityOnlyWhenTheBallLandsInsideTheSight()
		{
			var scene = Catching();
			var straight = Throw(scene, Swipe(0, 100));
			Assert.True(straight.hit);
			Assert.False(straight.spin);
			// The quality is the part of its shrink the ring had done when the ball left the finger.
			Assert.True(straight.quality > 0);
			// quality x (1 - minSize) = 1 - scale. With minSize 0.5, a ring at scale 0.75 gives
			// quality 0.5.
			Assert.Equal(1 - scene.sight.circle.transform.localScale.x, straight.quality * (1 - scene.sight.minSize), 3);

			// 40 px to the side per step lands on the wide collider but outside the sight, so the
			// hit counts with quality 0.
			var aside = Throw(scene, Swipe(40, 100));
			Assert.True(aside.hit);
			Assert.Equal(0, aside.quality);
		}

		[Fact]
		public void ACurvedSwipeSpinsTheBallWhileASwipeDownIsNoThrowAndOnePastTheCreatureAMiss()
		{
			var scene = Catching();
			// A downward swipe throws nothing: no hit is reported, the ball stays in hand and its
			// animator gets Return.
			Assert.Null(Throw(scene, Swipe(0, -20)));
			Assert.False(scene.ball.IsThrown());
			Assert.True(scene.ball.simple.GetComponent<Animator>().parameters.ContainsKey("Return"));

			// The path bows right to x 620 and back to 580 while rising, which the ball takes as
			// spin.
			var curved = Throw(scene, new Vector2(580, 200), new Vector2(610, 290), new Vector2(620, 390), new Vector2(610, 490), new Vector2(580, 590), new Vector2(580, 690));
			Assert.True(curved.hit);
			Assert.True(curved.spin);

			// 100 px to the side per step ends 500 px right of the start and passes beside the
			// collider.
			var wide = Throw(scene, Swipe(100, 100));
			Assert.False(wide.hit);
		}
	}
}
