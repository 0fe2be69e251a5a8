/*
 * Builds the whole scene in code for EngineHost to load as scene 0. Build creates the camera, the
 * managers, every UI screen, the battle GUI and a loading canvas. It wires button clicks, alerts
 * and blinkers to screen methods through persistent listeners. Small helpers create objects under
 * a parent, and most screens start hidden once their objects are stored in MainManager's fields.
 * Fighter prefabs come from parallel arrays indexed by fighter id. The two animator controllers
 * are built once and shared by the prefabs and BattleManager.
 */
using System;
using System.Linq;
using BraroLia.Localization;
using BraroLia.LANRIDORShop.SkillsShop;
using EVLATO;
using MivoNor;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The game's scene, built as Unity's scene file held it: the managers, every screen, the battle GUI,
/// the prefabs and the animator controllers, with blank sprites, clips and models for the art.
/// </summary>
public static class SceneBuilder
{
	/// <summary>
	/// FighterNames, FighterFemale and FighterStats are read at the same index by FighterPrefab,
	/// and Build sizes its fighter arrays from FighterNames.Length, so all three arrays must keep
	/// the same length.
	/// </summary>
	public static readonly string[] FighterNames = { "Ben", "Scout", "Grim", "Bloody Fred", "Toyava", "Frank" };
	static readonly bool[] FighterFemale = { false, true, false, false, true, false };
	/// <summary>
	/// Copied unchanged into the myStats of the fighter at the same index.
	/// </summary>
	static readonly int[] FighterStats = { 0x00001112, 0x01110011, 0x10110101, 0x00021100, 0x01001110, 0x11111111 };
	/// <summary>
	/// Index 0 names the only arena left active, and the only one given AmbientSeaSound.
	/// </summary>
	static readonly string[] LocationNames = { "Beach", "Dojo", "Temple", "Arena" };
	/// <summary>
	/// The order fixes each stat's slot in StatsView.statsArray and the number passed to
	/// UpgradeStat. The names also make the object names, such as HealthBar and UpgradeHealth, that
	/// the console uses.
	/// </summary>
	static readonly string[] StatNames = { "Endurance", "Health", "Regeneration", "Bleed", "Armor", "Weapon", "Crit", "Breaker" };

	static Sprite Blank(string name) { return new Sprite(name); }
	static AudioClip Clip(string name, float length = 0.3f) { return new AudioClip(name, length); }

