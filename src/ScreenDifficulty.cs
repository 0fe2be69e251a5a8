/*
 * A difficulty picker screen. Each time it is enabled, it marks and preselects the recommended
 * difficulty among the child DifficultyView entries. The player can then change the selection, and
 * ToBattle hands the choice to FightersManager before opening the battle screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenDifficulty : MonoBehaviour {
    private static ScreenDifficulty _instance;
    public Transform groupDifficulty;
    public Text enemyLevel;
    private int selectedDifficulty;
    DifficultyView[] dvs;

    /// <summary>
    /// The instance is found in the scene on first access and cached.
    /// </summary>
    public static ScreenDifficulty Instance
    {
        get
        {
            if (_instance == null)
                _instance =
                    FindObjectOfType<ScreenDifficulty>();
            return _instance;
        }
    }

    void OnEnable()
    {
        var recommended = FightersManager.Instance.GetRecommendedEnemyDifficulty();
        selectedDifficulty = recommended;
        // The views are cached for ChooseDifficulty, which relies on OnEnable having run first.
        dvs = groupDifficulty.GetComponentsInChildren<DifficultyView>();
        foreach (var dv in dvs)
        {
            dv.recommended.SetActive(dv.thisDifficulty == recommended);
            dv.SetSelected(dv.thisDifficulty == selectedDifficulty);
        }
		enemyLevel.text = "LEVEL " + selectedDifficulty;
    }


    public void ChooseDifficulty(int level)
    {
        selectedDifficulty = level;
        foreach (var dv in dvs)
            dv.SetSelected(dv.thisDifficulty == selectedDifficulty);
		enemyLevel.text = "LEVEL " + selectedDifficulty;
    }

    public void BackToLocations()
    {
        MainManager.Instance
            .GoToScreen(MainManager.Instance.screenLocations);
    }

    public void ToBattle()
    {
        // The selection is applied only here; leaving through BackToLocations discards it.
        FightersManager.Instance.SetEnemyDifficulty(selectedDifficulty);
        MainManager.Instance
            .GoToScreen(MainManager.Instance.screenBattleGUI);
    }
}
