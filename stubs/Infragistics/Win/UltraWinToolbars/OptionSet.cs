// Stand-in for Infragistics.Win.UltraWinToolbars.OptionSet and OptionSetsCollection (Infragistics
// WinForms): a group of state buttons of which only one is checked at a time. With AllowAllUp a click
// on the checked button unchecks it; without, one stays checked.
using System;
using System.Collections.Generic;

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>
    /// Группа кнопок-переключателей
    /// </summary>
    public class OptionSet
    {
        internal OptionSet(UltraToolbarsManager manager, bool allowAllUp, string key)
        {
            Manager = manager;
            AllowAllUp = allowAllUp;
            Key = key;
            Tools = new ToolsCollection(this);
        }

        /// <summary>
        /// Кнопки группы
        /// </summary>
        public ToolsCollection Tools { get; private set; }

        internal UltraToolbarsManager Manager { get; private set; }

        internal string Key { get; private set; }

        /// <summary>
        /// Whether a click on the checked button unchecks it, leaving none checked.
        /// </summary>
        internal bool AllowAllUp { get; private set; }

        internal IEnumerable<StateButtonTool> Members
        {
            get
            {
                for (int i = 0; i < Tools.Count; i++)
                    yield return (StateButtonTool)Tools[i];
            }
        }
    }

    /// <summary>
    /// Группы кнопок-переключателей менеджера
    /// </summary>
    public class OptionSetsCollection
    {
        private readonly List<OptionSet> m_sets = new List<OptionSet>();
        private readonly UltraToolbarsManager m_manager;

        internal OptionSetsCollection(UltraToolbarsManager manager)
        {
            m_manager = manager;
        }

        /// <summary>
        /// Создать группу; возвращает ее номер
        /// </summary>
        public int Add(bool allowAllUp, string key)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("Не задан ключ группы.", "key");
            foreach (OptionSet set in m_sets)
                if (string.Equals(set.Key, key, StringComparison.OrdinalIgnoreCase))
                    throw new ArgumentException("Группа с ключом '" + key + "' уже есть.", "key");
            m_sets.Add(new OptionSet(m_manager, allowAllUp, key));
            return m_sets.Count - 1;
        }

        public OptionSet this[int index]
        {
            get { return m_sets[index]; }
        }
    }
}
