/*
 * Runs the first-launch choice of a starting fighter: the player steps through fighters, each
 * shown with a matching location backdrop, and accepts one. PrevFighter and NextFighter only pick
 * a target index and activate the blinker; ShowNewFighter applies that index. Every input is
 * ignored while the blinker is active. Accepting makes the shown fighter selected and owned, then
 * moves to the fighters screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenFirstLaunch : MonoBehaviour {
    public GameObject fighterName;
    public GameObject fighterDescription;
    public GameObject buttonAccept;
    public GameObject blinker;

    private Text txtName;
    private Text txtDescription;
    private int newFighterIndex;
    /// <summary>
    /// Location index for each fighter index; it has six entries, so fighter indices must stay
    /// below six.
    /// </summary>
    private readonly int[] locationForFighter = new[] {3, 3, 1, 1, 2, 2};

    private void Start () {
        fighterName.SetActive(true);
        fighterDescription.SetActive(true);
        buttonAccept.SetActive(true);
        FightersManager.Instance.displayedFighter = 0;
        LocationsManager.Instance.displayedLocation = locationForFighter[FightersManager.Instance.displayedFighter];
        LocationsManager.Instance.SwitchToDisplayed();
        // The Text lookups are kept for ShowNewFighter, which relies on Start having filled them.
        if (txtName == null) {
            txtName = fighterName.GetComponentInChildren<Text>();
        }
        if (txtDescription == null) {
            txtDescription = fighterDescription.GetComponentInChildren<Text>();
        }
        txtName.text = FightersManager.Instance.fightersBase[0].myName;
        txtDescription.text = FightersManager.Instance.fightersBase[0].myDescription;
	}

    public void ShowNewFighter() {
        // Applies the index chosen by PrevFighter or NextFighter and switches the location to
        // match.
        FightersManager.Instance.displayedFighter = newFighterIndex;
        LocationsManager.Instance.displayedLocation = locationForFighter[FightersManager.Instance.displayedFighter];
        LocationsManager.Instance.SwitchToDisplayed();
        txtName.text = FightersManager.Instance.fightersBase[FightersManager.Instance.displayedFighter].myName;
        txtDescription.text = FightersManager.Instance.fightersBase[FightersManager.Instance.displayedFighter].myDescription;
    }

    public void PrevFighter() {
        if (blinker.activeSelf) {
            return;
        }
        newFighterIndex = FightersManager.Instance.displayedFighter - 1;
        if (newFighterIndex < 0) {
            // Wraps from the first fighter to the last; NextFighter wraps the other way to 0.
            newFighterIndex = FightersManager.Instance.fightersBase.Length - 1;
        }
        blinker.SetActive(true);
    }

    public void NextFighter () {
        if (blinker.activeSelf) {
            return;
        }
        newFighterIndex = FightersManager.Instance.displayedFighter + 1;
        if (newFighterIndex >= FightersManager.Instance.fightersBase.Length) {
            newFighterIndex = 0;
        }
        blinker.SetActive(true);
    }

    public void AcceptFighter() {
        if (blinker.activeSelf) {
            return;
        }
        FightersManager.Instance.selectedFighter = FightersManager.Instance.displayedFighter;
        FightersManager.Instance.OwnFighter(FightersManager.Instance.selectedFighter);
        MainManager.Instance.GoToScreen(MainManager.Instance.screenFighters);
    }
}
