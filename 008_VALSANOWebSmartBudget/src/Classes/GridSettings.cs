/*
 * Handles two kinds of column settings. The constructor reads a fixed order from a schema table
 * with COLUMN and ORDERS into a first-seen list and a case-insensitive order map. The static
 * SaveGridSettings and LoadGridSettings store and restore position, width and visibility of a
 * grid's first band in an XML file under the user cache. Both static methods build the file path
 * through GetLayoutPath from the same code, so a save and a later load with that code use one
 * file. Errors in either are logged and swallowed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Service;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Порядок колонок списка: заданный в схеме (таблица grid: COLUMN, ORDERS) и сохраненный
    /// пользователем для грида (папка Layouts кэша пользователя: колонка, позиция, ширина, скрыта)
    /// </summary>
    public class GridSettings
    {
        #region Константы

        private const string LAYOUTS_FOLDER = "Layouts";
        /// <summary>
        /// These names are the saved table's columns, and LoadGridSettings reads them back by the
        /// same names, so changing one makes files saved earlier unreadable.
        /// </summary>
        private const string COLUMN = "column";
        private const string POSITION = "position";
        private const string WIDTH = "width";
        private const string HIDDEN = "hidden";

        #endregion

        private readonly List<string> m_columns = new List<string>();
        /// <summary>
        /// Keys are stored lower-cased and compared ignoring case, so lookups work with any casing.
        /// </summary>
        private readonly Dictionary<string, int> m_orders = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Порядок колонок из таблицы схемы (COLUMN, ORDERS); null - порядок не задан
        /// </summary>
        public GridSettings(DataTable gridTable)
        {
            // Without the table or either column, no order is defined: Columns is empty and every
            // GetColumnOrder call returns 0.
            if (gridTable == null || !gridTable.Columns.Contains("COLUMN") || !gridTable.Columns.Contains("ORDERS"))
                return;
            foreach (DataRow row in gridTable.Rows)
            {
                string column = row["COLUMN"].ToString().Trim().ToLower();
                // Blank names and repeated names are skipped, so the first row for a column
                // decides its order.
                if (column.Length == 0 || m_orders.ContainsKey(column))
                    continue;
                int order;
                // An ORDERS value that does not parse leaves 0, which cannot be told apart from an
                // explicit 0.
                int.TryParse(row["ORDERS"].ToString(), out order);
                m_columns.Add(column);
                m_orders.Add(column, order);
            }
        }

        /// <summary>
        /// Колонки, порядок которых задан
        /// </summary>
        public IEnumerable<string> Columns
        {
            get { return m_columns; }
        }

        /// <summary>
        /// Порядковый номер колонки
        /// </summary>
        public int GetColumnOrder(string column)
        {
            int order;
            // An unknown column also gets 0.
            return m_orders.TryGetValue(column, out order) ? order : 0;
        }

        #region Настройки пользователя

        /// <summary>
        /// Сохраняет порядок, ширину и видимость колонок грида под кодом code
        /// </summary>
        public static void SaveGridSettings(UltraGrid grid, string code)
        {
            if (grid == null || grid.DisplayLayout.Bands.Count == 0)
                return;
            try
            {
                // Only the first band's columns are stored. The schema is written with the data so
                // that ReadXml restores int and bool column types for the casts in
                // LoadGridSettings.
                DataTable table = new DataTable("layout");
                table.Columns.Add(COLUMN, typeof(string));
                table.Columns.Add(POSITION, typeof(int));
                table.Columns.Add(WIDTH, typeof(int));
                table.Columns.Add(HIDDEN, typeof(bool));
                foreach (UltraGridColumn column in grid.DisplayLayout.Bands[0].Columns)
                {
                    table.Rows.Add(column.Key, column.Header.VisiblePosition, column.Width, column.Hidden);
                }
                string path = GetLayoutPath(code);
                // The Layouts folder is created before writing, because it does not exist on first
                // use.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                table.WriteXml(path, XmlWriteMode.WriteSchema);
                ClientLogger.Debug(string.Format("Сохранены настройки колонок [{0}]", code));
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка сохранения настроек колонок [{0}]", code), ex);
            }
        }

        /// <summary>
        /// Применяет к гриду настройки колонок, сохраненные под кодом code
        /// </summary>
        public static void LoadGridSettings(UltraGrid grid, string code)
        {
            string path = GetLayoutPath(code);
            if (grid == null || grid.DisplayLayout.Bands.Count == 0 || !File.Exists(path))
                return;
            try
            {
                DataTable table = new DataTable();
                table.ReadXml(path);
                // Rows are applied in ascending saved position. Columns no longer in the grid are
                // skipped, and grid columns absent from the file keep their current settings.
                DataRow[] rows = table.Select("", POSITION + " ASC");
                ColumnsCollection columns = grid.DisplayLayout.Bands[0].Columns;
                foreach (DataRow row in rows)
                {
                    string key = row[COLUMN].ToString();
                    if (columns.IndexOf(key) < 0)
                        continue;
                    UltraGridColumn column = columns[key];
                    // The casts need the typed columns written with the schema; a file without
                    // them makes the cast throw, and the catch below logs that.
                    column.Header.VisiblePosition = (int)row[POSITION];
                    column.Width = (int)row[WIDTH];
                    column.Hidden = (bool)row[HIDDEN];
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка чтения настроек колонок [{0}]", code), ex);
            }
        }

        private static string GetLayoutPath(string code)
        {
            // A null code becomes an empty name, and characters invalid in file names become
            // underscores. For example, "a/b" gives "a_b.xml".
            string name = code ?? "";
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return Path.Combine(Path.Combine(Mapper.UserCachePath, LAYOUTS_FOLDER), name + ".xml");
        }

        #endregion
    }
}
