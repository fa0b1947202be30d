// Stand-in for Infragistics.Excel.BIFF8Writer (Infragistics WinForms): writes a Workbook to a file in
// the Excel 97-2003 binary format (BIFF8, .xls), through NPOI's HSSF writer. Text, numbers, dates
// (shown as dd.mm.yyyy, with the time where there is one) and logical values keep their types; bold
// rows and cells, and column widths, are written too.
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Infragistics.Excel
{
    /// <summary>
    /// Запись книги в файл формата Excel 97-2003 (.xls)
    /// </summary>
    public class BIFF8Writer
    {
        private BIFF8Writer()
        {
        }

        /// <summary>
        /// Записать книгу в файл
        /// </summary>
        public static void WriteWorkbookToFile(Workbook workbook, string fileName)
        {
            if (workbook == null)
                throw new ArgumentNullException("workbook");
            // This stub writes only cell values, boldness, a fixed dd.mm.yyyy date format and
            // column widths, while the Infragistics writer also writes the other formatting its
            // workbook model holds, such as fonts, colours, borders and number formats.
            HSSFWorkbook book = new HSSFWorkbook();
            Styles styles = new Styles(book);
            foreach (Worksheet worksheet in workbook.Worksheets.Items)
            {
                ISheet sheet = book.CreateSheet(worksheet.Name);
                foreach (KeyValuePair<int, WorksheetColumn> column in worksheet.Columns.Items)
                    if (column.Value.Width > 0)
                        sheet.SetColumnWidth(column.Key, Math.Min(column.Value.Width, 255 * 256));
                foreach (KeyValuePair<int, WorksheetRow> rowPair in worksheet.Rows.Items)
                {
                    IRow row = sheet.CreateRow(rowPair.Key);
                    bool rowBold = rowPair.Value.CellFormat.Font.Bold == ExcelDefaultableBoolean.True;
                    foreach (KeyValuePair<int, WorksheetCell> cellPair in rowPair.Value.Cells.Items)
                    {
                        WorksheetCell source = cellPair.Value;
                        bool bold = source.CellFormat.Bold == ExcelDefaultableBoolean.Default ? rowBold : source.CellFormat.Bold == ExcelDefaultableBoolean.True;
                        ICell cell = row.CreateCell(cellPair.Key);
                        WriteValue(cell, source.Value, bold, styles);
                    }
                }
            }
            if (workbook.Worksheets.Items.Count == 0)
                book.CreateSheet("Sheet1");
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                book.Write(stream);
        }

        private static void WriteValue(ICell cell, object value, bool bold, Styles styles)
        {
            bool date = false;
            if (value == null || value is DBNull)
            {
                cell.SetCellType(CellType.Blank);
            }
            else if (value is bool)
            {
                cell.SetCellValue((bool)value);
            }
            else if (value is DateTime)
            {
                cell.SetCellValue((DateTime)value);
                date = true;
            }
            else if (value is byte || value is sbyte || value is short || value is ushort || value is int || value is uint ||
                     value is long || value is ulong || value is float || value is double || value is decimal)
            {
                cell.SetCellValue(Convert.ToDouble(value));
            }
            else
            {
                cell.SetCellValue(Convert.ToString(value));
            }
            ICellStyle style = styles.Get(bold, date ? (((DateTime)value).TimeOfDay == TimeSpan.Zero ? 1 : 2) : 0);
            if (style != null)
                cell.CellStyle = style;
        }

        /// <summary>
        /// The few cell styles the writer uses, made once for a book.
        /// </summary>
        private class Styles
        {
            private readonly HSSFWorkbook m_book;
            private readonly Dictionary<int, ICellStyle> m_styles = new Dictionary<int, ICellStyle>();
            private IFont m_bold;

            public Styles(HSSFWorkbook book)
            {
                m_book = book;
            }

            /// <param name="bold">Bold font</param>
            /// <param name="dateKind">0 - no date, 1 - a date, 2 - a date with time</param>
            public ICellStyle Get(bool bold, int dateKind)
            {
                if (!bold && dateKind == 0)
                    return null;
                int key = (bold ? 4 : 0) + dateKind;
                ICellStyle style;
                if (m_styles.TryGetValue(key, out style))
                    return style;
                style = m_book.CreateCellStyle();
                if (bold)
                {
                    if (m_bold == null)
                    {
                        m_bold = m_book.CreateFont();
                        m_bold.Boldweight = (short)FontBoldWeight.Bold;
                    }
                    style.SetFont(m_bold);
                }
                if (dateKind > 0)
                    style.DataFormat = m_book.CreateDataFormat().GetFormat(dateKind == 1 ? "dd.mm.yyyy" : "dd.mm.yyyy hh:mm");
                m_styles.Add(key, style);
                return style;
            }
        }
    }
}
