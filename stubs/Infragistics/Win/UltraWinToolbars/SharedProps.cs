// Stand-in for Infragistics.Win.UltraWinToolbars.SharedProps, InstanceProps, AppearancesSmall and
// AppearancesLarge (Infragistics WinForms): the properties a tool shares with every instance of it
// (caption, images, enabled, visible ...) and those of one instance (separator before it, its own
// caption). A change is shown at once on every button and menu item of the tool.
using System;

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>
    /// Свойства инструмента, общие для всех его экземпляров на панелях и в меню
    /// </summary>
    public class SharedProps
    {
        private readonly ToolBase m_tool;
        private string m_caption;
        private string m_toolTipText;
        private bool m_enabled = true;
        private bool m_visible = true;
        private ToolDisplayStyle m_displayStyle;

        internal SharedProps(ToolBase tool)
        {
            m_tool = tool;
            AppearancesSmall = new AppearancesSmall(this);
            AppearancesLarge = new AppearancesLarge(this);
        }

        public string Caption
        {
            get { return m_caption; }
            set { m_caption = value; OnChanged(); }
        }

        public string ToolTipText
        {
            get { return m_toolTipText; }
            set { m_toolTipText = value; OnChanged(); }
        }

        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; OnChanged(); }
        }

        public bool Visible
        {
            get { return m_visible; }
            set { m_visible = value; OnChanged(); }
        }

        public ToolDisplayStyle DisplayStyle
        {
            get { return m_displayStyle; }
            set { m_displayStyle = value; OnChanged(); }
        }

        public AppearancesSmall AppearancesSmall { get; private set; }

        public AppearancesLarge AppearancesLarge { get; private set; }

        public string CustomizerCaption { get; set; }

        public string AccessibleName { get; set; }

        public MenuMergeType MergeType { get; set; }

        public int MergeOrder { get; set; }

        public bool AllowMultipleInstances { get; set; }

        internal void OnChanged()
        {
            m_tool.OnChanged();
        }
    }

    /// <summary>
    /// Свойства одного экземпляра инструмента
    /// </summary>
    public class InstanceProps
    {
        private readonly ToolBase m_tool;
        private bool m_isFirstInGroup;
        private string m_caption;
        private ToolDisplayStyle m_displayStyle;

        internal InstanceProps(ToolBase tool)
        {
            m_tool = tool;
        }

        /// <summary>
        /// Отделять ли экземпляр от предыдущих разделителем
        /// </summary>
        public bool IsFirstInGroup
        {
            get { return m_isFirstInGroup; }
            set { m_isFirstInGroup = value; m_tool.OnStructureChanged(); }
        }

        /// <summary>
        /// Заголовок экземпляра вместо общего
        /// </summary>
        public string Caption
        {
            get { return m_caption; }
            set { m_caption = value; m_tool.OnChanged(); }
        }

        /// <summary>
        /// Вид экземпляра вместо общего; Default - общий
        /// </summary>
        public ToolDisplayStyle DisplayStyle
        {
            get { return m_displayStyle; }
            set { m_displayStyle = value; m_tool.OnChanged(); }
        }
    }

    /// <summary>
    /// Маленькие изображения инструмента
    /// </summary>
    public class AppearancesSmall
    {
        private readonly SharedProps m_props;
        private Appearance m_appearance;

        internal AppearancesSmall(SharedProps props)
        {
            m_props = props;
            AppearanceOnMenu = NewAppearance();
            AppearanceOnToolbar = NewAppearance();
        }

        /// <summary>
        /// Оформление инструмента и на панелях, и в меню
        /// </summary>
        public Appearance Appearance
        {
            get { return m_appearance; }
            set
            {
                if (m_appearance != null)
                    m_appearance.Changed -= Appearance_Changed;
                m_appearance = value;
                if (m_appearance != null)
                    m_appearance.Changed += Appearance_Changed;
                m_props.OnChanged();
            }
        }

        public Appearance AppearanceOnMenu { get; private set; }

        public Appearance AppearanceOnToolbar { get; private set; }

        private Appearance NewAppearance()
        {
            Appearance appearance = new Appearance();
            appearance.Changed += Appearance_Changed;
            return appearance;
        }

        private void Appearance_Changed(object sender, EventArgs e)
        {
            m_props.OnChanged();
        }
    }

    /// <summary>
    /// Большие изображения инструмента
    /// </summary>
    public class AppearancesLarge
    {
        private readonly SharedProps m_props;

        internal AppearancesLarge(SharedProps props)
        {
            m_props = props;
            AppearanceOnMenu = new Appearance();
            AppearanceOnMenu.Changed += delegate { m_props.OnChanged(); };
            AppearanceOnToolbar = new Appearance();
            AppearanceOnToolbar.Changed += delegate { m_props.OnChanged(); };
        }

        public Appearance AppearanceOnMenu { get; private set; }

        public Appearance AppearanceOnToolbar { get; private set; }
    }
}
