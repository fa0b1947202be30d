// Stand-in for Infragistics.Win.UltraWinTabControl.UltraTabControl, ActiveTabChangedEventArgs and
// ActiveTabChangedEventHandler (Infragistics WinForms): tab headers along the top and, below them, the
// page of the selected tab. A click on a header or SelectedTab in code selects the tab and raises
// ActiveTabChanged. A hidden tab loses its header; when it was selected, the next visible tab is.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabs;

namespace Infragistics.Win.UltraWinTabControl
{
    /// <summary>
    /// Обработчик смены активной вкладки
    /// </summary>
    public delegate void ActiveTabChangedEventHandler(object sender, ActiveTabChangedEventArgs e);

    /// <summary>
    /// Данные события смены активной вкладки
    /// </summary>
    public class ActiveTabChangedEventArgs : EventArgs
    {
        internal ActiveTabChangedEventArgs()
        {
        }
    }

    /// <summary>
    /// Набор вкладок
    /// </summary>
    public class UltraTabControl : Control, ISupportInitialize
    {
        private readonly TabStrip m_strip = new TabStrip();
        private readonly List<UltraTab> m_shownTabs = new List<UltraTab>();
        private UltraTab m_activeTab;
        private UltraTabSharedControlsPage m_sharedControlsPage;

        public UltraTabControl()
        {
            Tabs = new UltraTabsCollection(this);
            m_strip.HeaderClicked += delegate(int index) { SelectedTab = m_shownTabs[index]; };
            Controls.Add(m_strip);
            Size = new Size(200, 100);
        }

        /// <summary>
        /// Вкладки
        /// </summary>
        public UltraTabsCollection Tabs { get; private set; }

        /// <summary>
        /// Активная (показанная) вкладка
        /// </summary>
        public UltraTab ActiveTab
        {
            get { return m_activeTab; }
        }

        /// <summary>
        /// Выбрать вкладку; вызывает ActiveTabChanged
        /// </summary>
        public UltraTab SelectedTab
        {
            get { return m_activeTab; }
            set
            {
                if (value == m_activeTab)
                    return;
                m_activeTab = value;
                UpdateTabs();
                if (ActiveTabChanged != null)
                    ActiveTabChanged(this, new ActiveTabChangedEventArgs());
            }
        }

        /// <summary>
        /// Страница элементов, общих для всех вкладок
        /// </summary>
        public UltraTabSharedControlsPage SharedControlsPage
        {
            get { return m_sharedControlsPage; }
            set
            {
                m_sharedControlsPage = value;
                PerformLayout();
            }
        }

        public UltraTabControlStyle Style { get; set; }

        public ViewStyle ViewStyle { get; set; }

        public DefaultableBoolean ShowTabListButton { get; set; }

        public TabOrientation TabOrientation { get; set; }

        /// <summary>
        /// Сменилась активная вкладка
        /// </summary>
        public event ActiveTabChangedEventHandler ActiveTabChanged;

        public void BeginInit()
        {
        }

        /// <summary>
        /// Shows the tabs and pages once the designer has added them all.
        /// </summary>
        public void EndInit()
        {
            UpdateTabs();
        }

        /// <summary>
        /// Shows the headers of the visible tabs and the page of the active one. An active tab that
        /// was hidden, or no active tab, gives way to the first visible tab.
        /// </summary>
        internal void UpdateTabs()
        {
            m_shownTabs.Clear();
            for (int i = 0; i < Tabs.Count; i++)
                if (Tabs[i].Visible)
                    m_shownTabs.Add(Tabs[i]);
            if ((m_activeTab == null || !m_activeTab.Visible || m_activeTab.Control != this) && m_shownTabs.Count > 0)
            {
                SelectedTab = m_shownTabs[0];
                return;
            }
            List<TabHeader> headers = new List<TabHeader>();
            foreach (UltraTab tab in m_shownTabs)
                headers.Add(new TabHeader { Text = tab.Text, Enabled = tab.Enabled });
            m_strip.SetHeaders(headers, m_shownTabs.IndexOf(m_activeTab));
            for (int i = 0; i < Tabs.Count; i++)
            {
                UltraTab tab = Tabs[i];
                if (tab.TabPage == null)
                    continue;
                tab.TabPage.Visible = tab == m_activeTab;
                tab.TabPage.Enabled = tab.Enabled;
            }
            PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            m_strip.SetBounds(0, 0, Width, m_strip.Height);
            Rectangle page = new Rectangle(1, m_strip.Height, Math.Max(Width - 2, 0), Math.Max(Height - m_strip.Height - 1, 0));
            foreach (Control control in Controls)
            {
                if (control is UltraTabPageControl || control is UltraTabSharedControlsPage)
                    control.Bounds = page;
            }
            if (m_sharedControlsPage != null)
                m_sharedControlsPage.SendToBack();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Pen border = new Pen(SystemColors.ControlDark))
                e.Graphics.DrawRectangle(border, 0, m_strip.Height - 1, Width - 1, Height - m_strip.Height);
        }
    }
}
