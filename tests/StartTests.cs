/*
 * Checks the loading phase. Game.Start runs the engine for zero seconds here, so the loading
 * canvas can be inspected before waiting lets the books load from a cloud folder of CSV sheets.
 * One test edits the sheets through Game.Books and checks that each edit reached its manager.
 * Another points at an empty folder and checks that loading still closes and the defaults stay.
 */
using System;
using System.IO;
using System.Linq;
using BraroLia;
using BraroLia.LANRIDORShop;
using BraroLia.Localization;
using EVLATO;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartShowsLoadingThenLoadsBothBooksAndTheFirstFighter()
	{
		Game.Start(seconds: 0);
		Assert.Equal("Loading", Game.Text("LoadingText"));
		Game.Wait(1);
		// Each CSV is a sheet named by its file, inside a book named by its folder, and each sheet
		// must log its own line.
		foreach (var file in Directory.GetFiles(Game.Cloud, "*.csv", SearchOption.AllDirectories))
			Assert.Contains("Cloud: book " + Path.GetFileName(Path.GetDirectoryName(file)) + " sheet " + Path.GetFileNameWithoutExtension(file) + " loaded", Game.Log.ToString());
		Assert.False(Game.Shown("LoadingCanvas"));
		Assert.Equal("Ben", Game.Text("Name"));
		Assert.Equal("Big and calm. ...for some moment.", Game.Text("Description"));
		Assert.Empty(EngineHost.exceptions);
	}

	[Fact]
	public void EveryTableOfTheBookIsInForceAfterLoading()
	{
		// Each pair replaces text in every sheet copy, changing one value per pair.
		Game.Start(Game.Books(
			"pause,3,0,0", "pause,4,1.5,0",
			"knight,Knight,", "knight,Paladin,",
			"%MONEY%,0", "%MONEY%,42",
			"potion,100", "potion,111",
			"speed,5,", "speed,9,",
			"knight,500", "knight,444",
			"roundTime,120", "roundTime,90",
			"endurance,100,20", "endurance,200,30",
			"Dojo,500", "Dojo,700",
			"Ben,1000", "Ben,1234",
			"Big and calm. ...for some moment.", "Calm no more.",
			"loseMoney,50", "loseMoney,65",
			"Balanced,50,50,50,50,30,30", "Calm,1,2,3,4,5,6",
			"com.example.swordfight,1,1", "com.example.swordfight,1,0"), seconds: 0);
		int loaded = 0;
		// Registered after Start but before any frame runs, so it counts every CLOUD_LOADED event;
		// exactly one must fire.
		LANRIDOREventManager.AddEventListener(LANRIDOREvent.CLOUD_LOADED, () => loaded++);
		Game.Wait(1);

		Assert.Equal(1, loaded);
		Assert.False(Game.Shown("LoadingCanvas"));
		Assert.Equal(4, GBNHZinit.GetRate("pause"));
		Assert.Equal(1.5f, GBNHZinit.GetDelay("pause"));
		Assert.Equal("Paladin", LANRIDORLocalization.Instance.GetText("knight"));
		Assert.Equal(42, LANRIDORVariables.Instance.GetInt("%MONEY%"));
		Assert.Equal(42, Game.Money);
		var shop = LANRIDORShopBalance.Instance;
		Assert.Equal(111, shop.items.Single(i => i.name == "potion").cost);
		Assert.Equal(9, shop.GetSkillValue("speed", 0));
		Assert.Equal(444, shop.characters.Single(c => c.name == "knight").cost);
		Assert.Equal(90, ResourcesManager.Instance.roundTime);
		// The endurance cost at level 1 is base plus step: 200 + 30 = 230, against the default 100
		// + 20 = 120.
		Assert.Equal(230, FightersManager.Instance.statCosts[0][1]);
		Assert.Equal(700, LocationsManager.Instance.locations[1].price);
		Assert.Equal(1234, FightersManager.Instance.fightersBase[0].price);
		Assert.Equal("Calm no more.", FightersManager.Instance.fightersBase[0].myDescription);
		Assert.Equal(65, MainManager.Instance.EndBattleMoney());
		var calm = AiSetupSelector.Instance.setups[0];
		Assert.Equal(("Calm", 1, 6), (calm.name, calm.toRepeatStance, calm.toHeavyAttack));
		Assert.True(GBNHZinit.IsYoutubeEnabled());
		// The crosspromo flag was edited to 0, so only the Youtube button shows.
		Assert.False(GBNHZinit.IsCrosspromoEnabled());
		Assert.True(Game.Shown("Youtube"));
		Assert.False(Game.Shown("Crosspromo"));
	}

	[Fact]
	public void WithNoBooksLoadingStillClosesAndTheDefaultsStay()
	{
		var empty = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "swordfight-nobooks-" + Guid.NewGuid())).FullName;
		Game.Start(empty, seconds: 0);
		Assert.True(Game.Shown("LoadingCanvas"));
		// With nothing to load, the canvas closes only after maxTimeToLoad, so it must be gone 0.1
		// s later.
		Game.Wait(Game.Find("LoadingCanvas").GetComponent<CanvasLoading>().maxTimeToLoad + 0.1f);

		Assert.False(Game.Shown("LoadingCanvas"));
		Assert.Equal(3, GBNHZinit.GetRate("pause"));
		Assert.Equal(3.5f, GBNHZinit.GetDelay("upgrade"));
		Assert.Equal("knight", LANRIDORLocalization.Instance.GetText("knight"));
		Assert.Equal(0, Game.Money);
		// Without a book the shop balance stays uninited.
		Assert.False(LANRIDORShopBalance.Instance.IsInited);
		Assert.Equal(120, ResourcesManager.Instance.roundTime);
		Assert.Equal(120, FightersManager.Instance.statCosts[0][1]);
		Assert.Equal(500, LocationsManager.Instance.locations[1].price);
		Assert.Equal(1000, FightersManager.Instance.fightersBase[0].price);
		Assert.Equal(50, MainManager.Instance.EndBattleMoney());
		Assert.Equal("Balanced", AiSetupSelector.Instance.setups[0].name);
		Assert.False(Game.Shown("Youtube") || Game.Shown("Crosspromo"));
		Assert.Equal("Big and calm. ...for some moment.", Game.Text("Description"));
		Assert.Empty(EngineHost.exceptions);
	}
}
