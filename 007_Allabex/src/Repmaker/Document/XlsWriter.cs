/*
 * Writes report sheets into a new .xls workbook through NPOI and saves it to fileName, replacing
 * any existing file. Sheet names are made unique ignoring case. Each row array becomes a
 * spreadsheet row in which dates and numbers are typed cells with shared formats. Column widths
 * come from ReportSheet.ColumnWidths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Allabex.Repmaker.Document
{
    /// <summary>
    /// Листы отчета в книгу Excel (.xls): числа и даты - ячейками своего типа
    /// </summary>
    public static class XlsWriter
    {
        public static void Write(List<ReportSheet> sheets, string fileName)
        {
            HSSFWorkbook book = new HSSFWorkbook();
            // The two styles are created once and shared by every matching cell rather than being
            // created per cell.
            ICellStyle fractionStyle = book.CreateCellStyle();
            fractionStyle.DataFormat = book.CreateDataFormat().GetFormat("#,##0.00");
            ICellStyle dateStyle = book.CreateCellStyle();
            dateStyle.DataFormat = book.CreateDataFormat().GetFormat("dd.mm.yyyy");

            HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (ReportSheet reportSheet in sheets)
            {
                string name = WorkbookUtil.CreateSafeSheetName(string.IsNullOrEmpty(reportSheet.Name) ? "Лист" : reportSheet.Name);
                // A name already used gets a numeric suffix starting at 2, so a second sheet named
                // "Итоги" becomes "Итоги 2" and a third becomes "Итоги 3".
                for (int n = 2; names.Contains(name); n++)
                    name = WorkbookUtil.CreateSafeSheetName(reportSheet.Name + " " + n);
                names.Add(name);
                ISheet sheet = book.CreateSheet(name);

                for (int r = 0; r < reportSheet.Rows.Count; r++)
                {
                    object[] values = reportSheet.Rows[r];
                    IRow row = sheet.CreateRow(r);
                    for (int c = 0; c < values.Length; c++)
                    {
                        object value = values[c];
                        // Null and DBNull values create no cell, so those positions stay blank.
                        if (value == null || value == DBNull.Value)
                            continue;
                        ICell cell = row.CreateCell(c);
                        if (value is DateTime)
                        {
                            cell.SetCellValue((DateTime)value);
                            cell.CellStyle = dateStyle;
                        }
                        else if (ReportSheet.IsNumber(value))
                        {
                            cell.SetCellValue(Convert.ToDouble(value));
                            // Only fractional numbers get the two-decimal format; whole numbers
                            // keep the default format.
                            if (ReportSheet.IsFraction(value))
                                cell.CellStyle = fractionStyle;
                        }
                        else
                        {
                            cell.SetCellValue(ReportSheet.FormatValue(value));
                        }
                    }
                }

                // The width in characters plus 2 is clamped to 8..255 and multiplied by 256,
                // because NPOI measures widths in 1/256 of a character. Example: 30 gives 32 * 256
                // = 8192.
                int[] widths = reportSheet.ColumnWidths();
                for (int c = 0; c < widths.Length; c++)
                    sheet.SetColumnWidth(c, Math.Min(255, Math.Max(8, widths[c] + 2)) * 256);
            }

            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                book.Write(fs);
            }
        }
    }
}
