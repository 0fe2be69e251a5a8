/*
 * xUnit tests that start the game from a book directory and an optional saved prefs file, then
 * drive it with clicks and simulated seconds to check ad rewards, interstitial pacing, the
 * cross-promotion buttons, the characters shop, skill lookups and text variables. Each test calls
 * Game.Start afresh with the book and prefs lines that the helpers build. Count reads the shared
 * Game.Log to see which ad and analytics events fired, while Texts and Active read the live scene.
 * In the reward, title and skill tests, a key that the book repeats takes the value of its later
 * row.
 */
using System;
using System.IO;
using System.Linq;
using BraroLia;
using BraroLia.LANRIDORShop;
using UnityEngine;
using Xunit;

public class AdsShopTests
{
	/// <summary>
	/// Writes a prefs file of tab-separated key and value lines that owns Fighter_0; money 0 writes
	/// no %MONEY% line at all rather than a zero.
	/// </summary>
	static string SavedGame(int money = 0)
	{
		var file = Game.NewPrefsFile();
		File.WriteAllLines(file, money == 0 ? new[] { "Fighter_0_owned\t1" } : new[] { "Fighter_0_owned\t1", "%MONEY%\t" + money });
		return file;
	}

	/// <summary>
	/// Gives the texts of every active object with that name, in the order SceneObjects yields
	/// them.
	/// </summary>
	static string[] Texts(string name)
	{
		return EngineHost.SceneObjects().Where(g => g.activeInHierarchy && g.name == name).Select(g => g.GetComponent<UnityEngine.UI.Text>().text).ToArray();
	}

	static int Active(string name) { return EngineHost.SceneObjects().Count(g => g.activeInHierarchy && g.name == name); }

	/// <summary>
	/// Reads the first Text under the parent of the first BuyCharacter button found, which the shop
	/// test treats as the first offered character's title.
	/// </summary>
	static string BuyFirstOffered() { return Game.Find("BuyCharacter").transform.parent.GetComponentInChildren<UnityEngine.UI.Text>().text; }

	/// <summary>
	/// Counts occurrences in the shared log: splitting gives one more piece than there are matches,
	/// so "x ad x ad" split on "ad" yields 3 pieces and a count of 2.
	/// </summary>
	static int Count(string text) { return Game.Log.ToString().Split(text).Length - 1; }

	[Fact]
	public void RewardButtonShowsTheAdThenPaysTheTableReward()
	{
		// Of the two rewardMoney rows, the later one (175) is the amount paid.
		Game.Start(Game.Books("rewardMoney,150", "rewardMoney,175"), SavedGame());
		Assert.True(Game.Click("Reward"));
		Assert.True(Game.Shown("RewardLoading"));

		// At 1.6 s the ad is showing with time and audio at 0 and nothing paid; by 3.7 s the
		// reward is paid, timeScale and volume are back at 1, and the analytics event has fired
		// once.
		Game.Wait(1.6f);
		Assert.Equal(1, Count("Heyzap: incentivized ad shown"));
		Assert.Equal((0f, 0f), (Time.timeScale, AudioListener.volume));
		Assert.Equal(0, Game.Money);

		Game.Wait(2.1f);
		Assert.Equal(175, Game.Money);
		Assert.Equal((1f, 1f), (Time.timeScale, AudioListener.volume));
		Assert.Equal(1, Count("Flurry: Gold Earned Shop"));
		Assert.False(Game.Shown("RewardLoading"));
	}

	[Fact]
	public void RewardWithNoAdGivesUpAfterItsWaitAndPaysNothing()
	{
		Game.Start(prefsFile: SavedGame());
		// With noFill set, the loader stays up for about 3.5 s (still shown at 3.4 s, gone at 3.6
		// s) and then quits without showing an ad or paying.
		Heyzap.HZIncentivizedAd.noFill = true;
		Game.Click("Reward");
		Game.Wait(3.4f);
		Assert.True(Game.Shown("RewardLoading"));
		Game.Wait(0.2f);
		Assert.False(Game.Shown("RewardLoading"));
		Assert.False(Game.Shown("GBNHZshowReward"));
		Game.Wait(3);
		Assert.Equal(0, Game.Money);
		Assert.Equal(0, Count("Gold Earned Shop"));
		Assert.Equal(0, Count("incentivized ad shown"));
	}

	[Fact]
	public void CrosspromoAndVideoButtonsFollowTheBundleRow()
	{
		// The two books differ in the last com.example.swordfight row (0,1 here, 1,1 in the next
		// book); only this book shows Crosspromo, and neither shows Youtube.
		Game.Start(Game.Books("com.example.othergame,0,0", "com.example.othergame,1,1", "com.example.swordfight,1,1", "com.example.swordfight,0,1"));
		Assert.True(Game.Shown("Crosspromo"));
		Assert.False(Game.Shown("Youtube"));

		Game.Start(Game.Books("com.example.swordfight,1,1", "com.example.another,1,1"));
		Assert.False(Game.Shown("Crosspromo"));
		Assert.False(Game.Shown("Youtube"));
	}

