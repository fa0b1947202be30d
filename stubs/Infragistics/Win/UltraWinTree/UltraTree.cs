// Stand-in for Infragistics.Win.UltraWinTree.UltraTree (Infragistics WinForms, tree assembly): a tree
// control drawn on a System.Windows.Forms.Control. It shows the nodes with expansion boxes,
// connector lines, check boxes (NodeStyle.CheckBox, three states), images and per-node appearance;
// a click activates and selects a node (one at a time), a click on the box expands it, a click on
// the check box toggles it. Setting CheckedState raises AfterCheck (the tree cascades nothing);
// a change of selection raises AfterSelect. Label editing opens a text box over the node text
// (BeginEdit, F2 or a click on the active node where LabelEdit resolves to True). Cut, copy and
// paste keep the nodes in a buffer of this tree.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTree
{
    /// <summary>
    /// Дерево узлов
    /// </summary>
    public class UltraTree : Control, ISupportInitialize
    {
        private const int Indent = 19;
        private const int CheckSize = 13;
        private const int ImageSize = 16;
        private const int WheelRows = 3;

        private readonly Dictionary<string, UltraTreeNode> m_keys = new Dictionary<string, UltraTreeNode>(StringComparer.Ordinal);
        private readonly List<Row> m_rows = new List<Row>();
        private readonly Dictionary<string, Font> m_fonts = new Dictionary<string, Font>();
        private readonly VScrollBar m_vScroll = new VScrollBar();
        private readonly HScrollBar m_hScroll = new HScrollBar();
        private readonly EditBox m_editBox = new EditBox();
        private readonly Timer m_editTimer = new Timer();
        private List<UltraTreeNode> m_buffer = new List<UltraTreeNode>();
        private Override m_override;
        private ImageList m_imageList;
        private UltraTreeNode m_activeNode;
        private UltraTreeNode m_editNode;
        private UltraTreeNode m_pendingEditNode;
        private UltraTreeNode m_scrollNode;
        private ScrollBounds m_scrollBounds;
        private bool m_hideSelection = true;
        private bool m_layoutDirty = true;
        private bool m_settingScroll;
        private int m_topRow;
        private int m_contentWidth;

        public UltraTree()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw |
                     ControlStyles.UserPaint | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            TabStop = true;
            Nodes = new TreeNodesCollection(this);
            SelectedNodes = new SelectedNodesCollection();
            Override = new Override();

            m_vScroll.Visible = false;
            m_hScroll.Visible = false;
            m_vScroll.ValueChanged += delegate { if (!m_settingScroll) SetTopRow(m_vScroll.Value); };
            m_hScroll.ValueChanged += delegate { if (!m_settingScroll) { EndEdit(true); Invalidate(); } };
            m_editBox.Visible = false;
            m_editBox.BorderStyle = BorderStyle.FixedSingle;
            m_editBox.KeyDown += EditBox_KeyDown;
            m_editBox.LostFocus += delegate { EndEdit(true); };
            Controls.Add(m_vScroll);
            Controls.Add(m_hScroll);
            Controls.Add(m_editBox);
            m_editTimer.Interval = SystemInformation.DoubleClickTime;
            m_editTimer.Tick += EditTimer_Tick;
        }

        protected override Size DefaultSize
        {
            get { return new Size(121, 97); }
        }

        #region Узлы, активный и выделенные узлы

        /// <summary>
        /// Корневые узлы
        /// </summary>
        public TreeNodesCollection Nodes { get; private set; }

        /// <summary>
        /// Выделенные узлы (не более одного)
        /// </summary>
        public SelectedNodesCollection SelectedNodes { get; private set; }

        /// <summary>
        /// Активный узел (с фокусом); null - нет активного узла
        /// </summary>
        public UltraTreeNode ActiveNode
        {
            get { return m_activeNode; }
            set
            {
                if (value != null && value.Control != this)
                    throw new ArgumentException("Узел не входит в это дерево.", "value");
                if (m_activeNode == value)
                    return;
                if (m_editNode != null && m_editNode != value)
                    EndEdit(true);
                m_activeNode = value;
                // While nodes are being added the rows are laid out once, at the next paint.
                if (value != null && !m_layoutDirty)
                    ScrollIntoView(value, false);
                else
                    m_scrollNode = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Узел в данной точке (координаты клиентской области); null - там нет узла
        /// </summary>
        public UltraTreeNode GetNodeFromPoint(Point point)
        {
            EnsureLayout();
            if (!ViewRect.Contains(point))
                return null;
            int index = RowAt(point.Y);
            return index < 0 ? null : m_rows[index].Node;
        }

        public UltraTreeNode GetNodeFromPoint(int x, int y)
        {
            return GetNodeFromPoint(new Point(x, y));
        }

        /// <summary>
        /// Раскрыть все узлы
        /// </summary>
        public void ExpandAll()
        {
            foreach (UltraTreeNode root in Nodes)
                foreach (UltraTreeNode node in root.Subtree())
                    node.Expanded = true;
        }

        /// <summary>
        /// Свернуть все узлы
        /// </summary>
        public void CollapseAll()
        {
            foreach (UltraTreeNode root in Nodes)
                foreach (UltraTreeNode node in root.Subtree())
                    node.Expanded = false;
        }

        /// <summary>
        /// Выполнить действие пользователя: удалить выделенные узлы или начать правку активного
        /// </summary>
        /// <returns>Выполнено ли действие</returns>
        public bool PerformAction(UltraTreeAction actionCode, bool shift, bool control)
        {
            // Only these two actions do anything here, and every other action code returns false.
            // The Infragistics tree carries out a wide set of navigation, selection and expansion
            // actions through this method.
            switch (actionCode)
            {
                case UltraTreeAction.EnterEditMode:
                    if (m_activeNode == null || !LabelEditResolved(m_activeNode))
                        return false;
                    BeginEdit(m_activeNode);
                    return m_editNode != null;
                case UltraTreeAction.DeleteNodes:
                    if (SelectedNodes.Count == 0)
                        return false;
                    if (MessageBox.Show(this, "Удалить выделенные узлы?", "Удаление", MessageBoxButtons.YesNo,
                                        MessageBoxIcon.Question) != DialogResult.Yes)
                        return false;
                    foreach (UltraTreeNode node in SelectedNodes.All)
                        node.Remove();
                    return true;
            }
            return false;
        }

        #endregion

        #region Буфер узлов

        /// <summary>
        /// Вырезать выделенные узлы в буфер дерева
        /// </summary>
        public bool CutSelectedNodes()
        {
            if (SelectedNodes.Count == 0)
                return false;
            List<UltraTreeNode> nodes = new List<UltraTreeNode>();
            foreach (UltraTreeNode node in SelectedNodes.All)
                nodes.Add(node);
            foreach (UltraTreeNode node in nodes)
                node.Remove();
            m_buffer = nodes;
            return true;
        }

        /// <summary>
        /// Скопировать выделенные узлы в буфер дерева
        /// </summary>
        public bool CopySelectedNodes()
        {
            if (SelectedNodes.Count == 0)
                return false;
            List<UltraTreeNode> nodes = new List<UltraTreeNode>();
            foreach (UltraTreeNode node in SelectedNodes.All)
                nodes.Add((UltraTreeNode)node.Clone());
            m_buffer = nodes;
            return true;
        }

        /// <summary>
        /// Вставить узлы из буфера в конец дочерних узлов активного узла (без активного - в корень).
        /// Ключ, который уже есть в дереве, у вставленной копии сбрасывается
        /// </summary>
        public bool PasteNodes()
        {
            if (m_buffer.Count == 0)
                return false;
            TreeNodesCollection target = m_activeNode != null ? m_activeNode.Nodes : Nodes;
            foreach (UltraTreeNode node in m_buffer)
            {
                UltraTreeNode copy = (UltraTreeNode)node.Clone();
                foreach (UltraTreeNode part in copy.Subtree())
                    if (!string.IsNullOrEmpty(part.Key) && FindByKey(part.Key) != null)
                        part.Key = null;
                target.Add(copy);
            }
            return true;
        }

        #endregion

        #region Настройки и события

        /// <summary>
        /// Настройки всех узлов дерева
        /// </summary>
        public Override Override
        {
            get { return m_override; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                if (m_override != null)
                    m_override.Changed -= Override_Changed;
                m_override = value;
                m_override.Changed += Override_Changed;
                InvalidateLayout();
            }
        }

        /// <summary>
        /// Изображения, на которые ссылаются ключом или номером оформления узлов
        /// </summary>
        public ImageList ImageList
        {
            get { return m_imageList; }
            set { m_imageList = value; InvalidateLayout(); }
        }

        /// <summary>
        /// Скрывать выделение, когда дерево без фокуса
        /// </summary>
        public bool HideSelection
        {
            get { return m_hideSelection; }
            set { m_hideSelection = value; Invalidate(); }
        }

        /// <summary>
        /// Докуда прокручивается дерево
        /// </summary>
        public ScrollBounds ScrollBounds
        {
            get { return m_scrollBounds; }
            set { m_scrollBounds = value; InvalidateLayout(); }
        }

        /// <summary>
        /// Цвет линий, соединяющих узлы
        /// </summary>
        public Color NodeConnectorColor { get; set; }

        /// <summary>
        /// This value is stored only, and no drawing code reads it. Infragistics treats this color
        /// as transparent in the tree's images.
        /// </summary>
        public Color ImageTransparentColor { get; set; }

        /// <summary>
        /// После изменения выделения
        /// </summary>
        public event AfterNodeSelectEventHandler AfterSelect;

        /// <summary>
        /// После изменения флажка узла (и при установке CheckedState из кода)
        /// </summary>
        public event AfterNodeChangedEventHandler AfterCheck;

        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout(false);
            InvalidateLayout();
        }

        #endregion

        #region Для узлов

        internal UltraTreeNode FindByKey(string key)
        {
            UltraTreeNode node;
            return key != null && m_keys.TryGetValue(key, out node) ? node : null;
        }

        internal void RegisterKey(UltraTreeNode node)
        {
            if (!string.IsNullOrEmpty(node.Key))
                m_keys[node.Key] = node;
        }

        internal void UnregisterKey(UltraTreeNode node)
        {
            UltraTreeNode registered;
            if (!string.IsNullOrEmpty(node.Key) && m_keys.TryGetValue(node.Key, out registered) && registered == node)
                m_keys.Remove(node.Key);
        }

        internal void OnNodeAttached(UltraTreeNode node)
        {
            foreach (UltraTreeNode part in node.Subtree())
                RegisterKey(part);
            InvalidateLayout();
        }

        /// <summary>
        /// A subtree leaves its collection. Unless it moves within this tree, it also stops being
        /// active, selected or edited here.
        /// </summary>
        internal void OnNodeDetaching(UltraTreeNode node, bool moving)
        {
            foreach (UltraTreeNode part in node.Subtree())
                UnregisterKey(part);
            if (m_editNode != null && m_editNode.IsWithin(node))
                EndEdit(false);
            if (m_pendingEditNode != null && m_pendingEditNode.IsWithin(node))
                m_pendingEditNode = null;
            if (moving)
                return;
            if (m_scrollNode != null && m_scrollNode.IsWithin(node))
                m_scrollNode = null;
            if (m_activeNode != null && m_activeNode.IsWithin(node))
                m_activeNode = null;
            bool deselected = false;
            foreach (UltraTreeNode selected in SelectedNodes.All)
                if (selected.IsWithin(node))
                    deselected |= SelectedNodes.Remove(selected);
            if (deselected)
                OnAfterSelect();
        }

        /// <summary>
        /// Expanding or collapsing a node raises no event here, unlike the Infragistics tree, which
        /// raises events before and after a node expands or collapses.
        /// </summary>
        internal void OnExpandedChanged(UltraTreeNode node)
        {
            if (!node.Expanded && m_editNode != null && m_editNode != node && m_editNode.IsWithin(node))
                EndEdit(true);
            InvalidateLayout();
        }

        internal void OnAfterCheck(UltraTreeNode node)
        {
            if (AfterCheck != null)
                AfterCheck(this, new NodeEventArgs(node));
        }

        /// <summary>
        /// Selecting a node first clears the others, so at most one node is ever selected here.
        /// Infragistics can allow several selected nodes, depending on the override's selection
        /// type.
        /// </summary>
        internal void SetSelected(UltraTreeNode node, bool selected)
        {
            if (selected)
            {
                if (SelectedNodes.Count == 1 && SelectedNodes[0] == node)
                    return;
                SelectedNodes.Clear();
                SelectedNodes.Add(node);
            }
            else if (!SelectedNodes.Remove(node))
            {
                return;
            }
            Invalidate();
            OnAfterSelect();
        }

        /// <summary>
        /// The rows must be laid out again (nodes, texts, images or expansion changed).
        /// </summary>
        internal void InvalidateLayout()
        {
            m_layoutDirty = true;
            Invalidate();
        }

        /// <summary>
        /// Scrolls so that the node (and, if asked, its shown children) is in the window.
        /// </summary>
        internal void ScrollIntoView(UltraTreeNode node, bool includeChildNodes)
        {
            EnsureLayout();
            int index = RowIndexOf(node);
            if (index < 0)
                return;
            int visible = VisibleRowCount;
            int top = m_topRow;
            int last = index;
            if (includeChildNodes)
                while (last + 1 < m_rows.Count && m_rows[last + 1].Node.IsWithin(node) && m_rows[last + 1].Node != node)
                    last++;
            if (last >= top + visible)
                top = last - visible + 1;
            if (index < top)
                top = index;
            SetTopRow(top);
        }

        /// <summary>
        /// Opens the text box over the node's text.
        /// </summary>
        internal void BeginEdit(UltraTreeNode node)
        {
            EndEdit(true);
            node.BringIntoView(false);
            int index = RowIndexOf(node);
            if (index < 0)
                return;
            Parts parts = GetParts(index);
            Rectangle view = ViewRect;
            m_editNode = node;
            m_editBox.Font = NodeFont(node);
            m_editBox.Text = node.Text;
            int width = Math.Max(parts.Text.Width + 30, 80);
            m_editBox.Location = new Point(parts.Text.Left, parts.Text.Top);
            m_editBox.Width = Math.Max(20, Math.Min(width, view.Right - parts.Text.Left));
            m_editBox.Visible = true;
            m_editBox.Focus();
            m_editBox.SelectAll();
        }

        #endregion

        #region Раскладка строк

        /// <summary>
        /// A shown node and its depth.
        /// </summary>
        private struct Row
        {
            public UltraTreeNode Node;
            public int Level;
        }

        /// <summary>
        /// Where the parts of a row are drawn.
        /// </summary>
        private struct Parts
        {
            public Rectangle Expander;
            public Rectangle Check;
            public int ImagesLeft;
            public Rectangle Text;
        }

        private int ItemHeight
        {
            get { return Math.Max(Font.Height, ImageSize) + 3; }
        }

        /// <summary>
        /// The area the rows are drawn in: inside the border, left of and above the scroll bars.
        /// </summary>
        private Rectangle ViewRect
        {
            get
            {
                int width = ClientSize.Width - 2 - (m_vScroll.Visible ? m_vScroll.Width : 0);
                int height = ClientSize.Height - 2 - (m_hScroll.Visible ? m_hScroll.Height : 0);
                return new Rectangle(1, 1, Math.Max(0, width), Math.Max(0, height));
            }
        }

        private int VisibleRowCount
        {
            get { return Math.Max(1, ViewRect.Height / ItemHeight); }
        }

        private int MaxTopRow
        {
            get
            {
                int max = m_scrollBounds == ScrollBounds.ScrollToFill ? m_rows.Count - VisibleRowCount : m_rows.Count - 1;
                return Math.Max(0, max);
            }
        }

        private void EnsureLayout()
        {
            if (!m_layoutDirty)
                return;
            m_layoutDirty = false;
            m_rows.Clear();
            AddRows(Nodes, 0);
            m_contentWidth = 0;
            for (int i = 0; i < m_rows.Count; i++)
            {
                Parts parts = GetParts(i, 0, 0);
                m_contentWidth = Math.Max(m_contentWidth, parts.Text.Right + 2);
            }
            UpdateScrollBars();
            if (m_scrollNode != null)
            {
                UltraTreeNode node = m_scrollNode;
                m_scrollNode = null;
                ScrollIntoView(node, false);
            }
        }

        private void AddRows(TreeNodesCollection nodes, int level)
        {
            foreach (UltraTreeNode node in nodes)
            {
                m_rows.Add(new Row { Node = node, Level = level });
                if (node.Expanded)
                    AddRows(node.Nodes, level + 1);
            }
        }

        private void UpdateScrollBars()
        {
            m_settingScroll = true;
            try
            {
                int width = ClientSize.Width - 2;
                int height = ClientSize.Height - 2;
                int itemHeight = ItemHeight;
                bool needV = false;
                bool needH = false;
                // Each bar takes room from the other direction, so the decision is made twice.
                for (int pass = 0; pass < 2; pass++)
                {
                    int viewWidth = width - (needV ? m_vScroll.Width : 0);
                    int viewHeight = height - (needH ? m_hScroll.Height : 0);
                    needV = m_rows.Count > Math.Max(1, viewHeight / itemHeight);
                    needH = m_contentWidth > viewWidth;
                }
                m_vScroll.Visible = needV;
                m_hScroll.Visible = needH;
                PositionScrollBars();

                int visible = VisibleRowCount;
                m_topRow = Math.Min(m_topRow, MaxTopRow);
                m_vScroll.Minimum = 0;
                m_vScroll.LargeChange = visible;
                m_vScroll.SmallChange = 1;
                m_vScroll.Maximum = MaxTopRow + visible - 1;
                m_vScroll.Value = needV ? m_topRow : 0;
                if (!needV)
                    m_topRow = 0;

                Rectangle view = ViewRect;
                m_hScroll.Minimum = 0;
                m_hScroll.LargeChange = Math.Max(1, view.Width);
                m_hScroll.SmallChange = Indent;
                m_hScroll.Maximum = Math.Max(0, m_contentWidth - 1);
                m_hScroll.Value = needH ? Math.Min(m_hScroll.Value, Math.Max(0, m_contentWidth - Math.Max(1, view.Width))) : 0;
            }
            finally
            {
                m_settingScroll = false;
            }
        }

        private void PositionScrollBars()
        {
            int width = ClientSize.Width - 2;
            int height = ClientSize.Height - 2;
            int vWidth = m_vScroll.Visible ? m_vScroll.Width : 0;
            int hHeight = m_hScroll.Visible ? m_hScroll.Height : 0;
            m_vScroll.Bounds = new Rectangle(1 + width - m_vScroll.Width, 1, m_vScroll.Width, Math.Max(0, height - hHeight));
            m_hScroll.Bounds = new Rectangle(1, 1 + height - m_hScroll.Height, Math.Max(0, width - vWidth), m_hScroll.Height);
        }

        private void SetTopRow(int top)
        {
            top = Math.Max(0, Math.Min(top, MaxTopRow));
            if (top == m_topRow)
                return;
            EndEdit(true);
            m_topRow = top;
            if (m_vScroll.Visible && m_vScroll.Value != top)
            {
                m_settingScroll = true;
                m_vScroll.Value = top;
                m_settingScroll = false;
            }
            Invalidate();
        }

        private int RowAt(int y)
        {
            Rectangle view = ViewRect;
            if (y < view.Top)
                return -1;
            int index = m_topRow + (y - view.Top) / ItemHeight;
            return index < m_rows.Count ? index : -1;
        }

        private int RowIndexOf(UltraTreeNode node)
        {
            EnsureLayout();
            return m_rows.FindIndex(row => row.Node == node);
        }

        private Parts GetParts(int index)
        {
            return GetParts(index, ViewRect.Top + (index - m_topRow) * ItemHeight, m_hScroll.Visible ? m_hScroll.Value : 0);
        }

        private Parts GetParts(int index, int y, int hOffset)
        {
            Row row = m_rows[index];
            int height = ItemHeight;
            int left = ViewRect.Left + 2 - hOffset + row.Level * Indent;
            Parts parts = new Parts();
            parts.Expander = new Rectangle(left, y, Indent, height);
            int x = left + Indent;
            if (NodeStyleResolved(row.Node) == NodeStyle.CheckBox)
            {
                parts.Check = new Rectangle(x + 1, y + (height - CheckSize) / 2, CheckSize, CheckSize);
                x += CheckSize + 4;
            }
            parts.ImagesLeft = x;
            x += NodeImages(row.Node).Count * (ImageSize + 2);
            Size textSize = TextRenderer.MeasureText(row.Node.Text, NodeFont(row.Node), Size.Empty,
                                                     TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
            parts.Text = new Rectangle(x, y + 1, textSize.Width + 4, height - 2);
            return parts;
        }

        #endregion

        #region Оформление узла

        private void Override_Changed(object sender, EventArgs e)
        {
            InvalidateLayout();
        }

        private NodeStyle NodeStyleResolved(UltraTreeNode node)
        {
            if (node.OverrideIfAny != null && node.OverrideIfAny.NodeStyle != NodeStyle.Default)
                return node.OverrideIfAny.NodeStyle;
            return m_override.NodeStyle != NodeStyle.Default ? m_override.NodeStyle : NodeStyle.Standard;
        }

        private bool LabelEditResolved(UltraTreeNode node)
        {
            if (node.OverrideIfAny != null && node.OverrideIfAny.LabelEdit != DefaultableBoolean.Default)
                return node.OverrideIfAny.LabelEdit == DefaultableBoolean.True;
            return m_override.LabelEdit == DefaultableBoolean.True;
        }

        /// <summary>
        /// The appearances that apply to the node, weakest first: the tree's, then the node's own;
        /// the expanded appearance after the plain one when the node is expanded.
        /// </summary>
        private IEnumerable<Appearance> NodeAppearances(UltraTreeNode node)
        {
            foreach (Override settings in new[] { m_override, node.OverrideIfAny })
            {
                if (settings == null)
                    continue;
                if (settings.NodeAppearanceIfAny != null)
                    yield return settings.NodeAppearanceIfAny;
                if (node.Expanded && settings.ExpandedNodeAppearanceIfAny != null)
                    yield return settings.ExpandedNodeAppearanceIfAny;
            }
        }

        private Font NodeFont(UltraTreeNode node)
        {
            FontStyle style = Font.Style;
            string name = Font.FontFamily.Name;
            float size = Font.SizeInPoints;
            foreach (Appearance appearance in NodeAppearances(node))
            {
                FontData fontData = appearance.FontData;
                if (fontData.Bold != DefaultableBoolean.Default)
                    style = fontData.Bold == DefaultableBoolean.True ? style | FontStyle.Bold : style & ~FontStyle.Bold;
                if (fontData.Underline != DefaultableBoolean.Default)
                    style = fontData.Underline == DefaultableBoolean.True ? style | FontStyle.Underline : style & ~FontStyle.Underline;
                if (!string.IsNullOrEmpty(fontData.Name))
                    name = fontData.Name;
                if (fontData.SizeInPoints > 0)
                    size = fontData.SizeInPoints;
            }
            if (style == Font.Style && name == Font.FontFamily.Name && size == Font.SizeInPoints)
                return Font;
            string key = name + "|" + size + "|" + (int)style;
            Font font;
            if (!m_fonts.TryGetValue(key, out font))
            {
                font = new Font(name, size, style, GraphicsUnit.Point);
                m_fonts[key] = font;
            }
            return font;
        }

        private Color NodeForeColor(UltraTreeNode node)
        {
            Color color = ForeColor;
            foreach (Appearance appearance in NodeAppearances(node))
                if (!appearance.ForeColor.IsEmpty)
                    color = appearance.ForeColor;
            return color;
        }

        /// <summary>
        /// The images drawn left of the text: the left images, then the appearance image.
        /// </summary>
        private List<Image> NodeImages(UltraTreeNode node)
        {
            List<Image> images = new List<Image>();
            foreach (object item in node.LeftImages)
            {
                Image image = ResolveImage(item);
                if (image != null)
                    images.Add(image);
            }
            Image appearanceImage = null;
            foreach (Appearance appearance in NodeAppearances(node))
            {
                Image image = ResolveImage(appearance.Image);
                if (image != null)
                    appearanceImage = image;
            }
            if (appearanceImage != null)
                images.Add(appearanceImage);
            return images;
        }

        /// <summary>
        /// An image itself, or the image of ImageList that a string key or an int index names.
        /// </summary>
        private Image ResolveImage(object value)
        {
            Image image = value as Image;
            if (image != null || value == null || m_imageList == null)
                return image;
            if (value is string && m_imageList.Images.ContainsKey((string)value))
                return m_imageList.Images[(string)value];
            if (value is int && (int)value >= 0 && (int)value < m_imageList.Images.Count)
                return m_imageList.Images[(int)value];
            return null;
        }

        private void ClearFonts()
        {
            foreach (Font font in m_fonts.Values)
                font.Dispose();
            m_fonts.Clear();
        }

        #endregion

        #region Рисование

        protected override void OnPaint(PaintEventArgs e)
        {
            EnsureLayout();
            Graphics g = e.Graphics;
            using (Brush back = new SolidBrush(BackColor))
                g.FillRectangle(back, ClientRectangle);
            ControlPaint.DrawBorder(g, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
            if (m_vScroll.Visible && m_hScroll.Visible)
                g.FillRectangle(SystemBrushes.Control, m_vScroll.Left, m_hScroll.Top, m_vScroll.Width, m_hScroll.Height);

            Rectangle view = ViewRect;
            g.SetClip(view);
            int itemHeight = ItemHeight;
            for (int i = m_topRow; i < m_rows.Count; i++)
            {
                int y = view.Top + (i - m_topRow) * itemHeight;
                if (y >= view.Bottom)
                    break;
                DrawRow(g, i);
            }
            g.ResetClip();
            base.OnPaint(e);
        }

        private void DrawRow(Graphics g, int index)
        {
            Row row = m_rows[index];
            UltraTreeNode node = row.Node;
            Parts parts = GetParts(index);
            int height = ItemHeight;
            int top = parts.Expander.Top;
            int middle = top + height / 2;
            int lineX = parts.Expander.Left + Indent / 2;

            using (Pen pen = new Pen(NodeConnectorColor.IsEmpty ? SystemColors.ControlDark : NodeConnectorColor))
            {
                pen.DashStyle = DashStyle.Dot;
                g.DrawLine(pen, lineX, middle, parts.Expander.Right - 2, middle);
                bool lineFromTop = node.Parent != null || node.Index > 0;
                bool lineToBottom = node.GetSibling(NodePosition.Next) != null;
                g.DrawLine(pen, lineX, lineFromTop ? top : middle, lineX, lineToBottom ? top + height : middle);
                int ancestorX = lineX;
                for (UltraTreeNode ancestor = node.Parent; ancestor != null; ancestor = ancestor.Parent)
                {
                    ancestorX -= Indent;
                    if (ancestor.GetSibling(NodePosition.Next) != null)
                        g.DrawLine(pen, ancestorX, top, ancestorX, top + height);
                }
            }

            if (node.HasNodes)
            {
                Rectangle box = new Rectangle(lineX - 4, middle - 4, 8, 8);
                g.FillRectangle(SystemBrushes.Window, box);
                g.DrawRectangle(SystemPens.ControlDark, box);
                g.DrawLine(SystemPens.ControlText, box.Left + 2, middle, box.Right - 2, middle);
                if (!node.Expanded)
                    g.DrawLine(SystemPens.ControlText, lineX, box.Top + 2, lineX, box.Bottom - 2);
            }

            if (!parts.Check.IsEmpty)
            {
                if (node.CheckedState == CheckState.Indeterminate)
                    ControlPaint.DrawMixedCheckBox(g, parts.Check, ButtonState.Checked | ButtonState.Flat);
                else
                    ControlPaint.DrawCheckBox(g, parts.Check,
                                              (node.CheckedState == CheckState.Checked ? ButtonState.Checked : ButtonState.Normal) | ButtonState.Flat);
            }

            int x = parts.ImagesLeft;
            foreach (Image image in NodeImages(node))
            {
                g.DrawImage(image, new Rectangle(x, top + (height - ImageSize) / 2, ImageSize, ImageSize));
                x += ImageSize + 2;
            }

            // Of the node appearances only the font, ForeColor and Image are read here, and
            // background colors and other appearance settings are ignored, though Infragistics
            // draws them.
            Color foreColor = NodeForeColor(node);
            if (SelectedNodes.Contains(node) && (Focused || !m_hideSelection))
            {
                g.FillRectangle(Focused ? SystemBrushes.Highlight : SystemBrushes.Control, parts.Text);
                if (Focused)
                    foreColor = SystemColors.HighlightText;
            }
            TextRenderer.DrawText(g, node.Text, NodeFont(node), parts.Text, foreColor,
                                  TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix |
                                  TextFormatFlags.SingleLine);
            if (node == m_activeNode && Focused)
                ControlPaint.DrawFocusRectangle(g, parts.Text);
        }

        #endregion

        #region Мышь и клавиатура

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!Focused)
                Focus();
            EnsureLayout();
            m_editTimer.Stop();
            int index = ViewRect.Contains(e.Location) ? RowAt(e.Y) : -1;
            if (e.Button == MouseButtons.Left && index >= 0)
            {
                UltraTreeNode node = m_rows[index].Node;
                Parts parts = GetParts(index);
                if (node.HasNodes && parts.Expander.Contains(e.Location))
                {
                    node.Expanded = !node.Expanded;
                }
                else if (parts.Check.Contains(e.Location))
                {
                    ToggleCheck(node);
                }
                else if (e.Clicks > 1)
                {
                    m_pendingEditNode = null;
                    if (node.HasNodes)
                        node.Expanded = !node.Expanded;
                }
                else
                {
                    m_pendingEditNode = node == m_activeNode && parts.Text.Contains(e.Location) && LabelEditResolved(node) ? node : null;
                    ActiveNode = node;
                    SetSelected(node, true);
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (m_pendingEditNode != null && e.Button == MouseButtons.Left && GetNodeFromPoint(e.Location) == m_pendingEditNode)
                m_editTimer.Start();
            base.OnMouseUp(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            EnsureLayout();
            SetTopRow(m_topRow - e.Delta / 120 * WheelRows);
            base.OnMouseWheel(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                case Keys.PageUp:
                case Keys.PageDown:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled)
                return;
            EnsureLayout();
            if (m_rows.Count == 0)
                return;
            int index = m_activeNode == null ? -1 : RowIndexOf(m_activeNode);
            UltraTreeNode node = index < 0 ? null : m_rows[index].Node;
            switch (e.KeyCode)
            {
                case Keys.Up:
                    ActivateRow(index < 0 ? 0 : index - 1);
                    break;
                case Keys.Down:
                    ActivateRow(index + 1);
                    break;
                case Keys.PageUp:
                    ActivateRow(index - VisibleRowCount);
                    break;
                case Keys.PageDown:
                    ActivateRow(index + VisibleRowCount);
                    break;
                case Keys.Home:
                    ActivateRow(0);
                    break;
                case Keys.End:
                    ActivateRow(m_rows.Count - 1);
                    break;
                case Keys.Left:
                    if (node == null)
                        return;
                    if (node.Expanded && node.HasNodes)
                        node.Expanded = false;
                    else if (node.Parent != null)
                        ActivateRow(RowIndexOf(node.Parent));
                    break;
                case Keys.Right:
                    if (node == null || !node.HasNodes)
                        return;
                    if (!node.Expanded)
                        node.Expanded = true;
                    else
                        ActivateRow(index + 1);
                    break;
                case Keys.Space:
                    if (node == null || NodeStyleResolved(node) != NodeStyle.CheckBox)
                        return;
                    ToggleCheck(node);
                    break;
                case Keys.F2:
                    if (node == null || !LabelEditResolved(node))
                        return;
                    BeginEdit(node);
                    break;
                default:
                    return;
            }
            e.Handled = true;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            Invalidate();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            Invalidate();
            base.OnLostFocus(e);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            ClearFonts();
            InvalidateLayout();
            base.OnFontChanged(e);
        }

        protected override void OnResize(EventArgs e)
        {
            if (!m_layoutDirty)
                UpdateScrollBars();
            Invalidate();
            base.OnResize(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_editTimer.Dispose();
                ClearFonts();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// A click on the check box: an unchecked node becomes checked, any other unchecked.
        /// </summary>
        private static void ToggleCheck(UltraTreeNode node)
        {
            node.CheckedState = node.CheckedState == CheckState.Unchecked ? CheckState.Checked : CheckState.Unchecked;
        }

        private void ActivateRow(int index)
        {
            index = Math.Max(0, Math.Min(index, m_rows.Count - 1));
            UltraTreeNode node = m_rows[index].Node;
            ActiveNode = node;
            SetSelected(node, true);
        }

        private void OnAfterSelect()
        {
            if (AfterSelect != null)
                AfterSelect(this, new SelectEventArgs());
        }

        #endregion

        #region Правка текста узла

        private void EditTimer_Tick(object sender, EventArgs e)
        {
            m_editTimer.Stop();
            UltraTreeNode node = m_pendingEditNode;
            m_pendingEditNode = null;
            if (node != null && node == m_activeNode && node.Control == this)
                BeginEdit(node);
        }

        private void EditBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
            {
                EndEdit(e.KeyCode == Keys.Enter);
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// Closes the text box; with commit the node takes the edited text.
        /// </summary>
        private void EndEdit(bool commit)
        {
            // The node takes the edited text directly and no label-edit event is raised, unlike
            // Infragistics, which raises events before and after a label edit.
            UltraTreeNode node = m_editNode;
            if (node == null)
                return;
            m_editNode = null;
            bool hadFocus = m_editBox.Focused;
            m_editBox.Visible = false;
            if (commit)
                node.Text = m_editBox.Text;
            if (hadFocus)
                Focus();
        }

        /// <summary>
        /// The label editor: Enter and Escape reach it instead of the form's accept and cancel buttons.
        /// </summary>
        private class EditBox : TextBox
        {
            protected override bool IsInputKey(Keys keyData)
            {
                Keys key = keyData & Keys.KeyCode;
                return key == Keys.Enter || key == Keys.Escape || base.IsInputKey(keyData);
            }
        }

        #endregion
    }
}
