// Stand-in for Infragistics.Win.UltraWinGrid.UltraGridBase (Infragistics WinForms): the data side of
// the grid. DataSource takes a DataTable, a DataSet (DataMember names the table; without it the first
// table that is no relation's child), a DataView, an UltraDataSource or any list. Binding builds band 0
// from the list's properties and one band for each relation below it, merges the columns the designer
// declared for a band of the same name (BandsSerializer) by key, and makes the rows. A new data source
// or data member builds the bands again; the same data source set again changes nothing. A data
// source set while the form initialises, or a DataSet that does not hold the table yet, is bound when
// the grid is first used after that.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Основа грида: привязка к данным, уровни, строки, активная строка
    /// </summary>
    public abstract class UltraGridBase : Control
    {
        private object m_dataSource;
        private string m_dataMember = "";
        private IList m_list;
        private RowsCollection m_rows;
        private RowsCollection m_groupRows;
        /// <summary>
        /// Rows were added or removed since the display was last built.
        /// </summary>
        protected bool m_rowsChanged;
        private UltraGridRow m_activeRow;
        private UltraGridCell m_activeCell;
        private bool m_bindPending;
        private bool m_binding;
        private int m_initDepth;
        private int m_updateDepth;
        private readonly UltraGridLayout m_layout;
        private readonly Dictionary<UltraGridFilterRow, UltraGridBand> m_filterRows = new Dictionary<UltraGridFilterRow, UltraGridBand>();

        protected UltraGridBase()
        {
            m_layout = new UltraGridLayout(this);
            UltraGridBand band = NewBand("", null);
            m_layout.Bands.Items.Add(band);
            m_rows = new RowsCollection(band, null, null);
        }

        #region Привязка к данным

        /// <summary>
        /// Источник данных: DataTable, DataSet, DataView, UltraDataSource или список
        /// </summary>
        public object DataSource
        {
            get { return m_dataSource; }
            set
            {
                if (ReferenceEquals(value, m_dataSource) && !m_bindPending && value != null)
                    return;
                m_dataSource = value;
                Bind();
            }
        }

        /// <summary>
        /// Имя таблицы источника данных DataSet
        /// </summary>
        public string DataMember
        {
            get { return m_dataMember; }
            set
            {
                value = value ?? "";
                if (value == m_dataMember)
                    return;
                m_dataMember = value;
                Bind();
            }
        }

        /// <summary>
        /// Заново прочитать строки источника данных
        /// </summary>
        public void DataBind()
        {
            EnsureBound();
            ActivateRow(null, false);
            m_rows.Load();
            RowsChanged(m_rows);
        }

        /// <summary>
        /// Разметка: уровни, колонки, настройки
        /// </summary>
        public UltraGridLayout DisplayLayout
        {
            get { return m_layout; }
        }

        /// <summary>
        /// Строки первого уровня (при группировке - строки групп)
        /// </summary>
        public RowsCollection Rows
        {
            get
            {
                EnsureBound();
                UltraGridBand band = m_layout.Bands.Items[0];
                if (band.GroupByColumns.Count == 0)
                    return m_rows;
                if (m_groupRows == null)
                    m_groupRows = BuildGroups(band, m_rows.Items, 0);
                return m_groupRows;
            }
        }

        /// <summary>
        /// Активная строка; ее задание вызывает AfterRowActivate
        /// </summary>
        public UltraGridRow ActiveRow
        {
            get
            {
                EnsureBound();
                return m_activeRow;
            }
            set
            {
                EnsureBound();
                ActivateRow(value, true);
            }
        }

        /// <summary>
        /// Активная ячейка, или null
        /// </summary>
        public UltraGridCell ActiveCell
        {
            get { return m_activeCell; }
        }

        /// <summary>
        /// Когда правка записывается в источник данных
        /// </summary>
        public UpdateMode UpdateMode { get; set; }

        /// <summary>
        /// Записать в источник данных ячейку, которую пользователь еще редактирует
        /// </summary>
        public void UpdateData()
        {
            CommitEdit();
        }

        /// <summary>
        /// Отложить перерисовку до EndUpdate
        /// </summary>
        public void BeginUpdate()
        {
            m_updateDepth++;
        }

        public void EndUpdate()
        {
            if (m_updateDepth > 0)
                m_updateDepth--;
            if (m_updateDepth == 0)
                InvalidateView();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // The grid stops following its lists, so a list that lives on does not keep it alive.
            if (disposing)
                m_rows.Detach();
            base.Dispose(disposing);
        }

        #region Для наследника и частей грида

        protected void BeginInitCore()
        {
            m_initDepth++;
        }

        protected void EndInitCore()
        {
            if (m_initDepth > 0)
                m_initDepth--;
            if (m_initDepth == 0 && m_bindPending)
                Bind();
        }

        internal bool IsUpdating
        {
            get { return m_updateDepth > 0 || m_initDepth > 0; }
        }

        /// <summary>
        /// Binds a data source that could not be bound when it was set.
        /// </summary>
        internal void EnsureBound()
        {
            if (m_bindPending && m_initDepth == 0 && !m_binding)
                Bind();
        }

        /// <summary>
        /// The filter row of a band (for the cells the user types filters into).
        /// </summary>
        internal UltraGridFilterRow GetFilterRow(UltraGridBand band)
        {
            foreach (KeyValuePair<UltraGridFilterRow, UltraGridBand> pair in m_filterRows)
                if (pair.Value == band)
                    return pair.Key;
            UltraGridFilterRow row = new UltraGridFilterRow(band);
            m_filterRows.Add(row, band);
            return row;
        }

        /// <summary>
        /// Sets the active row and cell; with raiseEvent, raises AfterRowActivate when the row changes.
        /// </summary>
        internal void ActivateRow(UltraGridRow row, bool raiseEvent)
        {
            UltraGridColumn column = m_activeCell == null ? null : m_activeCell.Column;
            bool changed = !ReferenceEquals(row, m_activeRow);
            m_activeRow = row;
            m_activeCell = row != null && column != null && row.Band.Columns.Contains(column) ? row.Cells[column] : null;
            if (changed)
            {
                ActiveRowChanged();
                if (raiseEvent && row != null)
                    OnAfterRowActivate();
            }
        }

        internal void ActivateCell(UltraGridCell cell, bool raiseEvent)
        {
            ActivateRow(cell == null ? null : cell.Row, raiseEvent);
            m_activeCell = cell;
        }

        internal void LayoutChanged()
        {
            m_groupRows = null;
            InvalidateView();
        }

        internal void RowsChanged(RowsCollection rows)
        {
            m_groupRows = null;
            m_rowsChanged = true;
            InvalidateView();
        }

        internal void RowChanged(UltraGridRow row)
        {
            InvalidateView();
        }

        internal void RowRemoved(UltraGridRow row)
        {
            if (m_activeRow != null && (m_activeRow == row || m_activeRow.ParentRow == row))
                ActivateRow(null, false);
        }

        internal void SortBand(UltraGridBand band)
        {
            foreach (RowsCollection rows in AllRowCollections(band))
                rows.Sort();
            m_groupRows = null;
            InvalidateView();
        }

        internal void FilterChanged(UltraGridBand band)
        {
            InvalidateView();
        }

        /// <summary>
        /// The list's columns changed (a DataTable column was added, removed or renamed).
        /// </summary>
        internal void SchemaChanged(UltraGridBand band)
        {
            ITypedList typed = m_list as ITypedList;
            PropertyDescriptorCollection properties = typed != null
                ? typed.GetItemProperties(band.Accessors)
                : ListBindingHelper.GetListItemProperties(m_list);
            MergeColumns(band, properties, null);
            InvalidateView();
        }

        /// <summary>
        /// Raised for each row the grid makes, and with reInitialize for a row whose data changed.
        /// </summary>
        internal virtual void RaiseInitializeRow(UltraGridRow row, bool reInitialize)
        {
        }

        internal virtual void OnAfterRowActivate()
        {
        }

        /// <summary>
        /// The text the user is typing into the cell, when the cell is being edited.
        /// </summary>
        internal virtual bool TryGetEditText(UltraGridCell cell, out string text)
        {
            text = null;
            return false;
        }

        internal virtual void CommitEdit()
        {
        }

        /// <summary>
        /// The grid's display must be built again from the model.
        /// </summary>
        internal virtual void InvalidateView()
        {
        }

        internal virtual void ActiveRowChanged()
        {
        }

        /// <summary>
        /// The rows of the band that have been made: band 0's, or those of each loaded parent row.
        /// </summary>
        internal List<RowsCollection> AllRowCollections(UltraGridBand band)
        {
            List<RowsCollection> result = new List<RowsCollection>();
            if (band.ParentBand == null)
            {
                result.Add(m_rows);
                return result;
            }
            foreach (RowsCollection parents in AllRowCollections(band.ParentBand))
                foreach (UltraGridRow row in parents.Items)
                    if (row.HasChildBandsLoaded)
                        foreach (UltraGridChildBand child in row.ChildBands.Items)
                            if (child.Rows.Band == band)
                                result.Add(child.Rows);
            return result;
        }

        #endregion

        #region Построение уровней

        private void Bind()
        {
            if (m_initDepth > 0)
            {
                m_bindPending = true;
                return;
            }
            m_binding = true;
            try
            {
                m_rows.Detach();
                ActivateRow(null, false);
                m_groupRows = null;
                m_filterRows.Clear();
                m_layout.Bands.Items.Clear();

                DataTable table;
                m_list = ResolveList(out table);
                m_bindPending = m_list == null && m_dataSource != null;

                ITypedList typed = m_list as ITypedList;
                string key = typed != null ? typed.GetListName(null) : (table != null ? table.TableName : "");
                UltraGridBand band = NewBand(key, null);
                band.Table = table;
                band.Accessors = new PropertyDescriptor[0];
                m_layout.Bands.Items.Add(band);
                if (m_list != null)
                    BuildBand(band, typed);
                m_rows = new RowsCollection(band, null, m_list);
                m_rows.Load();
            }
            finally
            {
                m_binding = false;
            }
            InvalidateView();
        }

        private UltraGridBand NewBand(string key, UltraGridBand parent)
        {
            UltraGridBand band = new UltraGridBand(key, parent == null ? -1 : parent.Index);
            band.Layout = m_layout;
            band.ParentBand = parent;
            return band;
        }

        /// <summary>
        /// The list the data source and data member stand for, or null while there is none.
        /// </summary>
        private IList ResolveList(out DataTable table)
        {
            table = null;
            object source = m_dataSource;
            DataSet dataSet = source as DataSet;
            if (dataSet != null)
            {
                if (m_dataMember.Length > 0)
                {
                    table = dataSet.Tables.Contains(m_dataMember) ? dataSet.Tables[m_dataMember] : null;
                }
                else
                {
                    foreach (DataTable candidate in dataSet.Tables)
                    {
                        if (candidate.ParentRelations.Count == 0)
                        {
                            table = candidate;
                            break;
                        }
                    }
                    if (table == null && dataSet.Tables.Count > 0)
                        table = dataSet.Tables[0];
                }
                return table == null ? null : table.DefaultView;
            }
            table = source as DataTable;
            if (table != null)
                return table.DefaultView;
            DataView view = source as DataView;
            if (view != null)
            {
                table = view.Table;
                return view;
            }
            IListSource listSource = source as IListSource;
            if (listSource != null)
                return listSource.GetList();
            return source as IList;
        }

        /// <summary>
        /// Makes the band's columns and, for each relation of its items, a band below it.
        /// </summary>
        private void BuildBand(UltraGridBand band, ITypedList typed)
        {
            PropertyDescriptorCollection properties = typed != null
                ? typed.GetItemProperties(band.Accessors.Length == 0 ? null : band.Accessors)
                : ListBindingHelper.GetListItemProperties(m_list);
            MergeColumns(band, properties, m_layout.BandsSerializer.Find(band.Key));
            if (typed == null || band.Accessors.Length > 8)
                return;
            foreach (PropertyDescriptor property in properties)
            {
                if (!typeof(IList).IsAssignableFrom(property.PropertyType))
                    continue;
                UltraGridBand child = NewBand(property.Name, band);
                child.ParentRelation = property;
                List<PropertyDescriptor> accessors = new List<PropertyDescriptor>(band.Accessors);
                accessors.Add(property);
                child.Accessors = accessors.ToArray();
                if (band.Table != null && band.Table.ChildRelations.Contains(property.Name))
                    child.Table = band.Table.ChildRelations[property.Name].ChildTable;
                m_layout.Bands.Items.Add(child);
                BuildBand(child, typed);
            }
        }

        /// <summary>
        /// Gives the band one column for each item property, in the list's order: a column the band
        /// already has with that key keeps its settings, then a designer column with that key gives
        /// its settings. Unbound columns stay where they are; bound columns whose property is gone go.
        /// </summary>
        private void MergeColumns(UltraGridBand band, PropertyDescriptorCollection properties, UltraGridBand designed)
        {
            List<UltraGridColumn> bound = new List<UltraGridColumn>();
            foreach (PropertyDescriptor property in properties)
            {
                if (typeof(IList).IsAssignableFrom(property.PropertyType))
                    continue;
                UltraGridColumn column = band.Columns.Find(property.Name);
                if (column == null)
                {
                    column = new UltraGridColumn(property.Name);
                    UltraGridColumn declared = designed == null ? null : designed.Columns.Find(property.Name);
                    if (declared != null)
                        column.CopySettings(declared);
                }
                column.Rename(property.Name);
                column.Descriptor = property;
                bound.Add(column);
            }
            List<UltraGridColumn> result = new List<UltraGridColumn>(bound);
            List<UltraGridColumn> old = band.Columns.Items;
            for (int i = 0; i < old.Count; i++)
                if (old[i].Descriptor == null && !bound.Contains(old[i]))
                    result.Insert(Math.Min(i, result.Count), old[i]);
            band.Columns.Reset(result);
            foreach (UltraGridColumn column in result)
                if (column.SortIndicator != SortIndicator.None && !band.SortedColumns.Items.Contains(column))
                    band.SortedColumns.Items.Add(column);
        }

        /// <summary>
        /// Groups the rows by the band's group-by columns, one level for each column.
        /// </summary>
        private RowsCollection BuildGroups(UltraGridBand band, List<UltraGridRow> rows, int level)
        {
            RowsCollection result = new RowsCollection(band, null, null);
            if (level >= band.GroupByColumns.Count)
            {
                foreach (UltraGridRow row in rows)
                    result.AddGroupMember(row);
                result.Renumber();
                return result;
            }
            UltraGridColumn column = band.GroupByColumns[level];
            List<string> keys = new List<string>();
            Dictionary<string, List<UltraGridRow>> groups = new Dictionary<string, List<UltraGridRow>>();
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (UltraGridRow row in rows)
            {
                string key = row.Cells[column].Text;
                if (!groups.ContainsKey(key))
                {
                    keys.Add(key);
                    groups.Add(key, new List<UltraGridRow>());
                    values.Add(key, row.Cells[column].Value);
                }
                groups[key].Add(row);
            }
            foreach (string key in keys)
            {
                UltraGridGroupByRow group = new UltraGridGroupByRow(band, result, column, values[key]);
                RowsCollection inner = BuildGroups(band, groups[key], level + 1);
                foreach (UltraGridRow row in inner.Items)
                    group.Rows.AddGroupMember(row);
                group.Rows.Renumber();
                result.AddGroupMember(group);
            }
            result.Renumber();
            return result;
        }

        #endregion
    }
}
