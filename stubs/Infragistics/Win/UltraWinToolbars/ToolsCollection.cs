// Stand-in for Infragistics.Win.UltraWinToolbars.ToolsCollection and RootToolsCollection (Infragistics
// WinForms): the tools of a toolbar, a popup menu or an option set, and the manager's root tools.
// Keys are compared without regard to case; a root key is unique. AddTool(key) puts a new instance of
// the root tool with that key on the toolbar or menu, and throws when there is no such root tool.
using System;
using System.Collections.Generic;

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>
    /// Инструменты панели, меню или группы
    /// </summary>
    public class ToolsCollection
    {
        private readonly List<ToolBase> m_tools = new List<ToolBase>();
        private readonly object m_owner;

        /// <param name="owner">UltraToolbarsManager, UltraToolbar, PopupMenuTool или OptionSet</param>
        internal ToolsCollection(object owner)
        {
            m_owner = owner;
        }

        /// <summary>
        /// Инструмент по ключу
        /// </summary>
        public ToolBase this[string key]
        {
            get
            {
                ToolBase tool = Find(key);
                if (tool == null)
                    throw new ArgumentException("Нет инструмента с ключом '" + key + "'.", "key");
                return tool;
            }
        }

        public void AddRange(ToolBase[] tools)
        {
            foreach (ToolBase tool in tools)
                Insert(tool);
            OnStructureChanged();
        }

        /// <summary>
        /// Добавить экземпляр инструмента менеджера с данным ключом
        /// </summary>
        public ToolBase AddTool(string key)
        {
            UltraToolbarsManager manager = Manager;
            if (manager == null)
                throw new InvalidOperationException("Инструменты добавляются после добавления владельца в менеджер панелей.");
            ToolBase root = manager.Tools.Find(key);
            if (root == null)
                throw new ArgumentException("Нет инструмента с ключом '" + key + "'.", "key");
            OptionSet optionSet = m_owner as OptionSet;
            if (optionSet != null)
            {
                // An option set groups the root tools themselves.
                StateButtonTool stateButton = root as StateButtonTool;
                if (stateButton == null)
                    throw new ArgumentException("В группу добавляются только кнопки-переключатели.", "key");
                stateButton.OptionSet = optionSet;
                m_tools.Add(root);
                OnStructureChanged();
                return root;
            }
            ToolBase instance = root.CreateInstance();
            Insert(instance);
            OnStructureChanged();
            return instance;
        }

        #region Для менеджера

        /// <summary>
        /// The manager the owner of this collection belongs to, or null.
        /// </summary>
        internal UltraToolbarsManager Manager
        {
            get
            {
                if (m_owner is UltraToolbarsManager)
                    return (UltraToolbarsManager)m_owner;
                if (m_owner is UltraToolbar)
                    return ((UltraToolbar)m_owner).Manager;
                if (m_owner is ToolBase)
                    return ((ToolBase)m_owner).Manager;
                if (m_owner is OptionSet)
                    return ((OptionSet)m_owner).Manager;
                return null;
            }
        }

        internal int Count
        {
            get { return m_tools.Count; }
        }

        internal ToolBase this[int index]
        {
            get { return m_tools[index]; }
        }

        internal ToolBase Find(string key)
        {
            foreach (ToolBase tool in m_tools)
                if (string.Equals(tool.Key, key, StringComparison.OrdinalIgnoreCase))
                    return tool;
            return null;
        }

        internal virtual void Insert(ToolBase tool)
        {
            if (tool == null)
                throw new ArgumentNullException("tool");
            tool.ParentCollection = this;
            m_tools.Add(tool);
        }

        internal void OnStructureChanged()
        {
            UltraToolbarsManager manager = Manager;
            if (manager != null)
                manager.OnStructureChanged();
        }

        #endregion
    }

    /// <summary>
    /// Инструменты менеджера панелей (корневые)
    /// </summary>
    public class RootToolsCollection : ToolsCollection
    {
        internal RootToolsCollection(UltraToolbarsManager manager)
            : base(manager)
        {
        }

        /// <summary>
        /// Добавить инструмент; возвращает его номер
        /// </summary>
        public int Add(ToolBase tool)
        {
            Insert(tool);
            OnStructureChanged();
            return Count - 1;
        }

        /// <summary>
        /// Номер инструмента с данным ключом, -1 - нет такого
        /// </summary>
        public int IndexOf(string key)
        {
            for (int i = 0; i < Count; i++)
                if (string.Equals(this[i].Key, key, StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }

        internal override void Insert(ToolBase tool)
        {
            if (tool != null && Find(tool.Key) != null)
                throw new ArgumentException("Инструмент с ключом '" + tool.Key + "' уже есть.", "tool");
            base.Insert(tool);
        }
    }
}
