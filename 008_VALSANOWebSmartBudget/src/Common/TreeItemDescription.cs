namespace VALSANO.Web.SmartBudget.Common
{
    /// <summary>
    /// Описание вида файлов или папок кэша: шаблон имени (с * в начале или в конце), подпись в
    /// дереве (с * - подстановка части имени), операции, обход вложенных папок.
    /// </summary>
    public class TreeItemDescription
    {
        #region Поля

        private readonly string m_itemName;
        private readonly string m_itemAlias;
        private readonly NodeState m_allowedStates;
        private readonly NodeState m_visibleStates;
        private readonly bool m_searchSubDirs;
        private readonly bool m_removeNoUniquePart;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Описание без обхода вложенных папок; в подпись идет часть имени после шаблона
        /// </summary>
        public TreeItemDescription(string itemName, string itemAlias, NodeState allowedStates, NodeState visibleStates)
            : this(itemName, itemAlias, allowedStates, visibleStates, false)
        {
        }

        /// <summary>
        /// Описание; в подпись идет часть имени после шаблона
        /// </summary>
        public TreeItemDescription(string itemName, string itemAlias, NodeState allowedStates, NodeState visibleStates,
                                   bool searchSubDirs)
            : this(itemName, itemAlias, allowedStates, visibleStates, searchSubDirs, true)
        {
        }

        /// <summary>
        /// Описание
        /// </summary>
        /// <param name="itemName">шаблон имени</param>
        /// <param name="itemAlias">подпись в дереве</param>
        /// <param name="allowedStates">разрешенные операции</param>
        /// <param name="visibleStates">операции контекстного меню</param>
        /// <param name="searchSubDirs">показывать вложенные папки</param>
        /// <param name="removeNoUniquePart">убирать из подписи общую часть имени (шаблон)</param>
        public TreeItemDescription(string itemName, string itemAlias, NodeState allowedStates, NodeState visibleStates,
                                   bool searchSubDirs, bool removeNoUniquePart)
        {
            m_itemName = itemName;
            m_itemAlias = itemAlias;
            m_allowedStates = allowedStates;
            m_visibleStates = visibleStates;
            m_searchSubDirs = searchSubDirs;
            m_removeNoUniquePart = removeNoUniquePart;
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Шаблон имени
        /// </summary>
        public string ItemName
        {
            get { return m_itemName; }
        }

        /// <summary>
        /// Подпись в дереве
        /// </summary>
        public string ItemAlias
        {
            get { return m_itemAlias; }
        }

        /// <summary>
        /// Разрешенные операции
        /// </summary>
        public NodeState AllowedStates
        {
            get { return m_allowedStates; }
        }

        /// <summary>
        /// Операции контекстного меню
        /// </summary>
        public NodeState VisibleStates
        {
            get { return m_visibleStates; }
        }

        /// <summary>
        /// Показывать вложенные папки
        /// </summary>
        public bool SearchSubDirs
        {
            get { return m_searchSubDirs; }
        }

        /// <summary>
        /// Убирать из подписи общую часть имени
        /// </summary>
        public bool RemoveNoUniquePart
        {
            get { return m_removeNoUniquePart; }
        }

        #endregion
    }
}
