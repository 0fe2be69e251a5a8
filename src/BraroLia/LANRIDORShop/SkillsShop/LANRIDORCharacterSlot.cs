/*
 * A shop UI slot for one character. SetCharacterBalance must run first: it binds the character,
 * sets the localized title and cost keys, and reads the owned flag from PlayerPrefs. BuyCharacter
 * then spends from the "%MONEY%" variable and raises BUY or NO_MONEY through the event manager.
 * Show writes the cost under the same variable name that costText uses as its key.
 */
using BraroLia.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace BraroLia.LANRIDORShop.SkillsShop {
    public class LANRIDORCharacterSlot : MonoBehaviour
    {
        public LANRIDORTextLocalizator titleText;
        public LANRIDORTextLocalizator costText;
        public GameObject buttonBuyItem;
        public bool isBought { get; private set; }
        CharacterBalance character;

        void Start()
        {

        }

        void Update()
        {

        }

        internal void SetCharacterBalance(CharacterBalance characterBalance)
        {
            character = characterBalance;
            titleText.TextKey = character.name;
            costText.TextKey = character.varCost;
            // A missing key reads as 0, which means not bought. Any nonzero stored value counts as
            // owned.
            isBought = PlayerPrefs.GetInt(character.varHasCharacter) != 0;
            buttonBuyItem.SetActive(!isBought);
        }

        /// <summary>
        /// Does nothing for a character that is already owned. For example, with money 1500 and
        /// cost 1000, 500 is saved and the character is marked owned. With money 900 nothing
        /// changes and NO_MONEY fires.
        /// </summary>
        public void BuyCharacter()
        {
            if (!isBought)
            {
                int money = LANRIDORVariables.Instance.GetInt("%MONEY%");
                if (money >= character.cost)
                {
                    // Money is deducted and ownership stored before BUY fires, so listeners see
                    // the updated balance and state.
                    LANRIDORVariables.Instance.SaveVariable("%MONEY%", money - character.cost);
                    PlayerPrefs.SetInt(character.varHasCharacter, 1);
                    isBought = true;
                    buttonBuyItem.SetActive(!isBought);
                    LANRIDOREventManager.TriggerEvent(LANRIDOREvent.BUY);
                }
                else
                {
                    LANRIDOREventManager.TriggerEvent(LANRIDOREvent.NO_MONEY);
                }
            }
        }

        public void Show()
        {
            LANRIDORVariables.Instance.SetVariable(character.varCost, character.cost);
        }
    }
}
