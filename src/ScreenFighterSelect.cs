using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Two tabs: browsing and hiring fighters, and upgrading stats. displayedFighter is the fighter on
/// screen; selectedFighter is the chosen one.
/// </summary>
public class ScreenFighterSelect : MonoBehaviour {

    public Text money;
    public GameObject areaFighters;
    public GameObject areaStats;
    public Image tabFighters;
    public Image tabStats;

    [Header("Fighters Area")]
    public GameObject fighterSelected;
    public GameObject btnSelectFighter;
    public GameObject groupHireFighter;
    public Text txtCostFighter;
    public Text txtFightersName1;
    public Text txtFightersDescription;
    public StatsView demoStats;
    [Header("Skills Area")]
    public Text txtFightersName2;
    public StatsView customizableStats;

    /// <summary>
    /// The open tab gets this grey, half-transparent tint and the other tab stays white.
    /// </summary>
    private readonly Color transparent = new Color32(170, 170, 170, 170);
    private readonly string[] statNames = new[] {"Endurance", "Health", "Regeneration", "Bleed", "Armor", "Weapon",
        "Crit Chance", "Breath Breaker"};

    private string oldMoneyText;

    private void Awake() {
        // A stored 0 is re-derived as the first owned fighter. TakeWhile counts the leading
        // unowned entries, so [not owned, not owned, owned] gives 2.
        if (FightersManager.Instance.selectedFighter == 0) {
            FightersManager.Instance.selectedFighter = FightersManager.Instance.ownedFighters.TakeWhile(f => !f).Count();
        }
        FightersManager.Instance.displayedFighter = FightersManager.Instance.selectedFighter;
    }

    private void Start () {
		// OnTabFightersClick calls this again to reset the fighters tab to its opening state.
		money.text = MainManager.Instance.money.ToString();
        areaFighters.SetActive(true);
        areaStats.SetActive(false);
        tabFighters.color = transparent;
        tabStats.color = Color.white;
        // displayedFighter equals selectedFighter here, so this only shows the "selected" badge
        // and hides the select and hire buttons.
        SelectDisplayedFighter();
        demoStats.DisplayStats(FightersManager.Instance.displayedFighter);
        txtFightersName1.text = FightersManager.Instance.fightersBase[FightersManager.Instance.displayedFighter].myName;
        txtFightersDescription.text = FightersManager.Instance.fightersBase[FightersManager.Instance.displayedFighter].myDescription;
	}
	
	private void Update () {
        // Stats are redrawn only when money changes, because the shown costs and affordability
        // flags depend on it. A hire or upgrade that spends money triggers this refresh.
        oldMoneyText = money.text;
        money.text = MainManager.Instance.money.ToString();
        if (oldMoneyText != money.text) {
            if (areaFighters.activeSelf) {
                demoStats.DisplayStats(FightersManager.Instance.displayedFighter);
            } else {
                customizableStats.DisplayStats(FightersManager.Instance.displayedFighter);
            }
        }
    }

    public void OnTabFightersClick() {
        FightersManager.Instance.displayedFighter = FightersManager.Instance.selectedFighter;
        MainManager.Instance.CamMoveToSelectFighter1();
        Start();
    }

    public void OnTabStatsClick() {
        // UpgradeStat spends on selectedFighter, so the stats tab must show that same fighter.
        FightersManager.Instance.displayedFighter = FightersManager.Instance.selectedFighter;
        MainManager.Instance.CamMoveToSelectFighter2();
        areaFighters.SetActive(false);
        areaStats.SetActive(true);
        tabFighters.color = Color.white;
        tabStats.color = transparent;
        customizableStats.DisplayStats(FightersManager.Instance.displayedFighter);
        txtFightersName2.text = FightersManager.Instance.fightersBase[FightersManager.Instance.displayedFighter].myName;
    }

    public void PrevFighter() {
        var fImgrInst = FightersManager.Instance;
        var prevFighter = fImgrInst.displayedFighter - 1;
        // Below index 0 it wraps to the last fighter.
        fImgrInst.displayedFighter = prevFighter >= 0 ? prevFighter : fImgrInst.fightersBase.Length - 1;
        txtFightersName1.text = fImgrInst.fightersBase[fImgrInst.displayedFighter].myName.ToString();
        txtFightersDescription.text = fImgrInst.fightersBase[fImgrInst.displayedFighter].myDescription.ToString();
        demoStats.DisplayStats(fImgrInst.displayedFighter);
        // Exactly one of badge, select button or hire group is shown: the selected fighter, an
        // owned one, or an unowned one.
        fighterSelected.SetActive(fImgrInst.displayedFighter == fImgrInst.selectedFighter);
        btnSelectFighter.SetActive(
            fImgrInst.displayedFighter != fImgrInst.selectedFighter && fImgrInst.ownedFighters[fImgrInst.displayedFighter]
        );
        groupHireFighter.SetActive(
            fImgrInst.displayedFighter != fImgrInst.selectedFighter && !fImgrInst.ownedFighters[fImgrInst.displayedFighter]
        );
        txtCostFighter.text = fImgrInst.fightersBase[fImgrInst.displayedFighter].price.ToString();
    }

