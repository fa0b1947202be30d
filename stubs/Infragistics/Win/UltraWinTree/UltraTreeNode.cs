// Stand-in for Infragistics.Win.UltraWinTree.UltraTreeNode (Infragistics WinForms, tree assembly):
// one node of an UltraTree with its key, text, tag, child nodes, check state and per-node settings.
// Keys are unique within the whole tree (a node that is not in a tree yet: within its own subtree);
// a duplicate key throws. A node without a set text shows its key.
using System;
using System.Collections;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTree
{
    /// <summary>
    /// Узел дерева
    /// </summary>
    public class UltraTreeNode : ICloneable
    {
        private string m_key;
        private string m_text;
        private Override m_override;
        private CheckState m_checkedState = CheckState.Unchecked;
        private bool m_expanded;
        private LeftImageList m_leftImages;

        public UltraTreeNode()
        {
            Nodes = new TreeNodesCollection(this);
        }

        public UltraTreeNode(string key)
            : this()
        {
            m_key = key;
        }

        public UltraTreeNode(string key, string text)
            : this(key)
        {
            m_text = text;
        }

        #region Данные узла

        /// <summary>
        /// Ключ узла, уникальный в дереве
        /// </summary>
        public string Key
        {
            get { return m_key; }
            set
            {
                if (m_key == value)
                    return;
                if (!string.IsNullOrEmpty(value))
                {
                    UltraTreeNode other = FindKeyInContext(value);
                    if (other != null && other != this)
                        throw new ArgumentException("Узел с ключом '" + value + "' уже есть в дереве.", "value");
                }
                UltraTree tree = Control;
                if (tree != null)
                    tree.UnregisterKey(this);
                m_key = value;
                if (tree != null)
                {
                    tree.RegisterKey(this);
                    tree.InvalidateLayout();
                }
            }
        }

        /// <summary>
        /// Текст узла (без заданного текста - ключ)
        /// </summary>
        public string Text
        {
            get { return m_text ?? m_key ?? string.Empty; }
            set
            {
                m_text = value;
                if (Control != null)
                    Control.InvalidateLayout();
            }
        }

        public object Tag { get; set; }

        /// <summary>
        /// Дочерние узлы
        /// </summary>
        public TreeNodesCollection Nodes { get; private set; }

        public bool HasNodes
        {
            get { return Nodes.Count > 0; }
        }

        /// <summary>
        /// Коллекция, в которой лежит узел (null - узел не добавлен)
        /// </summary>
        public TreeNodesCollection ParentNodesCollection { get; internal set; }

        /// <summary>
        /// Родительский узел (null - корневой узел)
        /// </summary>
        public UltraTreeNode Parent
        {
            get { return ParentNodesCollection == null ? null : ParentNodesCollection.ParentNode; }
        }

        /// <summary>
        /// Дерево, в котором лежит узел
        /// </summary>
        public UltraTree Control
        {
            get { return ParentNodesCollection == null ? null : ParentNodesCollection.Tree; }
        }

        /// <summary>
        /// Номер узла в его коллекции (-1 - узел не добавлен)
        /// </summary>
        public int Index
        {
            get { return ParentNodesCollection == null ? -1 : ParentNodesCollection.IndexOf(this); }
        }

        /// <summary>
        /// Настройки этого узла (поверх настроек дерева)
        /// </summary>
        public Override Override
        {
            get
            {
                if (m_override == null)
                    SetOverride(new Override());
                return m_override;
            }
        }

        /// <summary>
        /// Состояние флажка. Изменение вызывает AfterCheck дерева; на дочерние узлы не переносится
        /// </summary>
        public CheckState CheckedState
        {
            get { return m_checkedState; }
            set
            {
                if (m_checkedState == value)
                    return;
                m_checkedState = value;
                UltraTree tree = Control;
                if (tree != null)
                {
                    tree.Invalidate();
                    tree.OnAfterCheck(this);
                }
            }
        }

        /// <summary>
        /// Раскрыт ли узел
        /// </summary>
        public bool Expanded
        {
            get { return m_expanded; }
            set
            {
                if (m_expanded == value)
                    return;
                m_expanded = value;
                if (Control != null)
                    Control.OnExpandedChanged(this);
            }
        }

        /// <summary>
        /// Выделен ли узел (в дереве выделяется один узел)
        /// </summary>
        public bool Selected
        {
            get { return Control != null && Control.SelectedNodes.Contains(this); }
            set
            {
                if (Control != null)
                    Control.SetSelected(this, value);
            }
        }

        /// <summary>
        /// Изображения слева от текста: Image, либо ключ или номер в ImageList дерева
        /// </summary>
        public ArrayList LeftImages
        {
            get
            {
                if (m_leftImages == null)
                    m_leftImages = new LeftImageList(this);
                return m_leftImages;
            }
        }

        #endregion

        #region Действия с узлом

        /// <summary>
        /// Убрать узел (с дочерними) из его коллекции
        /// </summary>
        public void Remove()
        {
            if (ParentNodesCollection != null)
                ParentNodesCollection.RemoveNode(this, false);
        }

        /// <summary>
        /// Перенести узел (с дочерними) рядом с другим узлом: перед ним или после него
        /// </summary>
        public void Reposition(UltraTreeNode relativeNode, NodePosition relativePosition)
        {
            if (relativeNode == null)
                throw new ArgumentNullException("relativeNode");
            if (relativeNode == this)
                return;
            if (relativeNode.ParentNodesCollection == null)
                throw new ArgumentException("Узел, рядом с которым ставится узел, не входит в коллекцию.", "relativeNode");
            TreeNodesCollection target = relativeNode.ParentNodesCollection;
            MoveTo(target, delegate
            {
                int index = relativeNode.Index;
                return relativePosition == NodePosition.Next ? index + 1 : index;
            });
        }

        /// <summary>
        /// Перенести узел (с дочерними) в конец коллекции
        /// </summary>
        public void Reposition(TreeNodesCollection newNodesCollection)
        {
            if (newNodesCollection == null)
                throw new ArgumentNullException("newNodesCollection");
            MoveTo(newNodesCollection, delegate { return newNodesCollection.Count; });
        }

        /// <summary>
        /// Перенести узел (с дочерними) в коллекцию так, чтобы он встал под номером index
        /// </summary>
        public void Reposition(TreeNodesCollection newNodesCollection, int index)
        {
            if (newNodesCollection == null)
                throw new ArgumentNullException("newNodesCollection");
            MoveTo(newNodesCollection, delegate { return index; });
        }

        /// <summary>
        /// Соседний узел в той же коллекции (null - соседа нет)
        /// </summary>
        public UltraTreeNode GetSibling(NodePosition position)
        {
            if (ParentNodesCollection == null)
                return null;
            int index = Index + (position == NodePosition.Next ? 1 : -1);
            if (index < 0 || index >= ParentNodesCollection.Count)
                return null;
            return ParentNodesCollection[index];
        }

        /// <summary>
        /// Начать правку текста узла (независимо от Override.LabelEdit)
        /// </summary>
        public void BeginEdit()
        {
            if (Control != null)
                Control.BeginEdit(this);
        }

        /// <summary>
        /// Показать узел: раскрыть родителей и прокрутить дерево к нему (и к его дочерним узлам)
        /// </summary>
        public void BringIntoView(bool includeChildNodes)
        {
            for (UltraTreeNode parent = Parent; parent != null; parent = parent.Parent)
                parent.Expanded = true;
            if (Control != null)
                Control.ScrollIntoView(this, includeChildNodes);
        }

        /// <summary>
        /// Копия узла со всеми дочерними узлами (ключ, текст, тег, флажок, настройки); копия не входит в дерево
        /// </summary>
        public object Clone()
        {
            UltraTreeNode copy = new UltraTreeNode(m_key, m_text);
            copy.Tag = Tag;
            copy.m_checkedState = m_checkedState;
            copy.m_expanded = m_expanded;
            if (m_override != null)
                copy.SetOverride(m_override.Clone());
            if (m_leftImages != null)
                copy.LeftImages.AddRange(m_leftImages);
            foreach (UltraTreeNode child in Nodes)
                copy.Nodes.Add((UltraTreeNode)child.Clone());
            return copy;
        }

        #endregion

        #region Для дерева

        /// <summary>
        /// The node's own settings, or null where none were asked for.
        /// </summary>
        internal Override OverrideIfAny
        {
            get { return m_override; }
        }

        /// <summary>
        /// Depth below the root nodes (0 for a root node).
        /// </summary>
        internal int Level
        {
            get
            {
                int level = 0;
                for (UltraTreeNode parent = Parent; parent != null; parent = parent.Parent)
                    level++;
                return level;
            }
        }

        /// <summary>
        /// The topmost node above this one that is in no collection, or this node.
        /// </summary>
        internal UltraTreeNode DetachedRoot
        {
            get
            {
                UltraTreeNode root = this;
                while (root.Parent != null)
                    root = root.Parent;
                return root;
            }
        }

        /// <summary>
        /// Whether this node is the given node or lies below it.
        /// </summary>
        internal bool IsWithin(UltraTreeNode node)
        {
            for (UltraTreeNode current = this; current != null; current = current.Parent)
                if (current == node)
                    return true;
            return false;
        }

        /// <summary>
        /// This node and all nodes below it, parents first.
        /// </summary>
        internal IEnumerable Subtree()
        {
            yield return this;
            foreach (UltraTreeNode child in Nodes)
                foreach (UltraTreeNode node in child.Subtree())
                    yield return node;
        }

        /// <summary>
        /// The node with this key where this node's key must be unique: its tree, or its own
        /// detached subtree.
        /// </summary>
        private UltraTreeNode FindKeyInContext(string key)
        {
            if (Control != null)
                return Control.FindByKey(key);
            foreach (UltraTreeNode node in DetachedRoot.Subtree())
                if (node.m_key == key)
                    return node;
            return null;
        }

        private void SetOverride(Override value)
        {
            m_override = value;
            m_override.Changed += delegate
            {
                if (Control != null)
                    Control.InvalidateLayout();
            };
        }

        /// <summary>
        /// Moves the node into the target collection at the index the function gives once the node
        /// is out of its old collection; a failed move puts it back.
        /// </summary>
        private void MoveTo(TreeNodesCollection target, Func<int> indexAfterRemoval)
        {
            if (target.ParentNode != null && target.ParentNode.IsWithin(this))
                throw new ArgumentException("Узел нельзя перенести внутрь самого себя.", "target");
            TreeNodesCollection oldCollection = ParentNodesCollection;
            int oldIndex = Index;
            bool sameTree = Control != null && Control == target.Tree;
            if (oldCollection != null)
                oldCollection.RemoveNode(this, sameTree);
            try
            {
                int index = Math.Max(0, Math.Min(indexAfterRemoval(), target.Count));
                target.InsertNode(index, this);
            }
            catch
            {
                if (oldCollection != null)
                    oldCollection.InsertNode(oldIndex, this);
                throw;
            }
        }

        /// <summary>
        /// The left images list; a change repaints the tree.
        /// </summary>
        private class LeftImageList : ArrayList
        {
            private readonly UltraTreeNode m_owner;

            public LeftImageList(UltraTreeNode owner)
            {
                m_owner = owner;
            }

            public override int Add(object value)
            {
                int index = base.Add(value);
                Changed();
                return index;
            }

            public override object this[int index]
            {
                get { return base[index]; }
                set { base[index] = value; Changed(); }
            }

            private void Changed()
            {
                if (m_owner.Control != null)
                    m_owner.Control.InvalidateLayout();
            }
        }

        #endregion
    }
}
