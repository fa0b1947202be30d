// Stand-in for Infragistics.Win.UltraWinGrid.RowsCollection (Infragistics WinForms): the rows of one
// band under one parent (the grid's Rows, or a row's ChildBands[i].Rows), in the order the grid shows
// them. It follows its list: a row added to, removed from or changed in a DataTable (through the
// list's ListChanged) appears, goes or is initialised again at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Строки уровня грида в порядке показа
    /// </summary>
    public class RowsCollection : IEnumerable<UltraGridRow>
    {
        private readonly List<UltraGridRow> m_rows = new List<UltraGridRow>();
        private IBindingList m_bindingList;

        internal RowsCollection(UltraGridBand band, UltraGridRow parentRow, IList list)
        {
            Band = band;
            ParentRow = parentRow;
            List = list;
        }

        public UltraGridRow this[int index]
        {
            get { return m_rows[index]; }
        }

        public int Count
        {
            get { return m_rows.Count; }
        }

        /// <summary>
        /// Переместить строку на другое место показа (источник данных не меняется)
        /// </summary>
        public void Move(UltraGridRow row, int newIndex, bool ensureVisible)
        {
            if (row == null)
                throw new ArgumentNullException("row");
            if (!m_rows.Remove(row))
                throw new ArgumentException("Строка не принадлежит коллекции.", "row");
            newIndex = Math.Max(0, Math.Min(newIndex, m_rows.Count));
            m_rows.Insert(newIndex, row);
            Renumber();
            // The ensureVisible argument is ignored in this stub, so the moved row is never
            // scrolled into view, unlike the Infragistics method, which brings it into view when
            // the argument is true.
            RowsChanged();
        }

        /// <summary>
        /// Отсортировать строки по колонкам сортировки уровня
        /// </summary>
        public void EnsureSortedAndFiltered()
        {
            // This stub only sorts the rows and applies no row filters, unlike the Infragistics
            // method, which also filters them.
            Sort();
            RowsChanged();
        }

        /// <summary>
        /// Строка элемента источника данных с данным номером, или null
        /// </summary>
        public UltraGridRow GetRowWithListIndex(int listIndex)
        {
            foreach (UltraGridRow row in m_rows)
            {
                UltraGridGroupByRow group = row as UltraGridGroupByRow;
                if (group != null)
                {
                    UltraGridRow inner = group.Rows.GetRowWithListIndex(listIndex);
                    if (inner != null)
                        return inner;
                }
                else if (row.ListIndex == listIndex)
                {
                    return row;
                }
            }
            return null;
        }

        public IEnumerator<UltraGridRow> GetEnumerator()
        {
            return m_rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #region Для грида

        internal UltraGridBand Band { get; private set; }

        internal UltraGridRow ParentRow { get; private set; }

        /// <summary>
        /// The bound list the rows stand for; null for the rows of a group.
        /// </summary>
        internal IList List { get; private set; }

        internal List<UltraGridRow> Items
        {
            get { return m_rows; }
        }

        /// <summary>
        /// Makes one row for each list item, in list order (sorted, if the band is), and starts
        /// following the list's changes.
        /// </summary>
        internal void Load()
        {
            Detach();
            m_rows.Clear();
            if (List != null)
                for (int i = 0; i < List.Count; i++)
                    m_rows.Add(new UltraGridRow(Band, this, i));
            Sort();
            m_bindingList = List as IBindingList;
            if (m_bindingList != null)
                m_bindingList.ListChanged += OnListChanged;
            UltraGridBase grid = Band.Grid;
            if (grid != null)
                foreach (UltraGridRow row in m_rows.ToArray())
                    grid.RaiseInitializeRow(row, false);
        }

        /// <summary>
        /// Stops following the list (the rows are dropped).
        /// </summary>
        internal void Detach()
        {
            if (m_bindingList != null)
                m_bindingList.ListChanged -= OnListChanged;
            m_bindingList = null;
            foreach (UltraGridRow row in m_rows)
                if (row.HasChildBandsLoaded)
                    foreach (UltraGridChildBand child in row.ChildBands.Items)
                        child.Rows.Detach();
        }

        /// <summary>
        /// Orders the rows by the band's sorted columns, keeping the order of equal rows.
        /// </summary>
        internal void Sort()
        {
            List<UltraGridColumn> sorted = Band.SortedColumns.Items;
            if (sorted.Count > 0 && m_rows.Count > 1)
            {
                UltraGridRow[] rows = m_rows.ToArray();
                int[] order = new int[rows.Length];
                for (int i = 0; i < order.Length; i++)
                    order[i] = i;
                Array.Sort(order, delegate(int a, int b)
                {
                    foreach (UltraGridColumn column in sorted)
                    {
                        if (!Band.Columns.Contains(column))
                            continue;
                        int result = CompareValues(rows[a].Cells[column].Value, rows[b].Cells[column].Value);
                        if (column.SortIndicator == SortIndicator.Descending)
                            result = -result;
                        if (result != 0)
                            return result;
                    }
                    return a.CompareTo(b);
                });
                m_rows.Clear();
                foreach (int i in order)
                    m_rows.Add(rows[i]);
            }
            Renumber();
        }

        internal void Renumber()
        {
            for (int i = 0; i < m_rows.Count; i++)
                m_rows[i].Index = i;
        }

        /// <summary>
        /// Puts a row of a group into this (group's) collection.
        /// </summary>
        internal void AddGroupMember(UltraGridRow row)
        {
            m_rows.Add(row);
        }

        private static int CompareValues(object x, object y)
        {
            bool xNull = x == null || x is DBNull;
            bool yNull = y == null || y is DBNull;
            if (xNull || yNull)
                return xNull == yNull ? 0 : (xNull ? -1 : 1);
            if (x.GetType() == y.GetType() && x is IComparable)
                return ((IComparable)x).CompareTo(y);
            decimal dx, dy;
            if (decimal.TryParse(x.ToString(), out dx) && decimal.TryParse(y.ToString(), out dy))
                return dx.CompareTo(dy);
            return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCulture);
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            UltraGridBase grid = Band.Grid;
            switch (e.ListChangedType)
            {
                case ListChangedType.ItemAdded:
                    {
                        foreach (UltraGridRow row in m_rows)
                            if (row.ListIndex >= e.NewIndex)
                                row.ListIndex++;
                        UltraGridRow added = new UltraGridRow(Band, this, e.NewIndex);
                        m_rows.Add(added);
                        Renumber();
                        if (grid != null)
                            grid.RaiseInitializeRow(added, false);
                        RowsChanged();
                        break;
                    }
                case ListChangedType.ItemDeleted:
                    {
                        UltraGridRow deleted = null;
                        foreach (UltraGridRow row in m_rows)
                        {
                            if (row.ListIndex == e.NewIndex)
                                deleted = row;
                            else if (row.ListIndex > e.NewIndex)
                                row.ListIndex--;
                        }
                        if (deleted != null)
                        {
                            m_rows.Remove(deleted);
                            deleted.ListIndex = -1;
                            if (grid != null)
                                grid.RowRemoved(deleted);
                        }
                        Renumber();
                        RowsChanged();
                        break;
                    }
                case ListChangedType.ItemChanged:
                    {
                        UltraGridRow changed = GetRowWithListIndex(e.NewIndex);
                        if (changed != null)
                        {
                            if (grid != null)
                                grid.RaiseInitializeRow(changed, true);
                            changed.Changed();
                        }
                        break;
                    }
                case ListChangedType.PropertyDescriptorAdded:
                case ListChangedType.PropertyDescriptorDeleted:
                case ListChangedType.PropertyDescriptorChanged:
                    if (grid != null)
                        grid.SchemaChanged(Band);
                    break;
                default:
                    Reload();
                    break;
            }
        }

        /// <summary>
        /// Makes the rows again after the list was reset, keeping the rows of items still there.
        /// </summary>
        private void Reload()
        {
            Dictionary<object, UltraGridRow> old = new Dictionary<object, UltraGridRow>();
            foreach (UltraGridRow row in m_rows)
            {
                object key = ItemKey(row.ListObject);
                if (key != null && !old.ContainsKey(key))
                    old.Add(key, row);
            }
            List<UltraGridRow> added = new List<UltraGridRow>();
            m_rows.Clear();
            for (int i = 0; i < List.Count; i++)
            {
                UltraGridRow row;
                object key = ItemKey(List[i]);
                if (key != null && old.TryGetValue(key, out row))
                {
                    old.Remove(key);
                    row.ListIndex = i;
                }
                else
                {
                    row = new UltraGridRow(Band, this, i);
                    added.Add(row);
                }
                m_rows.Add(row);
            }
            Sort();
            UltraGridBase grid = Band.Grid;
            if (grid != null)
            {
                foreach (UltraGridRow row in old.Values)
                {
                    row.ListIndex = -1;
                    grid.RowRemoved(row);
                }
                foreach (UltraGridRow row in added)
                    grid.RaiseInitializeRow(row, false);
            }
            RowsChanged();
        }

        private static object ItemKey(object item)
        {
            DataRowView view = item as DataRowView;
            return view != null ? view.Row : item;
        }

        private void RowsChanged()
        {
            UltraGridBase grid = Band.Grid;
            if (grid != null)
                grid.RowsChanged(this);
        }

        #endregion
    }
}
