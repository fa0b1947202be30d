// Stand-in for Infragistics.Win.UltraWinTree.SelectedNodesCollection (Infragistics WinForms, tree
// assembly): the selected nodes of an UltraTree. The tree selects one node at a time (the library's
// default selection type), so it holds no more than one node.
using System.Collections.Generic;

namespace Infragistics.Win.UltraWinTree
{
    /// <summary>
    /// Выделенные узлы дерева
    /// </summary>
    public class SelectedNodesCollection
    {
        private readonly List<UltraTreeNode> m_nodes = new List<UltraTreeNode>();

        internal SelectedNodesCollection()
        {
        }

        public int Count
        {
            get { return m_nodes.Count; }
        }

        public UltraTreeNode this[int index]
        {
            get { return m_nodes[index]; }
        }

        /// <summary>
        /// Выделенные узлы массивом
        /// </summary>
        public object[] All
        {
            get { return m_nodes.ToArray(); }
        }

        internal bool Contains(UltraTreeNode node)
        {
            return m_nodes.Contains(node);
        }

        internal void Add(UltraTreeNode node)
        {
            m_nodes.Add(node);
        }

        internal bool Remove(UltraTreeNode node)
        {
            return m_nodes.Remove(node);
        }

        internal void Clear()
        {
            m_nodes.Clear();
        }
    }
}
