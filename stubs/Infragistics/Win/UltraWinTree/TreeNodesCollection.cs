// Stand-in for Infragistics.Win.UltraWinTree.TreeNodesCollection (Infragistics WinForms, tree
// assembly): the root nodes of an UltraTree or the child nodes of an UltraTreeNode. Adding a node
// sets its Parent, Index and Control; a key already used in the tree throws ArgumentException and
// leaves the collection as it was. Enumeration walks a copy, so the loop body may move nodes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Infragistics.Win.UltraWinTree
{
    /// <summary>
    /// Коллекция узлов дерева
    /// </summary>
    public class TreeNodesCollection : IEnumerable
    {
        private readonly List<UltraTreeNode> m_nodes = new List<UltraTreeNode>();
        private readonly UltraTree m_tree;

        internal TreeNodesCollection(UltraTree tree)
        {
            m_tree = tree;
        }

        internal TreeNodesCollection(UltraTreeNode parentNode)
        {
            ParentNode = parentNode;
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
        /// Узел этой коллекции по ключу (без учета регистра, если точного совпадения нет)
        /// </summary>
        public UltraTreeNode this[string key]
        {
            get
            {
                UltraTreeNode found = m_nodes.Find(node => string.Equals(node.Key, key, StringComparison.Ordinal));
                if (found == null)
                    found = m_nodes.Find(node => string.Equals(node.Key, key, StringComparison.OrdinalIgnoreCase));
                if (found == null)
                    throw new ArgumentException("Нет узла с ключом '" + key + "'.", "key");
                return found;
            }
        }

        /// <summary>
        /// Добавить узел в конец коллекции
        /// </summary>
        /// <returns>Номер добавленного узла</returns>
        public int Add(UltraTreeNode node)
        {
            InsertNode(m_nodes.Count, node);
            return m_nodes.Count - 1;
        }

        /// <summary>
        /// Добавить новый узел без ключа в конец коллекции и сделать его активным
        /// </summary>
        public UltraTreeNode Add()
        {
            UltraTreeNode node = new UltraTreeNode();
            Add(node);
            if (Tree != null)
                Tree.ActiveNode = node;
            return node;
        }

        /// <summary>
        /// Добавить новый узел с ключом (он же текст) в конец коллекции
        /// </summary>
        public UltraTreeNode Add(string key)
        {
            UltraTreeNode node = new UltraTreeNode(key);
            Add(node);
            return node;
        }

        /// <summary>
        /// Добавить новый узел с ключом и текстом в конец коллекции
        /// </summary>
        public UltraTreeNode Add(string key, string text)
        {
            UltraTreeNode node = new UltraTreeNode(key, text);
            Add(node);
            return node;
        }

        /// <summary>
        /// Вставить новый узел с ключом и текстом под номером index
        /// </summary>
        public UltraTreeNode Insert(int index, string key, string text)
        {
            if (index < 0 || index > m_nodes.Count)
                throw new ArgumentOutOfRangeException("index");
            UltraTreeNode node = new UltraTreeNode(key, text);
            InsertNode(index, node);
            return node;
        }

        /// <summary>
        /// Убрать все узлы коллекции
        /// </summary>
        public void Clear()
        {
            for (int i = m_nodes.Count - 1; i >= 0; i--)
                RemoveNode(m_nodes[i], false);
        }

        public IEnumerator GetEnumerator()
        {
            return m_nodes.ToArray().GetEnumerator();
        }

        #region Для узлов и дерева

        /// <summary>
        /// The node owning this collection, or null for the tree's root nodes.
        /// </summary>
        internal UltraTreeNode ParentNode { get; private set; }

        /// <summary>
        /// The tree the collection is in, or null.
        /// </summary>
        internal UltraTree Tree
        {
            get { return m_tree ?? (ParentNode == null ? null : ParentNode.Control); }
        }

        internal int IndexOf(UltraTreeNode node)
        {
            return m_nodes.IndexOf(node);
        }

        /// <summary>
        /// Puts a node that is in no collection at the index. A key of the node's subtree that the
        /// tree (or, outside a tree, the detached subtree) already has throws, before anything changes.
        /// </summary>
        internal void InsertNode(int index, UltraTreeNode node)
        {
            if (node == null)
                throw new ArgumentNullException("node");
            if (node.ParentNodesCollection != null)
                throw new ArgumentException("Узел уже входит в коллекцию узлов.", "node");
            if (ParentNode != null && ParentNode.IsWithin(node))
                throw new ArgumentException("Узел нельзя вложить в самого себя.", "node");
            CheckKeys(node);
            m_nodes.Insert(index, node);
            node.ParentNodesCollection = this;
            if (Tree != null)
                Tree.OnNodeAttached(node);
        }

        /// <summary>
        /// Takes the node out. When it stays in the same tree (moving), its activation and selection
        /// are kept.
        /// </summary>
        internal void RemoveNode(UltraTreeNode node, bool moving)
        {
            UltraTree tree = Tree;
            if (!m_nodes.Remove(node))
                return;
            if (tree != null)
                tree.OnNodeDetaching(node, moving);
            node.ParentNodesCollection = null;
            if (tree != null)
                tree.InvalidateLayout();
        }

        private void CheckKeys(UltraTreeNode node)
        {
            UltraTree tree = Tree;
            Dictionary<string, UltraTreeNode> detachedKeys = null;
            if (tree == null)
            {
                detachedKeys = new Dictionary<string, UltraTreeNode>(StringComparer.Ordinal);
                if (ParentNode != null)
                    foreach (UltraTreeNode existing in ParentNode.DetachedRoot.Subtree())
                        if (!string.IsNullOrEmpty(existing.Key))
                            detachedKeys[existing.Key] = existing;
            }
            foreach (UltraTreeNode added in node.Subtree())
            {
                if (string.IsNullOrEmpty(added.Key))
                    continue;
                UltraTreeNode other = tree != null ? tree.FindByKey(added.Key) : (detachedKeys.ContainsKey(added.Key) ? detachedKeys[added.Key] : null);
                if (other != null)
                    throw new ArgumentException("Узел с ключом '" + added.Key + "' уже есть в дереве.", "node");
            }
        }

        #endregion
    }
}
