// Stand-in for Infragistics.Win.UltraWinGrid.UltraGridOverride (Infragistics WinForms): the behaviour
// and appearance settings of a grid (DisplayLayout.Override) or of one band (band.Override). A band's
// value that is left at Default takes the grid's value. Every change redraws the grid.
using System;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Настройки поведения и оформления грида или уровня
    /// </summary>
    public class UltraGridOverride
    {
        private readonly Action m_changed;
        private CellClickAction m_cellClickAction;
        private DefaultableBoolean m_allowUpdate;
        private DefaultableBoolean m_allowRowFiltering;
        private DefaultableBoolean m_rowSelectors;
        private DefaultableBoolean m_allowGroupBy;
        private DefaultableBoolean m_summaryFooterCaptionVisible;
        private HeaderClickAction m_headerClickAction;
        private FilterUIType m_filterUIType;
        private FilterOperatorDefaultValue m_filterOperatorDefaultValue;
        private Appearance m_rowAlternateAppearance;
        private Appearance m_rowAppearance;
        private Appearance m_cellAppearance;
        private Appearance m_headerAppearance;
        private Appearance m_activeRowAppearance;
        private Appearance m_selectedRowAppearance;
        private Appearance m_groupByRowAppearance;
        private Appearance m_rowSelectorAppearance;

        internal UltraGridOverride(Action changed)
        {
            m_changed = changed;
        }

        #region Поведение

        public CellClickAction CellClickAction
        {
            get { return m_cellClickAction; }
            set { m_cellClickAction = value; Changed(); }
        }

        public DefaultableBoolean AllowUpdate
        {
            get { return m_allowUpdate; }
            set { m_allowUpdate = value; Changed(); }
        }

        /// <summary>
        /// Setting this or any other auto-property in this class only stores the value. It raises
        /// no change, so the grid is not redrawn, whereas the Infragistics override notifies its
        /// owner when any property changes.
        /// </summary>
        public DefaultableBoolean AllowDelete { get; set; }

        public AllowAddNew AllowAddNew { get; set; }

        public DefaultableBoolean AllowGroupBy
        {
            get { return m_allowGroupBy; }
            set { m_allowGroupBy = value; Changed(); }
        }

        public HeaderClickAction HeaderClickAction
        {
            get { return m_headerClickAction; }
            set { m_headerClickAction = value; Changed(); }
        }

        public DefaultableBoolean RowSelectors
        {
            get { return m_rowSelectors; }
            set { m_rowSelectors = value; Changed(); }
        }

        public DefaultableBoolean AllowRowFiltering
        {
            get { return m_allowRowFiltering; }
            set { m_allowRowFiltering = value; Changed(); }
        }

        public FilterUIType FilterUIType
        {
            get { return m_filterUIType; }
            set { m_filterUIType = value; Changed(); }
        }

        public FilterEvaluationTrigger FilterEvaluationTrigger { get; set; }

        public FilterOperatorDefaultValue FilterOperatorDefaultValue
        {
            get { return m_filterOperatorDefaultValue; }
            set { m_filterOperatorDefaultValue = value; Changed(); }
        }

        public FilterClearButtonLocation FilterClearButtonLocation { get; set; }

        public DefaultableBoolean SummaryFooterCaptionVisible
        {
            get { return m_summaryFooterCaptionVisible; }
            set { m_summaryFooterCaptionVisible = value; Changed(); }
        }

        public AllowRowSummaries AllowRowSummaries { get; set; }

        public AllowColSizing AllowColSizing { get; set; }

        public AllowColMoving AllowColMoving { get; set; }

        public AllowColSwapping AllowColSwapping { get; set; }

        public AllowGroupMoving AllowGroupMoving { get; set; }

        public AllowGroupSwapping AllowGroupSwapping { get; set; }

        public AllowMultiCellOperation AllowMultiCellOperations { get; set; }

        public ColumnAutoSizeMode ColumnAutoSizeMode { get; set; }

        public ColumnSizingArea ColumnSizingArea { get; set; }

        public RowSelectorHeaderStyle RowSelectorHeaderStyle { get; set; }

        #endregion

        #region Оформление

        /// <summary>
        /// Оформление чередующихся (четных) строк
        /// </summary>
        public Appearance RowAlternateAppearance
        {
            get
            {
                if (m_rowAlternateAppearance == null)
                    m_rowAlternateAppearance = Watch(new Appearance());
                return m_rowAlternateAppearance;
            }
            set { m_rowAlternateAppearance = Watch(value); Changed(); }
        }

        /// <summary>
        /// This getter returns null until a value is set, and so do the other appearance getters
        /// below except RowAlternateAppearance. Reading one of them to change it therefore throws.
        /// In Infragistics, reading such a property creates the Appearance, as
        /// RowAlternateAppearance does here.
        /// </summary>
        public Appearance RowAppearance
        {
            get { return m_rowAppearance; }
            set { m_rowAppearance = Watch(value); Changed(); }
        }

        public Appearance CellAppearance
        {
            get { return m_cellAppearance; }
            set { m_cellAppearance = Watch(value); Changed(); }
        }

        public Appearance HeaderAppearance
        {
            get { return m_headerAppearance; }
            set { m_headerAppearance = Watch(value); Changed(); }
        }

        public Appearance ActiveRowAppearance
        {
            get { return m_activeRowAppearance; }
            set { m_activeRowAppearance = Watch(value); Changed(); }
        }

        public Appearance SelectedRowAppearance
        {
            get { return m_selectedRowAppearance; }
            set { m_selectedRowAppearance = Watch(value); Changed(); }
        }

        public Appearance GroupByRowAppearance
        {
            get { return m_groupByRowAppearance; }
            set { m_groupByRowAppearance = Watch(value); Changed(); }
        }

        public Appearance RowSelectorAppearance
        {
            get { return m_rowSelectorAppearance; }
            set { m_rowSelectorAppearance = Watch(value); Changed(); }
        }

        public Appearance ActiveCellAppearance { get; set; }

        public Appearance CardAreaAppearance { get; set; }

        public Appearance TemplateAddRowAppearance { get; set; }

        public UIElementBorderStyle BorderStyleCell { get; set; }

        public UIElementBorderStyle BorderStyleRow { get; set; }

        public int CellPadding { get; set; }

        public HeaderStyle HeaderStyle { get; set; }

        #endregion

        #region Для грида

        /// <summary>
        /// The first value that is set, looking at this override and then at the next one.
        /// </summary>
        internal static T Resolve<T>(UltraGridOverride first, UltraGridOverride second, Func<UltraGridOverride, T> get)
        {
            T value = get(first);
            if (second != null && Equals(value, default(T)))
                value = get(second);
            return value;
        }

        private Appearance Watch(Appearance appearance)
        {
            if (appearance != null)
            {
                appearance.Changed -= OnAppearanceChanged;
                appearance.Changed += OnAppearanceChanged;
            }
            return appearance;
        }

        private void OnAppearanceChanged(object sender, EventArgs e)
        {
            Changed();
        }

        private void Changed()
        {
            if (m_changed != null)
                m_changed();
        }

        #endregion
    }
}
