// Stand-in for Infragistics.Win.UltraWinStatusBar.UltraStatusPanel, ProgressBarInfo and
// StatusPanelsCollection (Infragistics WinForms): a panel of the status bar (text or progress
// indicator) and the bar's list of panels. A change to a panel redraws the bar.
using System;
using System.Collections.Generic;

namespace Infragistics.Win.UltraWinStatusBar
{
    /// <summary>
    /// Панель строки состояния
    /// </summary>
    public class UltraStatusPanel
    {
        private string m_text;
        private bool m_visible = true;
        private int m_width = 100;
        private PanelSizingMode m_sizingMode;
        private PanelStyle m_style;

        public UltraStatusPanel()
        {
            ProgressBarInfo = new ProgressBarInfo(this);
        }

        public string Key { get; set; }

        public string Text
        {
            get { return m_text; }
            set { m_text = value; OnChanged(); }
        }

        public bool Visible
        {
            get { return m_visible; }
            set { m_visible = value; OnChanged(); }
        }

        /// <summary>
        /// Ширина панели (для PanelSizingMode.Fixed и индикаторов)
        /// </summary>
        public int Width
        {
            get { return m_width; }
            set { m_width = value; OnChanged(); }
        }

        public PanelSizingMode SizingMode
        {
            get { return m_sizingMode; }
            set { m_sizingMode = value; OnChanged(); }
        }

        public PanelStyle Style
        {
            get { return m_style; }
            set { m_style = value; OnChanged(); }
        }

        /// <summary>
        /// Индикатор хода работы панели
        /// </summary>
        public ProgressBarInfo ProgressBarInfo { get; private set; }

        public DefaultableBoolean WrapText { get; set; }

        /// <summary>
        /// Подсказка при наведении на панель
        /// </summary>
        public string ToolTipText { get; set; }

        /// <summary>
        /// The status bar showing this panel.
        /// </summary>
        internal UltraStatusBar StatusBar { get; set; }

        internal void OnChanged()
        {
            if (StatusBar != null)
                StatusBar.Invalidate();
        }
    }

    /// <summary>
    /// Индикатор хода работы панели
    /// </summary>
    public class ProgressBarInfo
    {
        private readonly UltraStatusPanel m_panel;
        private int m_maximum = 100;
        private int m_value;
        private string m_label;

        internal ProgressBarInfo(UltraStatusPanel panel)
        {
            m_panel = panel;
        }

        public int Maximum
        {
            get { return m_maximum; }
            set { m_maximum = value; m_panel.OnChanged(); }
        }

        public int Value
        {
            get { return m_value; }
            set { m_value = value; m_panel.OnChanged(); }
        }

        /// <summary>
        /// Надпись поверх индикатора
        /// </summary>
        public string Label
        {
            get { return m_label; }
            set { m_label = value; m_panel.OnChanged(); }
        }

        public int SegmentWidth { get; set; }
    }

    /// <summary>
    /// Панели строки состояния
    /// </summary>
    public class StatusPanelsCollection
    {
        private readonly List<UltraStatusPanel> m_panels = new List<UltraStatusPanel>();
        private readonly UltraStatusBar m_owner;

        internal StatusPanelsCollection(UltraStatusBar owner)
        {
            m_owner = owner;
        }

        public UltraStatusPanel this[int index]
        {
            get { return m_panels[index]; }
        }

        public void AddRange(UltraStatusPanel[] panels)
        {
            foreach (UltraStatusPanel panel in panels)
            {
                panel.StatusBar = m_owner;
                m_panels.Add(panel);
            }
            m_owner.Invalidate();
        }

        internal int Count
        {
            get { return m_panels.Count; }
        }
    }
}
