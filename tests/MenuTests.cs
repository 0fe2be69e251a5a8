/*
 * Drives the menu screens through the Game helper, which restarts the engine and singletons for
 * each test, clicks named buttons and reads texts, bars and money. Most tests seed a saved game
 * with Saved or StartWithBen so the game opens on the main menu, while a fresh prefs file takes
 * the first-launch flow. Slides between fighters or arenas take time, and a click made during one
 * is dropped, so Step waits the slide out and asserts its click was taken. Results are read back
 * from widgets, manager singletons, PlayerPrefs and the captured console log.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Writes the lines as a prefs file for Game.Start; each line is a key and a value separated by
	/// a tab.
	/// </summary>
	static string Saved(params string[] lines)
	{
		var file = Game.NewPrefsFile();
		File.WriteAllLines(file, lines);
		return file;
	}

	/// <summary>
	/// Fighter_0_owned makes Ben owned, so the game starts past the first launch; MaxDifficulty 1
	/// unlocks only level 1 unless the caller passes another line.
	/// </summary>
	static void StartWithBen(int money = 0, string more = "MaxDifficulty\t1")
	{
		Game.Start(prefsFile: Saved("Fighter_0_owned\t1", "%MONEY%\t" + money, more));
	}

	/// <summary>
	/// A bar is 20 units wide per stat level, so dividing its width by 20 gives the level; for
	/// example, a 60-wide Endurance bar reads 3.
	/// </summary>
	static float Bar(string stat) { return Game.Find(stat + "Bar").GetComponent<RectTransform>().sizeDelta.x / 20; }
	static int Count(string line) { return Regex.Matches(Game.Log.ToString(), Regex.Escape(line)).Count; }
	static bool AmbientPlays()
	{
		var sound = SoundManager.Instance;
		// True when any channel under SoundManager is playing the location ambient clip.
		return sound.GetComponentsInChildren<AudioSource>().Any(s => s.isPlaying && s.clip == sound.locationAmbient);
	}

	static void Step(string button)
	{
		Assert.True(Game.Click(button));
		Game.Wait(0.6f);
	}

	[Fact]
	public void FirstLaunchStepsThroughFightersBehindTheirArenasAndAcceptsOneForFree()
	{
		Game.Start();
		Assert.Equal("Ben", Game.Text("Name"));
		Assert.True(Game.Shown("Arena Arena"));
		// Prev starts a slide from Ben to Frank, the last fighter, so the immediate Next is
		// dropped; Frank showing after the wait proves the list wraps backwards.
		Game.Click("Prev");
		Game.Click("Next");
		Game.Wait(0.6f);
		Assert.Equal("Frank", Game.Text("Name"));
		Assert.Equal("Just a simple man. A-ha...", Game.Text("Description"));
		Assert.True(Game.Shown("Arena Temple"));
		Assert.False(Game.Shown("Arena Arena"));
		// The same in reverse: Next wraps from Frank to Ben and the quick Prev is dropped.
		Game.Click("Next");
		Game.Click("Prev");
		Game.Wait(0.6f);
		Assert.Equal("Ben", Game.Text("Name"));
		Step("Next");
		Assert.Equal("Scout", Game.Text("Name"));
		Assert.True(Game.Shown("Menu Scout"));
		Game.Click("Next");
		// This Accept arrives mid-slide and FirstLaunch stays up; the Accept after the wait takes
		// Grim, index 2, at no cost.
		Game.Click("Accept");
		Assert.True(Game.Shown("FirstLaunch"));
		Game.Wait(0.6f);
		Game.Click("Accept");
		Assert.False(Game.Shown("FirstLaunch"));
		Assert.Equal("Grim", Game.Text("FighterName"));
		Assert.True(Game.Shown("Selected"));
		Assert.Equal(0, Game.Money);
		Assert.Equal(2, FightersManager.Instance.selectedFighter);
		Assert.NotNull(FightersManager.Instance.ownedFighters[2]);
	}

	[Fact]
	public void FightersScreenBrowsesHiresSelectsAndLeads()
	{
		StartWithBen(1000);
		Game.Click("ToFighters");
		// Prev from Ben wraps to Frank here too.
		Step("Prev");
		Assert.Equal("Frank", Game.Text("FighterName"));
		Step("Next");
		Assert.Equal("Ben", Game.Text("FighterName"));
		Assert.True(Game.Shown("Selected"));
		Step("Next");
		Assert.Equal("Let baseball bat speak!", Game.Text("FighterDescription"));
		Assert.Equal("1000", Game.Text("FighterCost"));
		Assert.Equal(1, Bar("Endurance"));
		Assert.Equal(0, Bar("Regeneration"));
		// An unhired fighter offers Hire instead of Select.
		Assert.False(Game.Shown("Select"));
		// Hiring spends the full 1000, logs a purchase and selects the new fighter at once.
		Game.Click("Hire");
		Assert.Equal(0, Game.Money);
		Assert.Contains("Flurry: Player Bought {value: Scout}", Game.Log.ToString());
		Assert.True(Game.Shown("Selected"));
		Assert.False(Game.Shown("HireGroup"));
		Assert.Equal(1, FightersManager.Instance.selectedFighter);
		Step("Prev");
		Assert.True(Game.Click("Select"));
		Assert.Equal(0, FightersManager.Instance.selectedFighter);
		Step("Next");
		// The stats tab shows the selected fighter, Ben, not Scout, who is displayed after
		// Step("Next").
		Game.Click("TabStats");
		Assert.Equal("Ben", Game.Text("StatsFighterName"));
		Assert.Equal(2, Bar("Endurance"));
		Game.Click("Back");
		Assert.True(Game.Shown("MainMenu"));
		Game.Click("ToFighters");
		Game.Click("ToLocations");
		// Leaving for the locations logs the selected fighter.
		Assert.Contains("Flurry: Player Selected {value: Ben}", Game.Log.ToString());
		Assert.True(Game.Shown("Locations"));
	}

	[Fact]
	public void UpgradePaysTheCostAtItsLevelIsSavedAndEveryThirdShowsAnAd()
	{
		StartWithBen(1000);
		Game.Click("ToFighters");
		Game.Click("TabStats");
		// Ben's Endurance starts at 2, where a level costs 140, and each level adds 20, so the
		// next level costs 160.
		Assert.Equal("140", Game.Text("EnduranceCostText"));
		Game.Click("UpgradeEndurance");
		Assert.Equal(860, Game.Money);
		Assert.Equal(3, Bar("Endurance"));
		Assert.Equal("160", Game.Text("EnduranceCostText"));
		Game.Click("UpgradeEndurance");
		Game.Click("UpgradeHealth");
		// Endurance at 3 costs 160 and Health 115, taking 860 down to 585.
		Assert.Equal(585, Game.Money);
		Assert.Equal(2, Bar("Health"));
		// Every upgrade is written at once as Ben's packed stats int in PlayerPrefs.
		Assert.Equal(0x1124, PlayerPrefs.GetInt("Fighter_0_stats"));
		// The third upgrade triggers an interstitial after a 3.5-second delay, so none is logged
		// at 3.4 s and one is logged by 3.6 s; the fourth and fifth upgrades add none.
		Game.Wait(3.4f);
		Assert.Equal(0, Count("interstitial ad shown"));
		Game.Wait(0.2f);
		Assert.Equal(1, Count("interstitial ad shown"));
		Game.Click("UpgradeArmor");
		Game.Click("UpgradeArmor");
		Game.Wait(4);
		Assert.Equal(1, Count("interstitial ad shown"));
	}

	[Fact]
	public void HireUpgradeAndBuyAreRefusedWhenMoneyIsShortAndUpgradeAtTheCap()
	{
		StartWithBen(999);
		Game.Click("ToFighters");
		Step("Next");
		// 999 is one short of Scout's 1000, so nothing changes.
		Game.Click("Hire");
		Assert.Equal(999, Game.Money);
		Assert.Null(FightersManager.Instance.ownedFighters[1]);
		Assert.True(Game.Shown("HireGroup"));
		Step("Prev");
		Game.Click("ToLocations");
		// Two full steps go past Dojo to an arena that costs more than 999.
		Step("NextLocation");
		Step("NextLocation");
		Game.Click("Buy");
		Assert.Equal(999, Game.Money);
		Assert.True(Game.Shown("Unavailable"));
		Assert.Equal(0, LocationsManager.Instance.selectedLocation);
		Game.Click("Back");
		Game.Click("TabStats");
		// Five upgrades from level 2 cost 140+160+180+200+220 = 900, leaving 99, which is less
		// than the 240 the next level costs.
		for (int i = 2; i < 7; i++) Game.Click("UpgradeEndurance");
		Assert.Equal(99, Game.Money);
		Game.Click("UpgradeEndurance");
		Assert.Equal(99, Game.Money);
		Assert.Equal(7, Bar("Endurance"));
		// CheatMoney and a short wait refill the money so the last three levels can be bought.
		MainManager.Instance.CheatMoney();
		Game.Wait(0.1f);
		for (int i = 7; i < 10; i++) Game.Click("UpgradeEndurance");
		Assert.Equal(10, Bar("Endurance"));
		Assert.Equal("MAX", Game.Text("EnduranceCostText"));
		var money = Game.Money;
		// At level 10 the cost reads MAX and the click is refused without any charge.
		Assert.False(Game.Click("UpgradeEndurance"));
		Assert.Equal(money, Game.Money);
		Assert.Equal(10, FightersManager.Instance.GetPlayerStats().endurance);
	}

	[Fact]
	public void ArenasStepWithoutWrapBuyOwnsAndSelectsAndDifficultyGetsAnotherFighter()
	{
		StartWithBen(600);
		Game.Click("ToFighters");
		Game.Click("ToLocations");
		Assert.Equal("Beach", Game.Text("LocationName"));
		// Arenas do not wrap: at Beach, the first, Prev is not taken.
		Assert.False(Game.Click("PrevLocation"));
		// The second Next arrives mid-slide and is dropped, so only one step lands, on Dojo, index
		// 1.
		Game.Click("NextLocation");
		Game.Click("NextLocation");
		Game.Wait(0.6f);
		Assert.Equal("Dojo", Game.Text("LocationName"));
		Assert.Equal("500", Game.Text("LocationPrice"));
		Assert.True(Game.Shown("Unavailable"));
		Assert.True(Game.Shown("Arena Dojo"));
		Assert.Equal(0, LocationsManager.Instance.selectedLocation);
		// Buying pays 500 and makes Dojo the selected arena; a second Buy is refused.
		Game.Click("Buy");
		Assert.Equal(100, Game.Money);
		Assert.False(Game.Shown("Unavailable"));
		Assert.Equal(1, LocationsManager.Instance.selectedLocation);
		Assert.False(Game.Click("Buy"));
		Assert.Equal(100, Game.Money);
		Object.FindObjectOfType<ScreenLocations>().blinker.GetComponent<BlinkerScript>().totalBlinkTime = 0;
		// Two steps reach Arena, the last; Next there is refused and the selection stays on Dojo.
		Step("NextLocation");
		Step("NextLocation");
		Assert.Equal("Arena", Game.Text("LocationName"));
		Assert.False(Game.Click("NextLocation"));
		Assert.Equal(1, LocationsManager.Instance.selectedLocation);
		Game.Click("Back");
		Assert.True(Game.Shown("Fighters"));
		Game.Click("ToLocations");
		Game.Click("ToDifficulty");
		Assert.True(Game.Shown("Difficulty"));
		// The difficulty screen displays an enemy in Ben's place.
		Assert.False(Game.Shown("Menu Ben"));
	}

	[Fact]
	public void EnemyIsNeverThePlayersFighter()
	{
		StartWithBen();
		Game.Click("ToFighters");
		Game.Click("ToLocations");
		// Each trip to the difficulty screen picks an enemy; over 30 trips Ben, index 0, never
		// appears and five different fighters do.
		var enemies = Enumerable.Range(0, 30).Select(i =>
		{
			Game.Click("ToDifficulty");
			var enemy = FightersManager.Instance.displayedFighter;
			Game.Click("Back");
			return enemy;
		}).ToList();
		Assert.DoesNotContain(0, enemies);
		Assert.Equal(5, enemies.Distinct().Count());
	}

	[Fact]
	public void DifficultyMarksTheRecommendedLevelAndAClickSelectsAnUnlockedOne()
	{
		// MaxDifficulty 3 unlocks levels 1 to 3; Ben's stats recommend level 1, which starts
		// selected.
		StartWithBen(more: "MaxDifficulty\t3");
		Game.Click("ToFighters");
		Game.Click("ToLocations");
		Game.Click("ToDifficulty");
		Assert.True(Game.Shown("Recommended1"));
		Assert.False(Game.Shown("Recommended2"));
		Assert.Equal("LEVEL 1", Game.Text("EnemyLevel"));
		Assert.Equal("LevelSelected", Game.Find("Level1").GetComponent<Image>().sprite.name);
		Assert.True(Game.Click("Level3"));
		Assert.Equal("LEVEL 3", Game.Text("EnemyLevel"));
		Assert.Equal("LevelSelected", Game.Find("Level3").GetComponent<Image>().sprite.name);
		Assert.Equal("LevelNotSelected", Game.Find("Level1").GetComponent<Image>().sprite.name);
		// Level 4 is locked, so the click is refused and level 3 stays selected.
		Assert.False(Game.Click("Level4"));
		Assert.Equal("LEVEL 3", Game.Text("EnemyLevel"));
	}

	[Fact]
	public void RecommendedLevelStepsUpPastEachEightStatPoints()
	{
		StartWithBen(1000);
		Game.Click("ToFighters");
		Game.Click("TabStats");
		// Three upgrades keep the recommendation at level 1; a fourth upgrade moves it to level 2
		// and selects that level.
		Game.Click("UpgradeArmor");
		Game.Click("UpgradeWeapon");
		Game.Click("UpgradeCrit");
		Game.Click("ToLocations");
		Game.Click("ToDifficulty");
		Assert.True(Game.Shown("Recommended1"));
		Game.Click("Back");
		Game.Click("Back");
		Game.Click("TabStats");
		Game.Click("UpgradeBreaker");
		Game.Click("ToLocations");
		Game.Click("ToDifficulty");
		Assert.True(Game.Shown("Recommended2"));
		Assert.False(Game.Shown("Recommended1"));
		Assert.Equal("LEVEL 2", Game.Text("EnemyLevel"));
	}

	[Fact]
	public void MainMenuRatesLeadsToFightersSwapsTheSceneAndPlaysTheSea()
	{
		StartWithBen();
		Assert.True(AmbientPlays());
		// Three stars open a feedback mail carrying the rating; four open the store page instead,
		// so only one mail link is logged.
		Game.Click("Star3");
		Assert.True(Game.Shown("StarOn3"));
		Assert.False(Game.Shown("StarOn4"));
		var star = Game.Find("StarOn3").GetComponent<Animator>();
		// Over 60 frames the lit star's Animator id never changes.
		Assert.Single(Enumerable.Range(0, 60).Select(_ => { EngineHost.RunFrame(); return star.GetInteger("id"); }).Distinct());
		Assert.True(star.enabled);
		Assert.Contains("OpenURL: mailto:feedback08@mail.example?subject=Sword Fight&body=I rate this game at 3", Game.Log.ToString());
		Game.Click("Star4");
		Assert.True(Game.Shown("StarOn4"));
		Assert.False(Game.Shown("StarOn5"));
		Assert.Contains("OpenURL: market://details?id=com.example.swordfight", Game.Log.ToString());
		Assert.Equal(1, Count("OpenURL: mailto:"));
		var main = MainManager.Instance;
		// SceneSwap reloads the scene; the old MainManager is destroyed, so Unity's overloaded ==
		// reports it as null, and the new menu shows no lit star.
		Game.Click("SceneSwap");
		Game.Wait(1);
		Assert.True(main == null);
		Assert.True(Game.Shown("MainMenu"));
		Assert.False(Game.Shown("StarOn1"));
		Game.Click("ToFighters");
		Game.Click("ToLocations");
		Step("NextLocation");
		// Leaving Beach stops the sea ambient, and returning to it starts the ambient again.
		Assert.False(AmbientPlays());
		Step("PrevLocation");
		Assert.True(AmbientPlays());
		Assert.Empty(EngineHost.exceptions);
	}

	[Fact]
	public void ProgressSurvivesQuitAndRestart()
	{
		var prefs = Game.NewPrefsFile();
		Game.Start(prefsFile: prefs);
		Game.Click("Accept");
		MainManager.Instance.CheatMoney();
		Step("Next");
		Game.Click("Hire");
		Game.Click("TabStats");
		Game.Click("UpgradeHealth");
		Game.Click("ToLocations");
		Step("PrevLocation");
		Step("PrevLocation");
		Game.Click("Buy");
		var money = Game.Money;
		// Flushes the prefs to the file, so the second Start, which resets the engine and
		// singletons, loads only what was saved.
		PlayerPrefs.Save();
		Game.Start(prefsFile: prefs);
		Assert.True(Game.Shown("MainMenu"));
		Assert.Equal(money, Game.Money);
		Game.Click("ToFighters");
		Step("Next");
		// Scout, hired before the restart, offers Select instead of Hire, and Health keeps its
		// upgrade.
		Assert.True(Game.Shown("Select"));
		Game.Click("Select");
		Game.Click("TabStats");
		Assert.Equal(2, Bar("Health"));
		Game.Click("ToLocations");
		// Dojo shows as owned after the restart.
		Step("NextLocation");
		Assert.Equal("Dojo", Game.Text("LocationName"));
		Assert.False(Game.Shown("Unavailable"));
	}
}
