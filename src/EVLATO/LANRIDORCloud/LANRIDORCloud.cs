/*
 * Reads spreadsheet books from CSV files on disk and hands their sheets out as typed rows or as
 * tables. FetchBook makes sure a runner object exists, then a coroutine waits one frame, loads
 * every sheet of the book into the static books cache and reports success to the callback.
 * ReadSheet maps header cells to public fields by reflection, while ReadSheetTable takes the first
 * column as row names and converts the other cells with Convert.ChangeType. Both read only from
 * the cache, so they return null until a fetch of that book has succeeded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

namespace EVLATO.LANRIDORCloud
{
    /// <summary>
    /// The cloud spreadsheet books, read from files: a book is the folder booksPath/&lt;id&gt;/
    /// holding one &lt;sheet&gt;.csv per sheet (comma separated, a header row, quotes allowed).
    /// Loaded books stay in memory; a hidden runner object delivers the fetch callbacks on a later
    /// frame.
    /// </summary>
    public static class LANRIDORCloud
    {
        /// <summary>
        /// The folder that holds the books.
        /// </summary>
        public static string booksPath = "cloud";

        /// <summary>
        /// Created by Init when missing and cleared by Uninit, so the next FetchBook creates a new
        /// one.
        /// </summary>
        static LANRIDORCloudRunner runner;

        /// <summary>
        /// Book id -> sheet name -> records (the header row first).
        /// </summary>
        static readonly Dictionary<string, Dictionary<string, List<List<string>>>> books =
            new Dictionary<string, Dictionary<string, List<List<string>>>>();

        /// <summary>
        /// Only runs the fetch coroutines.
        /// </summary>
        private class LANRIDORCloudRunner : MonoBehaviour
        {
        }

        /// <summary>
        /// Repeated calls reuse the existing runner. If its GameObject has been destroyed, for
        /// example by a scene load, Unity's null comparison is true and a new runner is made.
        /// </summary>
        public static void Init()
        {
            if (runner == null)
            {
                GameObject runnerObject = new GameObject("LANRIDORCloudRunner");
                runner = runnerObject.AddComponent<LANRIDORCloudRunner>();
            }
        }

        /// <summary>
        /// Pending fetches are dropped with the runner; loaded books stay readable.
        /// </summary>
        public static void Uninit()
        {
            if (runner != null)
            {
                UnityEngine.Object.Destroy(runner.gameObject);
            }
            runner = null;
        }

        /// <summary>
        /// The callback always runs on a later frame, never inside this call.
        /// </summary>
        public static void FetchBook(string id, Action<string, bool> callback)
        {
            Init();
            // Each call starts its own coroutine, so two fetches of one id both load the book, and
            // the one that finishes later replaces the cached sheets.
            runner.StartCoroutine(FetchRoutine(id, callback));
        }

        static IEnumerator FetchRoutine(string id, Action<string, bool> callback)
        {
            // Waiting one frame keeps the callback out of the caller's stack. The load after it is
            // synchronous and runs entirely within that later frame.
            yield return null;
            bool success = LoadBook(id);
            if (callback != null)
            {
                callback(id, success);
            }
        }

        static bool LoadBook(string id)
        {
            // A null id becomes an empty path part so that Path.Combine does not throw; the check
            // below still rejects it.
            string folder = Path.Combine(booksPath, id ?? string.Empty);
            if (string.IsNullOrEmpty(id) || !Directory.Exists(folder))
            {
                Debug.LogWarning("Cloud: book " + id + " not found (" + folder + ")");
                return false;
            }

            Dictionary<string, List<List<string>>> sheets = new Dictionary<string, List<List<string>>>();
            try
            {
                string[] files = Directory.GetFiles(folder, "*.csv");
                // Directory.GetFiles guarantees no order, so the names are sorted ordinally to
                // load and log the sheets in a fixed order.
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    string sheetName = Path.GetFileNameWithoutExtension(file);
                    List<List<string>> records = ParseCsv(File.ReadAllText(file));
                    sheets[sheetName] = records;
                    // The header row is not counted, so a file holding only a header logs 0 rows.
                    int rowCount = records.Count > 0 ? records.Count - 1 : 0;
                    Debug.Log("Cloud: book " + id + " sheet " + sheetName + " loaded (" + rowCount + " rows)");
                }
            }
            catch (IOException e)
            {
                Debug.LogError("Cloud: book " + id + " could not be read: " + e.Message);
                // On a read error the partly built sheets are discarded, and any copy of the book
                // cached earlier stays in place.
                return false;
            }
            catch (UnauthorizedAccessException e)
            {
                Debug.LogError("Cloud: book " + id + " could not be read: " + e.Message);
                return false;
            }

            // Replaces an earlier copy of the same book as a whole, so sheets missing from the new
            // load disappear.
            books[id] = sheets;
            return true;
        }

        /// <summary>
        /// Splits CSV text into records. A quoted cell may hold commas, line breaks and "" for a
        /// quote. Empty lines are dropped.
        /// </summary>
        static List<List<string>> ParseCsv(string text)
        {
            List<List<string>> records = new List<List<string>>();
            List<string> record = new List<string>();
            StringBuilder cell = new StringBuilder();
            // A quote outside a quoted run opens one even in the middle of a cell, so a"b"c reads
            // as abc.
            bool inQuotes = false;

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (inQuotes)
                {
                    if (c == '"')
                    {
                        // Inside quotes a doubled quote gives one literal quote and skips the
                        // second; the cell "a""b" reads as a"b.
                        if (i + 1 < text.Length && text[i + 1] == '"')
                        {
                            cell.Append('"');
                            i++;
                        }
                        else
                        {
                            inQuotes = false;
                        }
                    }
                    else
                    {
                        cell.Append(c);
                    }
                }
                else if (c == '"')
                {
                    inQuotes = true;
                }
                else if (c == ',')
                {
                    record.Add(cell.ToString());
                    cell.Clear();
                }
                else if (c == '\r' || c == '\n')
                {
                    // CRLF counts as one line break, and a lone CR or LF also ends the record.
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                    }
                    record.Add(cell.ToString());
                    cell.Clear();
                    records.Add(record);
                    record = new List<string>();
                }
                else
                {
                    cell.Append(c);
                }
            }
            // Text that doesn't end in a line break leaves its last record open. It is kept only
            // if it has content, so a trailing newline adds no empty record.
            if (cell.Length > 0 || record.Count > 0)
            {
                record.Add(cell.ToString());
                records.Add(record);
            }

            // A blank line becomes a record with one empty cell and is removed here. A line of
            // only commas, such as ",,", has several cells and stays.
            records.RemoveAll(r => r.Count == 1 && r[0].Length == 0);
            return records;
        }

        static List<List<string>> GetSheet(string book, string sheet)
        {
            Dictionary<string, List<List<string>>> sheets;
            List<List<string>> records;
            // The names are checked for null first because a Dictionary lookup throws on a null
            // key.
            if (book != null && sheet != null && books.TryGetValue(book, out sheets) && sheets.TryGetValue(sheet, out records))
            {
                return records;
            }
            return null;
        }

        public static bool HasSheet(string book, string sheet)
        {
            return GetSheet(book, sheet) != null;
        }

        /// <summary>
        /// Header cells name public instance fields of T (exact names; other columns are ignored).
        /// One T per row; an empty cell leaves its field at the default. Null for a missing book or
        /// sheet.
        /// </summary>
        public static T[] ReadSheet<T>(string book, string sheet)
        {
            List<List<string>> records = GetSheet(book, sheet);
            if (records == null)
            {
                return null;
            }

            Type type = typeof(T);
            // A file that parsed to no records gives an empty header and therefore an empty result
            // array.
            List<string> header = records.Count > 0 ? records[0] : new List<string>();
            FieldInfo[] columns = new FieldInfo[header.Count];
            for (int c = 0; c < header.Count; c++)
            {
                // Names are trimmed but matched case-sensitively. An unmatched header leaves a
                // null entry, and that column is skipped for every row below.
                columns[c] = type.GetField(header[c].Trim(), BindingFlags.Public | BindingFlags.Instance);
            }

            // One element per data row, so each result index is its record index minus one.
            T[] result = new T[records.Count > 0 ? records.Count - 1 : 0];
            for (int r = 1; r < records.Count; r++)
            {
                // Value types stay boxed while their fields are set.
                object item = CreateInstance(type);
                List<string> cells = records[r];
                // In a short row the missing trailing fields keep their defaults, and cells beyond
                // the header's width are ignored.
                for (int c = 0; c < columns.Length && c < cells.Count; c++)
                {
                    if (columns[c] == null || cells[c].Length == 0)
                    {
                        continue;
                    }
                    object value;
                    if (TryConvert(cells[c], columns[c].FieldType, out value))
                    {
                        columns[c].SetValue(item, value);
                    }
                    else
                    {
                        Debug.LogWarning("Cloud: " + book + "/" + sheet + " row " + r + ": \"" + cells[c] + "\" is not a " + columns[c].FieldType.Name);
                    }
                }
                // For a value type, unboxing to T copies the filled struct out of the box.
                result[r - 1] = (T)item;
            }
            return result;
        }

        /// <summary>
        /// The first column names the rows; the other columns are converted to T, a blank cell (or
        /// one that doesn't convert) giving blank. Null for a missing book or sheet.
        /// </summary>
        public static SheetTable<T> ReadSheetTable<T>(string book, string sheet, T blank)
        {
            List<List<string>> records = GetSheet(book, sheet);
            if (records == null)
            {
                return null;
            }

            SheetTable<T> table = new SheetTable<T>();
            if (records.Count == 0)
            {
                return table;
            }
            // Column names are taken from the header untrimmed, while row names below are trimmed.
            for (int c = 1; c < records[0].Count; c++)
            {
                table.columnNames.Add(records[0][c]);
            }

            for (int r = 1; r < records.Count; r++)
            {
                List<string> cells = records[r];
                // cells[0] always exists, because every record ParseCsv returns has at least one
                // cell.
                string rowName = cells[0].Trim();
                if (rowName.Length == 0)
                {
                    continue;
                }
                List<T> row = new List<T>();
                // Each row gets exactly one value per header column. Missing trailing cells read
                // as empty and become blank, and extra cells are dropped.
                for (int c = 1; c <= table.columnNames.Count; c++)
                {
                    string cell = c < cells.Count ? cells[c] : string.Empty;
                    row.Add(ConvertCell(cell, blank, book, sheet));
                }
                table.AddRow(rowName, row);
            }
            return table;
        }

        static T ConvertCell<T>(string cell, T blank, string book, string sheet)
        {
            // A cell of only whitespace counts as blank.
            if (cell.Trim().Length == 0)
            {
                return blank;
            }
            if (typeof(T) == typeof(string))
            {
                // A string keeps its untrimmed text, while other types are parsed from the trimmed
                // cell.
                return (T)(object)cell;
            }
            try
            {
                // Uses the invariant culture, so "1.5" means one and a half on any device. For an
                // int, "1.5" throws FormatException here and gives blank, unlike ReadSheet, which
                // rounds it.
                return (T)Convert.ChangeType(cell.Trim(), typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                Debug.LogWarning("Cloud: " + book + "/" + sheet + ": \"" + cell + "\" is not a " + typeof(T).Name);
                return blank;
            }
        }

        /// <summary>
        /// A parameterless constructor runs when there is one, so field initialisers apply;
        /// otherwise the object is made without a constructor.
        /// </summary>
        static object CreateInstance(Type type)
        {
            // For a struct, Activator.CreateInstance returns its default value, boxed.
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            // NonPublic is included so that a type with a private parameterless constructor still
            // runs it.
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null)
            {
                return ctor.Invoke(null);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        static bool TryConvert(string cell, Type type, out object value)
        {
            value = null;
            string trimmed = cell.Trim();
            if (type == typeof(string))
            {
                // The untrimmed cell is stored, as ReadSheetTable also does for strings.
                value = cell;
                return true;
            }
            if (type == typeof(int))
            {
                int i;
                float f;
                if (int.TryParse(trimmed, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                {
                    value = i;
                    return true;
                }
                // An int field also accepts decimal text by rounding to even: "2.5" gives 2 and
                // "3.5" gives 4.
                if (float.TryParse(trimmed, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
                {
                    value = (int)Math.Round(f);
                    return true;
                }
                return false;
            }
            if (type == typeof(float))
            {
                float f;
                if (float.TryParse(trimmed, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
                {
                    value = f;
                    return true;
                }
                return false;
            }
            if (type == typeof(bool))
            {
                // Any other text, including "yes" or "0", gives false, so a bool cell never fails
                // to convert.
                value = trimmed == "1" || string.Equals(trimmed, "true", StringComparison.OrdinalIgnoreCase);
                return true;
            }
            try
            {
                // Enum names match ignoring case, and Enum.Parse also accepts numeric text such as
                // "2".
                value = type.IsEnum
                    ? Enum.Parse(type, trimmed, true)
                    : Convert.ChangeType(trimmed, type, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                // On failure ReadSheet logs a warning and leaves the field at its default.
                return false;
            }
        }
    }
}
