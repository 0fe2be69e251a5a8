/*
 * xUnit tests of the fight scene, driven through the menus by clicks, frame-by-frame stepping and
 * direct hit calls on BattleManager. Cloud writes a book whose resource sheet has its growth
 * values zeroed by Flat and then overridden per test, and whose AI sheet holds one Test profile,
 * so health and stamina bar fills come out as exact fractions. ToDifficulty and ToFight walk from
 * a fresh start to the level choice or into a ready fight. Until and TextOf wait a bounded number
 * of frames for a condition and fail the test if it never holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleTests
{
	/// <summary>
	/// These fill the Test row of the AI sheet after its name.
	/// </summary>
	const string Mirror = "100,0,100,0,0,0", Aggressive = "0,100,0,0,0,0";
	/// <summary>
	/// Zeroes per-level growth, regeneration, bleed, crit and breaker values, so each test's own
	/// rows alone set the numbers it checks.
	/// </summary>
	const string Flat = "healthForLevel,0;staminaForLevel,0;staminaRegenPerSecond,0;healthRegenPerSecondForLevel,0;bleedChanceBase,0;bleedDamageForLevel,0;armorDamageForLevel,0;weaponDamageForLevel,0;critChanceBase,0;critChanceForLevel,0;breakerPointsForLevel,0";

	/// <summary>
	/// Each line of resource_setup.csv whose first column matches a row from Flat or values is
	/// replaced by the last matching row, so values override Flat. For example, values
	/// "bleedChanceBase,100" supersede Flat's bleedChanceBase,0. Rows whose key is not already in
	/// the sheet are dropped.
	/// </summary>
	static string Cloud(string values, string ai)
	{
		var dir = Game.Books();
		var rows = (Flat + ";" + values).Split(';');
		var sheet = Path.Combine(dir, "ads_book", "resource_setup.csv");
		File.WriteAllLines(sheet, File.ReadAllLines(sheet).Select(l => rows.LastOrDefault(r => r.Split(',')[0] == l.Split(',')[0]) ?? l));
		var profiles = Path.Combine(dir, "ads_book", "ai_setup.csv");
		// The AI sheet keeps only its header line, followed by one profile named Test.
		File.WriteAllText(profiles, File.ReadAllLines(profiles)[0] + "\nTest," + ai + "\n");
		return dir;
	}

	/// <summary>
	/// A button missing from the scene counts as unusable, as does one that is present but not
	/// interactable.
	/// </summary>
	static bool Usable(string name) { var go = Game.Find(name); return go != null && go.GetComponent<Button>().interactable; }

	/// <summary>
	/// Runs up to seconds × 60 frames and stops early once done holds; the final assert fails the
	/// test on timeout. The default of 10 gives 600 frames.
	/// </summary>
	static void Until(Func<bool> done, float seconds = 10)
	{
		for (int i = 0; i < seconds * 60 && !done(); i++) EngineHost.RunFrame();
		Assert.True(done());
	}

	static string TextOf(string name) { Until(() => Game.Shown(name)); return Game.Text(name); }

	/// <summary>
	/// Checks the current state of animator layer 0 by name.
	/// </summary>
	static bool In(MonoBehaviour fighter, string state) { return fighter.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state); }

	/// <summary>
	/// Both fighters must stand on their PosP1 and PosAI marks, with battle positions 1 and -1.
	/// </summary>
	static void AtMarks()
	{
		Assert.Equal(Game.Find("PosP1").transform.localPosition, BattleP1.Instance.transform.localPosition);
		Assert.Equal(Game.Find("PosAI").transform.localPosition, BattleAI.Instance.transform.localPosition);
		Assert.Equal((1, -1), (BattleManager.Instance.playerPosition, BattleManager.Instance.enemyPosition));
	}

	static void ToDifficulty(string cloud = null)
	{
		Game.Start(cloud);
		Game.Click("Accept");
		Game.Click("ToLocations");
		Game.Click("ToDifficulty");
	}

	/// <summary>
	/// Dismisses the first-fight tutorial and returns only once the standard attack is
	/// interactable, so callers begin with the controls unlocked.
	/// </summary>
	static void ToFight(string cloud = null)
	{
		ToDifficulty(cloud);
		Game.Click("Fight");
		TextOf("Tutorial");
		Game.Click("TutorialOk");
		Until(() => Usable("AttackStandart"));
	}

	[Fact]
	public void FightButtonRunsIntroRoundTutorialAndFight()
	{
		ToDifficulty();
		Assert.True(Game.Click("Fight"));
		// The camera's start is taken before any frame runs, so the 0.5 s check shows the intro
		// moving the camera.
		var cam = Camera.main.transform;
		var from = cam.position;
		Game.Wait(0.5f);
		Assert.NotEqual(from, cam.position);
		Assert.False(Game.Shown("NameP1"));
		Assert.Equal("ROUND 1", TextOf("AlertReady"));
		Assert.Equal("Ben", Game.Text("NameP1"));
		Assert.Equal(BattleAI.Instance.GetComponent<Fighter>().myName, Game.Text("NameAI"));
		Assert.NotEqual("Ben", Game.Text("NameAI"));
		// After the intro, the camera rests at the player's position plus PlayerFollow.offsetPos,
		// within 0.01.
		Assert.True(Vector3.Distance(BattleP1.Instance.transform.position + cam.GetComponent<PlayerFollow>().offsetPos, cam.position) < 0.01f);
		TextOf("Tutorial");
		// While the tutorial is up, timeScale is 0, so waiting 2 s neither dismisses the tutorial
		// nor unlocks the controls.
		Game.Wait(2);
		Assert.Equal(0, Time.timeScale);
		Assert.True(Game.Shown("Tutorial"));
		Assert.False(Game.Shown("AlertFight") || Usable("AttackStandart"));
		Assert.True(Game.Click("TutorialOk"));
		Assert.False(Game.Shown("Tutorial"));
		Assert.Equal("FIGHT", Game.Text("AlertFight"));
		// The controls stay locked during the FIGHT alert, which clears within about 1.1 s. After
		// that, all six buttons are usable and the round clock reads 120.
		Assert.False(Usable("AttackStandart"));
		Game.Wait(1.1f);
		Assert.False(Game.Shown("AlertFight"));
		Assert.All(new[] { "AttackStandart", "AttackHeavy", "Block", "StanceUpper", "StanceNormal", "StanceLower" }, b => Assert.True(Usable(b)));
		Assert.Equal("120", Game.Text("RoundTime"));
	}

	[Fact]
	public void AttacksSpendStaminaAndStanceButtonsSwitchAndLock()
	{
		// With staminaBase 50 and growth values zeroed, one standard hit takes a quarter of the
		// enemy's bar (fill 0.75) and 0.4 of the player's stamina (fill 0.6).
		ToFight(Cloud("staminaBase,50", Mirror));
		Assert.True(Game.Click("AttackStandart"));
		Until(() => Game.Fill("HealthFillAI") < 1);
		Assert.Equal(0.75f, Game.Fill("HealthFillAI"), 3);
		Assert.Equal(0.6f, Game.Fill("StaminaFillP1"), 3);
		Until(() => Usable("AttackStandart"));
		// After the switch to the lower stance, heavy attack and further stance changes stay
		// locked for at least 0.3 s and unlock by 0.45 s.
		Assert.True(Game.Click("StanceLower"));
		Assert.Equal(StanceType.Lower, BattleP1.Instance.currentStance);
		Game.Wait(0.3f);
		Assert.False(Usable("AttackHeavy") || Usable("StanceUpper"));
		Game.Wait(0.15f);
		Assert.True(Game.Click("AttackHeavy"));
		// The heavy hit from the lower stance takes 0.225 of the bar (from 0.75 to 0.525) and
		// spends the remaining 0.6 of stamina.
		Until(() => Game.Fill("HealthFillAI") < 0.75f);
		Assert.Equal(0.525f, Game.Fill("HealthFillAI"), 3);
		Assert.Equal(0f, Game.Fill("StaminaFillP1"), 3);
		Until(() => Usable("AttackStandart"));
		Assert.False(Game.Shown("StaminaLowP1"));
		// With empty stamina the click is refused: StaminaLowP1 appears, the button stays usable,
		// and the enemy's health later still reads 0.525.
		Assert.True(Game.Click("AttackStandart"));
		Assert.True(Game.Shown("StaminaLowP1"));
		Assert.True(Usable("AttackStandart"));
		Until(() => Game.Shown("EnemyLower"));
		Assert.Equal(StanceType.Lower, BattleAI.Instance.currentStance);
		Assert.False(Game.Shown("EnemyNormal") || Game.Shown("EnemyUpper"));
		Assert.True(In(BattleP1.Instance, "Idle"));
		Assert.Equal(0.525f, Game.Fill("HealthFillAI"), 3);
		Assert.True(Game.Click("StanceUpper"));
		Game.Wait(0.2f);
		// Lands a hit on the player during the stance lock. Once StanceNormal is usable again,
		// choosing it locks heavy attack again.
		BattleManager.Instance.PlayerGetHit(false);
		Until(() => Usable("StanceNormal"));
		Assert.True(Game.Click("StanceNormal"));
		Game.Wait(0.3f);
		Assert.False(Usable("AttackHeavy"));
	}

	[Fact]
	public void EnemyHitWhileDecidingActsOnlyOnceRecovered()
	{
		// An empty values string leaves only the Flat rows in force.
		ToFight(Cloud("", Aggressive));
		var ai = BattleAI.Instance;
		Game.Click("AttackStandart");
		Until(() => In(ai, "Hit"));
		// On every frame the enemy spends in its Hit state, it must have no attack bool set and a
		// full stamina bar.
		for (; In(ai, "Hit"); EngineHost.RunFrame())
		{
			Assert.False(ai.GetAnimator().GetBool("ATK Standart") || ai.GetAnimator().GetBool("ATK Heavy"));
			Assert.Equal(1f, Game.Fill("StaminaFillAI"));
		}
	}

	[Fact]
	public void BlockHoldsAtStaminaCostThenBreaksAndDodgeStepsBack()
	{
		ToFight(Cloud("normalAttack_breakerValue,60", Aggressive));
		// Dodge is locked when the fight opens and unlocks later.
		Assert.False(Usable("Dodge"));
		Until(() => Usable("Dodge"));
		var z = BattleP1.Instance.transform.localPosition.z;
		Assert.True(Game.Click("Dodge"));
		// The dodge moves the player from position 1 to 2 and one unit along local z. It costs a
		// quarter of stamina and no health.
		Until(() => BattleManager.Instance.playerPosition == 2);
		Assert.Equal(z + 1, BattleP1.Instance.transform.localPosition.z, 3);
		Assert.Equal(1f, Game.Fill("HealthFillP1"));
		Assert.Equal(0.75f, Game.Fill("StaminaFillP1"), 3);
		Until(() => Usable("Block"));
		// Holding block against a breaker value of 60 drains 0.6 of the stamina bar (from 0.75 to
		// 0.15) with no health lost.
		Assert.True(Program.Pointer("Block", true));
		Until(() => Game.Fill("StaminaFillP1") < 0.75f);
		Assert.Equal(0.15f, Game.Fill("StaminaFillP1"), 3);
		Assert.Equal(1f, Game.Fill("HealthFillP1"));
		Program.Pointer("Block", false);
		Until(() => Usable("Block"));
		// A second hold with only 0.15 stamina left gives way: the player loses 0.125 of health,
		// stamina reaches 0, and the player ends at position 3.
		Assert.True(Program.Pointer("Block", true));
		Until(() => Game.Fill("HealthFillP1") < 1);
		Assert.Equal(0.875f, Game.Fill("HealthFillP1"), 3);
		Assert.Equal(0f, Game.Fill("StaminaFillP1"));
		Program.Pointer("Block", false);
		Assert.Equal(3, BattleManager.Instance.playerPosition);
		Until(() => Usable("Block"));
		// At position 3, Dodge stays unusable even while the enemy attacks; 3 is the player's edge
		// found in StepsSkipZeroAndStopAtTheBorders.
		Until(() => In(BattleAI.Instance, "ATK Standart"));
		Assert.False(Usable("Dodge"));
	}

	[Fact]
	public void EnemyAttacksBlocksDodgesAndChangesStanceOnItsOwn()
	{
		ToFight();
		var seen = new HashSet<string>();
		// Runs 1800 frames, about 30 s. Every 30th frame the player attacks if it can; otherwise
		// one frame runs. Frames are sampled only while Controls is shown.
		for (int i = 0; i < 30 * 60; i++)
		{
			if (i % 30 == 0 && Usable("AttackStandart")) Game.Click("AttackStandart"); else EngineHost.RunFrame();
			if (!Game.Shown("Controls")) continue;
			var ai = BattleAI.Instance;
			seen.UnionWith(new[] { "ATK Standart", "ATK Heavy", "Block", "Dodge" }.Where(s => In(ai, s)));
			seen.Add(ai.currentStance.ToString());
			// On every sampled frame, the enemy stance indicator shown must match the enemy's
			// current stance.
			Assert.True(Game.Shown("Enemy" + ai.currentStance));
			if (Game.Fill("HealthFillP1") < 1) seen.Add("hurt");
		}
		// seen must contain at least Block, Dodge and hurt. The enemy must also have attacked and
		// left the normal stance at some point.
		Assert.Superset(new HashSet<string> { "Block", "Dodge", "hurt" }, seen);
		Assert.True(seen.Contains("ATK Standart") || seen.Contains("ATK Heavy"));
		Assert.True(seen.Contains("Upper") || seen.Contains("Lower"));
	}

	[Fact]
	public void KnockOutsAndTimeOutEndRounds()
	{
		// A damage value of 1000 ends round 1 on the first hit, and a roundTime of 6 lets round 2
		// time out quickly.
		ToFight(Cloud("normalAttack_damageValue,1000;roundTime,6", Mirror));
		Game.Click("AttackStandart");
		Assert.Equal("K.O.", TextOf("AlertBreak"));
		// Within 60 frames of the K.O., the beaten enemy must leave its PosAI mark along z;
		// AtMarks later finds it back there for round 2.
		Until(() => BattleAI.Instance.transform.localPosition.z != Game.Find("PosAI").transform.localPosition.z, 1);
		Assert.Equal("Ben WINS", TextOf("AlertRoundResult"));
		Assert.True(Game.Shown("WinsP1Mark"));
		Assert.Equal("ROUND 2", TextOf("AlertReady"));
		AtMarks();
		// Round 2 starts with the enemy at full health, both in ResourcesManager and on the bar.
		Assert.Equal(1f, ResourcesManager.Instance.GetHealthAI());
		Until(() => Usable("AttackStandart"));
		Game.Wait(0.1f);
		Assert.Equal(1f, Game.Fill("HealthFillAI"));
		Assert.Equal("6", Game.Text("RoundTime"));
		// Holding block lets the round-2 clock run out. A time-out without a knock-out is a DRAW
		// and adds no win mark.
		Assert.True(Program.Pointer("Block", true));
		Assert.Equal("TIME OUT", TextOf("AlertBreak"));
		Assert.Equal("DRAW", TextOf("AlertRoundResult"));
		Assert.Equal("ROUND 3", TextOf("AlertReady"));
		Assert.True(Game.Shown("WinsP1Mark"));
		Assert.False(Game.Shown("WinsAIMark") || Game.Shown("EndBattle"));
		Until(() => Usable("AttackStandart"));
		// While block is held the attack is not usable; releasing block restores it.
		Assert.True(Program.Pointer("Block", true));
		Assert.False(Usable("AttackStandart"));
		Program.Pointer("Block", false);
		Until(() => Usable("AttackStandart"));
		// Winning round 3 gives the player a second round win, which ends the battle with YOU WIN
		// and hides BattleGUI; the draw did not count.
		Game.Click("AttackStandart");
		Assert.Equal("Ben WINS", TextOf("AlertRoundResult"));
		Assert.Equal("YOU WIN!", TextOf("Title"));
		Assert.False(Game.Shown("BattleGUI"));
	}

	[Fact]
	public void EndScreenPaysRewardUnlocksReplaysAndGoesToMenu()
	{
		// With the Aggressive profile and damage of 1000, the enemy knocks the player out without
		// any input, so the battle is lost.
		ToFight(Cloud("normalAttack_damageValue,1000", Aggressive));
		Assert.Equal("YOU LOSE!", TextOf("Title"));
		// A loss pays 50 and leaves MaxDifficulty at 1; the default argument of 1 makes an absent
		// key read the same way.
		Assert.Equal("50", Game.Text("Reward"));
		Assert.Equal(50, Game.Money);
		Assert.Equal(1, PlayerPrefs.GetInt("MaxDifficulty", 1));
		Assert.True(Game.Click("Replay"));
		Assert.Equal("ROUND 1", TextOf("AlertReady"));
		Assert.False(Game.Shown("WinsAIMark") || Game.Shown("WinsP1Mark"));
		Until(() => Game.Shown("AlertFight") || Game.Shown("Tutorial"));
		// The tutorial is not shown again on replay.
		Assert.False(Game.Shown("Tutorial"));
		// Attacks whenever possible for up to 1200 frames, until EndBattle appears.
		for (int i = 0; i < 20 * 60 && !Game.Shown("EndBattle"); i++)
			if (Usable("AttackStandart")) Game.Click("AttackStandart"); else EngineHost.RunFrame();
		Assert.Equal("YOU WIN!", TextOf("Title"));
		// A win pays 300, which brings the total to 350.
		Assert.Equal("300", Game.Text("Reward"));
		Assert.Equal(350, Game.Money);
		Assert.True(Game.Click("Menu"));
		Assert.True(Game.Shown("MainMenu"));
		Assert.False(Game.Shown("EndBattle") || Game.Shown("BattleGUI"));
		// xUnit's Assert.Null compares by reference, so the static instance must have been
		// cleared, not merely destroyed.
		Assert.Null(BattleP1.Instance);
		Game.Click("ToFighters");
		Game.Click("ToLocations");
		Game.Click("ToDifficulty");
		// Winning at level 1 unlocks Level2 but not Level3.
		Assert.True(Usable("Level2"));
		Assert.False(Usable("Level3"));
	}

	[Fact]
	public void BleedKillsAndSimultaneousHitsAndFallsMakeADraw()
	{
		// A bleed chance of 100 makes the hit start a bleed, and bleedDamageBase 40 then finishes
		// the enemy without another hit.
		ToFight(Cloud("bleedChanceBase,100;bleedDamageBase,40", Mirror));
		var bm = BattleManager.Instance;
		Game.Click("AttackStandart");
		TextOf("BleedingAI");
		Assert.False(Game.Shown("BleedingP1"));
		// The bleeding enemy reaches position -2 before the K.O. alert and plays Death Bleed.
		Until(() => bm.enemyPosition == -2);
		Assert.Equal("K.O.", TextOf("AlertBreak"));
		Assert.True(In(BattleAI.Instance, "Death Bleed"));
		Assert.Equal("Ben WINS", TextOf("AlertRoundResult"));
		Assert.Equal("ROUND 2", TextOf("AlertReady"));
		Until(() => Usable("AttackStandart"));
		Assert.DoesNotContain("Simultaneous Hit!", Game.Log.ToString());
		// Both hits land before a frame runs, which is logged as Simultaneous Hit!. Both fighters
		// bleed and die, so the round is a DRAW and only the round-1 win mark stays.
		bm.PlayerGetHit(false);
		bm.EnemyGetHit(false);
		EngineHost.RunFrame();
		Assert.Contains("Simultaneous Hit!", Game.Log.ToString());
		Game.Wait(1);
		// One second later, both fighters are back on their marks.
		AtMarks();
		Assert.True(Game.Shown("BleedingP1") && Game.Shown("BleedingAI"));
		Assert.Equal("K.O.", TextOf("AlertBreak"));
		Assert.True(In(BattleP1.Instance, "Death Bleed") && In(BattleAI.Instance, "Death Bleed"));
		Assert.Equal("DRAW", TextOf("AlertRoundResult"));
		Assert.Equal("ROUND 3", TextOf("AlertReady"));
		Assert.True(Game.Shown("WinsP1Mark"));
		Assert.False(Game.Shown("WinsAIMark"));
	}

	[Fact]
	public void StepsSkipZeroAndStopAtTheBorders()
	{
		ToDifficulty();
		Game.Click("Fight");
		var bm = BattleManager.Instance;
		// Takes steps in direction move for one side (face -1 is the player, 1 is the enemy) and
		// records that side's position after each step.
		int[] Walk(int face, int move, int steps) => Enumerable.Range(0, steps).Select(_ => { bm.ConsiderMovement(face, move); return face == -1 ? bm.playerPosition : bm.enemyPosition; }).ToArray();
		// The player starts at 1. Direction 1 goes to -1, then -2, skipping 0, and stops at -2.
		// Direction -1 goes back through -1, 1 and 2 to 3 and stops there, so the player's range
		// is -2 to 3.
		Assert.Equal(new[] { -1, -2 }, Walk(-1, 1, 2));
		Assert.False(bm.CanMove(-1, 1));
		Assert.True(bm.CanMove(-1, -1));
		Assert.Equal(new[] { -1, 1, 2, 3 }, Walk(-1, -1, 4));
		Assert.False(bm.CanMove(-1, -1));
		Assert.True(bm.CanMove(-1, 1));
		// The enemy starts at -1 and has the mirrored range of -3 to 2: direction 1 gives 1, 2,
		// and direction -1 gives 1, -1, -2, -3.
		Assert.Equal(new[] { 1, 2 }, Walk(1, 1, 2));
		Assert.False(bm.CanMove(1, 1));
		Assert.True(bm.CanMove(1, -1));
		Assert.Equal(new[] { 1, -1, -2, -3 }, Walk(1, -1, 4));
		Assert.False(bm.CanMove(1, -1));
		Assert.True(bm.CanMove(1, 1));
	}
}