	[Fact]
	public void CharactersShopSellsTheBookCharactersForTheGameMoney()
	{
		var prefs = SavedGame(600);
		Game.Start(prefsFile: prefs);
		// With 600 gold the player can buy Knight for 500 but not Ninja for 1500.
		Assert.Equal(new[] { "Knight", "Ninja", "Samurai" }, Texts("Title"));
		Assert.Equal(new[] { "500", "1500", "3000" }, Texts("Cost"));
		int bought = 0, noMoney = 0;
		LANRIDOREventManager.AddEventListener(LANRIDOREvent.BUY, () => bought++);
		LANRIDOREventManager.AddEventListener(LANRIDOREvent.NO_MONEY, () => noMoney++);

		// Clicking an unaffordable character fires only NO_MONEY and keeps both the money and all
		// three offers.
		Assert.True(Game.Click("BuyCharacter", 1));
		Assert.Equal((0, 1, 600, 3), (bought, noMoney, Game.Money, Active("BuyCharacter")));

		// Buying Knight leaves 100 gold, removes its offer so that Ninja comes first, and updates
		// the %MONEY% value in the title.
		Assert.True(Game.Click("BuyCharacter", 0));
		Assert.Equal((1, 1, 100), (bought, noMoney, Game.Money));
		Assert.Equal((2, "Ninja"), (Active("BuyCharacter"), BuyFirstOffered()));
		Assert.Equal("Characters (100 gold)", Game.Text("ShopTitle"));

		// After saving, a restart from the same prefs file keeps both the money and the purchase.
		PlayerPrefs.Save();
		Game.Start(prefsFile: prefs);
		Assert.Equal(100, Game.Money);
		Assert.Equal((2, "Ninja"), (Active("BuyCharacter"), BuyFirstOffered()));
	}

	[Fact]
	public void SkillLookupsAnswerFromTheSkillsSheet()
	{
		// The later speed row wins. Values are read by level from 4,11,12,13,14,15, and costs
		// start one column later, so GetSkillCost(i) equals GetSkillValue(i + 1): cost 0 is 11,
		// cost 4 is 15, and cost 5 is past the end. Out-of-range levels and unknown skills give 0.
		Game.Start(Game.Books("speed,5,6,7,8,9,10", "speed,4,11,12,13,14,15"));
		var shop = LANRIDORShopBalance.Instance;
		Assert.Equal(new[] { 4, 12, 15, 0, 0 }, new[] { shop.GetSkillValue("speed", 0), shop.GetSkillValue("speed", 2), shop.GetSkillValue("speed", 5), shop.GetSkillValue("speed", 6), shop.GetSkillValue("nope", 1) });
		Assert.Equal(new[] { 11, 15, 0, 0 }, new[] { shop.GetSkillCost("speed", 0), shop.GetSkillCost("speed", 4), shop.GetSkillCost("speed", 5), shop.GetSkillCost("nope", 0) });
	}

	[Fact]
	public void InterstitialShowsOnEveryRateThCallAfterItsDelay()
	{
		// Two upgrades followed by 4 s show no interstitial. The third upgrade shows one between
		// 3.4 and 3.6 s later, and the screen change that follows shows no second one within 1 s.
		Game.Start(prefsFile: SavedGame(10000));
		Game.Click("ToFighters");
		Game.Click("TabStats");
		Game.Click("UpgradeEndurance");
		Game.Click("UpgradeEndurance");
		Game.Wait(4);
		Assert.Equal(0, Count("interstitial ad shown"));
		Game.Click("UpgradeEndurance");
		Game.Wait(3.4f);
		Assert.Equal(0, Count("interstitial ad shown"));
		Game.Wait(0.2f);
		Assert.Equal(1, Count("interstitial ad shown"));

		Game.Click("ToLocations");
		Game.Wait(1);
		Assert.Equal(1, Count("interstitial ad shown"));
	}

	[Fact]
	public void LocalizedTextsTakeTheVariablesValues()
	{
		// The later shop_title row is used and its %MONEY% is replaced, while the unknown %NOPE%
		// stays as written. With no saved money, the book's later %MONEY% row (300) is used; saved
		// money of 900 takes its place.
		var book = Game.Books("shop_title,Characters (%MONEY% gold)", "shop_title,%MONEY% gold %NOPE%", "%MONEY%,0", "%MONEY%,300");
		Game.Start(book, SavedGame());
		Assert.Equal("300 gold %NOPE%", Game.Text("ShopTitle"));

		Game.Start(book, SavedGame(900));
		Assert.Equal("900 gold %NOPE%", Game.Text("ShopTitle"));
	}
}
