/*
 * Drives the game's flow between the menu screens and battles, and keeps the player's money.
 * GoToScreen hides the previous screen and shows the target. Entering the difficulty screen picks
 * a random enemy, and entering the battle screen starts a battle. GoToProcess handles rounds, the
 * battle's end, replays and the return to the menu, destroying the fighters and recreating them
 * one frame later through NextFrame. Money amounts come from a table applied by ParseMoneySetup,
 * with the built-in one used until another is given.
 */
using System.Collections;
using System.Linq;
using BraroLia;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Switches the screens and runs a battle's course: start, rounds, end, replay and the way back to
/// the menu. Also keeps the money and its table.
/// </summary>
public class MainManager : MonoBehaviour {

	private static MainManager _instance;

	public enum GameProcess { NextRound, EndBattle, Replay, GameToMenu }

	public GameObject screenFirstLaunch;
	public GameObject screenMM;
	public GameObject screenFighters;
	public GameObject screenLocations;
	public GameObject screenDifficulty;
	public GameObject screenBattleGUI;
	public GameObject screenEndBattle;

	public Transform camSelectFighter1;
	public Transform camSelectFighter2;

	public int currentRound;
	public bool playerWonBattle;
	public int battleDifficulty;

	/// <summary>
	/// The "%MONEY%" variable, saved on every change.
	/// </summary>
	public int money {
		get { return LANRIDORVariables.Instance.GetInt ("%MONEY%"); }
		set { LANRIDORVariables.Instance.SaveVariable ("%MONEY%", value); }
	}

	GameObject currentScreen;
	int enemyId;

	int winMoney;
	int winMoneyForLevel;
	int loseMoney;
	int rewardMoney;
	int cheatMoney;
	bool onlineMoneySetupLoaded;

	MoneySetup[] defaultMoneySetup = new MoneySetup[]
	{
		new MoneySetup( "winMoney", 300),
		new MoneySetup( "winMoneyForLevel", 50),
		new MoneySetup( "loseMoney", 50),
		new MoneySetup( "rewardMoney", 150),
		new MoneySetup( "cheatMoney", 10000)
	};

