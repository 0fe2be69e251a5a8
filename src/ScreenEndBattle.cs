/*
 * An end-of-battle screen. On enable it shows the reward and the win or lose result from
 * MainManager, and its buttons start a replay or return to the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenEndBattle : MonoBehaviour {
	public Text rewardText;
    public Text titleText;

	void OnEnable(){
		rewardText.text = MainManager.Instance.EndBattleMoney ().ToString();
        titleText.text = MainManager.Instance.playerWonBattle ? "YOU WIN!" : "YOU LOSE!" ;
	}

	public void Replay(){
        MainManager.Instance.GoToProcess(MainManager.GameProcess.Replay);
	}

	public void ToMenu(){
        MainManager.Instance.GoToProcess(MainManager.GameProcess.GameToMenu);
	}
}
