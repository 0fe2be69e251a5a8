/*
 * Draws a fighter's stat levels into OneStatView entries, adding costs and affordability only for
 * owned fighters.
 */
using UnityEngine;

public class StatsView : MonoBehaviour {
    public float fullBarWidth;
    public OneStatView[] statsArray;

    public void DisplayStats(int idFighter) {
        // An owned stat at level 4 costing 300 is affordable with 300 money or more; from level 10
        // it shows "MAX" and is never affordable.
        if (FightersManager.Instance.ownedFighters[idFighter]) {
            var fighter = FightersManager.Instance.ownedFighters[idFighter];
            for (var i = 0; i < statsArray.Length; i++) {
                statsArray[i].SetStatView(fighter.myStats[i]);
                statsArray[i].SetUpgradeCostText(
                    fighter.myStats[i] >= 10 ? "MAX" : FightersManager.Instance.statCosts[i][fighter.myStats[i]].ToString()
                );
                statsArray[i].SetEnoughMoneyStatus(
                    fighter.myStats[i] < 10 && FightersManager.Instance.statCosts[i][fighter.myStats[i]] <= MainManager.Instance.money
                );
            }
        } else {
            var fighter = FightersManager.Instance.fightersBase[idFighter];
            for (var i = 0; i < statsArray.Length; i++) {
                statsArray[i].SetStatView(fighter.myStats[i]);
            }
        }
    }

    private void Start () {
		
	}
	
	private void Update () {
		
	}
}
