/*
 * Shared grid settings built around the "checked" column: formatting of document-list columns,
 * checking all rows or inverting the checks, a checked test that accepts 1 or true in any case,
 * and Russian texts for two grid interface strings. Every helper returns quietly on a null grid,
 * and the row helpers skip rows that have no checked column.
 */
using System;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.Interfaces;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;

namespace VALSANO.Web.SmartBudget.Service
{
    /// <summary>
    /// Общие настройки гридов: колонки списка документов, отметка строк
    /// </summary>
    public static class GridUtilities
    {
        /// <summary>
        /// Колонка отметки строк
        /// </summary>
        public const string CHECKED_COLUMN = "checked";

        /// <summary>
        /// Настройка колонок списка документов: колонка отметки - флажок (единственная
        /// изменяемая), даты и суммы - в своем формате
        /// </summary>
        public static void SetColumnSettings(IDocumentSchema schema, UltraGrid grid)
        {
            // Only the first band is configured; a grid with no bands is left unchanged.
            if (grid == null || grid.DisplayLayout.Bands.Count == 0)
                return;
            grid.DisplayLayout.Override.AllowAddNew = AllowAddNew.No;
            grid.DisplayLayout.Override.AllowDelete = DefaultableBoolean.False;
            foreach (UltraGridColumn column in grid.DisplayLayout.Bands[0].Columns)
            {
                // The key is matched ignoring case, and this column alone stays editable, as a
                // 22-pixel checkbox with no caption.
                if (column.Key.Equals(CHECKED_COLUMN, StringComparison.InvariantCultureIgnoreCase))
                {
                    column.Hidden = false;
                    column.Style = ColumnStyle.CheckBox;
                    column.CellActivation = Activation.AllowEdit;
                    column.Header.Caption = "";
                    column.Width = 22;
                    continue;
                }
                column.CellActivation = Activation.ActivateOnly;
                // Widths only grow: a 60-pixel column becomes 90, while a 120-pixel one stays 120.
                column.Width = Math.Max(column.Width, 90);
                // Dates get dd.MM.yyyy, and decimal or double amounts get a right-aligned
                // two-decimal format with group separators; other types keep their defaults.
                if (column.DataType == typeof(DateTime))
                    column.Format = "dd.MM.yyyy";
                else if (column.DataType == typeof(decimal) || column.DataType == typeof(double))
                {
                    column.Format = "#,##0.00";
                    column.CellAppearance.TextHAlign = HAlign.Right;
                }
            }
        }

        /// <summary>
        /// Отмечает (снимает отметку) все строки грида
        /// </summary>
        public static void SetAllChecks(UltraGridBase grid, bool state)
        {
            if (grid == null)
                return;
            foreach (UltraGridRow row in grid.Rows)
            {
                // Rows without the checked column are skipped rather than throwing.
                if (row.Cells.IndexOf(CHECKED_COLUMN) >= 0)
                    row.Cells[CHECKED_COLUMN].Value = state;
            }
        }

        /// <summary>
        /// Инвертирует отметку строк грида
        /// </summary>
        public static void InverseSelection(UltraGrid grid)
        {
            if (grid == null)
                return;
            foreach (UltraGridRow row in grid.Rows)
            {
                if (row.Cells.IndexOf(CHECKED_COLUMN) >= 0)
                    row.Cells[CHECKED_COLUMN].Value = !IsChecked(row);
            }
        }

        /// <summary>
        /// Русские строки гридов (подсказка области группировки, кнопки сортировки)
        /// </summary>
        public static void LocalizeUltraGridStrings()
        {
            // The strings are set through the library's shared resource customizer, not on any
            // particular grid.
            Infragistics.Shared.ResourceCustomizer customizer = Resources.Customizer;
            customizer.SetCustomizedString("GroupByBoxDefaultPrompt", "Перетащите сюда заголовок колонки для группировки по ней");
            customizer.SetCustomizedString("GroupByButtonToolTip", "Изменить порядок сортировки");
        }

        /// <summary>
        /// Отмечена ли строка (значение отметки: 1 или true)
        /// </summary>
        public static bool IsChecked(UltraGridRow row)
        {
            if (row == null || row.Cells.IndexOf(CHECKED_COLUMN) < 0)
                return false;
            string value = row.Cells[CHECKED_COLUMN].Value == null ? "" : row.Cells[CHECKED_COLUMN].Value.ToString().Trim();
            // A boolean true prints as True and passes the case-insensitive test; 1 with
            // surrounding spaces and TRUE also count, while null, 0 and yes do not.
            return value == "1" || value.Equals("true", StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
