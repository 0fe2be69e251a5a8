using UnityEngine;
using UnityEngine.UI;

public class ScreenLocations : MonoBehaviour {

    public Text money;
    public Text locationName;
    public GameObject btnPrev;
    public GameObject btnNext;
    public GameObject locationUnavailable;
    public Text locationPrice;
    public GameObject blinker;

    private void Awake() {
        // Fills the labels from the current displayedLocation before the first frame.
        LocationChange();
    }

    private void Start () {
        money.text = MainManager.Instance.money.ToString();
    }
	
	private void Update () {
        money.text = MainManager.Instance.money.ToString();
    }

    public void LocationChange() {
        var lImgrInst = LocationsManager.Instance;

        locationName.text = lImgrInst.locations[lImgrInst.displayedLocation].name;
        locationPrice.text = lImgrInst.locations[lImgrInst.displayedLocation].price.ToString();

        // Buttons hide at either end, so Prev and Next never step outside the array; there is no
        // wrap-around.
        btnPrev.SetActive(lImgrInst.displayedLocation > 0);
        btnNext.SetActive(lImgrInst.displayedLocation + 1 < lImgrInst.locations.Length);
        locationUnavailable.SetActive(!lImgrInst.ownedLocations[lImgrInst.displayedLocation]);

        lImgrInst.SwitchToDisplayed();
        // Only an owned location becomes selected. Viewing an unowned one keeps the previous
        // choice.
        if (lImgrInst.ownedLocations[lImgrInst.displayedLocation]) {
            lImgrInst.selectedLocation = lImgrInst.displayedLocation;
        }
    }

    public void PrevLocation() {
        if (blinker.activeSelf) {
            return;
        }
        // Only the index changes here; labels and scene update on the next LocationChange.
        LocationsManager.Instance.displayedLocation--;
        blinker.SetActive(true);
    }

    public void NextLocation() {
        if (blinker.activeSelf) {
            return;
        }
        LocationsManager.Instance.displayedLocation++;
        blinker.SetActive(true);
    }

    public void BuyLocation() {
        var lImgrInst = LocationsManager.Instance;
        var mMgrInst = MainManager.Instance;
        if (mMgrInst.money < lImgrInst.locations[lImgrInst.displayedLocation].price) {
            return;
        }

        LANRIDORFlurry.Instance.pSetEventKeyVal("Buy Location N", lImgrInst.displayedLocation.ToString());
        mMgrInst.money -= lImgrInst.locations[lImgrInst.displayedLocation].price;
        lImgrInst.OwnDisplayed();
        // Re-run so the bought location becomes selected and the unavailable marker hides.
        LocationChange();
    }

    public void BackToFighters() {
        // Leaving is blocked mid-transition as well.
        if (blinker.activeSelf) {
            return;
        }
        MainManager.Instance.GoToScreen(MainManager.Instance.screenFighters);
    }

    public void ToDifficulty() {
        if (blinker.activeSelf) {
            return;
        }
        MainManager.Instance.GoToScreen(MainManager.Instance.screenDifficulty);
    }
}
