// Stand-in for Infragistics.Win.UltraWinTree.Override (Infragistics WinForms, tree assembly): the
// settings of a tree (UltraTree.Override) or of one node (UltraTreeNode.Override). A node's own
// setting wins over the tree's; Default (or no appearance value) leaves the tree's in place.
using System;

namespace Infragistics.Win.UltraWinTree
{
    /// <summary>
    /// Настройки узлов: вид, флажки, оформление, правка и буфер обмена
    /// </summary>
    public class Override
    {
        private Appearance m_nodeAppearance;
        private Appearance m_expandedNodeAppearance;
        private NodeStyle m_nodeStyle;

        /// <summary>
        /// Оформление узла
        /// </summary>
        public Appearance NodeAppearance
        {
            get
            {
                if (m_nodeAppearance == null)
                    m_nodeAppearance = CreateAppearance();
                return m_nodeAppearance;
            }
        }

        /// <summary>
        /// Оформление раскрытого узла (заменяет оформление узла, где задано)
        /// </summary>
        public Appearance ExpandedNodeAppearance
        {
            get
            {
                if (m_expandedNodeAppearance == null)
                    m_expandedNodeAppearance = CreateAppearance();
                return m_expandedNodeAppearance;
            }
        }

        /// <summary>
        /// Вид узла: с флажком или обычный
        /// </summary>
        public NodeStyle NodeStyle
        {
            get { return m_nodeStyle; }
            set { m_nodeStyle = value; OnChanged(); }
        }

        /// <summary>
        /// Может ли пользователь править текст узла (щелчок по активному узлу или F2)
        /// </summary>
        public DefaultableBoolean LabelEdit { get; set; }

        public DefaultableBoolean AllowPaste { get; set; }

        public DefaultableBoolean AllowCopy { get; set; }

        public DefaultableBoolean AllowCut { get; set; }

        public DefaultableBoolean AllowDelete { get; set; }

        public DefaultableBoolean Multiline { get; set; }

        public DefaultableBoolean UseEditor { get; set; }

        public ShowEditorButtons ShowEditorButtons { get; set; }

        #region Для дерева

        /// <summary>
        /// Raised after a change that alters how nodes look.
        /// </summary>
        internal event EventHandler Changed;

        /// <summary>
        /// The node appearance, or null where none was asked for (painting does not create one).
        /// </summary>
        internal Appearance NodeAppearanceIfAny
        {
            get { return m_nodeAppearance; }
        }

        internal Appearance ExpandedNodeAppearanceIfAny
        {
            get { return m_expandedNodeAppearance; }
        }

        /// <summary>
        /// A copy of these settings for a cloned node; the appearances are copied value by value.
        /// </summary>
        internal Override Clone()
        {
            Override copy = (Override)MemberwiseClone();
            copy.Changed = null;
            copy.m_nodeAppearance = CopyAppearance(m_nodeAppearance, copy);
            copy.m_expandedNodeAppearance = CopyAppearance(m_expandedNodeAppearance, copy);
            return copy;
        }

        private static Appearance CopyAppearance(Appearance source, Override owner)
        {
            if (source == null)
                return null;
            Appearance copy = owner.CreateAppearance();
            copy.Image = source.Image;
            copy.ForeColor = source.ForeColor;
            copy.BackColor = source.BackColor;
            copy.FontData.Bold = source.FontData.Bold;
            copy.FontData.Underline = source.FontData.Underline;
            copy.FontData.Name = source.FontData.Name;
            copy.FontData.SizeInPoints = source.FontData.SizeInPoints;
            return copy;
        }

        private Appearance CreateAppearance()
        {
            Appearance appearance = new Appearance();
            appearance.Changed += delegate { OnChanged(); };
            return appearance;
        }

        private void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        #endregion
    }
}
