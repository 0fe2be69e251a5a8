using System;

namespace BraroLia
{
    /// <summary>
    /// One row of the "vars" sheet: a variable name (e.g. "%MONEY%") and its default value.
    /// </summary>
    [Serializable]
    public class CustomVariables
    {
        public string name;
        public int value;
    }
}
