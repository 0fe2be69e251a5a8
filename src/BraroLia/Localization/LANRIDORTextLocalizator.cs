/*
 * Each refresh takes the key's text from the localization singleton and passes it through the
 * token pattern. A token is replaced only when the variables singleton has a variable of that
 * exact name. Enable and disable add and remove the same stored delegate with the event manager,
 * so while enabled the component is refreshed on each UPDATE_GUI and whenever TextKey is set. The
 * Text component is looked up on the first refresh that runs.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BraroLia.Localization
{
    /// <summary>
    /// Shows the localized text of TextKey in the Text beside it, with each known %NAME% variable
    /// replaced by its value. Refreshes on enable and on UPDATE_GUI.
    /// </summary>
    public class LANRIDORTextLocalizator : MonoBehaviour
    {
        /// <summary>
        /// Matches a whole token with both percent signs, such as %MONEY%; that full match, percent
        /// signs included, is the name passed to the variables lookup.
        /// </summary>
        private static readonly Regex variablePattern = new Regex("%[A-Za-z0-9_]+%");

        [SerializeField]
        private string textKey;
        private Text text;
        private UnityAction onUpdateGui;

        public string TextKey
        {
            get { return textKey; }
            set
            {
                textKey = value;
                Refresh();
            }
        }

        void OnEnable()
        {
            if (onUpdateGui == null)
            {
                // The delegate is made once and kept, so OnDisable passes RemoveEventListener the
                // same instance that OnEnable added.
                onUpdateGui = Refresh;
            }
            LANRIDOREventManager.AddEventListener(LANRIDOREvent.UPDATE_GUI, onUpdateGui);
            Refresh();
        }

        void OnDisable()
        {
            LANRIDOREventManager.RemoveEventListener(LANRIDOREvent.UPDATE_GUI, onUpdateGui);
        }

        void Refresh()
        {
            if (text == null)
            {
                text = GetComponent<Text>();
            }
            if (text == null || textKey == null)
            {
                return;
            }

            // GetText falls back to the key itself, so a missing entry shows the raw key, still
            // with its tokens replaced.
            string localized = LANRIDORLocalization.Instance.GetText(textKey);
            // Unknown tokens stay as written.
            text.text = variablePattern.Replace(localized, match =>
                LANRIDORVariables.Instance.HasVariable(match.Value)
                    ? LANRIDORVariables.Instance.GetInt(match.Value).ToString()
                    : match.Value);
        }
    }
}
