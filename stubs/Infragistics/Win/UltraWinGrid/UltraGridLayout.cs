// Stand-in for Infragistics.Win.UltraWinGrid.UltraGridLayout, BandsCollection, BandsSerializer and
// GroupByBox (Infragistics WinForms): a grid's DisplayLayout. It holds the bands the binding built
// (band 0 for the bound list, one more band for each relation below it), the settings every band
// takes unless its own Override sets them, the value lists cells may show, and the bands the designer
// declared (BandsSerializer), whose columns keep their settings when a list of the same name is bound.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Разметка грида: уровни, настройки, списки значений
    /// </summary>
    public class UltraGridLayout
    {
        private readonly UltraGridBase m_grid;
        private Appearance m_appearance;
        private AutoFitStyle m_autoFitStyle;
        private ViewStyleBand m_viewStyleBand;

        internal UltraGridLayout(UltraGridBase grid)
        {
            m_grid = grid;
            Override = new UltraGridOverride(Changed);
            Bands = new BandsCollection(this);
            BandsSerializer = new BandsSerializer();
            GroupByBox = new GroupByBox(Changed);
            ValueLists = new ValueListsCollection();
        }

        /// <summary>
        /// Настройки всех уровней грида
        /// </summary>
        public UltraGridOverride Override { get; private set; }

        /// <summary>
        /// Уровни данных: 0 - привязанный список, далее - подчиненные по связям
        /// </summary>
        public BandsCollection Bands { get; private set; }

        /// <summary>
        /// Уровни, объявленные в конструкторе формы
        /// </summary>
        public BandsSerializer BandsSerializer { get; private set; }

        /// <summary>
        /// Область группировки над гридом
        /// </summary>
        public GroupByBox GroupByBox { get; private set; }

        /// <summary>
        /// Списки значений для ячеек
        /// </summary>
        public ValueListsCollection ValueLists { get; private set; }

        public Appearance Appearance
        {
            get { return m_appearance; }
            set { m_appearance = value; Changed(); }
        }

        /// <summary>
        /// ResizeAllColumns - колонки растягиваются на ширину грида
        /// </summary>
        public AutoFitStyle AutoFitStyle
        {
            get { return m_autoFitStyle; }
            set { m_autoFitStyle = value; Changed(); }
        }

        /// <summary>
        /// OutlookGroupBy - над гридом показывается область группировки
        /// </summary>
        public ViewStyleBand ViewStyleBand
        {
            get { return m_viewStyleBand; }
            set { m_viewStyleBand = value; Changed(); }
        }

        public ViewStyle ViewStyle { get; set; }

        public int MaxRowScrollRegions { get; set; }

        public int MaxColScrollRegions { get; set; }

        public ScrollBounds ScrollBounds { get; set; }

        public ScrollStyle ScrollStyle { get; set; }

        public DefaultableBoolean CaptionVisible { get; set; }

        public UIElementBorderStyle BorderStyle { get; set; }

        public bool UseFixedHeaders { get; set; }

        #region Для грида

        internal UltraGridBase Grid
        {
            get { return m_grid; }
        }

        /// <summary>
        /// Tells the grid that something it shows has changed.
        /// </summary>
        internal void Changed()
        {
            if (m_grid != null)
                m_grid.LayoutChanged();
        }

        #endregion
    }

    /// <summary>
    /// Уровни данных грида
    /// </summary>
    public class BandsCollection : IEnumerable<UltraGridBand>
    {
        private readonly UltraGridLayout m_layout;
        private readonly List<UltraGridBand> m_bands = new List<UltraGridBand>();

        internal BandsCollection(UltraGridLayout layout)
        {
            m_layout = layout;
        }

        public UltraGridBand this[int index]
        {
            get
            {
                m_layout.Grid.EnsureBound();
                return m_bands[index];
            }
        }

        public int Count
        {
            get
            {
                m_layout.Grid.EnsureBound();
                return m_bands.Count;
            }
        }

        public IEnumerator<UltraGridBand> GetEnumerator()
        {
            m_layout.Grid.EnsureBound();
            return m_bands.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #region Для грида

        /// <summary>
        /// The bands as they are, without binding a pending data source first.
        /// </summary>
        internal List<UltraGridBand> Items
        {
            get { return m_bands; }
        }

        #endregion
    }

    /// <summary>
    /// Уровни, объявленные в конструкторе формы; при привязке списка с тем же именем их колонки
    /// сохраняют свои настройки
    /// </summary>
    public class BandsSerializer
    {
        private readonly List<UltraGridBand> m_bands = new List<UltraGridBand>();

        public void Add(UltraGridBand band)
        {
            if (band == null)
                throw new ArgumentNullException("band");
            m_bands.Add(band);
        }

        internal UltraGridBand Find(string key)
        {
            foreach (UltraGridBand band in m_bands)
                if (string.Equals(band.Key, key, StringComparison.OrdinalIgnoreCase))
                    return band;
            return null;
        }
    }

    /// <summary>
    /// Область группировки: сюда перетаскивают заголовки колонок, чтобы сгруппировать строки
    /// </summary>
    public class GroupByBox
    {
        private readonly Action m_changed;
        private bool m_hidden;

        internal GroupByBox(Action changed)
        {
            m_changed = changed;
        }

        public bool Hidden
        {
            get { return m_hidden; }
            set { m_hidden = value; m_changed(); }
        }

        public Appearance Appearance { get; set; }

        public Appearance BandLabelAppearance { get; set; }

        public Appearance PromptAppearance { get; set; }

        public UIElementBorderStyle BorderStyle { get; set; }
    }
}