	/// <summary>
	/// SetParent with false keeps the new object's local position, rotation and scale relative to
	/// the parent; a null parent leaves it at the scene root.
	/// </summary>
	static GameObject Obj(string name, Transform parent, params Type[] components)
	{
		var go = new GameObject(name, components);
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	static T Add<T>(string name, Transform parent, params Type[] more) where T : Component
	{
		// T is put first in the component list, ahead of the extra types, and that T component is
		// what gets returned.
		return Obj(name, parent, more.Prepend(typeof(T)).ToArray()).GetComponent<T>();
	}

	/// <summary>
	/// Returns the same object, so creation and hiding fit in one expression.
	/// </summary>
	static GameObject Hidden(GameObject go)
	{
		go.SetActive(false);
		return go;
	}

	static Text Label(string name, Transform parent, string text = "")
	{
		var t = Add<Text>(name, parent);
		t.text = text;
		return t;
	}

	static Button Btn(string name, Transform parent, UnityAction onClick = null)
	{
		// Adds an Image beside the Button. The listener is added as persistent, so it is part of
		// onClick like one saved in a scene file.
		var b = Add<Button>(name, parent, typeof(Image));
		if (onClick != null) UnityEventTools.AddPersistentListener(b.onClick, onClick);
		return b;
	}

	static void Set(object target, string field, object value)
	{
		// The field must exist under exactly that name, because GetField returns null otherwise
		// and SetValue then throws. Non-public fields are reachable too.
		target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
	}

	static AlertScript Alert(string name, Transform parent, string text, UnityAction onDisable)
	{
		// The message sits in a Text on the same object. The callback is attached to the alert's
		// onDisable event, and the alert starts hidden.
		var a = Add<AlertScript>(name, parent, typeof(Text));
		a.GetComponent<Text>().text = text;
		a.timeToScale = 0.3f;
		a.timeToFade = 0.7f;
		if (onDisable != null) UnityEventTools.AddPersistentListener(a.onDisable, onDisable);
		Hidden(a.gameObject);
		return a;
	}

	static BlinkerScript Blinker(Transform parent, UnityAction functionToCall)
	{
		var b = Add<BlinkerScript>("Blinker", parent, typeof(Image));
		b.totalBlinkTime = 0.5f;
		// The callback goes on functionToCall, and the blinker starts hidden like the alerts.
		UnityEventTools.AddPersistentListener(b.functionToCall, functionToCall);
		Hidden(b.gameObject);
		return b;
	}

	/// <summary>Intro: the sword is drawn, the fighter taunts and reports ready, then idles.</summary>
	public static RuntimeAnimatorController IntroController()
	{
		var c = new RuntimeAnimatorController("Intro");
		// A two-second, non-looping state that names Idle as the next state, with event points for
		// OnAnimEquipSword and OnAnimReadyToFight.
		c.AddState("Intro", 2f, false, "Idle", (0.3f, "OnAnimEquipSword"), (0.9f, "OnAnimReadyToFight"));
		c.AddState("Idle", 1f, true);
		return c;
	}

	/// <summary>Fight: the states and bool parameters that BattleP1 and BattleAI name.</summary>
	public static RuntimeAnimatorController FightController()
	{
		var c = new RuntimeAnimatorController("Fight");
		c.AddState("Idle", 1f, true);
		c.AddState("ATK Standart", 0.8f, false, "Idle", (0.5f, "OnAnimAtkSt"));
		c.AddState("ATK Heavy", 1.2f, false, "Idle", (0.6f, "OnAnimAtkHeavy"));
		c.AddState("Block", 0.3f, false, "Idle", (0.5f, "OnAnimBlock"));
		c.AddState("Dodge", 0.6f, false, "Idle");
		c.AddState("Step Forward", 0.6f, false, "Idle");
		c.AddState("Hit", 0.6f, false, "Idle");
		// The three death states share length and the OnAnimDeath event, and they name no
		// following state.
		foreach (var death in new[] { "Death0", "Death1", "Death Bleed" }) c.AddState(death, 1.5f, false, null, (0.9f, "OnAnimDeath"));
		// Transitions from Idle are keyed by parameter name; for example, the BLK parameter leads
		// to Block and Force CHARGE leads to Step Forward.
		c.AddTransition("Idle", "ATK Standart", "ATK Standart");
		c.AddTransition("Idle", "ATK Heavy", "ATK Heavy");
		c.AddTransition("Idle", "BLK", "Block");
		c.AddTransition("Idle", "DODGE", "Dodge");
		c.AddTransition("Idle", "Force CHARGE", "Step Forward");
		// REWIND returns Block and both attacks to Idle; Dodge, Step Forward and Hit get no REWIND
		// transition.
		foreach (var from in new[] { "Block", "ATK Standart", "ATK Heavy" }) c.AddTransition(from, "REWIND", "Idle");
		return c;
	}

	static Fighter FighterPrefab(int id, RuntimeAnimatorController intro)
	{
		// Each prefab starts on the intro controller; BattleManager receives both controllers
		// further down.
		var go = EngineHost.CreatePrefab(FighterNames[id], typeof(Fighter), typeof(Animator), typeof(BattleEffects));
		var f = go.GetComponent<Fighter>();
		f.id = id;
		f.myName = FighterNames[id];
		f.isFemale = FighterFemale[id];
		f.myStats = FighterStats[id];
		go.GetComponent<Animator>().runtimeAnimatorController = intro;
		var fx = go.GetComponent<BattleEffects>();
		// The sword object starts hidden, while the trail is left active.
		fx.sword = Hidden(Obj("Sword", go.transform));
		fx.trail = Obj("Trail", go.transform);
		fx.sparks = Add<ParticleSystem>("Sparks", go.transform);
		fx.littleBlood = Add<BloodEmitter>("LittleBlood", go.transform);
		// LittleBlood has one emitter, and LotOfBlood gets two further down.
		fx.littleBlood.emitters = new[] { Add<ParticleEmitter>("Drops", fx.littleBlood.transform) };
		fx.lotOfBlood = Add<BloodEmitter>("LotOfBlood", go.transform);
		fx.lotOfBlood.emitters = new[] { Add<ParticleEmitter>("Drops", fx.lotOfBlood.transform), Add<ParticleEmitter>("Splash", fx.lotOfBlood.transform) };
		return f;
	}

	static StatsView Stats(string name, Transform parent, bool customizable, ScreenFighterSelect screen)
	{
		// A full bar is 200 wide, which Program.Show divides by 20 to print tenths.
		var view = Add<StatsView>(name, parent);
		view.fullBarWidth = 200;
		view.statsArray = new OneStatView[StatNames.Length];
		for (int i = 0; i < StatNames.Length; i++)
		{
			var s = view.statsArray[i] = Add<OneStatView>(name + StatNames[i], view.transform);
			// Each stat has a bar named after it, such as HealthBar, whose Bar suffix makes
			// Program.Show report it.
			s.barFill = Add<RectTransform>(StatNames[i] + "Bar", s.transform, typeof(Image));
			// Non-customizable views get only the bars, with no upgrade buttons or costs.
			if (!customizable) continue;
			s.btnUpgrade = Btn("Upgrade" + StatNames[i], s.transform);
			// The stat index is stored with the listener, so UpgradeHealth calls
			// screen.UpgradeStat(1).
			UnityEventTools.AddIntPersistentListener(s.btnUpgrade.onClick, screen.UpgradeStat, i);
			s.imgUpgradeCost = Add<Image>(StatNames[i] + "Cost", s.transform);
			Label(StatNames[i] + "CostText", s.imgUpgradeCost.transform);
		}
		return view;
	}

	public static void Build()
	{
		// Built once and shared, so every fighter prefab and BattleManager refer to the same two
		// controllers.
		var intro = IntroController();
		var fight = FightController();

		// Program builds its PointerEventData from EventSystem.current.
		Obj("EventSystem", null, typeof(EventSystem));
		var cam = Obj("Main Camera", null, typeof(Camera), typeof(PlayerFollow), typeof(CameraIntro));
		cam.transform.position = new Vector3(0, 2, 5);
		var follow = cam.GetComponent<PlayerFollow>();
		follow.offsetPos = new Vector3(2.5f, 1.6f, -1.5f);
		follow.offsetRot = new Vector3(15, -60, 0);
		// Both camera scripts start disabled.
		follow.enabled = false;
		var camIntro = cam.GetComponent<CameraIntro>();
		camIntro.speed = 40;
		camIntro.enabled = false;

		// Managers that others read in their Awake come first.
		var managers = Obj("Managers", null).transform;
		var sound = Add<SoundManager>("SoundManager", managers);
		// Ten audio sources are created as children of the sound manager.
		for (int i = 0; i < 10; i++) Add<AudioSource>("Channel" + i, sound.transform);
		sound.enemyVolume = 0.7f;
		sound.musicMenu = Clip("MusicMenu", 60);
		sound.musicGame = Clip("MusicGame", 60);
		sound.locationAmbient = Clip("Sea", 10);
		sound.lowHp = Clip("LowHp", 0.5f);
		sound.lowStamina = Clip("LowStamina", 0.5f);
		sound.blood = Clip("Blood");
		sound.hit = new[] { Clip("Hit1"), Clip("Hit2") };
		sound.miss = new[] { Clip("Miss1"), Clip("Miss2") };
		sound.crit = new[] { Clip("Crit") };
		sound.heavyMale = new[] { Clip("HeavyMale") };
		sound.heavyFemale = new[] { Clip("HeavyFemale") };
		sound.deathMale = new[] { Clip("DeathMale", 0.8f) };
		sound.deathFemale = new[] { Clip("DeathFemale", 0.8f) };
		sound.block = new[] { Clip("Block1"), Clip("Block2") };
		sound.hitThroughBlock = new[] { Clip("HitThroughBlock") };

		var resources = Add<ResourcesManager>("ResourcesManager", managers);
		resources.resourceP1 = Add<FighterResource>("ResourceP1", resources.transform);
		resources.resourceAI = Add<FighterResource>("ResourceAI", resources.transform);

		var profiles = Add<AiSetupSelector>("AiSetupSelector", managers);
		// Each tuple is a name followed by six numbers in the order of the assignment below:
		// Aggressive gets toRepeatStance 30, toAttackAfterRepeatStance 80 and so on, up to
		// toHeavyAttack 60.
		var setups = new[] { ("Balanced", 50, 50, 50, 50, 30, 30), ("Aggressive", 30, 80, 30, 70, 10, 60), ("Defensive", 60, 20, 70, 30, 60, 10) };
		profiles.setups = setups.Select(p =>
		{
			var s = Add<AiSetup>(p.Item1, profiles.transform);
			(s.toRepeatStance, s.toAttackAfterRepeatStance, s.toStanceResponseAfterAttack, s.toChangeStanceBeforeAttack, s.toDodgeInsteadOfBlock, s.toHeavyAttack)
				= (p.Item2, p.Item3, p.Item4, p.Item5, p.Item6, p.Item7);
			return s;
		}).ToArray();

		var stances = Add<StanceAnimationUtility>("StanceAnimationUtility", managers);
		// The stance utility keeps a StanceAgent prefab rather than a scene object.
		stances.agentPrefab = EngineHost.CreatePrefab("StanceAgent", typeof(StanceAgent)).GetComponent<StanceAgent>();
		stances.yBlendValueForSwitch = -2;
		stances.secToChangeStance = 0.4f;

		var fighters = Add<FightersManager>("FightersManager", managers);
		// The prefabs are made in name order, so fightersBase[i] has id i. ownedFighters has the
		// same length, with every entry left null.
		fighters.fightersBase = Enumerable.Range(0, FighterNames.Length).Select(i => FighterPrefab(i, intro)).ToArray();
		fighters.ownedFighters = new Fighter[FighterNames.Length];

		var menuFighters = Add<MenuFighters>("MenuFighters", managers);
		// One hidden menu model per fighter, in the same order as fightersBase.
		menuFighters.fighters = FighterNames.Select(n => Hidden(Obj("Menu " + n, menuFighters.transform, typeof(Animator)))).ToArray();

		var arenas = Obj("Arenas", null).transform;
		var locations = Add<LocationsManager>("LocationsManager", managers);
		// One Location per name, each with its own arena object under Arenas.
		locations.locations = LocationNames.Select((n, i) => new Location { name = n, arena = Obj("Arena " + n, arenas) }).ToArray();
		locations.locations[0].arena.AddComponent<AmbientSeaSound>().volume = 0.5f;
		// Every arena after the first starts hidden.
		for (int i = 1; i < LocationNames.Length; i++) Hidden(locations.locations[i].arena);

		var battleFighters = Add<BattleFighters>("BattleFighters", null);
		battleFighters.posP1 = Obj("PosP1", battleFighters.transform).transform;
		battleFighters.posP1.localPosition = new Vector3(0, 0, 1);
		// P1 stands at z = 1, turned 180 degrees to face the AI at z = -1.
		battleFighters.posP1.localRotation = Quaternion.Euler(0, 180, 0);
		battleFighters.posAI = Obj("PosAI", battleFighters.transform).transform;
		battleFighters.posAI.localPosition = new Vector3(0, 0, -1);

		var main = Add<MainManager>("MainManager", managers);
		main.camSelectFighter1 = Obj("CamSelectFighter1", managers).transform;
		main.camSelectFighter1.position = new Vector3(0, 1.5f, 4);
		main.camSelectFighter2 = Obj("CamSelectFighter2", managers).transform;
		main.camSelectFighter2.position = new Vector3(1, 1.2f, 2.5f);

		// The global manager is a prefab holding two hidden buttons; GBNHZinit gets the prefab and
		// has two fields set by reflection through Set.
		var globalPrefab = EngineHost.CreatePrefab("LANRIDORGlobalManager", typeof(GBNHZshow));
		var show = globalPrefab.GetComponent<GBNHZshow>();
		show.btnCrosspromo = Hidden(Btn("Crosspromo", globalPrefab.transform).gameObject);
		show.btnYoutube = Hidden(Btn("Youtube", globalPrefab.transform).gameObject);
		var init = Add<GBNHZinit>("GBNHZinit", managers);
		init.globalManagerPrefab = globalPrefab;
		Set(init, "useCloudAds", true);
		Set(init, "cloudAdsId", "ads_book");

		var ui = Obj("UI", null, typeof(Canvas)).transform;

		// First launch
		var first = Add<ScreenFirstLaunch>("FirstLaunch", ui);
		// Every screen is hidden, and its object is stored in a MainManager field.
		main.screenFirstLaunch = Hidden(first.gameObject);
		first.fighterName = Hidden(Obj("FighterName", first.transform));
		Label("Name", first.fighterName.transform);
		first.fighterDescription = Hidden(Obj("FighterDescription", first.transform));
		Label("Description", first.fighterDescription.transform);
		// Accept starts hidden, while Prev and Next stay visible.
		first.buttonAccept = Hidden(Btn("Accept", first.transform, first.AcceptFighter).gameObject);
		Btn("Prev", first.transform, first.PrevFighter);
		Btn("Next", first.transform, first.NextFighter);
		first.blinker = Blinker(first.transform, first.ShowNewFighter).gameObject;

		// Main menu
		var mm = Obj("MainMenu", ui);
		main.screenMM = Hidden(mm);
		var toFighters = Btn("ToFighters", mm.transform);
		var rate = Add<RateAs>("RatePanel", mm.transform);
		rate.starsOn = new GameObject[5];
		rate.starsOff = new GameObject[5];
		for (int i = 0; i < 5; i++)
		{
			var star = Btn("Star" + (i + 1), rate.transform);
			// Star i passes i + 1 to RateAsButton, so ratings run from 1 to 5. Each star's On
			// image starts hidden with its Animator disabled, and its Off image shows.
			UnityEventTools.AddIntPersistentListener(star.onClick, rate.RateAsButton, i + 1);
			rate.starsOn[i] = Hidden(Obj("StarOn" + (i + 1), star.transform, typeof(Image), typeof(Animator), typeof(randomStarAnim)));
			rate.starsOn[i].GetComponent<Animator>().enabled = false;
			rate.starsOff[i] = Obj("StarOff" + (i + 1), star.transform, typeof(Image));
		}
		var swapper = Add<SceneSwaper>("SceneSwap", mm.transform, typeof(Button), typeof(Image));
		UnityEventTools.AddPersistentListener(swapper.GetComponent<Button>().onClick, swapper.NextScene);
		// The reward button also carries FakeRewardButton, and its loading text starts hidden.
		var reward = Add<GBNHZbtnReward>("Reward", mm.transform, typeof(Button), typeof(Image), typeof(FakeRewardButton));
		UnityEventTools.AddPersistentListener(reward.GetComponent<Button>().onClick, reward.OnClick);
		var loadingMark = Add<LoadingAnim>("RewardLoading", reward.transform, typeof(Text));
		loadingMark.texts = new[] { "Loading", "Loading.", "Loading..", "Loading..." };
		reward.loading = Hidden(loadingMark.gameObject);
		Obj("RewardHint", mm.transform, typeof(Text), typeof(CopyFakeRewardActive)).GetComponent<Text>().text = "Watch a video for gold";
		var cheats = Add<CheatManager>("Cheats", mm.transform);
		cheats.btnsCheat = new[] { Btn("CheatMoney", cheats.transform, cheats.CheatMoney).gameObject, Btn("CheatReset", cheats.transform, cheats.CheatReset).gameObject };
		var showHide = Add<ShowHide>("ShowHide", ui);
		showHide.menu = new[] { mm };
		(showHide.btn1, showHide.btn2, showHide.btnY, showHide.btnX) = (toFighters.gameObject, rate.gameObject, cheats.btnsCheat[0], cheats.btnsCheat[1]);
		var shop = Add<LANRIDORCharactersShop>("CharactersShop", mm.transform);
		Obj("ShopTitle", shop.transform, typeof(Text), typeof(LANRIDORTextLocalizator)).GetComponent<LANRIDORTextLocalizator>().TextKey = "shop_title";
		shop.content = Obj("Content", shop.transform).transform;
		// LANRIDORCharactersShop clones this slot once per character after the shop balance is
		// loaded, calling BuyCharacter from each slot's button.
		var slot = EngineHost.CreatePrefab("CharacterSlot", typeof(LANRIDORCharacterSlot)).GetComponent<LANRIDORCharacterSlot>();
		slot.titleText = Add<LANRIDORTextLocalizator>("Title", slot.transform, typeof(Text));
		slot.costText = Add<LANRIDORTextLocalizator>("Cost", slot.transform, typeof(Text));
		slot.buttonBuyItem = Btn("BuyCharacter", slot.transform, slot.BuyCharacter).gameObject;
		shop.slotPrefab = slot;

		// Fighters
		var fs = Add<ScreenFighterSelect>("Fighters", ui);
		main.screenFighters = Hidden(fs.gameObject);
		fs.money = Label("Money", fs.transform);
		fs.tabFighters = Btn("TabFighters", fs.transform, fs.OnTabFightersClick).GetComponent<Image>();
		fs.tabStats = Btn("TabStats", fs.transform, fs.OnTabStatsClick).GetComponent<Image>();
		fs.areaFighters = Obj("AreaFighters", fs.transform);
		var af = fs.areaFighters.transform;
		fs.txtFightersName1 = Label("FighterName", af);
		fs.txtFightersDescription = Label("FighterDescription", af);
		fs.fighterSelected = Obj("Selected", af, typeof(Text));
		fs.fighterSelected.GetComponent<Text>().text = "SELECTED";
		fs.btnSelectFighter = Btn("Select", af, fs.SelectDisplayedFighter).gameObject;
		fs.groupHireFighter = Obj("HireGroup", af);
		fs.txtCostFighter = Label("FighterCost", fs.groupHireFighter.transform);
		Btn("Hire", fs.groupHireFighter.transform, fs.OnHireBtnPress);
		Btn("Prev", af, fs.PrevFighter);
		Btn("Next", af, fs.NextFighter);
		// The demo stats in AreaFighters have no upgrade buttons; the customizable set lives in
		// AreaStats, which starts hidden.
		fs.demoStats = Stats("Stat", af, false, fs);
		fs.areaStats = Hidden(Obj("AreaStats", fs.transform));
		fs.txtFightersName2 = Label("StatsFighterName", fs.areaStats.transform);
		fs.customizableStats = Stats("Skill", fs.areaStats.transform, true, fs);
		Btn("Back", fs.transform, fs.BackToMM);
		Btn("ToLocations", fs.transform, fs.ToSelectLocation);
		// The screen object is stored with the listener when it is added, so this must follow the
		// assignment of main.screenFighters; earlier, null would be stored.
		UnityEventTools.AddObjectPersistentListener(toFighters.onClick, main.GoToScreen, main.screenFighters);

		// Locations
		var ls = Add<ScreenLocations>("Locations", ui);
		main.screenLocations = Hidden(ls.gameObject);
		ls.money = Label("Money", ls.transform);
		ls.locationName = Label("LocationName", ls.transform);
		// The price and the Buy button live inside Unavailable, so showing or hiding it affects
		// all three.
		ls.locationUnavailable = Obj("Unavailable", ls.transform, typeof(Text));
		ls.locationUnavailable.GetComponent<Text>().text = "UNAVAILABLE";
		ls.locationPrice = Label("LocationPrice", ls.locationUnavailable.transform);
		ls.btnPrev = Btn("PrevLocation", ls.transform, ls.PrevLocation).gameObject;
		ls.btnNext = Btn("NextLocation", ls.transform, ls.NextLocation).gameObject;
		Btn("Buy", ls.locationUnavailable.transform, ls.BuyLocation);
		Btn("Back", ls.transform, ls.BackToFighters);
		Btn("ToDifficulty", ls.transform, ls.ToDifficulty);
		ls.blinker = Blinker(ls.transform, ls.LocationChange).gameObject;

		// Difficulty
		var ds = Add<ScreenDifficulty>("Difficulty", ui);
		main.screenDifficulty = Hidden(ds.gameObject);
		ds.groupDifficulty = Obj("Levels", ds.transform).transform;
		ds.enemyLevel = Label("EnemyLevel", ds.transform);
		// The two sprites are shared by all ten difficulty views.
		Sprite notSelected = Blank("LevelNotSelected"), selected = Blank("LevelSelected");
		// Levels run from 1 to 10, each view storing its own number, with a button named like
		// Level3 calling its OnClick.
		for (int level = 1; level <= 10; level++)
		{
			var dv = Add<DifficultyView>("Difficulty" + level, ds.groupDifficulty);
			dv.thisDifficulty = level;
			dv.notSelected = notSelected;
			dv.selected = selected;
			dv.recommended = Obj("Recommended" + level, dv.transform, typeof(Text));
			dv.recommended.GetComponent<Text>().text = "RECOMMENDED";
			dv.thisText = Label("LevelNumber" + level, dv.transform);
			Btn("Level" + level, dv.transform, dv.OnClick);
		}
		Btn("Back", ds.transform, ds.BackToLocations);
		Btn("Fight", ds.transform, ds.ToBattle);

		// Battle GUI
		var bm = Add<BattleManager>("BattleGUI", ui);
		main.screenBattleGUI = Hidden(bm.gameObject);
		bm.stepDistance = 1;
		// Borders at -3 and 3 with a step distance of 1.
		bm.locationBorderNegative = -3;
		bm.locationBorderPositive = 3;
		bm.menuFightAnimController = fight;
		bm.introAnimController = intro;
		bm.allControls = Obj("Controls", bm.transform);
		var controls = bm.allControls.transform;
		var switcher = Add<MainSwitcher>("Stances", controls);
		var stanceSprites = new[] { Blank("StanceIdle"), Blank("StanceActive") };
		// The code is stored in tupeToBattlemMen: 1 for upper, 0 for normal and -1 for lower, as
		// the calls below pass.
		ImageSwitcher Stance(string name, int code)
		{
			var s = Add<ImageSwitcher>(name, switcher.transform, typeof(Image), typeof(Button));
			s.sprites = stanceSprites;
			s.defaultSprite = stanceSprites[0];
			s.tupeToBattlemMen = code;
			UnityEventTools.AddPersistentListener(s.GetComponent<Button>().onClick, s.OnClick);
			return s;
		}
		bm.btnStanceUpper = Stance("StanceUpper", 1).GetComponent<Button>();
		var normal = Stance("StanceNormal", 0);
		switcher.normal = normal;
		bm.btnStanceNormal = normal.GetComponent<Button>();
		bm.btnStanceLower = Stance("StanceLower", -1).GetComponent<Button>();
		bm.btnAttackHeavy = Btn("AttackHeavy", controls, bm.PlayerAttackHeavy);
		bm.btnAttackStandart = Btn("AttackStandart", controls, bm.PlayerAttackStandart);
		// Block has no click listener; its EventTrigger calls PlayerBlockDown and PlayerBlockUp,
		// so the console drives it with press and release, not click.
		bm.btnBlock = Btn("Block", controls);
		var trigger = bm.btnBlock.gameObject.AddComponent<EventTrigger>();
		UnityEventTools.AddPersistentListener(trigger.pointerDown, bm.PlayerBlockDown);
		UnityEventTools.AddPersistentListener(trigger.pointerUp, bm.PlayerBlockUp);
		bm.btnDodge = Btn("Dodge", controls, bm.PlayerDodge);
		bm.enemyGui = Add<EnemyGUI>("EnemyStance", controls);
		bm.enemyGui.imgStanceUpper = Obj("EnemyUpper", bm.enemyGui.transform, typeof(Image));
		bm.enemyGui.imgStanceNormal = Obj("EnemyNormal", bm.enemyGui.transform, typeof(Image));
		bm.enemyGui.imgStanceLower = Obj("EnemyLower", bm.enemyGui.transform, typeof(Image));

		bm.topPanel = Obj("TopPanel", bm.transform);
		var top = bm.topPanel.transform;
		bm.txtNameP1 = Label("NameP1", top);
		bm.txtNameAI = Label("NameAI", top);
		bm.txtRoundTime = Label("RoundTime", top);
		WinsIndicator Wins(string name)
		{
			var w = Add<WinsIndicator>(name, top);
			w.winMark = Hidden(Obj(name + "Mark", w.transform, typeof(Text)));
			w.winMark.GetComponent<Text>().text = "WIN";
			return w;
		}
		bm.winsP1 = Wins("WinsP1");
		bm.winsAI = Wins("WinsAI");
		bm.bleedingP1 = Hidden(Obj("BleedingP1", top, typeof(Text)));
		bm.bleedingP1.GetComponent<Text>().text = "BLEEDING";
		bm.bleedingAI = Hidden(Obj("BleedingAI", top, typeof(Text)));
		bm.bleedingAI.GetComponent<Text>().text = "BLEEDING";
		// The Fill in these names makes Program.Show print their fillAmount.
		bm.healthFillP1 = Add<Image>("HealthFillP1", top);
		bm.healthFillAI = Add<Image>("HealthFillAI", top);
		bm.staminaFillP1 = Add<Image>("StaminaFillP1", top);
		bm.staminaFillAI = Add<Image>("StaminaFillAI", top);
		var lowStamina = Add<BlinkingIndicator>("StaminaLowP1", top, typeof(Image), typeof(Text));
		lowStamina.GetComponent<Text>().text = "LOW STAMINA";
		lowStamina.totalTime = 1;
		bm.staminaLowP1 = Hidden(lowStamina.gameObject);

		// Each alert's onDisable leads on: Ready calls AfterPlayersReady, Fight calls RoundStart
		// and Break calls EndRound, while the round-result alert has no callback.
		bm.alertReady = Alert("AlertReady", bm.transform, "", bm.AfterPlayersReady).GetComponent<Text>();
		bm.alertFight = Alert("AlertFight", bm.transform, "FIGHT", bm.RoundStart).gameObject;
		bm.alertBreak = Alert("AlertBreak", bm.transform, "", bm.EndRound).GetComponent<Text>();
		bm.alertRoundResult = Alert("AlertRoundResult", bm.transform, "", null).GetComponent<Text>();
		bm.tutorialPanel = Hidden(Obj("Tutorial", bm.transform, typeof(Text)));
		bm.tutorialPanel.GetComponent<Text>().text = "Pick a stance, attack, block in the enemy's stance, dodge to step back.";
		// TutorialOk sits inside the hidden tutorial panel and calls AfterTutorial.
		Btn("TutorialOk", bm.tutorialPanel.transform, bm.AfterTutorial);

		// End of battle
		var es = Add<ScreenEndBattle>("EndBattle", ui);
		main.screenEndBattle = Hidden(es.gameObject);
		es.titleText = Label("Title", es.transform);
		es.rewardText = Label("Reward", es.transform);
		Btn("Replay", es.transform, es.Replay);
		Btn("Menu", es.transform, es.ToMenu);

		var resizer = Add<Resizer>("Resizer", ui);
		resizer.btn = new[] { toFighters.gameObject, reward.gameObject };

		// The loading canvas is its own root with its own Canvas, outside UI, so hiding UI screens
		// leaves it alone.
		var loadingCanvas = Add<CanvasLoading>("LoadingCanvas", null, typeof(Canvas));
		loadingCanvas.maxTimeToLoad = 5;
		var loadingText = Add<LoadingAnim>("LoadingText", loadingCanvas.transform, typeof(Text), typeof(IncCanvasSortOrderOnEnable));
		loadingText.texts = new[] { "Loading", "Loading.", "Loading..", "Loading..." };
	}
}
