// Stand-in for Infragistics.Win.UltraWinToolbars.UltraToolbarsManager (Infragistics WinForms): the
// component that shows a form's toolbars and menus and reports clicks on their tools.
// Each UltraToolbar is shown as a system tool strip (a menu strip for the main menu bar) in the form's
// top dock area, one row each, ordered by DockedRow and DockedColumn. Button tools become buttons (menu
// items in menus), popup menu tools drop-down buttons or submenus holding their root's tools, state
// buttons checkable buttons, the MDI window list a submenu listing the MDI children and the commands
// that arrange them. A click on a tool raises ToolClick with the manager as sender and the clicked
// instance as e.Tool, with ActiveTool set to it while the event runs; a state button is checked
// (or unchecked) before.
// Changes to SharedProps show at once; changes to the toolbars' and menus' contents are shown when the
// form's messages are next processed (or when the form's window is created).
// MDI merge: while the manager of an MDI child form and that of its MDI parent are both MdiMergeable,
// the child's toolbars are shown in the parent's top dock area, below the parent's own, while the
// child is the active MDI child.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>
    /// Менеджер панелей инструментов и меню формы
    /// </summary>
    public class UltraToolbarsManager : Component, ISupportInitialize
    {
        /// <summary>
        /// One button or menu item on screen and the tool instance it shows.
        /// </summary>
        private class ShownTool
        {
            public ToolStripItem Item;
            public ToolBase Tool;
            public bool OnMenu;
        }

        private static readonly List<UltraToolbarsManager> s_managers = new List<UltraToolbarsManager>();

        private readonly List<UltraToolbarsDockArea> m_dockAreas = new List<UltraToolbarsDockArea>();
        private readonly Dictionary<UltraToolbar, ToolStrip> m_strips = new Dictionary<UltraToolbar, ToolStrip>();
        private readonly List<ShownTool> m_shownTools = new List<ShownTool>();
        private Control m_dockWithinContainer;
        private ImageList m_imageListSmall;
        private bool m_initializing;
        private bool m_dirty = true;
        private bool m_rebuildPending;
        private bool m_visible = true;
        private bool m_mdiMergeable = true;

        public UltraToolbarsManager(IContainer container)
        {
            container.Add(this);
            Tools = new RootToolsCollection(this);
            Toolbars = new ToolbarsCollection(this);
            OptionSets = new OptionSetsCollection(this);
            ToolbarSettings = new ToolbarSettings();
            s_managers.Add(this);
        }

        #region Свойства

        /// <summary>
        /// Инструменты менеджера (корневые)
        /// </summary>
        public RootToolsCollection Tools { get; private set; }

        /// <summary>
        /// Панели
        /// </summary>
        public ToolbarsCollection Toolbars { get; private set; }

        /// <summary>
        /// Группы кнопок-переключателей
        /// </summary>
        public OptionSetsCollection OptionSets { get; private set; }

        /// <summary>
        /// Настройки всех панелей
        /// </summary>
        public ToolbarSettings ToolbarSettings { get; private set; }

        /// <summary>
        /// Форма (элемент), на которой показываются панели
        /// </summary>
        public Control DockWithinContainer
        {
            get { return m_dockWithinContainer; }
            set
            {
                if (m_dockWithinContainer != null)
                {
                    m_dockWithinContainer.HandleCreated -= Container_HandleCreated;
                    if (m_dockWithinContainer is Form)
                        ((Form)m_dockWithinContainer).MdiChildActivate -= Container_MdiChildActivate;
                }
                m_dockWithinContainer = value;
                if (value != null)
                {
                    value.HandleCreated += Container_HandleCreated;
                    if (value is Form)
                        ((Form)value).MdiChildActivate += Container_MdiChildActivate;
                }
                if (!m_initializing)
                {
                    EnsureDockAreas();
                    OnStructureChanged();
                }
            }
        }

        public Type DockWithinContainerBaseType { get; set; }

        /// <summary>
        /// Изображения, на которые ссылаются инструменты ключом или номером
        /// </summary>
        public ImageList ImageListSmall
        {
            get { return m_imageListSmall; }
            set
            {
                m_imageListSmall = value;
                OnStructureChanged();
            }
        }

        /// <summary>
        /// Инструмент, нажатие которого обрабатывается (во время ToolClick)
        /// </summary>
        public ToolBase ActiveTool { get; private set; }

        /// <summary>
        /// Показывать ли панели
        /// </summary>
        public bool Visible
        {
            get { return m_visible; }
            set
            {
                m_visible = value;
                foreach (UltraToolbarsDockArea area in m_dockAreas)
                    area.Visible = value;
            }
        }

        /// <summary>
        /// Сливаются ли панели дочерней формы MDI с панелями родительской
        /// </summary>
        public bool MdiMergeable
        {
            get { return m_mdiMergeable; }
            set
            {
                m_mdiMergeable = value;
                RefreshMerge();
            }
        }

        /// <summary>
        /// Менеджер панелей родительской формы MDI, null - его нет
        /// </summary>
        public UltraToolbarsManager MdiParentManager
        {
            get
            {
                Form form = m_dockWithinContainer as Form;
                return form == null || form.MdiParent == null ? null : Find(form.MdiParent);
            }
        }

        public int DesignerFlags { get; set; }

        public bool LockToolbars { get; set; }

        public ToolbarStyle Style { get; set; }

        public int ShowFullMenusDelay { get; set; }

        public RuntimeCustomizationOptions RuntimeCustomizationOptions { get; set; }

        public bool ShowQuickCustomizeButton { get; set; }

        public bool ShowShortcutsInToolTips { get; set; }

        public MenuAnimationStyle MenuAnimationStyle { get; set; }

        public bool Office2007UICompatibility { get; set; }

        /// <summary>
        /// Нажатие инструмента
        /// </summary>
        public event ToolClickEventHandler ToolClick;

        #endregion

        #region Методы

        public void BeginInit()
        {
            m_initializing = true;
        }

        public void EndInit()
        {
            m_initializing = false;
            EnsureDockAreas();
            OnStructureChanged();
        }

        /// <summary>
        /// Обновить слияние панелей с панелями родительской формы MDI
        /// </summary>
        public void RefreshMerge()
        {
            if (m_initializing || m_dockWithinContainer == null)
                return;
            EnsureBuilt();
            ArrangeDockAreas();
        }

        #endregion

        #region Для инструментов и областей

        internal void RegisterDockArea(UltraToolbarsDockArea area)
        {
            if (!m_dockAreas.Contains(area))
                m_dockAreas.Add(area);
            area.Visible = m_visible;
            if (!m_dirty)
                ArrangeDockAreas();
        }

        /// <summary>
        /// Toolbars, tools or their order changed: the strips are rebuilt when the form's messages
        /// are next processed, or when its window is created.
        /// </summary>
        internal void OnStructureChanged()
        {
            m_dirty = true;
            if (m_initializing || m_dockWithinContainer == null || !m_dockWithinContainer.IsHandleCreated || m_rebuildPending)
                return;
            m_rebuildPending = true;
            m_dockWithinContainer.BeginInvoke((MethodInvoker)EnsureBuilt);
        }

        /// <summary>
        /// The shared or instance properties of the tools with this key changed.
        /// </summary>
        internal void OnToolChanged(string key)
        {
            foreach (ShownTool shown in m_shownTools)
                if (string.Equals(shown.Tool.Key, key, StringComparison.OrdinalIgnoreCase))
                    Apply(shown);
        }

        internal int GetToolbarHeight(UltraToolbar toolbar)
        {
            if (!m_initializing && m_dockWithinContainer != null)
                EnsureBuilt();
            ToolStrip strip;
            if (!toolbar.Visible || !m_strips.TryGetValue(toolbar, out strip))
                return 0;
            return strip.GetPreferredSize(Size.Empty).Height;
        }

        /// <summary>
        /// A tool instance was clicked: a state button changes its state, then ToolClick is raised.
        /// </summary>
        internal void PerformToolClick(ToolBase tool)
        {
            StateButtonTool stateButton = tool as StateButtonTool;
            if (stateButton != null)
            {
                StateButtonTool root = stateButton.RootTool as StateButtonTool ?? stateButton;
                if (root.OptionSet == null)
                    stateButton.Checked = !stateButton.Checked;
                else if (!stateButton.Checked)
                    stateButton.Checked = true;
                else if (root.OptionSet.AllowAllUp)
                    stateButton.Checked = false;
            }
            // The overflow stays open under Mono when the tool of one of its menus shows a dialog.
            foreach (ToolStrip strip in m_strips.Values)
                if (strip.OverflowButton.DropDown.Visible)
                    strip.OverflowButton.HideDropDown();
            ActiveTool = tool;
            try
            {
                if (ToolClick != null)
                    ToolClick(this, new ToolClickEventArgs(tool));
            }
            finally
            {
                ActiveTool = null;
            }
        }

        #endregion

        #region Построение панелей

        private static UltraToolbarsManager Find(Control container)
        {
            foreach (UltraToolbarsManager manager in s_managers)
                if (manager.m_dockWithinContainer == container)
                    return manager;
            return null;
        }

        private bool IsMergedIntoParent
        {
            get
            {
                UltraToolbarsManager parent = MdiParentManager;
                return m_mdiMergeable && parent != null && parent.m_mdiMergeable;
            }
        }

        private void Container_HandleCreated(object sender, EventArgs e)
        {
            EnsureBuilt();
        }

        private void Container_MdiChildActivate(object sender, EventArgs e)
        {
            ArrangeDockAreas();
        }

        /// <summary>
        /// Creates the dock areas the form lacks (a manager made in code has none).
        /// </summary>
        private void EnsureDockAreas()
        {
            if (m_dockWithinContainer == null)
                return;
            foreach (DockedPosition position in new[] { DockedPosition.Left, DockedPosition.Right, DockedPosition.Top, DockedPosition.Bottom })
            {
                bool found = false;
                foreach (UltraToolbarsDockArea area in m_dockAreas)
                    found |= area.DockedPosition == position;
                if (found)
                    continue;
                UltraToolbarsDockArea newArea = new UltraToolbarsDockArea();
                newArea.DockedPosition = position;
                newArea.ToolbarsManager = this;
                m_dockWithinContainer.Controls.Add(newArea);
            }
        }

        private void EnsureBuilt()
        {
            m_rebuildPending = false;
            if (!m_dirty)
                return;
            m_dirty = false;
            Rebuild();
        }

        private void Rebuild()
        {
            m_shownTools.Clear();
            for (int i = 0; i < Toolbars.Count; i++)
            {
                UltraToolbar toolbar = Toolbars[i];
                ToolStrip strip;
                if (m_strips.TryGetValue(toolbar, out strip) && (strip is MenuStrip) != toolbar.IsMainMenuBar)
                {
                    strip.Dispose();
                    strip = null;
                }
                if (strip == null)
                {
                    strip = toolbar.IsMainMenuBar ? new MenuStrip() : new ToolStrip();
                    m_strips[toolbar] = strip;
                }
                strip.SuspendLayout();
                while (strip.Items.Count > 0)
                    strip.Items[0].Dispose();
                strip.Name = toolbar.Key;
                strip.Text = toolbar.Text;
                strip.GripStyle = LockToolbars ? ToolStripGripStyle.Hidden : ToolStripGripStyle.Visible;
                BuildItems(strip.Items, toolbar.Tools, toolbar.IsMainMenuBar, new List<ToolBase>());
                strip.ResumeLayout();
            }
            ArrangeDockAreas();
        }

        /// <summary>
        /// Puts the visible toolbars into the dock areas, with those of a merged active MDI child
        /// after this form's own.
        /// </summary>
        private void ArrangeDockAreas()
        {
            List<ToolStrip> top = new List<ToolStrip>();
            if (!IsMergedIntoParent)
                top.AddRange(OwnStrips());
            Form form = m_dockWithinContainer as Form;
            if (form != null && form.IsMdiContainer && m_mdiMergeable && form.ActiveMdiChild != null)
            {
                UltraToolbarsManager child = Find(form.ActiveMdiChild);
                if (child != null && child.IsMergedIntoParent)
                {
                    child.EnsureBuilt();
                    top.AddRange(child.OwnStrips());
                }
            }
            foreach (UltraToolbarsDockArea area in m_dockAreas)
                area.ShowStrips(area.DockedPosition == DockedPosition.Top ? top : new List<ToolStrip>());
            if (IsMergedIntoParent)
                MdiParentManager.ArrangeDockAreas();
        }

        /// <summary>
        /// The strips of this manager's visible toolbars, by DockedRow, then DockedColumn.
        /// </summary>
        private List<ToolStrip> OwnStrips()
        {
            List<UltraToolbar> toolbars = new List<UltraToolbar>();
            for (int i = 0; i < Toolbars.Count; i++)
                if (Toolbars[i].Visible && m_strips.ContainsKey(Toolbars[i]))
                    toolbars.Add(Toolbars[i]);
            // A stable sort: toolbars in the same place keep the order they were added in.
            List<UltraToolbar> sorted = new List<UltraToolbar>();
            foreach (UltraToolbar toolbar in toolbars)
            {
                int at = sorted.Count;
                while (at > 0 && (sorted[at - 1].DockedRow > toolbar.DockedRow ||
                                  (sorted[at - 1].DockedRow == toolbar.DockedRow && sorted[at - 1].DockedColumn > toolbar.DockedColumn)))
                    at--;
                sorted.Insert(at, toolbar);
            }
            List<ToolStrip> strips = new List<ToolStrip>();
            foreach (UltraToolbar toolbar in sorted)
                strips.Add(m_strips[toolbar]);
            return strips;
        }

        /// <param name="items">Where the buttons or menu items go</param>
        /// <param name="tools">The tool instances to show</param>
        /// <param name="onMenu">True for menu items (a menu bar or a drop-down), false for buttons</param>
        /// <param name="openPopups">The popup menus being built, so a popup holding itself stops</param>
        private void BuildItems(ToolStripItemCollection items, ToolsCollection tools, bool onMenu, List<ToolBase> openPopups)
        {
            for (int i = 0; i < tools.Count; i++)
            {
                ToolBase tool = tools[i];
                if (tool.InstanceProps.IsFirstInGroup && items.Count > 0)
                    items.Add(new ToolStripSeparator());
                ToolStripItem item = CreateItem(tool, onMenu, openPopups);
                item.Name = tool.Key;
                item.Tag = tool;
                items.Add(item);
                ShownTool shown = new ShownTool();
                shown.Item = item;
                shown.Tool = tool;
                shown.OnMenu = onMenu;
                m_shownTools.Add(shown);
                Apply(shown);
            }
        }

        private ToolStripItem CreateItem(ToolBase tool, bool onMenu, List<ToolBase> openPopups)
        {
            ToolBase root = tool.RootTool;
            PopupMenuTool popup = root as PopupMenuTool;
            if (popup != null)
            {
                ToolStripDropDownItem dropDown;
                if (onMenu)
                    dropDown = new ToolStripMenuItem();
                else if (popup.DropDownArrowStyle == DropDownArrowStyle.Segmented ||
                         popup.DropDownArrowStyle == DropDownArrowStyle.SeparateDropDownButton ||
                         popup.DropDownArrowStyle == DropDownArrowStyle.Flat)
                {
                    // The button part is a click on the popup tool itself.
                    ToolStripSplitButton split = new ToolStripSplitButton();
                    split.ButtonClick += delegate { PerformToolClick(tool); };
                    dropDown = split;
                }
                else
                {
                    ToolStripDropDownButton button = new ToolStripDropDownButton();
                    button.ShowDropDownArrow = popup.DropDownArrowStyle != DropDownArrowStyle.None;
                    dropDown = button;
                }
                if (!openPopups.Contains(popup))
                {
                    openPopups.Add(popup);
                    BuildItems(dropDown.DropDownItems, popup.Tools, true, openPopups);
                    openPopups.Remove(popup);
                }
                return dropDown;
            }
            ListTool list = root as MdiWindowListTool;
            if (list != null)
            {
                ToolStripDropDownItem dropDown = onMenu ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
                // The window list is filled each time it opens; until then one empty item lets it open.
                dropDown.DropDownItems.Add(new ToolStripMenuItem());
                dropDown.DropDownOpening += delegate { FillWindowList(dropDown, list); };
                return dropDown;
            }
            ToolStripItem item = onMenu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
            item.Click += delegate { PerformToolClick(tool); };
            return item;
        }

        /// <summary>
        /// Shows the tool's caption, tooltip, image, state and availability on its item.
        /// </summary>
        private void Apply(ShownTool shown)
        {
            ToolBase tool = shown.Tool;
            ToolStripItem item = shown.Item;
            SharedProps props = tool.SharedProps;
            item.Text = tool.InstanceProps.Caption ?? props.Caption ?? "";
            item.ToolTipText = props.ToolTipText;
            item.Enabled = props.Enabled;
            item.Available = props.Visible;
            Image image = tool.CustomizedImage ?? ResolveImage(props, shown.OnMenu);
            item.Image = image;
            ToolDisplayStyle style = tool.InstanceProps.DisplayStyle != ToolDisplayStyle.Default
                ? tool.InstanceProps.DisplayStyle
                : props.DisplayStyle;
            if (image == null)
                item.DisplayStyle = ToolStripItemDisplayStyle.Text;
            else if (shown.OnMenu || style == ToolDisplayStyle.ImageAndText)
                item.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            else
                item.DisplayStyle = ToolStripItemDisplayStyle.Image;
            StateButtonTool stateButton = tool as StateButtonTool;
            if (stateButton != null && item is ToolStripMenuItem)
                ((ToolStripMenuItem)item).Checked = stateButton.Checked;
            else if (stateButton != null && item is ToolStripButton)
                ((ToolStripButton)item).Checked = stateButton.Checked;
        }

        /// <summary>
        /// The first image set among the tool's appearances for a menu or a toolbar.
        /// </summary>
        private Image ResolveImage(SharedProps props, bool onMenu)
        {
            Appearance[] appearances = onMenu
                ? new[] { props.AppearancesSmall.AppearanceOnMenu, props.AppearancesSmall.Appearance, props.AppearancesLarge.AppearanceOnMenu }
                : new[] { props.AppearancesSmall.AppearanceOnToolbar, props.AppearancesSmall.Appearance, props.AppearancesLarge.AppearanceOnToolbar };
            foreach (Appearance appearance in appearances)
            {
                Image image = appearance == null ? null : appearance.ResolveImage(m_imageListSmall);
                if (image != null)
                    return image;
            }
            return null;
        }

        /// <summary>
        /// The MDI parent form whose windows the window list shows.
        /// </summary>
        private Form MdiForm
        {
            get
            {
                Form form = m_dockWithinContainer as Form;
                if (form != null && !form.IsMdiContainer && form.MdiParent != null)
                    form = form.MdiParent;
                return form != null && form.IsMdiContainer ? form : null;
            }
        }

        /// <summary>
        /// Fills the window list: the commands that arrange the MDI children, then the children
        /// themselves (the active one checked), the ones past MaxItemsToDisplay under MoreItemsText.
        /// </summary>
        private void FillWindowList(ToolStripDropDownItem dropDown, ListTool list)
        {
            while (dropDown.DropDownItems.Count > 0)
                dropDown.DropDownItems[0].Dispose();
            Form form = MdiForm;
            Form[] children = form == null ? new Form[0] : form.MdiChildren;
            // While the tabbed MDI manager's row of tabs is on the form, its windows stay tabs: they
            // are not arranged or minimised.
            bool arrange = children.Length > 0;
            if (arrange)
                foreach (Control control in form.Controls)
                    arrange &= !(control is UltraWinTabs.TabStrip && control.Visible);
            ResourceCustomizer strings = Resources.Customizer;
            AddCommand(dropDown, strings.GetString("MdiCommandCascade", "&Каскадом"), arrange,
                delegate { form.LayoutMdi(MdiLayout.Cascade); });
            AddCommand(dropDown, strings.GetString("MdiCommandTileHorizontal", "По &горизонтали"), arrange,
                delegate { form.LayoutMdi(MdiLayout.TileHorizontal); });
            AddCommand(dropDown, strings.GetString("MdiCommandTileVertical", "По &вертикали"), arrange,
                delegate { form.LayoutMdi(MdiLayout.TileVertical); });
            AddCommand(dropDown, strings.GetString("MdiCommandArrangeIcons", "&Упорядочить значки"), arrange,
                delegate { form.LayoutMdi(MdiLayout.ArrangeIcons); });
            AddCommand(dropDown, strings.GetString("MdiCommandMinimizeWindows", "&Свернуть все"), arrange,
                delegate
                {
                    foreach (Form child in form.MdiChildren)
                        child.WindowState = FormWindowState.Minimized;
                });
            AddCommand(dropDown, strings.GetString("MdiCommandCloseWindows", "&Закрыть все"), children.Length > 0,
                delegate
                {
                    foreach (Form child in form.MdiChildren)
                        child.Close();
                });
            if (children.Length == 0)
                return;
            dropDown.DropDownItems.Add(new ToolStripSeparator());
            int shown = list.MaxItemsToDisplay > 0 ? Math.Min(list.MaxItemsToDisplay, children.Length) : children.Length;
            ToolStripItemCollection items = dropDown.DropDownItems;
            for (int i = 0; i < children.Length; i++)
            {
                if (i == shown)
                {
                    ToolStripMenuItem more = new ToolStripMenuItem(list.MoreItemsText);
                    dropDown.DropDownItems.Add(more);
                    items = more.DropDownItems;
                }
                Form child = children[i];
                ToolStripMenuItem item = new ToolStripMenuItem(string.Format("&{0} {1}", i + 1, child.Text));
                item.Checked = list.DisplayCheckmark && child == form.ActiveMdiChild;
                item.Click += delegate { child.Activate(); };
                items.Add(item);
            }
        }

        private static void AddCommand(ToolStripDropDownItem dropDown, string text, bool enabled, EventHandler command)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text, null, command);
            item.Enabled = enabled;
            dropDown.DropDownItems.Add(item);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                s_managers.Remove(this);
                DockWithinContainer = null;
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
