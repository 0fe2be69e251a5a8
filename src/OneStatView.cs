/*
 * Draws one stat as a bar of ten segments scaled from the parent StatsView's full width. It also
 * shows an upgrade button with a cost image whose tint shows whether the upgrade is affordable or
 * the stat is maxed.
 */
using UnityEngine;
using UnityEngine.UI;

public class OneStatView : MonoBehaviour
{
    public RectTransform barFill;
    public Button btnUpgrade;
    public Image imgUpgradeCost;
    public bool enoughMoney;
    private float fullBar;

    private const int fragments = 10;
    /// <summary>
    /// This semi-transparent grey marks both an unaffordable cost and a maxed stat.
    /// </summary>
    private readonly Color transparent = new Color32(170, 170, 170, 170);

    private Text txtUpgradeCost;

    /// <summary>
    /// The getter reads the cost image's own active flag. The setter toggles the button and the
    /// image together, and only when both are assigned.
    /// </summary>
    public bool upgradeEnabled
    {
        get
        {
            if (imgUpgradeCost == null) return false;
            return imgUpgradeCost.gameObject.activeSelf;
        }
        set
        {
            if (btnUpgrade != null && imgUpgradeCost != null)
            {
                btnUpgrade.gameObject.SetActive(value);
                imgUpgradeCost.gameObject.SetActive(value);
            }
        }
    }


    private void Awake()
    {
        // A StatsView must exist above this object, and its width is read once here.
        fullBar = GetComponentInParent<StatsView>().fullBarWidth;
        if (imgUpgradeCost != null)
        {
            txtUpgradeCost =
                imgUpgradeCost
                    .GetComponentInChildren<Text>();
        }
    }

    /// <summary>
    ///     Показывает значение статистики в виде полоски.
    /// </summary>
    /// <param name="amount">Значение от 1 до 10.</param>
    public void SetStatView(int amount)
    {
        // Each point adds fullBar/10 of width; for example, fullBar 200 and amount 4 give a width
        // of 80.
        barFill.sizeDelta = new Vector2(fullBar/fragments*amount, barFill.sizeDelta.y);
        // This runs only while upgrades are shown. At amount 10 the cost is greyed and the button
        // hidden; otherwise both are restored to white and visible, which overrides any tint set
        // earlier by SetEnoughMoneyStatus.
        if (upgradeEnabled)
            if (amount == fragments)
            {
                imgUpgradeCost.color = transparent;
                btnUpgrade.gameObject.SetActive(false);
            }
            else
            {
                imgUpgradeCost.color = Color.white;
                btnUpgrade.gameObject.SetActive(true);
            }
    }


    /// <summary>
    ///     Изменяет текст на кнопке Upgrade.
    /// </summary>
    public void SetUpgradeCostText(string value)
    {
        if (txtUpgradeCost != null)
            txtUpgradeCost.text = value;
    }

    /// <summary>
    ///     Изменяет отображение стоимости улучшения. Полупрозрачный серый - не хватает золота, белый - всё ОК.
    /// </summary>
    public void SetEnoughMoneyStatus(bool isEnoughMoney)
    {
        if (imgUpgradeCost != null)
        {
            enoughMoney = isEnoughMoney;
            imgUpgradeCost.color = !isEnoughMoney
                                       ? transparent
                                       : Color.white;
        }
    }
}
