// Stand-in for Infragistics.Win.UltraWinToolbars.UltraToolbar, ToolbarSettings and ToolbarsCollection
// (Infragistics WinForms): a toolbar (or, with IsMainMenuBar, the form's main menu) holding tool
// instances, its settings, and the manager's list of toolbars. Toolbars are shown at the top of the
// form, one row each, ordered by DockedRow and DockedColumn.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>
    /// Панель инструментов
    /// </summary>
    public class UltraToolbar
    {
        private int m_dockedColumn;
        private int m_dockedRow;
        private string m_text;
        private bool m_visible = true;
        private bool m_isMainMenuBar;

        /// <param name="key">Ключ панели; пустой ключ - ArgumentException</param>
        public UltraToolbar(string key)
        {
            if (key == null || key.Trim().Length == 0)
                throw new ArgumentException("Не задан ключ панели.", "key");
            Key = key;
            Tools = new ToolsCollection(this);
            Settings = new ToolbarSettings();
        }

        internal string Key { get; private set; }

        /// <summary>
        /// Экземпляры инструментов панели
        /// </summary>
        public ToolsCollection Tools { get; private set; }

        /// <summary>
        /// Экземпляры инструментов панели (так их задает конструктор форм)
        /// </summary>
        public ToolsCollection NonInheritedTools
        {
            get { return Tools; }
        }

        public ToolbarSettings Settings { get; private set; }

        public int DockedColumn
        {
            get { return m_dockedColumn; }
            set { m_dockedColumn = value; OnStructureChanged(); }
        }

        public int DockedRow
        {
            get { return m_dockedRow; }
            set { m_dockedRow = value; OnStructureChanged(); }
        }

        /// <summary>
        /// Заголовок панели
        /// </summary>
        public string Text
        {
            get { return m_text; }
            set { m_text = value; OnStructureChanged(); }
        }

        public bool Visible
        {
            get { return m_visible; }
            set { m_visible = value; OnStructureChanged(); }
        }

        /// <summary>
        /// Главное меню формы: инструменты показываются пунктами меню
        /// </summary>
        public bool IsMainMenuBar
        {
            get { return m_isMainMenuBar; }
            set { m_isMainMenuBar = value; OnStructureChanged(); }
        }

        /// <summary>
        /// Высота панели на форме; 0, пока панель не показана
        /// </summary>
        public int Height
        {
            get { return Manager == null ? 0 : Manager.GetToolbarHeight(this); }
        }

        public bool ShowInToolbarList { get; set; }

        public Size FloatingSize { get; set; }

        public Point FloatingLocation { get; set; }

        internal UltraToolbarsManager Manager { get; set; }

        private void OnStructureChanged()
        {
            if (Manager != null)
                Manager.OnStructureChanged();
        }
    }

    /// <summary>
    /// Настройки панелей
    /// </summary>
    public class ToolbarSettings
    {
        internal ToolbarSettings()
        {
        }

        public DefaultableBoolean AllowCustomize { get; set; }

        public DefaultableBoolean AllowHiding { get; set; }

        public DefaultableBoolean AllowFloating { get; set; }

        public DefaultableBoolean AllowDockLeft { get; set; }

        public DefaultableBoolean AllowDockBottom { get; set; }

        public DefaultableBoolean AllowDockRight { get; set; }

        public DefaultableBoolean AllowDockTop { get; set; }

        public DefaultableBoolean FillEntireRow { get; set; }

        public DefaultableBoolean UseLargeImages { get; set; }
    }

    /// <summary>
    /// Панели менеджера
    /// </summary>
    public class ToolbarsCollection
    {
        private readonly List<UltraToolbar> m_toolbars = new List<UltraToolbar>();
        private readonly UltraToolbarsManager m_manager;

        internal ToolbarsCollection(UltraToolbarsManager manager)
        {
            m_manager = manager;
        }

        public UltraToolbar this[int index]
        {
            get { return m_toolbars[index]; }
        }

        /// <summary>
        /// Панель по ключу
        /// </summary>
        public UltraToolbar this[string key]
        {
            get
            {
                foreach (UltraToolbar toolbar in m_toolbars)
                    if (string.Equals(toolbar.Key, key, StringComparison.OrdinalIgnoreCase))
                        return toolbar;
                throw new ArgumentException("Нет панели с ключом '" + key + "'.", "key");
            }
        }

        /// <summary>
        /// Добавить панель; возвращает ее номер
        /// </summary>
        public int Add(UltraToolbar toolbar)
        {
            Insert(toolbar);
            m_manager.OnStructureChanged();
            return m_toolbars.Count - 1;
        }

        public void AddRange(UltraToolbar[] toolbars)
        {
            foreach (UltraToolbar toolbar in toolbars)
                Insert(toolbar);
            m_manager.OnStructureChanged();
        }

        internal int Count
        {
            get { return m_toolbars.Count; }
        }

        private void Insert(UltraToolbar toolbar)
        {
            if (toolbar == null)
                throw new ArgumentNullException("toolbar");
            foreach (UltraToolbar other in m_toolbars)
                if (string.Equals(other.Key, toolbar.Key, StringComparison.OrdinalIgnoreCase))
                    throw new ArgumentException("Панель с ключом '" + toolbar.Key + "' уже есть.", "toolbar");
            toolbar.Manager = m_manager;
            m_toolbars.Add(toolbar);
        }
    }
}