    public void NextFighter () {
        var fImgrInst = FightersManager.Instance;
        var nextFighter = fImgrInst.displayedFighter + 1;
        // Past the last fighter it wraps to 0.
        fImgrInst.displayedFighter = nextFighter < fImgrInst.fightersBase.Length ? nextFighter : 0;
        txtFightersName1.text = fImgrInst.fightersBase[fImgrInst.displayedFighter].myName.ToString();
        txtFightersDescription.text = fImgrInst.fightersBase[fImgrInst.displayedFighter].myDescription.ToString();
        demoStats.DisplayStats(fImgrInst.displayedFighter);
        fighterSelected.SetActive(fImgrInst.displayedFighter == fImgrInst.selectedFighter);
        btnSelectFighter.SetActive(
            fImgrInst.displayedFighter != fImgrInst.selectedFighter && fImgrInst.ownedFighters[fImgrInst.displayedFighter]
        );
        groupHireFighter.SetActive(
            fImgrInst.displayedFighter != fImgrInst.selectedFighter && !fImgrInst.ownedFighters[fImgrInst.displayedFighter]
        );
        txtCostFighter.text = fImgrInst.fightersBase[fImgrInst.displayedFighter].price.ToString();
    }

    public void SelectDisplayedFighter() {
        var fImgrInst = FightersManager.Instance;
        fImgrInst.selectedFighter = fImgrInst.displayedFighter;
        fighterSelected.SetActive(true);
        btnSelectFighter.SetActive(false);
        groupHireFighter.SetActive(false);
    }

    public void OnHireBtnPress() {
        var fImgrInst = FightersManager.Instance;
        var mMgrInst = MainManager.Instance;
        // A price equal to the player's money is allowed. When money is short, nothing is logged
        // or charged.
        if (mMgrInst.money < fImgrInst.fightersBase[fImgrInst.displayedFighter].price) {
            return;
        }

        LANRIDORFlurry.Instance.pSetEventKeyVal("Player Bought", fImgrInst.fightersBase[fImgrInst.displayedFighter].myName);
        mMgrInst.money -= fImgrInst.fightersBase[fImgrInst.displayedFighter].price;
        // Ownership is granted first, then the hired fighter becomes the selected one.
        fImgrInst.OwnFighter(fImgrInst.displayedFighter);
        SelectDisplayedFighter();
    }

    public void UpgradeStat(int index) {
        var oStat = customizableStats.statsArray[index];
        // enoughMoney comes from the last DisplayStats call and is false at level 10, so this also
        // blocks upgrades past the cap.
        if (!oStat.enoughMoney) {
            return;
        }

        EVLATO.GBNHZshow.Instance.Show("upgrade");
        var fImgrInst = FightersManager.Instance;
        var mMgrInst = MainManager.Instance;
        Fighter fighter = fImgrInst.ownedFighters[fImgrInst.selectedFighter];
        // Cost is read at the current level before incrementing, so level 3 pays
        // statCosts[index][3] and becomes 4.
        mMgrInst.money -= fImgrInst.statCosts[index][fighter.myStats[index]];
        fighter.myStats[index]++;

        LANRIDORFlurry.Instance.pSetEventNameKeyVal(
            "Buy Upgrade",
            statNames[index],
            fighter.myStats[index].ToString()
        );

        // Saved per fighter under "Fighter_<index>_stats".
        PlayerPrefs.SetInt("Fighter_" + fImgrInst.selectedFighter + "_stats", (int)fighter.myStats);
    }

    public void BackToMM() {
        MainManager.Instance.GoToScreen(MainManager.Instance.screenMM);
    }

    public void ToSelectLocation() {
        // Logs the fighter taken on to location choice.
        LANRIDORFlurry.Instance.pSetEventKeyVal(
            "Player Selected",
            FightersManager.Instance.fightersBase[FightersManager.Instance.selectedFighter].myName
        );

        EVLATO.GBNHZshow.Instance.Show("shop");
        MainManager.Instance.GoToScreen(MainManager.Instance.screenLocations);
    }
}
