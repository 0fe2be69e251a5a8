/*
 * Runs the location choice screen: the player steps through locations, buys locked ones, and moves
 * on to difficulty selection or back to fighters. It works on the shared LocationsManager index
 * displayedLocation and on MainManager money. PrevLocation and NextLocation only shift the index
 * and activate the blinker; LocationChange refreshes labels and the shown location, and is called
 * from Awake and after a purchase.
 */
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
        // Fills the labels from the current index before the first frame.
        LocationChange();
    }

    private void Start () {
        money.text = MainManager.Instance.money.ToString();
    }
	
	private void Update () {
        money.text = MainManager.Instance.money.ToString();
    }

    public void LocationChange() {
        var locationsManager = LocationsManager.Instance;

        locationName.text = locationsManager.locations[locationsManager.displayedLocation].name;
        locationPrice.text = locationsManager.locations[locationsManager.displayedLocation].price.ToString();

        // No wrapping: with four locations, index 0 hides Prev and index 3 hides Next, keeping the
        // index inside the array through these buttons.
        btnPrev.SetActive(locationsManager.displayedLocation > 0);
        btnNext.SetActive(locationsManager.displayedLocation + 1 < locationsManager.locations.Length);
        locationUnavailable.SetActive(!locationsManager.ownedLocations[locationsManager.displayedLocation]);

        locationsManager.SwitchToDisplayed();
        // Only owned locations become selected, so browsing a locked one keeps the last owned
        // choice.
        if (locationsManager.ownedLocations[locationsManager.displayedLocation]) {
            locationsManager.selectedLocation = locationsManager.displayedLocation;
        }
    }

    public void PrevLocation() {
        if (blinker.activeSelf) {
            return;
        }
        // This method does not refresh the labels; that needs a later LocationChange call.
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
        var locationsManager = LocationsManager.Instance;
        var mainManager = MainManager.Instance;
        if (mainManager.money < locationsManager.locations[locationsManager.displayedLocation].price) {
            return;
        }

        LANRIDORFlurry.Instance.pSetEventKeyVal("Buy Location N", locationsManager.displayedLocation.ToString());
        mainManager.money -= locationsManager.locations[locationsManager.displayedLocation].price;
        locationsManager.OwnDisplayed();
        // Redraws the labels and, as the location is now owned, makes it the selected one.
        LocationChange();
    }

    public void BackToFighters() {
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
