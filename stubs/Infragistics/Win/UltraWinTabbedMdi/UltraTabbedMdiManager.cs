// Stand-in for Infragistics.Win.UltraWinTabbedMdi.UltraTabbedMdiManager (Infragistics WinForms): shows
// the MDI children of a form as tabs. While it is enabled, each child fills the MDI area without a
// border and has a tab in a row above it; a click on a tab activates that child, and the tab of the
// active child is the selected one. The tab's menu (right click) closes the child. Disabled, the
// children are ordinary MDI windows again.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabs;

namespace Infragistics.Win.UltraWinTabbedMdi
{
    /// <summary>
    /// Вкладки дочерних окон MDI
    /// </summary>
    public class UltraTabbedMdiManager : Component, ISupportInitialize
    {
        private readonly TabStrip m_strip = new TabStrip();
        private readonly List<Form> m_children = new List<Form>();
        private readonly Dictionary<Form, FormBorderStyle> m_borderStyles = new Dictionary<Form, FormBorderStyle>();
        private Form m_mdiParent;
        private MdiClient m_mdiClient;
        private bool m_enabled = true;
        private bool m_initializing;

        public UltraTabbedMdiManager(IContainer container)
        {
            container.Add(this);
            TabSettings = new MdiTabSettings();
            TabGroupSettings = new MdiTabGroupSettings();
            m_strip.Dock = DockStyle.Top;
            m_strip.Visible = false;
            m_strip.HeaderClicked += delegate(int index) { m_children[index].Activate(); SetTabbed(m_children[index], true); };
            m_strip.HeaderRightClicked += Strip_HeaderRightClicked;
        }

        /// <summary>
        /// Форма MDI, дочерние окна которой показываются вкладками
        /// </summary>
        public Form MdiParent
        {
            get { return m_mdiParent; }
            set
            {
                m_mdiParent = value;
                if (!m_initializing)
                    Attach();
            }
        }

        /// <summary>
        /// Показывать ли дочерние окна вкладками; false - обычные окна MDI
        /// </summary>
        public bool Enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                    return;
                m_enabled = value;
                foreach (Form child in m_children)
                    SetTabbed(child, value);
                UpdateTabs();
            }
        }

        public MdiTabSettings TabSettings { get; private set; }

        public MdiTabGroupSettings TabGroupSettings { get; private set; }

        public DefaultableBoolean AllowNestedTabGroups { get; set; }

        public int SplitterWidth { get; set; }

        public void BeginInit()
        {
            m_initializing = true;
        }

        public void EndInit()
        {
            m_initializing = false;
            Attach();
        }

        /// <summary>
        /// Hooks the MDI area of the parent form; until the form is an MDI container, this waits
        /// for its Load.
        /// </summary>
        private void Attach()
        {
            if (m_mdiParent == null)
                return;
            m_mdiParent.Load -= MdiParent_Load;
            m_mdiParent.Load += MdiParent_Load;
            Hook();
        }

        private void MdiParent_Load(object sender, EventArgs e)
        {
            Hook();
        }

        private void Hook()
        {
            if (m_mdiClient != null)
                return;
            foreach (Control control in m_mdiParent.Controls)
                if (control is MdiClient)
                    m_mdiClient = (MdiClient)control;
            if (m_mdiClient == null)
                return;
            m_mdiClient.ControlAdded += MdiClient_ControlAdded;
            m_mdiClient.ControlRemoved += MdiClient_ControlRemoved;
            m_mdiParent.MdiChildActivate += delegate { UpdateTabs(); };
            // The row of tabs docks after the toolbars and before the MDI area fills the rest:
            // docking goes from the last control to the first, so the MDI area comes first and the
            // tabs right after it.
            m_mdiParent.Controls.Add(m_strip);
            m_mdiParent.Controls.SetChildIndex(m_strip, 0);
            m_mdiParent.Controls.SetChildIndex(m_mdiClient, 0);
            foreach (Control control in m_mdiClient.Controls)
                AddChild(control as Form);
            UpdateTabs();
        }

        private void MdiClient_ControlAdded(object sender, ControlEventArgs e)
        {
            AddChild(e.Control as Form);
            UpdateTabs();
        }

        private void MdiClient_ControlRemoved(object sender, ControlEventArgs e)
        {
            Form child = e.Control as Form;
            if (child == null || !m_children.Remove(child))
                return;
            child.TextChanged -= Child_TextChanged;
            child.Resize -= Child_Resize;
            m_borderStyles.Remove(child);
            UpdateTabs();
        }

        private void AddChild(Form child)
        {
            if (child == null || m_children.Contains(child))
                return;
            m_children.Add(child);
            child.TextChanged += Child_TextChanged;
            child.Resize += Child_Resize;
            if (m_enabled)
                SetTabbed(child, true);
        }

        /// <summary>
        /// The active tab's window, and one not yet shown, stays maximised whatever state it sets
        /// itself (restoring its saved size).
        /// </summary>
        private void Child_Resize(object sender, EventArgs e)
        {
            Form child = (Form)sender;
            if (m_enabled && (child == m_mdiParent.ActiveMdiChild || !child.Visible) && child.WindowState != FormWindowState.Maximized)
                child.WindowState = FormWindowState.Maximized;
        }

        private void Child_TextChanged(object sender, EventArgs e)
        {
            UpdateTabs();
        }

        /// <summary>
        /// A tabbed child fills the MDI area without a border; otherwise it gets its border back
        /// and its normal size.
        /// </summary>
        private void SetTabbed(Form child, bool tabbed)
        {
            if (tabbed)
            {
                if (!m_borderStyles.ContainsKey(child))
                    m_borderStyles[child] = child.FormBorderStyle;
                child.FormBorderStyle = FormBorderStyle.None;
                child.WindowState = FormWindowState.Maximized;
            }
            else
            {
                FormBorderStyle borderStyle;
                if (m_borderStyles.TryGetValue(child, out borderStyle))
                {
                    child.FormBorderStyle = borderStyle;
                    m_borderStyles.Remove(child);
                }
                child.WindowState = FormWindowState.Normal;
            }
        }

        private void UpdateTabs()
        {
            m_strip.Visible = m_enabled && m_children.Count > 0;
            List<TabHeader> headers = new List<TabHeader>();
            foreach (Form child in m_children)
            {
                TabHeader header = new TabHeader();
                header.Text = child.Text;
                if (TabSettings.DisplayFormIcon != DefaultableBoolean.False && child.ShowIcon && child.Icon != null)
                    header.Image = child.Icon.ToBitmap();
                headers.Add(header);
            }
            m_strip.SetHeaders(headers, m_mdiParent == null ? -1 : m_children.IndexOf(m_mdiParent.ActiveMdiChild));
        }

        private void Strip_HeaderRightClicked(int index, Point location)
        {
            Form child = m_children[index];
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add(Resources.Customizer.GetString("MenuItemClose", "&Закрыть"), null, delegate { child.Close(); });
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(Resources.Customizer.GetString("MenuItemCancel", "&Отмена"));
            menu.Closed += delegate { m_strip.BeginInvoke((MethodInvoker)menu.Dispose); };
            menu.Show(m_strip, location);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_strip.Dispose();
            base.Dispose(disposing);
        }
    }
}
