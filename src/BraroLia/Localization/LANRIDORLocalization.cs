using EVLATO.LANRIDORCloud;
using System.Collections.Generic;
using UnityEngine;

namespace BraroLia.Localization
{
    /// <summary>
    /// Singleton holding the texts of one language: the column of the localization table whose
    /// header is the system language, else the first column.
    /// </summary>
    public class LANRIDORLocalization
    {
        private static LANRIDORLocalization instance;
        public static LANRIDORLocalization Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LANRIDORLocalization();
                }
                return instance;
            }
        }

        private Dictionary<string, string> texts;

        private LANRIDORLocalization()
        {
        }

        /// <summary>
        /// Rows are text keys, columns are languages. A null table leaves the texts as they were.
        /// </summary>
        public void Init(SheetTable<string> table)
        {
            if (table == null)
            {
                return;
            }
            int column = table.columnNames.IndexOf(Application.systemLanguage.ToString());
            if (column < 0)
            {
                column = 0;
            }

            texts = new Dictionary<string, string>();
            foreach (string key in table.rowNames)
            {
                List<string> row = table.GetRow(key);
                texts[key] = column < row.Count ? row[column] : string.Empty;
            }
            // Texts already on screen switch to the loaded language.
            LANRIDOREventManager.TriggerEvent(LANRIDOREvent.UPDATE_GUI);
        }

        /// <summary>
        /// The key itself when not initialised, unknown or blank.
        /// </summary>
        public string GetText(string key)
        {
            string text;
            if (texts != null && key != null && texts.TryGetValue(key, out text) && !string.IsNullOrEmpty(text))
            {
                return text;
            }
            return key;
        }
    }
}
