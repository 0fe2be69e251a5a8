using System.Collections.Generic;

namespace EVLATO.LANRIDORCloud
{
    /// <summary>
    /// A sheet read as a table: the first column names the rows, the other header cells name the
    /// columns, and each row holds one converted value per column.
    /// </summary>
    public class SheetTable<T>
    {
        public List<string> rowNames = new List<string>();
        public List<string> columnNames = new List<string>();

        private readonly Dictionary<string, List<T>> rows = new Dictionary<string, List<T>>();

        /// <summary>
        /// A name that is already present keeps its first row.
        /// </summary>
        public void AddRow(string name, List<T> row)
        {
            if (rows.ContainsKey(name))
            {
                return;
            }
            rowNames.Add(name);
            rows.Add(name, row);
        }

        /// <summary>
        /// Returns null for an unknown row name.
        /// </summary>
        public List<T> GetRow(string name)
        {
            List<T> row;
            if (name != null && rows.TryGetValue(name, out row))
            {
                return row;
            }
            return null;
        }
    }
}
