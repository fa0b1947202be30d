// Stand-in for Infragistics.Win.UltraWinGrid.UltraGridColumn, ColumnHeader and ColumnsCollection
// (Infragistics WinForms): the columns of a band. A bound column shows one property of the band's list
// items (a DataTable column); a column added in code (Columns.Add, Columns.Insert) is unbound and keeps
// its cell values in the grid rows. Keys are looked up without regard to case. The header shows the
// DataColumn's Caption unless Header.Caption is set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Infragistics.Win.UltraWinMaskedEdit;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Колонка уровня грида
    /// </summary>
    public class UltraGridColumn
    {
        private bool m_hidden;
        private int m_width;
        private ColumnStyle m_style;
        private Activation m_cellActivation;
        private CellClickAction m_cellClickAction;
        private SortIndicator m_sortIndicator;
        private string m_format;
        private IFormatProvider m_formatInfo;
        private Appearance m_cellAppearance;

        /// <summary>
        /// Колонка, объявленная в конструкторе формы
        /// </summary>
        public UltraGridColumn(string key)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            Key = key;
            Header = new ColumnHeader(this);
        }

        /// <summary>
        /// Колонка, объявленная в конструкторе формы, с сортировкой и видимостью
        /// </summary>
        public UltraGridColumn(string key, int index, ValueList valueList, int sortIndex, SortIndicator sortIndicator, bool hidden)
            : this(key)
        {
            ValueList = valueList;
            m_sortIndicator = sortIndicator;
            m_hidden = hidden;
        }

        /// <summary>
        /// Ключ колонки (имя поля данных)
        /// </summary>
        public string Key { get; private set; }

        public ColumnHeader Header { get; private set; }

        public bool Hidden
        {
            get { return m_hidden; }
            set { m_hidden = value; Changed(); }
        }

        /// <summary>
        /// Ширина колонки в пикселях
        /// </summary>
        public int Width
        {
            get { return m_width > 0 ? m_width : DefaultWidth; }
            set
            {
                m_width = Math.Max(value, 1);
                Changed();
            }
        }

        public int MinWidth { get; set; }

        public int MaxWidth { get; set; }

        /// <summary>
        /// Вид редактора ячеек: флажок, картинка, дата, число...
        /// </summary>
        public ColumnStyle Style
        {
            get { return m_style; }
            set { m_style = value; Changed(); }
        }

        /// <summary>
        /// Можно ли редактировать ячейки колонки
        /// </summary>
        public Activation CellActivation
        {
            get { return m_cellActivation; }
            set { m_cellActivation = value; Changed(); }
        }

        public CellClickAction CellClickAction
        {
            get { return m_cellClickAction; }
            set { m_cellClickAction = value; Changed(); }
        }

        /// <summary>
        /// Направление сортировки; задание направления сортирует строки по колонке
        /// </summary>
        public SortIndicator SortIndicator
        {
            get { return m_sortIndicator; }
            set
            {
                if (Band == null)
                {
                    m_sortIndicator = value;
                    return;
                }
                if (value == SortIndicator.None)
                {
                    m_sortIndicator = value;
                    Band.SortedColumns.Remove(this);
                    Changed();
                }
                else
                {
                    Band.SortedColumns.Add(this, value == SortIndicator.Descending);
                }
            }
        }

        /// <summary>
        /// Формат показа значений (как в ToString), например "n" или "dd.MM.yyyy HH:mm"
        /// </summary>
        public string Format
        {
            get { return m_format; }
            set { m_format = value; Changed(); }
        }

        public IFormatProvider FormatInfo
        {
            get { return m_formatInfo; }
            set { m_formatInfo = value; Changed(); }
        }

        public string MaskInput { get; set; }

        public MaskMode MaskClipMode { get; set; }

        public MaskMode MaskDataMode { get; set; }

        public MaskMode MaskDisplayMode { get; set; }

        public AutoCompleteMode AutoCompleteMode { get; set; }

        public ColumnAutoSizeMode AutoSizeMode { get; set; }

        public DefaultableBoolean AutoSizeEdit { get; set; }

        public bool AutoEdit { get; set; }

        /// <summary>
        /// Оформление ячеек колонки
        /// </summary>
        public Appearance CellAppearance
        {
            get
            {
                if (m_cellAppearance == null)
                {
                    m_cellAppearance = new Appearance();
                    m_cellAppearance.Changed += delegate { Changed(); };
                }
                return m_cellAppearance;
            }
        }

        /// <summary>
        /// Тип данных колонки
        /// </summary>
        public Type DataType
        {
            get { return Descriptor == null ? typeof(string) : Descriptor.PropertyType; }
        }

        /// <summary>
        /// Номер колонки в уровне
        /// </summary>
        public int Index
        {
            get { return Band == null ? -1 : Band.Columns.Items.IndexOf(this); }
        }

        /// <summary>
        /// Разметка грида, которому принадлежит колонка
        /// </summary>
        public UltraGridLayout Layout
        {
            get { return Band == null ? null : Band.Layout; }
        }

        #region Для грида

        internal UltraGridBand Band { get; set; }

        /// <summary>
        /// The list item property the column shows; null for an unbound column.
        /// </summary>
        internal PropertyDescriptor Descriptor { get; set; }

        internal ValueList ValueList { get; set; }

        /// <summary>
        /// The order among visible columns the designer gave (Header.VisiblePosition), or -1.
        /// </summary>
        internal int VisiblePosition { get; set; }

        /// <summary>
        /// The width a column gets until it is set: room for its header caption.
        /// </summary>
        private int DefaultWidth
        {
            get { return Math.Max(60, Math.Min(300, 16 + 8 * Header.Caption.Length)); }
        }

        internal bool IsCheckBox
        {
            get { return m_style == ColumnStyle.CheckBox || (m_style == ColumnStyle.Default && DataType == typeof(bool)); }
        }

        /// <summary>
        /// The width the user dragged the column to (the display already shows it).
        /// </summary>
        internal void SetWidth(int width)
        {
            m_width = Math.Max(width, 1);
        }

        internal void SetSortIndicator(SortIndicator value)
        {
            m_sortIndicator = value;
        }

        internal void Rename(string key)
        {
            Key = key;
        }

        /// <summary>
        /// Takes the settings of a column the designer declared with the same key.
        /// </summary>
        internal void CopySettings(UltraGridColumn source)
        {
            m_hidden = source.m_hidden;
            m_width = source.m_width;
            m_style = source.m_style;
            m_cellActivation = source.m_cellActivation;
            m_cellClickAction = source.m_cellClickAction;
            m_sortIndicator = source.m_sortIndicator;
            m_format = source.m_format;
            m_formatInfo = source.m_formatInfo;
            ValueList = source.ValueList;
            VisiblePosition = source.VisiblePosition;
            AutoCompleteMode = source.AutoCompleteMode;
            AutoSizeEdit = source.AutoSizeEdit;
            if (source.Header.CaptionSet)
                Header.Caption = source.Header.Caption;
        }

        internal void Changed()
        {
            if (Band != null)
                Band.Changed();
        }

        #endregion
    }

    /// <summary>
    /// Заголовок колонки
    /// </summary>
    public class ColumnHeader
    {
        private readonly UltraGridColumn m_column;
        private string m_caption;
        private Appearance m_appearance;

        internal ColumnHeader(UltraGridColumn column)
        {
            m_column = column;
            m_column.VisiblePosition = -1;
        }

        /// <summary>
        /// Текст заголовка; если не задан - заголовок колонки таблицы данных или ключ колонки
        /// </summary>
        public string Caption
        {
            get
            {
                if (m_caption != null)
                    return m_caption;
                UltraGridBand band = m_column.Band;
                if (band != null && band.Table != null && band.Table.Columns.Contains(m_column.Key))
                    return band.Table.Columns[m_column.Key].Caption;
                return m_column.Key;
            }
            set
            {
                m_caption = value;
                m_column.Changed();
            }
        }

        /// <summary>
        /// Место колонки среди видимых колонок
        /// </summary>
        public int VisiblePosition
        {
            get { return m_column.VisiblePosition; }
            set
            {
                m_column.VisiblePosition = value;
                m_column.Changed();
            }
        }

        public Appearance Appearance
        {
            get
            {
                if (m_appearance == null)
                {
                    m_appearance = new Appearance();
                    m_appearance.Changed += delegate { m_column.Changed(); };
                }
                return m_appearance;
            }
        }

        /// <summary>
        /// Подсказка над заголовком
        /// </summary>
        public string ToolTipText { get; set; }

        internal bool CaptionSet
        {
            get { return m_caption != null; }
        }
    }

    /// <summary>
    /// Колонки уровня
    /// </summary>
    public class ColumnsCollection : IEnumerable<UltraGridColumn>
    {
        private readonly UltraGridBand m_band;
        private readonly List<UltraGridColumn> m_columns = new List<UltraGridColumn>();

        internal ColumnsCollection(UltraGridBand band)
        {
            m_band = band;
        }

        /// <summary>
        /// Колонка по ключу (без учета регистра)
        /// </summary>
        public UltraGridColumn this[string key]
        {
            get
            {
                int index = IndexOf(key);
                if (index < 0)
                    throw new ArgumentException("Колонка с ключом '" + key + "' не найдена.", "key");
                return m_columns[index];
            }
        }

        public UltraGridColumn this[int index]
        {
            get { return m_columns[index]; }
        }

        public int Count
        {
            get { return m_columns.Count; }
        }

        /// <summary>
        /// Номер колонки с ключом, или -1
        /// </summary>
        public int IndexOf(string key)
        {
            for (int i = 0; i < m_columns.Count; i++)
                if (string.Equals(m_columns[i].Key, key, StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }

        /// <summary>
        /// Добавить несвязанную колонку в конец
        /// </summary>
        public UltraGridColumn Add(string key, string caption)
        {
            UltraGridColumn column = Insert(m_columns.Count, key);
            column.Header.Caption = caption;
            return column;
        }

        /// <summary>
        /// Вставить несвязанную колонку; значения ее ячеек хранятся в гриде
        /// </summary>
        public UltraGridColumn Insert(int index, string key)
        {
            if (IndexOf(key) >= 0)
                throw new ArgumentException("Колонка с ключом '" + key + "' уже есть.", "key");
            UltraGridColumn column = new UltraGridColumn(key);
            column.Band = m_band;
            m_columns.Insert(index, column);
            m_band.Changed();
            return column;
        }

        /// <summary>
        /// Добавить колонки, объявленные в конструкторе формы
        /// </summary>
        public void AddRange(object[] columns)
        {
            foreach (UltraGridColumn column in columns)
            {
                column.Band = m_band;
                m_columns.Add(column);
            }
            m_band.Changed();
        }

        public IEnumerator<UltraGridColumn> GetEnumerator()
        {
            return m_columns.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #region Для грида

        internal bool Contains(UltraGridColumn column)
        {
            return m_columns.Contains(column);
        }

        internal UltraGridColumn Find(string key)
        {
            int index = IndexOf(key);
            return index < 0 ? null : m_columns[index];
        }

        /// <summary>
        /// Replaces the columns with the given ones (after the bound schema changed).
        /// </summary>
        internal void Reset(List<UltraGridColumn> columns)
        {
            m_columns.Clear();
            foreach (UltraGridColumn column in columns)
            {
                column.Band = m_band;
                m_columns.Add(column);
            }
        }

        internal List<UltraGridColumn> Items
        {
            get { return m_columns; }
        }

        #endregion
    }
}
