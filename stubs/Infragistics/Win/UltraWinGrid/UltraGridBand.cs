// Stand-in for Infragistics.Win.UltraWinGrid.UltraGridBand, SortedColumnsCollection, SummarySettings
// and SummarySettingsCollection (Infragistics WinForms): one level of the grid's data. Band 0 shows
// the bound list; each relation of its rows (a DataSet relation) gives the next band. A band has its
// columns, its sort order (the columns in SortedColumns, first one first), its own Override and its
// column totals (Summaries), which the grid shows in a footer row.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Уровень данных грида
    /// </summary>
    public class UltraGridBand
    {
        /// <summary>
        /// Уровень, объявленный в конструкторе формы
        /// </summary>
        /// <param name="key">Имя списка данных уровня</param>
        /// <param name="parentIndex">Номер родительского уровня (-1 - нет)</param>
        public UltraGridBand(string key, int parentIndex)
        {
            Key = key ?? "";
            Columns = new ColumnsCollection(this);
            SortedColumns = new SortedColumnsCollection(this);
            Override = new UltraGridOverride(Changed);
            Summaries = new SummarySettingsCollection(this);
            GroupByColumns = new List<UltraGridColumn>();
            FilterTexts = new Dictionary<UltraGridColumn, string>();
        }

        /// <summary>
        /// Колонки уровня
        /// </summary>
        public ColumnsCollection Columns { get; private set; }

        /// <summary>
        /// Колонки, по которым отсортированы строки, в порядке приоритета
        /// </summary>
        public SortedColumnsCollection SortedColumns { get; private set; }

        /// <summary>
        /// Настройки уровня; незаданные берутся из настроек грида
        /// </summary>
        public UltraGridOverride Override { get; private set; }

        /// <summary>
        /// Итоги по колонкам
        /// </summary>
        public SummarySettingsCollection Summaries { get; private set; }

        #region Для грида

        internal string Key { get; set; }

        internal UltraGridLayout Layout { get; set; }

        internal UltraGridBand ParentBand { get; set; }

        internal int Index
        {
            get { return Layout == null ? -1 : Layout.Bands.Items.IndexOf(this); }
        }

        /// <summary>
        /// The property of a parent row's list object that gives this band's rows (a relation).
        /// </summary>
        internal PropertyDescriptor ParentRelation { get; set; }

        /// <summary>
        /// The property chain from band 0's items to this band's items.
        /// </summary>
        internal PropertyDescriptor[] Accessors { get; set; }

        /// <summary>
        /// The table behind the band's rows, where known: headers show its columns' captions.
        /// </summary>
        internal DataTable Table { get; set; }

        /// <summary>
        /// The bands below this one, one for each relation.
        /// </summary>
        internal List<UltraGridBand> ChildBands
        {
            get
            {
                List<UltraGridBand> result = new List<UltraGridBand>();
                if (Layout != null)
                    foreach (UltraGridBand band in Layout.Bands.Items)
                        if (band.ParentBand == this)
                            result.Add(band);
                return result;
            }
        }

        /// <summary>
        /// The columns the user grouped the rows by (the group-by box), outer group first.
        /// </summary>
        internal List<UltraGridColumn> GroupByColumns { get; private set; }

        /// <summary>
        /// The texts typed into the filter row: a row shows when each cell contains its column's text.
        /// </summary>
        internal Dictionary<UltraGridColumn, string> FilterTexts { get; private set; }

        internal UltraGridBase Grid
        {
            get { return Layout == null ? null : Layout.Grid; }
        }

        /// <summary>
        /// The band's own setting, or the grid's where the band leaves it at Default.
        /// </summary>
        internal T Resolve<T>(Func<UltraGridOverride, T> get)
        {
            return UltraGridOverride.Resolve(Override, Layout == null ? null : Layout.Override, get);
        }

        /// <summary>
        /// Whether the row passes the filter row's texts.
        /// </summary>
        internal bool PassesFilter(UltraGridRow row)
        {
            foreach (KeyValuePair<UltraGridColumn, string> filter in FilterTexts)
            {
                if (string.IsNullOrEmpty(filter.Value) || !Columns.Contains(filter.Key))
                    continue;
                string text = row.Cells[filter.Key].Text;
                if (text.IndexOf(filter.Value, StringComparison.CurrentCultureIgnoreCase) < 0)
                    return false;
            }
            return true;
        }

        internal void Changed()
        {
            if (Layout != null)
                Layout.Changed();
        }

        /// <summary>
        /// Sorts every row collection of this band by the sorted columns.
        /// </summary>
        internal void SortChanged()
        {
            if (Grid != null)
                Grid.SortBand(this);
        }

        #endregion
    }

    /// <summary>
    /// Колонки, по которым отсортированы строки уровня
    /// </summary>
    public class SortedColumnsCollection
    {
        private readonly UltraGridBand m_band;
        private readonly List<UltraGridColumn> m_columns = new List<UltraGridColumn>();

        internal SortedColumnsCollection(UltraGridBand band)
        {
            m_band = band;
        }

        /// <summary>
        /// Добавить колонку в конец порядка сортировки и отсортировать строки
        /// </summary>
        /// <param name="column">Колонка</param>
        /// <param name="descending">true - по убыванию</param>
        /// <returns>Номер колонки в порядке сортировки</returns>
        public int Add(UltraGridColumn column, bool descending)
        {
            if (column == null)
                throw new ArgumentNullException("column");
            if (!m_columns.Contains(column))
                m_columns.Add(column);
            column.SetSortIndicator(descending ? SortIndicator.Descending : SortIndicator.Ascending);
            m_band.SortChanged();
            return m_columns.IndexOf(column);
        }

        /// <summary>
        /// Убрать все колонки из сортировки; строки остаются в текущем порядке
        /// </summary>
        public void Clear()
        {
            foreach (UltraGridColumn column in m_columns)
                column.SetSortIndicator(SortIndicator.None);
            m_columns.Clear();
            m_band.Changed();
        }

        #region Для грида

        internal List<UltraGridColumn> Items
        {
            get { return m_columns; }
        }

        internal void Remove(UltraGridColumn column)
        {
            m_columns.Remove(column);
        }

        #endregion
    }

    /// <summary>
    /// Итог по колонке
    /// </summary>
    public class SummarySettings
    {
        internal SummarySettings(SummaryType type, UltraGridColumn column)
        {
            SummaryType = type;
            SourceColumn = column;
            Appearance = new Appearance();
            DisplayFormat = "Sum = {0}";
        }

        /// <summary>
        /// Формат текста итога, например "{0:##,##0.00#}"
        /// </summary>
        public string DisplayFormat { get; set; }

        public Appearance Appearance { get; private set; }

        internal SummaryType SummaryType { get; private set; }

        internal UltraGridColumn SourceColumn { get; private set; }

        /// <summary>
        /// The total of the column over the given rows, as the footer shows it.
        /// </summary>
        internal string GetText(IEnumerable<UltraGridRow> rows)
        {
            decimal sum = 0;
            foreach (UltraGridRow row in rows)
            {
                object value = row.Cells[SourceColumn].Value;
                if (value == null || value is DBNull)
                    continue;
                decimal number;
                if (value is string)
                {
                    if (decimal.TryParse((string)value, out number))
                        sum += number;
                }
                else if (value is IConvertible && !(value is DateTime))
                {
                    sum += Convert.ToDecimal(value);
                }
            }
            return string.Format(DisplayFormat, sum);
        }
    }

    /// <summary>
    /// Итоги уровня
    /// </summary>
    public class SummarySettingsCollection
    {
        private readonly UltraGridBand m_band;
        private readonly List<SummarySettings> m_items = new List<SummarySettings>();

        internal SummarySettingsCollection(UltraGridBand band)
        {
            m_band = band;
        }

        /// <summary>
        /// Добавить итог по колонке; он показывается в строке итогов под колонкой
        /// </summary>
        public SummarySettings Add(SummaryType summaryType, UltraGridColumn sourceColumn, SummaryPosition summaryPosition)
        {
            if (sourceColumn == null)
                throw new ArgumentNullException("sourceColumn");
            SummarySettings summary = new SummarySettings(summaryType, sourceColumn);
            summary.Appearance.Changed += delegate { m_band.Changed(); };
            m_items.Add(summary);
            m_band.Changed();
            return summary;
        }

        internal List<SummarySettings> Items
        {
            get { return m_items; }
        }
    }
}
