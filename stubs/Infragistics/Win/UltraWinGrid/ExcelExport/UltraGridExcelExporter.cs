// Stand-in for Infragistics.Win.UltraWinGrid.ExcelExport.UltraGridExcelExporter (Infragistics
// WinForms): copies what a grid shows into an Excel worksheet. The header row holds the captions of
// the visible columns (bold), then come the rows as the grid shows them (sorted, moved, without rows
// the filter row hides, each group's line above its rows), each child row below its parent one column
// further right. Cells keep the values' types (numbers, dates, True/False); a cell with a value list
// gets the item's text. Export(grid, fileName) writes a new workbook to an .xls file.
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using Infragistics.Excel;

namespace Infragistics.Win.UltraWinGrid.ExcelExport
{
    /// <summary>
    /// Вывод грида в книгу Excel
    /// </summary>
    public class UltraGridExcelExporter : Component
    {
        public UltraGridExcelExporter()
        {
        }

        public UltraGridExcelExporter(IContainer container)
            : this()
        {
            if (container != null)
                container.Add(this);
        }

        /// <summary>
        /// Вывести грид в новую книгу и записать ее в файл .xls
        /// </summary>
        public Workbook Export(UltraGrid grid, string fileName)
        {
            Workbook workbook = new Workbook();
            Worksheet worksheet = workbook.Worksheets.Add("Sheet1");
            Export(grid, worksheet, 0, 0);
            BIFF8Writer.WriteWorkbookToFile(workbook, fileName);
            return workbook;
        }

        /// <summary>
        /// Вывести грид на лист, начиная со строки и колонки листа
        /// </summary>
        public Workbook Export(UltraGrid grid, Worksheet worksheet, int startRow, int startColumn)
        {
            if (grid == null)
                throw new ArgumentNullException("grid");
            if (worksheet == null)
                throw new ArgumentNullException("worksheet");
            grid.UpdateData();
            int row = startRow;
            UltraGridBand band = grid.DisplayLayout.Bands[0];
            WriteHeader(worksheet, band, row++, startColumn);
            WriteRows(worksheet, grid.Rows, ref row, startColumn);
            return worksheet.Workbook;
        }

        private static void WriteHeader(Worksheet worksheet, UltraGridBand band, int row, int column)
        {
            WorksheetRow sheetRow = worksheet.Rows[row];
            sheetRow.CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
            foreach (UltraGridColumn gridColumn in GridView.VisibleColumns(band))
            {
                sheetRow.Cells[column].Value = gridColumn.Header.Caption;
                WorksheetColumn sheetColumn = worksheet.Columns[column];
                // Excel measures widths in 1/256 of a character, about 7 pixels.
                sheetColumn.Width = Math.Max(sheetColumn.Width, gridColumn.Width * 256 / 7);
                column++;
            }
        }

        private static void WriteRows(Worksheet worksheet, RowsCollection rows, ref int row, int column)
        {
            foreach (UltraGridRow gridRow in rows)
            {
                UltraGridGroupByRow group = gridRow as UltraGridGroupByRow;
                if (group != null)
                {
                    worksheet.Rows[row].Cells[column].Value = group.Description;
                    worksheet.Rows[row++].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
                    WriteRows(worksheet, group.Rows, ref row, column);
                    continue;
                }
                if (gridRow.IsFilteredOut)
                    continue;
                WorksheetRow sheetRow = worksheet.Rows[row++];
                int cell = column;
                foreach (UltraGridColumn gridColumn in GridView.VisibleColumns(gridRow.Band))
                    sheetRow.Cells[cell++].Value = CellValue(gridRow.Cells[gridColumn]);
                if (gridRow.Band.ChildBands.Count > 0)
                {
                    foreach (UltraGridChildBand child in gridRow.ChildBands.Items)
                    {
                        if (child.Rows.Count == 0)
                            continue;
                        WriteHeader(worksheet, child.Rows.Band, row++, column + 1);
                        WriteRows(worksheet, child.Rows, ref row, column + 1);
                    }
                }
            }
        }

        private static object CellValue(UltraGridCell cell)
        {
            object value = cell.Value;
            if (value == null || value is DBNull || value is Image || cell.Style == ColumnStyle.Image)
                return null;
            if (cell.ValueList != null)
                return cell.Text;
            if (cell.IsCheckBox)
                return UltraGridCell.ToBool(value);
            return value;
        }
    }
}
