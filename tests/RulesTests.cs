/*
 * Checks fight arithmetic in ResourcesManager apart from the menus. Each test builds a bare scene
 * with a ten-channel SoundManager and a ResourcesManager holding both FighterResources, feeds it a
 * small table of settings and starts a round with the given player and AI stats. Damage, blocks,
 * stamina, bleeding and regeneration are then read straight off the two resources. The last test
 * covers how Fighter.Stats packs into an int.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Stats = Fighter.Stats;

public class RulesTests
{
	/// <summary>
	/// Every setting ParseResourceSetup receives; Round passes 0 for any name its table leaves out.
	/// </summary>
	static readonly string[] Names = ("roundTime upperAttack_staminaCost upperAttack_breakerValue upperAttack_damageValue "
		+ "normalAttack_staminaCost normalAttack_breakerValue normalAttack_damageValue lowerAttack_staminaCost lowerAttack_breakerValue "
		+ "lowerAttack_damageValue upperAttackHeavy_staminaCost upperAttackHeavy_breakerValue upperAttackHeavy_damageValue "
		+ "normalAttackHeavy_staminaCost normalAttackHeavy_breakerValue normalAttackHeavy_damageValue lowerAttackHeavy_staminaCost "
		+ "lowerAttackHeavy_breakerValue lowerAttackHeavy_damageValue dodgeStaminaCost healthBase healthForLevel staminaBase "
		+ "staminaForLevel staminaRegenPerSecond healthRegenBase healthRegenPerSecondForLevel bleedDamageBase bleedDamageForLevel "
		+ "bleedChanceBase bleedChanceForLevel bleedDuration armorDamageForLevel weaponDamageForLevel critDamageModifier "
		+ "critChanceBase critChanceForLevel breakerPointsForLevel").Split(' ');

	static ResourcesManager rm;
	static FighterResource P1 { get { return rm.resourceP1; } }
	static FighterResource AI { get { return rm.resourceAI; } }

	static T Add<T>(string name, Transform parent = null) where T : Component
	{
		var go = new GameObject(name, typeof(T));
		if (parent != null) go.transform.SetParent(parent, false);
		return go.GetComponent<T>();
	}

	/// <summary>
	/// The table is space-separated name=value pairs parsed as floats; each call rebuilds the scene
	/// and replaces rm.
	/// </summary>
	static void Round(string table, Stats p1, Stats ai)
	{
		EngineHost.Reset();
		EngineHost.RegisterScene(0, () =>
		{
			var sound = Add<SoundManager>("SoundManager");
			for (int i = 0; i < 10; i++) Add<AudioSource>("Channel" + i, sound.transform);
			sound.enemyVolume = 0.5f;
			sound.blood = new AudioClip("Blood", 1);
			sound.hit = new[] { new AudioClip("Hit", 1) };
			sound.crit = new[] { new AudioClip("Crit", 1) };
			sound.block = new[] { new AudioClip("Block", 1) };
			sound.hitThroughBlock = new[] { new AudioClip("HitThroughBlock", 1) };
			var r = Add<ResourcesManager>("ResourcesManager");
			r.resourceP1 = Add<FighterResource>("ResourceP1", r.transform);
			r.resourceAI = Add<FighterResource>("ResourceAI", r.transform);
		});
		EngineHost.LoadScene(0);
		var values = table.Split(' ').Select(p => p.Split('=')).ToDictionary(p => p[0], p => float.Parse(p[1]));
		rm = ResourcesManager.Instance;
		rm.ParseResourceSetup(Names.Select(n => new ResourceSetup(n, values.TryGetValue(n, out var v) ? v : 0)).ToArray());
		rm.NewRound(p1, ai);
	}

	[Fact]
	public void DamageAddsWeaponBeforeCritSubtractsArmorAfterAndNeverHeals()
	{
		// Player hits AI for (20 + 2 weapon) × crit 2 = 44, minus 1 armor = 43, leaving 57. AI
		// hits player for 20 + 4 = 24 minus 5 armor = 19, leaving 81. A lower attack gives 0 + 4 −
		// 5, clamped to 0. The heavy (27 + 2) × 2 − 1 = 57 kills.
		Round("healthBase=100 normalAttack_damageValue=20 normalAttackHeavy_damageValue=27 weaponDamageForLevel=1 "
			+ "armorDamageForLevel=1 critChanceForLevel=100 critDamageModifier=2",
			new Stats { weapon = 2, crit = 1, armor = 5 }, new Stats { weapon = 4, armor = 1 });
		bool alive;
		rm.ApplyDamageToAI(StanceType.Normal, false, out alive);
		Assert.Equal(57f, AI.health);
		Assert.True(alive);
		rm.ApplyDamageToP1(StanceType.Normal, false, out alive);
		Assert.Equal(81f, P1.health);
		rm.ApplyDamageToP1(StanceType.Lower, false, out alive);
		Assert.Equal(81f, P1.health);
		Assert.True(alive);
		rm.ApplyDamageToAI(StanceType.Normal, true, out alive);
		Assert.Equal(0f, AI.health);
		Assert.False(alive);
		var channels = SoundManager.Instance.GetComponentsInChildren<AudioSource>();
		// Only the player's two crits play Crit, and all four hits play Hit.
		Assert.Equal(2, channels.Count(c => c.isPlaying && c.clip.name == "Crit"));
		Assert.Equal(4, channels.Count(c => c.isPlaying && c.clip.name == "Hit"));
	}

	[Fact]
	public void BlockHoldsPayingStaminaOrBreaksLettingHalfThrough()
	{
		Round("healthBase=100 staminaBase=60 normalAttack_breakerValue=20 normalAttack_damageValue=20 normalAttackHeavy_breakerValue=50 "
			+ "normalAttackHeavy_damageValue=30 breakerPointsForLevel=5 weaponDamageForLevel=1 armorDamageForLevel=1 "
			+ "critChanceForLevel=100 critDamageModifier=2",
			new Stats { weapon = 2, crit = 1, armor = 2 }, new Stats { weapon = 4, armor = 4, breaker = 2 });
		bool alive;
		// Blocking the AI's heavy costs 50 + 2 breaker × 5 = 60, exactly the player's stamina, so
		// the block holds and stamina drops to 0.
		rm.ProcessBlockForP1(StanceType.Normal, true, out alive);
		Assert.Equal((0f, 100f), (P1.stamina, P1.health));
		// Now 30 exceeds the 0 stamina left, so the block breaks and half of 24 − 2 armor, which
		// is 11, gets through.
		rm.ProcessBlockForP1(StanceType.Normal, false, out alive);
		Assert.Equal((0f, 89f), (P1.stamina, P1.health));
		rm.ProcessBlockForAI(StanceType.Normal, false, out alive);
		Assert.Equal((40f, 100f), (AI.stamina, AI.health));
		// 50 exceeds the AI's remaining 40, so the crit (30 + 2) × 2 − 4 = 60 is halved to 30.
		rm.ProcessBlockForAI(StanceType.Normal, true, out alive);
		Assert.Equal((0f, 70f), (AI.stamina, AI.health));
		Assert.True(alive);
	}

	[Fact]
	public void AttacksAndDodgesNeedTheirStamina()
	{
		// The player has 50 stamina; the AI's endurance 1 adds 5, for 55.
		Round("staminaBase=50 staminaForLevel=5 upperAttack_staminaCost=30 normalAttack_staminaCost=20 lowerAttack_staminaCost=10 "
			+ "upperAttackHeavy_staminaCost=60 lowerAttackHeavy_staminaCost=40 dodgeStaminaCost=25",
			new Stats(), new Stats { endurance = 1 });
		Assert.False(rm.IsEnoughStaminaForAttackP1(StanceType.Upper, true));
		Assert.True(rm.IsEnoughStaminaForAttackP1(StanceType.Upper, false));
		rm.UseStaminaForAttackP1(StanceType.Upper, false);
		Assert.Equal(20f, P1.stamina);
		Assert.True(rm.IsEnoughStaminaForAttackP1(StanceType.Normal, false));
		// A cost of 40 against 20 stamina is refused and charges nothing.
		rm.UseStaminaForAttackP1(StanceType.Lower, true);
		Assert.Equal(20f, P1.stamina);
		rm.UseStaminaForAttackP1(StanceType.Normal, false);
		Assert.False(rm.IsEnoughStaminaForDodgeP1());
		rm.UseStaminaForDodgeP1();
		Assert.Equal(0f, P1.stamina);

		rm.UseStaminaForAttackAI(StanceType.Lower, true);
		Assert.Equal(15f, AI.stamina);
		Assert.False(rm.IsEnoughStaminaForDodgeAI());
		// A dodge costing 25 against 15 stamina charges nothing.
		rm.UseStaminaForDodgeAI();
		Assert.Equal(15f, AI.stamina);
		Assert.True(rm.IsEnoughStaminaForAttackAI(StanceType.Lower, false));
		Assert.False(rm.IsEnoughStaminaForAttackAI(StanceType.None, false));
	}

	[Fact]
	public void RegenerationStopsAtRoundStartAndBleedingRunsItsDuration()
	{
		// bleedChanceBase 100 makes each hit bleed; only the player has the bleed stat, so only
		// the AI bleeds, at 12 per second for 1 second.
		Round("healthBase=100 staminaBase=100 normalAttack_damageValue=20 normalAttack_staminaCost=30 staminaRegenPerSecond=10 "
			+ "healthRegenPerSecondForLevel=6 bleedChanceBase=100 bleedDamageForLevel=12 bleedDuration=1",
			new Stats { regeneration = 1, bleed = 1 }, new Stats());
		bool alive;
		rm.UseStaminaForAttackP1(StanceType.Normal, false);
		rm.ApplyDamageToAI(StanceType.Normal, false, out alive);
		rm.ApplyDamageToP1(StanceType.Normal, false, out alive);
		Assert.True(rm.IsBleedingAI());
		Assert.False(rm.IsBleedingP1());
		// After 0.5 s the AI is at 80 − 6 = 74, the player's health at 80 + 3 = 83 and stamina at
		// 70 + 5 = 75.
		EngineHost.Run(0.5f);
		Assert.Equal(74, AI.health, 1);
		Assert.Equal(83, P1.health, 1);
		Assert.Equal(75, P1.stamina, 1);
		Assert.True(rm.IsBleedingAI());
		EngineHost.Run(1.5f);
		Assert.False(rm.IsBleedingAI());
		// Bleeding ended after its second, near 68 allowing for frame steps; the player
		// regenerates to 92.
		Assert.InRange(AI.health, 67.7f, 68.01f);
		Assert.Equal(92, P1.health, 1);
		EngineHost.Run(2);
		// Health and stamina stop at 100, where the round started; the AI has no regeneration and
		// stays where it was.
		Assert.Equal((100f, 100f), (P1.health, P1.stamina));
		Assert.InRange(AI.health, 67.7f, 68.01f);
		Assert.Empty(EngineHost.exceptions);
	}

	[Fact]
	public void StatsPackIntoAnIntAndPlusCapsAtTen()
	{
		// Each stat takes four bits, the first stat in the lowest bits, so the nibbles read 4
		// through 15.
		var packed = unchecked((int)0xFA987654);
		Stats s = packed;
		Assert.Equal(new[] { 4, 5, 6, 7, 8, 9, 10, 15 }, (int[])s);
		Assert.Equal(packed, (int)s);
		// Adding 3 to each stat caps the result at 10, so 8, 9, 10 and 15 all become 10, which is
		// 0xA.
		Assert.Equal(new[] { 7, 8, 9, 10, 10, 10, 10, 10 }, (int[])(s + 3));
		Assert.Equal(unchecked((int)0xAAAAA987), (int)(s + 3));
		// Setting stat 7 rewrites only the top four bits, from F to 3.
		s[7] = 3;
		Assert.Equal(0x3A987654, (int)s);
	}
}
