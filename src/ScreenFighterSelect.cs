/*
 * Drives the fighter selection screen, which has two tabs: one for browsing, hiring and choosing
 * fighters, and one for buying stat upgrades. It reads and writes the shared FightersManager
 * state, keeping displayedFighter (the one on show) apart from selectedFighter (the one that will
 * be played), and spends MainManager.Instance.money. Awake settles the selection before Start
 * draws the fighters tab. Update redraws the visible StatsView whenever the money total changes,
 * which is how purchases made here refresh the costs and enoughMoney flags that UpgradeStat later
 * checks.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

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
    /// Tint for the active tab, a mid grey at about two thirds opacity; the inactive tab is drawn
    /// white.
    /// </summary>
    private readonly Color transparent = new Color32(170, 170, 170, 170);
    /// <summary>
    /// Analytics labels indexed by stat index, so their order must match the stat order used by
    /// myStats and statCosts.
    /// </summary>
    private readonly string[] statNames = new[] {"Endurance", "Health", "Regeneration", "Bleed", "Armor", "Weapon",
        "Crit Chance", "Breath Breaker"};

    /// <summary>
    /// Money text from before this frame's refresh, kept only to detect a change in Update.
    /// </summary>
    private string oldMoneyText;

    private void Awake() {
        if (FightersManager.Instance.selectedFighter == 0) {
            // Index 0 is treated as no selection and replaced by the first owned fighter:
            // TakeWhile counts the leading entries that are not owned, so ownership [false, false,
            // true] gives 2. If fighter 0 is owned the count is 0 and nothing changes.
            FightersManager.Instance.selectedFighter = FightersManager.Instance.ownedFighters.TakeWhile(f => !f).Count();
        }
        FightersManager.Instance.displayedFighter = FightersManager.Instance.selectedFighter;
    }

    private void Start () {
		money.text = MainManager.Instance.money.ToString();
        areaFighters.SetActive(true);
        areaStats.SetActive(false);
        tabFighters.color = transparent;
        tabStats.color = Color.white;
        // Since displayedFighter equals selectedFighter here, this only sets the indicators: the
        // selected marker on, the select and hire controls off.
        SelectDisplayedFighter();
        demoStats.DisplayStats(FightersManager.Instance.displayedFighter);
        txtFightersName1.text = FightersManager.Instance.fightersBase[FightersManager.Instance.displayedFighter].myName;
        txtFightersDescription.text = FightersManager.Instance.fightersBase[FightersManager.Instance.displayedFighter].myDescription;
	}
	
	private void Update () {
        oldMoneyText = money.text;
        money.text = MainManager.Instance.money.ToString();
        // Redraw only when the shown amount changed, e.g. after a hire or an upgrade, and only in
        // the active tab's view.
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
        // Reuses Start to reset areas, tab colours, indicators and texts for the fighters tab.
        Start();
    }

    public void OnTabStatsClick() {
        // The stats tab always shows the selected fighter, which is also the fighter UpgradeStat
        // spends on.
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
        var fightersManager = FightersManager.Instance;
        var prevFighter = fightersManager.displayedFighter - 1;
        // Wraps around: with six fighters, index 0 becomes 5.
        fightersManager.displayedFighter = prevFighter >= 0 ? prevFighter : fightersManager.fightersBase.Length - 1;
        txtFightersName1.text = fightersManager.fightersBase[fightersManager.displayedFighter].myName;
        txtFightersDescription.text = fightersManager.fightersBase[fightersManager.displayedFighter].myDescription;
        demoStats.DisplayStats(fightersManager.displayedFighter);
        // Exactly one of the next three objects ends up active: the marker for the current
        // selection, the select button for another owned fighter, or the hire group for a fighter
        // not owned.
        fighterSelected.SetActive(fightersManager.displayedFighter == fightersManager.selectedFighter);
        btnSelectFighter.SetActive(
            fightersManager.displayedFighter != fightersManager.selectedFighter && fightersManager.ownedFighters[fightersManager.displayedFighter]
        );
        groupHireFighter.SetActive(
            fightersManager.displayedFighter != fightersManager.selectedFighter && !fightersManager.ownedFighters[fightersManager.displayedFighter]
        );
        txtCostFighter.text = fightersManager.fightersBase[fightersManager.displayedFighter].price.ToString();
    }

    public void NextFighter () {
        var fightersManager = FightersManager.Instance;
        var nextFighter = fightersManager.displayedFighter + 1;
        // Wraps forward: with six fighters, index 5 becomes 0.
        fightersManager.displayedFighter = nextFighter < fightersManager.fightersBase.Length ? nextFighter : 0;
        txtFightersName1.text = fightersManager.fightersBase[fightersManager.displayedFighter].myName;
        txtFightersDescription.text = fightersManager.fightersBase[fightersManager.displayedFighter].myDescription;
        demoStats.DisplayStats(fightersManager.displayedFighter);
        fighterSelected.SetActive(fightersManager.displayedFighter == fightersManager.selectedFighter);
        btnSelectFighter.SetActive(
            fightersManager.displayedFighter != fightersManager.selectedFighter && fightersManager.ownedFighters[fightersManager.displayedFighter]
        );
        groupHireFighter.SetActive(
            fightersManager.displayedFighter != fightersManager.selectedFighter && !fightersManager.ownedFighters[fightersManager.displayedFighter]
        );
        txtCostFighter.text = fightersManager.fightersBase[fightersManager.displayedFighter].price.ToString();
    }

    public void SelectDisplayedFighter() {
        var fightersManager = FightersManager.Instance;
        // Ownership is not checked here; PrevFighter and NextFighter only activate the select
        // button for owned fighters, and OnHireBtnPress calls this after buying.
        fightersManager.selectedFighter = fightersManager.displayedFighter;
        fighterSelected.SetActive(true);
        btnSelectFighter.SetActive(false);
        groupHireFighter.SetActive(false);
    }

    public void OnHireBtnPress() {
        var fightersManager = FightersManager.Instance;
        var mainManager = MainManager.Instance;
        // Money equal to the price is enough; with less, nothing changes and no event is logged.
        if (mainManager.money < fightersManager.fightersBase[fightersManager.displayedFighter].price) {
            return;
        }

        LANRIDORFlurry.Instance.pSetEventKeyVal("Player Bought", fightersManager.fightersBase[fightersManager.displayedFighter].myName);
        mainManager.money -= fightersManager.fightersBase[fightersManager.displayedFighter].price;
        fightersManager.OwnFighter(fightersManager.displayedFighter);
        SelectDisplayedFighter();
    }

    public void UpgradeStat(int index) {
        var statView = customizableStats.statsArray[index];
        // enoughMoney is set by StatsView.DisplayStats and is false at level 10 or when the next
        // cost exceeds the money, so this check also enforces the level cap.
        if (!statView.enoughMoney) {
            return;
        }

        EVLATO.GBNHZshow.Instance.Show("upgrade");
        var fightersManager = FightersManager.Instance;
        var mainManager = MainManager.Instance;
        Fighter fighter = fightersManager.ownedFighters[fightersManager.selectedFighter];
        // The cost is indexed by the level before the increment: a stat at level 3 costs
        // statCosts[index][3] and then becomes 4.
        mainManager.money -= fightersManager.statCosts[index][fighter.myStats[index]];
        fighter.myStats[index]++;

        LANRIDORFlurry.Instance.pSetEventNameKeyVal(
            "Buy Upgrade",
            statNames[index],
            fighter.myStats[index].ToString()
        );

        // Saved under a per-fighter key such as "Fighter_2_stats". The view is not redrawn here;
        // the money change makes Update do it next frame.
        PlayerPrefs.SetInt("Fighter_" + fightersManager.selectedFighter + "_stats", (int)fighter.myStats);
    }

    public void BackToMM() {
        MainManager.Instance.GoToScreen(MainManager.Instance.screenMM);
    }

    public void ToSelectLocation() {
        // Logs the selected fighter, which may differ from the one on show.
        LANRIDORFlurry.Instance.pSetEventKeyVal(
            "Player Selected",
            FightersManager.Instance.fightersBase[FightersManager.Instance.selectedFighter].myName
        );

        EVLATO.GBNHZshow.Instance.Show("shop");
        MainManager.Instance.GoToScreen(MainManager.Instance.screenLocations);
    }
}
