/*
 * Fills a cell template with report data and returns one ReportSheet per template table. Build
 * checks that every template table has row, col and value columns, then passes each one to
 * BuildSheet. BuildSheet groups the cells by row and column and parses each cell's text into tags.
 * A row is emitted once, or it is repeated for every record of the table named by its first
 * record-field tag. FillRow replaces each tag with a value from TryGetValue, which reads a report
 * parameter, the current record, the first row of another table or a column sum. Records of the
 * table named data are sorted by the checked rules of the first table that has FIELD and checked
 * columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Allabex.Repmaker.Tag;

namespace Allabex.Repmaker.Document
{
    /// <summary>
    /// Заполнение шаблона данными отчета. Шаблон - набор ячеек: таблица на лист с колонками row,
    /// col (с нуля) и value (текст ячейки с тегами, см. TemplateTag). Строка шаблона с тегом поля
    /// записи повторяется для каждой записи своей таблицы; остальные строки выводятся один раз.
    /// Записи таблицы data упорядочиваются по группировке, если она есть в данных (таблица с
    /// колонками FIELD и checked: отмеченные поля в порядке строк).
    /// </summary>
    public static class ReportBuilder
    {
        #region Построение
        /// <summary>
        /// Листы отчета по листам шаблона
        /// </summary>
        /// <param name="template">Шаблон (ячейки)</param>
        /// <param name="data">Данные отчета (таблицы data, data1, ...)</param>
        /// <param name="parameters">Параметры отчета: имя и значение (таблица c_nastr)</param>
        public static List<ReportSheet> Build(DataSet template, DataSet data, DataTable parameters)
        {
            // An absent or empty template is rejected before any sheet is built. A later table
            // without the three columns also throws, so the caller never receives a partial list.
            if (template == null || template.Tables.Count == 0)
                throw new FormatException("Шаблон отчета пуст");

            List<ReportSheet> sheets = new List<ReportSheet>();
            foreach (DataTable cells in template.Tables)
            {
                if (cells.Columns["row"] == null || cells.Columns["col"] == null || cells.Columns["value"] == null)
                    throw new FormatException(string.Format("Лист шаблона {0} не содержит ячеек (колонки row, col, value)", cells.TableName));
                sheets.Add(BuildSheet(cells, data, parameters));
            }
            return sheets;
        }

        private static ReportSheet BuildSheet(DataTable cells, DataSet data, DataTable parameters)
        {
            ReportSheet sheet = new ReportSheet(cells.TableName);
            // Sorted dictionaries keep rows and cells in ascending order, and both the row walk
            // below and the left-to-right tag substitution depend on that order. If the same (row,
            // col) pair appears twice, the value read last is kept.
            SortedDictionary<int, SortedDictionary<int, string>> rows = new SortedDictionary<int, SortedDictionary<int, string>>();
            foreach (DataRow dr in cells.Rows)
            {
                int row = Convert.ToInt32(dr["row"]);
                int col = Convert.ToInt32(dr["col"]);
                SortedDictionary<int, string> rowCells;
                if (!rows.TryGetValue(row, out rowCells))
                {
                    rowCells = new SortedDictionary<int, string>();
                    rows.Add(row, rowCells);
                }
                rowCells[col] = Convert.ToString(dr["value"]);
            }

            // The keys are sorted, so the loop leaves the highest row number in lastRow. An empty
            // template table leaves -1, and the sheet gets no rows.
            int lastRow = -1;
            foreach (int row in rows.Keys)
                lastRow = row;
            // Rows are walked from 0 to the highest number, so a template row without cells
            // becomes an empty output row and vertical gaps are kept. Cells with negative row
            // numbers are never reached.
            for (int row = 0; row <= lastRow; row++)
            {
                SortedDictionary<int, string> rowCells;
                if (!rows.TryGetValue(row, out rowCells))
                {
                    sheet.Rows.Add(new object[0]);
                    continue;
                }

                int width = 0;
                string band = null;
                Dictionary<int, List<TemplateTag>> tags = new Dictionary<int, List<TemplateTag>>();
                foreach (KeyValuePair<int, string> cell in rowCells)
                {
                    // Cells come in ascending column order, so width ends as the highest column
                    // plus one. For example, cells at columns 0 and 3 give a row array of 4 slots.
                    width = cell.Key + 1;
                    tags[cell.Key] = TemplateTag.Parse(cell.Value);
                    // The band is the table of the first record-field tag in column order. Tags of
                    // other tables in the same row do not repeat the row; TryGetValue resolves
                    // them from the first row of their table.
                    foreach (TemplateTag tag in tags[cell.Key])
                        if (band == null && tag.IsRecordField)
                            band = tag.Table;
                }

                if (band == null)
                {
                    sheet.Rows.Add(FillRow(rowCells, tags, width, null, data, parameters));
                    continue;
                }

                DataTable table = FindTable(data, band);
                if (table == null)
                {
                    // A banded row whose table is absent is dropped entirely, unlike a row without
                    // cells, so the sheet ends up shorter than the template.
                    Logger.Debug(string.Format("Нет таблицы данных {0} для строки {1} шаблона", band, row + 1));
                    continue;
                }
                // Each record gives one output row, so a band over an empty table produces no rows
                // at all.
                foreach (DataRow record in OrderedRecords(table, data))
                    sheet.Rows.Add(FillRow(rowCells, tags, width, record, data, parameters));
            }
            return sheet;
        }

        /// <summary>
        /// Строка отчета: теги ячеек заменены значениями. Ячейка из одного тега получает значение
        /// как есть (число, дата), иначе - текст. Неизвестный тег остается текстом.
        /// </summary>
        private static object[] FillRow(SortedDictionary<int, string> rowCells, Dictionary<int, List<TemplateTag>> tags,
                                        int width, DataRow record, DataSet data, DataTable parameters)
        {
            // Positions with no template cell stay null, and a writer leaves them blank.
            object[] values = new object[width];
            foreach (KeyValuePair<int, string> cell in rowCells)
            {
                string text = cell.Value;
                List<TemplateTag> cellTags = tags[cell.Key];
                // A cell that holds just one tag (surrounding whitespace ignored) keeps the raw
                // value type, so a writer can emit a number or date cell. If the value cannot be
                // found, the original text is kept, whitespace included.
                if (cellTags.Count == 1 && text.Trim() == cellTags[0].Text)
                {
                    object value;
                    values[cell.Key] = TryGetValue(cellTags[0], record, data, parameters, out value) ? value : text;
                    continue;
                }

                // Mixed cells are rebuilt in order: literal text between tags is copied, and each
                // tag becomes its formatted value or stays as written. Example: for 20-character
                // text with one tag at Index 7 whose Text is 5 long, characters 0–6, the value and
                // characters 12–19 are appended. This assumes tags arrive in ascending,
                // non-overlapping Index order.
                StringBuilder sb = new StringBuilder();
                int pos = 0;
                foreach (TemplateTag tag in cellTags)
                {
                    sb.Append(text, pos, tag.Index - pos);
                    object value;
                    sb.Append(TryGetValue(tag, record, data, parameters, out value) ? ReportSheet.FormatValue(value) : tag.Text);
                    pos = tag.Index + tag.Text.Length;
                }
                sb.Append(text, pos, text.Length - pos);
                // An empty result is stored as null so the cell comes out blank.
                values[cell.Key] = sb.Length == 0 ? null : sb.ToString();
            }
            return values;
        }
        #endregion

        #region Значения тегов
        /// <summary>
        /// Returns false only when the tag cannot be resolved (missing parameter, table or column),
        /// so the caller keeps the tag text. A resolved tag returns true even when its value is
        /// null.
        /// </summary>
        private static bool TryGetValue(TemplateTag tag, DataRow record, DataSet data, DataTable parameters, out object value)
        {
            value = null;
            if (tag.Table == null)
                return TryGetParameter(tag.Field, parameters, out value);

            // The record's own table is reused when its name matches ignoring case; this keeps the
            // current record usable even when the record's table is not one FindTable would
            // return.
            DataTable table = record != null && string.Equals(record.Table.TableName, tag.Table, StringComparison.OrdinalIgnoreCase)
                                  ? record.Table
                                  : FindTable(data, tag.Table);
            if (table == null || table.Columns[tag.Field] == null)
                return false;
            DataColumn column = table.Columns[tag.Field];

            // sum adds every non-null value of the column over all rows as a decimal, so the total
            // is the same on every band row. A value that Convert.ToDecimal cannot convert raises
            // an exception out of Build.
            if (tag.Function == "sum")
            {
                decimal sum = 0;
                foreach (DataRow dr in table.Rows)
                    if (dr[column] != DBNull.Value)
                        sum += Convert.ToDecimal(dr[column]);
                value = sum;
                return true;
            }

            // The current record is used only for a tag without a function whose table is the
            // record's own table. Any other function name, a tag of another table, or a row
            // printed once takes the first row; an empty table or a DBNull cell yields null with
            // true.
            DataRow source = tag.Function == null && record != null && record.Table == table
                                 ? record
                                 : (table.Rows.Count > 0 ? table.Rows[0] : null);
            if (source != null && source[column] != DBNull.Value)
                value = source[column];
            return true;
        }

        /// <summary>
        /// Параметр отчета: строка таблицы параметров с этим именем (без учета регистра), последняя
        /// из одноименных
        /// </summary>
        private static bool TryGetParameter(string name, DataTable parameters, out object value)
        {
            // Every matching row overwrites value, so the last of several rows with the same name
            // wins. Names in the first column are trimmed before comparison, but the sought name
            // is not. A DBNull value still counts as found and becomes null.
            value = null;
            bool found = false;
            if (parameters == null || parameters.Columns.Count < 2)
                return false;
            foreach (DataRow dr in parameters.Rows)
            {
                if (string.Equals(Convert.ToString(dr[0]).Trim(), name, StringComparison.OrdinalIgnoreCase))
                {
                    value = dr[1] == DBNull.Value ? null : dr[1];
                    found = true;
                }
            }
            return found;
        }

        /// <summary>
        /// Returns the first table whose name matches ignoring case; a null data set yields null.
        /// </summary>
        private static DataTable FindTable(DataSet data, string name)
        {
            if (data == null)
                return null;
            foreach (DataTable table in data.Tables)
                if (string.Equals(table.TableName, name, StringComparison.OrdinalIgnoreCase))
                    return table;
            return null;
        }
        #endregion

        #region Группировка
        /// <summary>
        /// Записи таблицы; записи data - в порядке группировки, если она есть
        /// </summary>
        private static IEnumerable<DataRow> OrderedRecords(DataTable table, DataSet data)
        {
            // Only a table named data is reordered, and never when it is itself the grouping
            // table. Every other table keeps its own row order through Select().
            DataTable grouping = FindGrouping(data);
            if (grouping == null || grouping == table || !string.Equals(table.TableName, "data", StringComparison.OrdinalIgnoreCase))
                return table.Select();

            // Rules are read in ascending orders when that column exists; otherwise they are read
            // in the grouping table's row order.
            DataView rules = new DataView(grouping);
            if (grouping.Columns["orders"] != null)
                rules.Sort = "orders";
            List<string> sort = new List<string>();
            foreach (DataRowView rule in rules)
            {
                string field = Convert.ToString(rule["FIELD"]).Trim();
                // A rule counts only when it is checked, its field name is not blank and the field
                // exists in the table. The table's own column name is put in brackets so names
                // with spaces sort correctly. Example: checked rules for dept then name give
                // "[dept], [name]".
                if (IsChecked(rule["checked"]) && field.Length > 0 && table.Columns[field] != null)
                    sort.Add("[" + table.Columns[field].ColumnName + "]");
            }
            if (sort.Count == 0)
                return table.Select();
            // An empty filter keeps all rows; each field sorts ascending, in rule order.
            return table.Select("", string.Join(", ", sort.ToArray()));
        }

        /// <summary>
        /// The first table in the data set that has both FIELD and checked columns is taken as the
        /// grouping table, wherever it sits.
        /// </summary>
        private static DataTable FindGrouping(DataSet data)
        {
            if (data == null)
                return null;
            foreach (DataTable table in data.Tables)
                if (table.Columns["FIELD"] != null && table.Columns["checked"] != null)
                    return table;
            return null;
        }

        /// <summary>
        /// Only a bool true, or the text "1" or "true" (any case, trimmed), counts as checked;
        /// null, DBNull and any other text do not.
        /// </summary>
        private static bool IsChecked(object value)
        {
            if (value == null || value == DBNull.Value)
                return false;
            if (value is bool)
                return (bool)value;
            string s = Convert.ToString(value).Trim();
            return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
        }
        #endregion
    }
}
