// Stand-in for Infragistics.Win.UltraWinGrid.UltraGridCell and CellsCollection (Infragistics
// WinForms): the cells of a grid row. A bound cell reads and writes the property of the row's list
// item, so a value set in code goes straight into the DataTable row (null becomes DBNull there); an
// unbound cell keeps its value in the row. Text is the value as the grid shows it: the matching value
// list item's text, "True"/"False" for a check box, the column's Format applied, and while the user
// edits the cell, the text in the editor, which is not yet the value.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Ячейка строки грида
    /// </summary>
    public class UltraGridCell
    {
        private ColumnStyle m_style;
        private Appearance m_appearance;
        private ValueList m_valueList;

        internal UltraGridCell(UltraGridRow row, UltraGridColumn column)
        {
            Row = row;
            Column = column;
        }

        public UltraGridRow Row { get; private set; }

        public UltraGridColumn Column { get; private set; }

        /// <summary>
        /// Значение ячейки; запись в связанную ячейку записывает значение в источник данных
        /// </summary>
        public object Value
        {
            get { return Row.GetCellValue(Column); }
            set { Row.SetCellValue(Column, value); }
        }

        /// <summary>
        /// Текст ячейки, как он показан; во время редактирования - текст редактора
        /// </summary>
        public string Text
        {
            get
            {
                string editText;
                UltraGridBase grid = Row.Band == null ? null : Row.Band.Grid;
                if (grid != null && grid.TryGetEditText(this, out editText))
                    return editText;
                return FormatValue(Value);
            }
        }

        /// <summary>
        /// Вид редактора этой ячейки; по умолчанию - вид колонки
        /// </summary>
        public ColumnStyle Style
        {
            get { return m_style == ColumnStyle.Default ? Column.Style : m_style; }
            set
            {
                m_style = value;
                Changed();
            }
        }

        /// <summary>
        /// Оформление ячейки
        /// </summary>
        public Appearance Appearance
        {
            get
            {
                if (m_appearance == null)
                {
                    m_appearance = new Appearance();
                    m_appearance.Changed += delegate { Changed(); };
                }
                return m_appearance;
            }
        }

        /// <summary>
        /// Список значений, из которого выбирается значение ячейки
        /// </summary>
        public ValueList ValueList
        {
            get { return m_valueList ?? Column.ValueList; }
            set
            {
                m_valueList = value;
                Changed();
            }
        }

        #region Для грида

        internal bool HasAppearance
        {
            get { return m_appearance != null; }
        }

        internal bool IsCheckBox
        {
            get { return m_style == ColumnStyle.Default ? Column.IsCheckBox : m_style == ColumnStyle.CheckBox; }
        }

        /// <summary>
        /// Whether the user may change the cell.
        /// </summary>
        internal bool IsEditable
        {
            get
            {
                if (Row is UltraGridFilterRow)
                    return true;
                if (Row is UltraGridGroupByRow || Column.CellActivation != Activation.AllowEdit || Style == ColumnStyle.Image)
                    return false;
                if (Column.Descriptor != null && Column.Descriptor.IsReadOnly)
                    return false;
                return Row.Band.Resolve(o => o.AllowUpdate) != DefaultableBoolean.False;
            }
        }

        /// <summary>
        /// The value as the grid shows it.
        /// </summary>
        internal string FormatValue(object value)
        {
            if (value == null || value is DBNull)
                return "";
            ValueList list = ValueList;
            if (list != null)
            {
                for (int i = 0; i < list.ValueListItems.Count; i++)
                {
                    ValueListItem item = list.ValueListItems[i];
                    if (Equals(item.DataValue, value) || string.Equals(Convert.ToString(item.DataValue), Convert.ToString(value)))
                        return item.DisplayText;
                }
            }
            if (IsCheckBox)
                return ToBool(value) ? "True" : "False";
            if (value is Image)
                return "";
            IFormattable formattable = value as IFormattable;
            if (formattable != null && !string.IsNullOrEmpty(Column.Format))
                return formattable.ToString(Column.Format, Column.FormatInfo);
            return Convert.ToString(value, Column.FormatInfo);
        }

        /// <summary>
        /// The checked state a check box shows for a value of any type.
        /// </summary>
        internal static bool ToBool(object value)
        {
            if (value == null || value is DBNull)
                return false;
            if (value is bool)
                return (bool)value;
            string text = value.ToString().Trim();
            bool result;
            if (bool.TryParse(text, out result))
                return result;
            decimal number;
            return decimal.TryParse(text, out number) && number != 0;
        }

        private void Changed()
        {
            Row.Changed();
        }

        #endregion
    }

    /// <summary>
    /// Ячейки строки грида
    /// </summary>
    public class CellsCollection
    {
        private readonly UltraGridRow m_row;
        private readonly Dictionary<UltraGridColumn, UltraGridCell> m_cells = new Dictionary<UltraGridColumn, UltraGridCell>();

        internal CellsCollection(UltraGridRow row)
        {
            m_row = row;
        }

        /// <summary>
        /// Ячейка колонки с ключом (без учета регистра)
        /// </summary>
        public UltraGridCell this[string key]
        {
            get { return this[m_row.Band.Columns[key]]; }
        }

        public UltraGridCell this[int index]
        {
            get { return this[m_row.Band.Columns[index]]; }
        }

        public UltraGridCell this[UltraGridColumn column]
        {
            get
            {
                if (column == null)
                    throw new ArgumentNullException("column");
                UltraGridCell cell;
                if (!m_cells.TryGetValue(column, out cell))
                {
                    cell = new UltraGridCell(m_row, column);
                    m_cells.Add(column, cell);
                }
                return cell;
            }
        }

        /// <summary>
        /// Номер ячейки колонки с ключом, или -1
        /// </summary>
        public int IndexOf(string key)
        {
            return m_row.Band.Columns.IndexOf(key);
        }

        internal bool TryGet(UltraGridColumn column, out UltraGridCell cell)
        {
            return m_cells.TryGetValue(column, out cell);
        }
    }
}
