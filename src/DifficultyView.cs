/*
 * Shows one difficulty level as a button. The label shows the number, the button is clickable only
 * up to the saved MaxDifficulty (default 1), and a click passes the level to ScreenDifficulty.
 */
using UnityEngine;
using UnityEngine.UI;

public class DifficultyView : MonoBehaviour
{

    public int thisDifficulty;
    public GameObject recommended;
    public Sprite notSelected;
    public Sprite selected;
    public Text thisText;
    public void SetSelected(bool flag)
    {
        GetComponentInChildren<Button>().GetComponent<Image>().sprite = flag ? selected : notSelected;
    }

    void OnEnable()
    {
        thisText.text = thisDifficulty.ToString();
        GetComponentInChildren<Button>().interactable = thisDifficulty <= PlayerPrefs.GetInt("MaxDifficulty", 1);
    }
    public void OnClick()
    {
        ScreenDifficulty.Instance.ChooseDifficulty(thisDifficulty);
    }
}
