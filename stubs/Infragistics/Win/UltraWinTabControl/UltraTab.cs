// Stand-in for Infragistics.Win.UltraWinTabControl.UltraTab and UltraTabsCollection (Infragistics
// WinForms): a tab of the tab control (header text, key, its page) and the control's list of tabs.
// Hiding or disabling a tab updates the control at once.
using System;
using System.Collections.Generic;

namespace Infragistics.Win.UltraWinTabControl
{
    /// <summary>
    /// Вкладка
    /// </summary>
    public class UltraTab
    {
        private string m_text;
        private bool m_visible = true;
        private bool m_enabled = true;

        /// <summary>
        /// Страница с элементами вкладки
        /// </summary>
        public UltraTabPageControl TabPage { get; set; }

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

        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; OnChanged(); }
        }

        /// <summary>
        /// Номер вкладки в списке вкладок
        /// </summary>
        public int Index
        {
            get { return Control == null ? -1 : Control.Tabs.IndexOf(this); }
        }

        /// <summary>
        /// The tab control this tab belongs to.
        /// </summary>
        internal UltraTabControl Control { get; set; }

        private void OnChanged()
        {
            if (Control != null)
                Control.UpdateTabs();
        }
    }

    /// <summary>
    /// Вкладки элемента
    /// </summary>
    public class UltraTabsCollection
    {
        private readonly List<UltraTab> m_tabs = new List<UltraTab>();
        private readonly UltraTabControl m_owner;

        internal UltraTabsCollection(UltraTabControl owner)
        {
            m_owner = owner;
        }

        public UltraTab this[int index]
        {
            get { return m_tabs[index]; }
        }

        /// <summary>
        /// Вкладка по ключу
        /// </summary>
        public UltraTab this[string key]
        {
            get
            {
                foreach (UltraTab tab in m_tabs)
                    if (string.Equals(tab.Key, key, StringComparison.OrdinalIgnoreCase))
                        return tab;
                throw new ArgumentException("Нет вкладки с ключом '" + key + "'.", "key");
            }
        }

        public void AddRange(UltraTab[] tabs)
        {
            foreach (UltraTab tab in tabs)
            {
                tab.Control = m_owner;
                m_tabs.Add(tab);
            }
            m_owner.UpdateTabs();
        }

        internal int Count
        {
            get { return m_tabs.Count; }
        }

        internal int IndexOf(UltraTab tab)
        {
            return m_tabs.IndexOf(tab);
        }
    }
}