	public static MainManager Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<MainManager> ();
			}
			return _instance;
		}
	}

	void Awake() {
		ParseMoneySetup (defaultMoneySetup);
	}

	void Start() {
		// The first-launch screen appears only while no fighter is owned.
		GoToScreen (FightersManager.Instance.ownedFighters.Any (f => f) ? screenMM : screenFirstLaunch);
	}

	public void ParseMoneySetup(MoneySetup[] source) {
		// Once a table other than the defaults has been applied, passing the defaults again
		// changes nothing. Each amount is found by name with First, which throws if one is
		// missing.
		if ((source == defaultMoneySetup) && onlineMoneySetupLoaded) return;
		winMoney = source.First (p => p.name == "winMoney").value;
		winMoneyForLevel = source.First (p => p.name == "winMoneyForLevel").value;
		loseMoney = source.First (p => p.name == "loseMoney").value;
		rewardMoney = source.First (p => p.name == "rewardMoney").value;
		cheatMoney = source.First (p => p.name == "cheatMoney").value;

		if (source != defaultMoneySetup) onlineMoneySetupLoaded = true;
	}

	public void GoToScreen(GameObject target) {
		if (currentScreen != null) {
			currentScreen.SetActive (false);
		}
		currentScreen = target;
		// The enemy is chosen before SetActive, so it is already set when the screen becomes
		// active.
		if (target == screenDifficulty) {
			MakeRandomEnemy ();
		}
		target.SetActive (true);
		// StartBattle runs only after the battle GUI has been activated.
		if (target == screenBattleGUI) {
			StartBattle ();
		}
	}

	public void GoToProcess(GameProcess process) {
		switch (process) {
		case GameProcess.NextRound:
			currentRound++;
			RemoveFighters ();
			StartCoroutine (NextFrame (() => {
				CreateFighters ();
				ResourcesManager.Instance.NewRound ();
				WithFighterNames (BattleManager.Instance.NoIntroStart);
			}));
			break;
		case GameProcess.EndBattle:
			money += EndBattleMoney ();
			// The unlocked difficulty rises only on a win at the highest unlocked level. Winning
			// at 2 while MaxDifficulty is 2 raises it to 3, and a later win at 1 changes nothing.
			if (playerWonBattle && battleDifficulty == PlayerPrefs.GetInt ("MaxDifficulty", 1)) {
				PlayerPrefs.SetInt ("MaxDifficulty", battleDifficulty + 1);
				PlayerPrefs.Save ();
			}
			GoToScreen (screenEndBattle);
			break;
		case GameProcess.Replay:
			// The enemy and its difficulty stats stay as they were set.
			RemoveFighters ();
			StartCoroutine (NextFrame (() => GoToScreen (screenBattleGUI)));
			break;
		case GameProcess.GameToMenu:
			RemoveFighters ();
			GoToScreen (screenMM);
			break;
		}
	}

	public int EndBattleMoney() {
		// A win pays winMoney plus winMoneyForLevel for each level above 1; with the defaults,
		// difficulty 3 gives 300 + 50 × 2 = 400. Any loss gives loseMoney, 50 by default.
		return playerWonBattle ? winMoney + winMoneyForLevel * (battleDifficulty - 1) : loseMoney;
	}

	public void RewardMoney() {
		money += rewardMoney;
	}

	public void CheatMoney() {
		money += cheatMoney;
	}

	public void CheatReset() {
		// Deletes every PlayerPrefs key, including location ownership and MaxDifficulty, then
		// reloads the current scene so every manager starts again.
		PlayerPrefs.DeleteAll ();
		SceneManager.LoadScene (SceneManager.GetActiveScene ().buildIndex);
	}

	public void CamMoveToSelectFighter1() {
		Camera.main.transform.position = camSelectFighter1.position;
		Camera.main.transform.rotation = camSelectFighter1.rotation;
	}

	public void CamMoveToSelectFighter2() {
		Camera.main.transform.position = camSelectFighter2.position;
		Camera.main.transform.rotation = camSelectFighter2.rotation;
	}

	void MakeRandomEnemy() {
		var fMgrInst = FightersManager.Instance;
		do {
			// Redraws until the enemy differs from the player's fighter, so fightersBase must hold
			// at least two fighters for this loop to end.
			enemyId = Random.Range (0, fMgrInst.fightersBase.Length);
		} while (enemyId == fMgrInst.selectedFighter);
		fMgrInst.MakeEnemy (enemyId);
	}

	void StartBattle() {
		currentRound = 1;
		// Makes the selected location the displayed one, so the battle takes place there.
		LocationsManager.Instance.displayedLocation = LocationsManager.Instance.selectedLocation;
		LocationsManager.Instance.SwitchToDisplayed ();
		CreateFighters ();
		// Only the first round passes the fighters' stats; later rounds call NewRound without
		// them.
		ResourcesManager.Instance.NewRound (FightersManager.Instance.GetPlayerStats (), FightersManager.Instance.GetEnemyStats ());
		WithFighterNames (BattleManager.Instance.StartIntro);
	}

	void CreateFighters() {
		var fMgrInst = FightersManager.Instance;
		BattleFighters.Instance.CreatePlayer (fMgrInst.fightersBase[fMgrInst.selectedFighter].gameObject);
		BattleFighters.Instance.CreateAI (fMgrInst.fightersBase[enemyId].gameObject);
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame, so new fighters must wait for a later frame
	/// (see NextFrame) to be found by BattleP1.Instance and BattleAI.Instance.
	/// </summary>
	void RemoveFighters() {
		if (BattleP1.Instance != null) {
			Destroy (BattleP1.Instance.gameObject);
		}
		if (BattleAI.Instance != null) {
			Destroy (BattleAI.Instance.gameObject);
		}
	}

	IEnumerator NextFrame(System.Action action) {
		yield return null;
		action ();
	}

	/// <summary>
	/// Calls start with the player's and the enemy's names and sexes.
	/// </summary>
	void WithFighterNames(System.Action<string, bool, string, bool> start) {
		var fMgrInst = FightersManager.Instance;
		start (fMgrInst.fightersBase[fMgrInst.selectedFighter].myName, fMgrInst.isFemale (fMgrInst.selectedFighter),
			fMgrInst.fightersBase[enemyId].myName, fMgrInst.isFemale (enemyId));
	}
}
