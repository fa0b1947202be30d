// Stand-in for Infragistics.Win.UltraWinGrid.UltraGridRow, UltraGridGroupByRow, UltraGridFilterRow,
// ChildBandsCollection and UltraGridChildBand (Infragistics WinForms): a row of the grid. A data row
// stands for one item of the bound list: ListIndex is its place in the list, Index its place as the
// grid shows it (sorting and Rows.Move change Index, not ListIndex). ListObject is the list item
// itself (a DataRowView, or an UltraDataRow when bound to an UltraDataSource). A row of band 0 whose
// item has related rows has them in ChildBands[i].Rows, and those rows have it as ParentRow.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Строка грида
    /// </summary>
    public class UltraGridRow
    {
        private Appearance m_appearance;
        private ChildBandsCollection m_childBands;
        private readonly Dictionary<UltraGridColumn, object> m_unboundValues = new Dictionary<UltraGridColumn, object>();

        internal UltraGridRow(UltraGridBand band, RowsCollection parentCollection, int listIndex)
        {
            Band = band;
            ParentCollection = parentCollection;
            ListIndex = listIndex;
            Cells = new CellsCollection(this);
        }

        /// <summary>
        /// Ячейки строки
        /// </summary>
        public CellsCollection Cells { get; private set; }

        /// <summary>
        /// Уровень строки
        /// </summary>
        public UltraGridBand Band { get; private set; }

        /// <summary>
        /// Место строки среди строк, как они показаны
        /// </summary>
        public int Index { get; internal set; }

        /// <summary>
        /// Место элемента строки в источнике данных (-1 - нет)
        /// </summary>
        public int ListIndex { get; internal set; }

        /// <summary>
        /// Элемент источника данных строки
        /// </summary>
        public object ListObject
        {
            get
            {
                IList list = ParentCollection == null ? null : ParentCollection.List;
                if (list == null || ListIndex < 0 || ListIndex >= list.Count)
                    return null;
                return list[ListIndex];
            }
        }

        /// <summary>
        /// Родительская строка (для строк подчиненного уровня)
        /// </summary>
        public UltraGridRow ParentRow
        {
            get { return ParentCollection == null ? null : ParentCollection.ParentRow; }
        }

        /// <summary>
        /// Подчиненные строки по уровням
        /// </summary>
        public ChildBandsCollection ChildBands
        {
            get
            {
                if (m_childBands == null)
                    m_childBands = new ChildBandsCollection(this);
                return m_childBands;
            }
        }

        /// <summary>
        /// Есть ли у строки подчиненные строки
        /// </summary>
        public bool HasChild()
        {
            foreach (UltraGridChildBand child in ChildBands.Items)
                if (child.Rows.Count > 0)
                    return true;
            return false;
        }

        /// <summary>
        /// Оформление строки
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

        public object Tag { get; set; }

        #region Для грида

        internal RowsCollection ParentCollection { get; set; }

        internal bool HasAppearance
        {
            get { return m_appearance != null; }
        }

        internal bool HasChildBandsLoaded
        {
            get { return m_childBands != null; }
        }

        internal UltraGridBase Grid
        {
            get { return Band.Grid; }
        }

        /// <summary>
        /// Whether the filter row hides the row.
        /// </summary>
        internal bool IsFilteredOut
        {
            get { return !(this is UltraGridGroupByRow) && !Band.PassesFilter(this); }
        }

        internal virtual object GetCellValue(UltraGridColumn column)
        {
            if (column.Descriptor == null)
            {
                object value;
                return m_unboundValues.TryGetValue(column, out value) ? value : null;
            }
            object item = ListObject;
            return item == null ? null : column.Descriptor.GetValue(item);
        }

        internal virtual void SetCellValue(UltraGridColumn column, object value)
        {
            if (column.Descriptor == null)
            {
                m_unboundValues[column] = value;
                Changed();
                return;
            }
            object item = ListObject;
            if (item == null)
                throw new InvalidOperationException("У строки нет элемента источника данных.");
            if (item is DataRowView)
            {
                // A DataRow holds DBNull, not null, and an empty text is no value for a typed column.
                Type type = column.DataType;
                if (value == null || (value is string && ((string)value).Length == 0 && type != typeof(string) && type != typeof(object)))
                    value = DBNull.Value;
            }
            column.Descriptor.SetValue(item, value);
            // A list that tells of its changes redraws the row through ListChanged.
            if (!(ParentCollection.List is System.ComponentModel.IBindingList))
                Changed();
        }

        /// <summary>
        /// Redraws the row.
        /// </summary>
        internal void Changed()
        {
            UltraGridBase grid = Grid;
            if (grid != null)
                grid.RowChanged(this);
        }

        #endregion
    }

    /// <summary>
    /// Строка группы: объединяет строки с одинаковым значением колонки группировки
    /// </summary>
    public class UltraGridGroupByRow : UltraGridRow
    {
        internal UltraGridGroupByRow(UltraGridBand band, RowsCollection parentCollection, UltraGridColumn column, object value)
            : base(band, parentCollection, -1)
        {
            Column = column;
            Value = value;
            Rows = new RowsCollection(band, null, null);
            Expanded = true;
        }

        /// <summary>
        /// Строки группы
        /// </summary>
        public RowsCollection Rows { get; private set; }

        internal UltraGridColumn Column { get; private set; }

        internal object Value { get; private set; }

        internal bool Expanded { get; set; }

        /// <summary>
        /// The group's line: the column's caption, the value and the row count.
        /// </summary>
        internal string Description
        {
            get
            {
                string value = Rows.Count > 0 ? FirstDataRow(this).Cells[Column].Text : "";
                return string.Format("{0}: {1} ({2})", Column.Header.Caption, value, CountDataRows(this));
            }
        }

        internal override object GetCellValue(UltraGridColumn column)
        {
            return column == Column ? Value : null;
        }

        internal override void SetCellValue(UltraGridColumn column, object value)
        {
        }

        private static UltraGridRow FirstDataRow(UltraGridGroupByRow group)
        {
            UltraGridRow row = group.Rows[0];
            UltraGridGroupByRow inner = row as UltraGridGroupByRow;
            return inner == null ? row : FirstDataRow(inner);
        }

        private static int CountDataRows(UltraGridGroupByRow group)
        {
            int count = 0;
            foreach (UltraGridRow row in group.Rows)
            {
                UltraGridGroupByRow inner = row as UltraGridGroupByRow;
                count += inner == null ? 1 : CountDataRows(inner);
            }
            return count;
        }
    }

    /// <summary>
    /// Строка фильтра над строками уровня: текст ее ячейки отбирает строки, содержащие этот текст
    /// </summary>
    public class UltraGridFilterRow : UltraGridRow
    {
        internal UltraGridFilterRow(UltraGridBand band)
            : base(band, null, -1)
        {
        }

        internal override object GetCellValue(UltraGridColumn column)
        {
            string text;
            return Band.FilterTexts.TryGetValue(column, out text) ? text : null;
        }

        internal override void SetCellValue(UltraGridColumn column, object value)
        {
            Band.FilterTexts[column] = value == null ? "" : value.ToString();
            if (Grid != null)
                Grid.FilterChanged(Band);
        }
    }

    /// <summary>
    /// Подчиненные строки строки, по уровням
    /// </summary>
    public class ChildBandsCollection
    {
        private readonly List<UltraGridChildBand> m_items = new List<UltraGridChildBand>();

        internal ChildBandsCollection(UltraGridRow row)
        {
            object item = row.ListObject;
            foreach (UltraGridBand band in row.Band.ChildBands)
            {
                IList list = item == null ? null : band.ParentRelation.GetValue(item) as IList;
                RowsCollection rows = new RowsCollection(band, row, list);
                m_items.Add(new UltraGridChildBand(rows));
                rows.Load();
            }
        }

        public UltraGridChildBand this[int index]
        {
            get { return m_items[index]; }
        }

        internal List<UltraGridChildBand> Items
        {
            get { return m_items; }
        }
    }

    /// <summary>
    /// Подчиненные строки одного уровня
    /// </summary>
    public class UltraGridChildBand
    {
        internal UltraGridChildBand(RowsCollection rows)
        {
            Rows = rows;
        }

        public RowsCollection Rows { get; private set; }
    }
}
