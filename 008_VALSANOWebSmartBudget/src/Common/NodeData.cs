using System.Collections.Generic;
using Infragistics.Win.UltraWinTree;
using VALSANO.Web.SmartBudget.Forms;

namespace VALSANO.Web.SmartBudget.Common
{
    /// <summary>
    /// Данные элемента дерева менеджера кэша: файл или папка, ее разрешенные и видимые операции и
    /// выбранная операция. Операция папки передается ее привязанным дочерним элементам.
    /// </summary>
    public class NodeData
    {
        #region Поля

        private readonly UltraTreeNode m_node;
        private readonly string m_path;
        private readonly bool m_isFile;
        private readonly NodeState m_allowedStates;
        private readonly NodeState m_visibleStates;
        private readonly List<NodeData> m_childs = new List<NodeData>();

        private NodeState m_state = NodeState.None;

        #endregion

        /// <summary>
        /// Данные элемента дерева
        /// </summary>
        /// <param name="node">узел дерева</param>
        /// <param name="path">путь к файлу или папке (пустой у корневых узлов)</param>
        /// <param name="isFile">элемент - файл</param>
        /// <param name="allowedStates">операции, которые можно выбрать для элемента</param>
        /// <param name="visibleStates">операции, видимые в контекстном меню элемента</param>
        public NodeData(UltraTreeNode node, string path, bool isFile, NodeState allowedStates, NodeState visibleStates)
        {
            m_node = node;
            m_path = path;
            m_isFile = isFile;
            m_allowedStates = allowedStates;
            m_visibleStates = visibleStates;
        }

        #region Свойства

        /// <summary>
        /// Элемент - файл
        /// </summary>
        public bool IsFile
        {
            get { return m_isFile; }
        }

        /// <summary>
        /// Путь к файлу или папке
        /// </summary>
        public string Path
        {
            get { return m_path; }
        }

        /// <summary>
        /// Операции, видимые в контекстном меню
        /// </summary>
        public NodeState VisibleStates
        {
            get { return m_visibleStates; }
        }

        /// <summary>
        /// Выбранная операция. Неразрешенная операция элементом не выбирается (None разрешено
        /// всегда), но передается привязанным дочерним элементам. Выбор меняет картинку узла.
        /// </summary>
        public NodeState State
        {
            get { return m_state; }
            set
            {
                if (value == NodeState.None || (m_allowedStates & value) == value)
                {
                    m_state = value;
                    FormSelectTemporary.EvalIcon(m_node);
                }
                foreach (NodeData child in m_childs)
                    child.State = value;
            }
        }

        #endregion

        /// <summary>
        /// Привязывает дочерние узлы: их операция будет следовать операции этого элемента
        /// </summary>
        public void BindChilds()
        {
            m_childs.Clear();
            foreach (UltraTreeNode child in m_node.Nodes)
            {
                NodeData data = child.Tag as NodeData;
                if (data != null)
                    m_childs.Add(data);
            }
        }
    }
}
