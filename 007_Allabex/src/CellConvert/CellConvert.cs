/*
 * Reads an .xls workbook through NPOI and turns every sheet into a DataTable of non-empty cells,
 * one row per cell with its zero-based row, its zero-based column and its text. ConvertToDataSet
 * opens the file and walks sheets, rows and cells in order, asking CellText for each cell's text.
 * Any failure is added to the shared error list instead of being thrown. That list is cleared at
 * the start of each call, so Errors and ErrorsCount describe only the most recent conversion.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Allabex.CellConvert
{
    /// <summary>
    /// Перевод шаблона отчета - книги Excel (.xls) - в набор ячеек для генератора отчетов: таблица на
    /// лист (имя листа) с колонками row, col (с нуля) и value (текст ячейки); пустые ячейки не
    /// попадают. При ошибке ConvertToDataSet возвращает null, а ошибки копятся в Errors.
    /// </summary>
    public class CellConvert
    {
        #region Поля
        /// <summary>
        /// Used only to write date-formatted cells as day.month.year text.
        /// </summary>
        private static readonly CultureInfo ru = CultureInfo.GetCultureInfo("ru-RU");

        /// <summary>
        /// Filled by ConvertToDataSet; a non-empty list after a call means that call returned null.
        /// </summary>
        private readonly List<string> m_errors = new List<string>();
        #endregion

        #region Свойства
        /// <summary>
        /// Ошибки перевода через "; "
        /// </summary>
        public string Errors
        {
            get { return string.Join("; ", m_errors.ToArray()); }
        }

        /// <summary>
        /// Число ошибок перевода
        /// </summary>
        public int ErrorsCount
        {
            get { return m_errors.Count; }
        }
        #endregion

        #region Перевод
        /// <summary>
        /// Ячейки книги Excel
        /// </summary>
        /// <param name="file">Файл шаблона</param>
        public DataSet ConvertToDataSet(string file)
        {
            // Errors from an earlier call are dropped here, so one instance can be reused for
            // several templates.
            m_errors.Clear();
            if (!File.Exists(file))
            {
                m_errors.Add(string.Format("Файл шаблона {0} не найден", file));
                return null;
            }

            HSSFWorkbook book;
            try
            {
                // The stream is needed only while the HSSFWorkbook constructor reads it, so it is
                // closed as soon as the workbook object exists.
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    book = new HSSFWorkbook(fs);
                }
            }
            catch (Exception ex)
            {
                m_errors.Add(string.Format("Файл {0} не является книгой Excel: {1}", file, ex.Message));
                return null;
            }

            DataSet result = new DataSet("template");
            for (int s = 0; s < book.NumberOfSheets; s++)
            {
                ISheet sheet = book.GetSheetAt(s);
                DataTable cells = result.Tables.Add(sheet.SheetName);
                cells.Columns.Add("row", typeof(int));
                cells.Columns.Add("col", typeof(int));
                cells.Columns.Add("value", typeof(string));
                // The range FirstRowNum..LastRowNum can include rows that were never created;
                // GetRow gives null for them and they are skipped.
                for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
                {
                    IRow row = sheet.GetRow(r);
                    if (row == null)
                        continue;
                    // Only cells that exist in the row are visited. A cell that fails is logged
                    // with one-based numbers and the scan goes on: r = 0 and ColumnIndex = 2 are
                    // reported as row 1, column 3.
                    foreach (ICell cell in row.Cells)
                    {
                        string value;
                        try
                        {
                            value = CellText(cell, cell.CellType);
                        }
                        catch (Exception ex)
                        {
                            m_errors.Add(string.Format("Лист {0}, строка {1}, колонка {2}: {3}", sheet.SheetName, r + 1, cell.ColumnIndex + 1, ex.Message));
                            continue;
                        }
                        // Cells for which CellText gives null (blank or error cells) or empty text
                        // add no row.
                        if (!string.IsNullOrEmpty(value))
                            cells.Rows.Add(r, cell.ColumnIndex, value);
                    }
                }
            }

            // Every sheet is scanned before this check, so the caller gets all messages at once,
            // but any logged cell error makes the whole result null.
            if (m_errors.Count > 0)
                return null;
            return result;
        }

        /// <summary>
        /// Текст ячейки: у формулы - ее вычисленное значение, у даты - дд.мм.гггг
        /// </summary>
        private static string CellText(ICell cell, CellType type)
        {
            // A formula cell recurses with its cached result type, so the text is the value last
            // stored for the formula, not the formula itself. Blank and error types fall to
            // default and give null.
            switch (type)
            {
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Numeric:
                    // Dates are stored as numbers, so the cell's number format decides between
                    // day.month.year text and a plain number written with a dot, such as 2.5
                    // rather than 2,5.
                    if (DateUtil.IsCellDateFormatted(cell))
                        return cell.DateCellValue.ToString("dd.MM.yyyy", ru);
                    return cell.NumericCellValue.ToString(CultureInfo.InvariantCulture);
                case CellType.Boolean:
                    // Logical cells become the same two words that CalcFormula reads as logical
                    // constants.
                    return cell.BooleanCellValue ? "ИСТИНА" : "ЛОЖЬ";
                case CellType.Formula:
                    return CellText(cell, cell.CachedFormulaResultType);
                default:
                    return null;
            }
        }
        #endregion
    }
}
