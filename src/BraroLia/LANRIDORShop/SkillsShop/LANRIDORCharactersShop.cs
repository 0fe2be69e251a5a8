using UnityEngine;
using UnityEngine.Events;

namespace BraroLia.LANRIDORShop.SkillsShop
{
    /// <summary>
    /// Fills content with one slot per character of the shop balance, once the balance is
    /// loaded.
    /// </summary>
    public class LANRIDORCharactersShop : MonoBehaviour
    {
        public LANRIDORCharacterSlot slotPrefab;
        public Transform content;

        private bool isBuilt;
        private UnityAction onCloudLoaded;

        void Start()
        {
            onCloudLoaded = Build;
            LANRIDOREventManager.AddEventListener(LANRIDOREvent.CLOUD_LOADED, onCloudLoaded);
            Build();
        }

        void OnDestroy()
        {
            if (onCloudLoaded != null)
            {
                LANRIDOREventManager.RemoveEventListener(LANRIDOREvent.CLOUD_LOADED, onCloudLoaded);
            }
        }

        /// <summary>
        /// Does nothing until the balance is inited, and only builds once.
        /// </summary>
        void Build()
        {
            if (isBuilt || !LANRIDORShopBalance.Instance.IsInited)
            {
                return;
            }
            isBuilt = true;
            foreach (CharacterBalance character in LANRIDORShopBalance.Instance.characters)
            {
                LANRIDORCharacterSlot slot = Instantiate(slotPrefab, content, false);
                slot.SetCharacterBalance(character);
                slot.Show();
            }
        }
    }
}
