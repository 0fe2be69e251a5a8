using System.Collections.Generic;
using UnityEngine;

namespace BraroLia
{
    /// <summary>
    /// Singleton holding named int variables. Defaults and SetVariable values live in memory; a
    /// value saved to PlayerPrefs wins over them.
    /// </summary>
    public class LANRIDORVariables
    {
        private static LANRIDORVariables instance;
        public static LANRIDORVariables Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LANRIDORVariables();
                }
                return instance;
            }
        }

        private readonly Dictionary<string, int> values;

        private LANRIDORVariables()
        {
            values = new Dictionary<string, int>();
        }

        /// <summary>
        /// Each entry sets its variable's default; variables not listed keep theirs.
        /// </summary>
        public void SetVariables(CustomVariables[] vars)
        {
            if (vars == null)
            {
                return;
            }
            foreach (CustomVariables variable in vars)
            {
                if (variable != null && !string.IsNullOrEmpty(variable.name))
                {
                    values[variable.name] = variable.value;
                }
            }
            // Texts already on screen pick up the new defaults.
            LANRIDOREventManager.TriggerEvent(LANRIDOREvent.UPDATE_GUI);
        }

        public bool HasVariable(string name)
        {
            return name != null && (values.ContainsKey(name) || PlayerPrefs.HasKey(name));
        }

        /// <summary>
        /// The saved value, else the in-memory one, else 0.
        /// </summary>
        public int GetInt(string name)
        {
            if (PlayerPrefs.HasKey(name))
            {
                return PlayerPrefs.GetInt(name);
            }
            int value;
            return values.TryGetValue(name, out value) ? value : 0;
        }

        public void SaveVariable(string name, int value)
        {
            PlayerPrefs.SetInt(name, value);
            PlayerPrefs.Save();
            values[name] = value;
            LANRIDOREventManager.TriggerEvent(LANRIDOREvent.UPDATE_GUI);
        }

        /// <summary>
        /// Memory only: a value saved earlier under the same name still wins in GetInt.
        /// </summary>
        public void SetVariable(string name, int value)
        {
            values[name] = value;
            LANRIDOREventManager.TriggerEvent(LANRIDOREvent.UPDATE_GUI);
        }
    }
}
