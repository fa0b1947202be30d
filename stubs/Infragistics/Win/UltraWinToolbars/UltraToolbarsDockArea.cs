// Stand-in for Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea (Infragistics WinForms): the
// strip along one edge of the form that holds the docked toolbars. It docks to its edge and grows to
// fit the toolbars its manager puts in it, one row each; with none it takes no room.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>
    /// Область прикрепления панелей у края формы
    /// </summary>
    public class UltraToolbarsDockArea : Control
    {
        private readonly List<ToolStrip> m_strips = new List<ToolStrip>();
        private DockedPosition m_dockedPosition;
        private UltraToolbarsManager m_toolbarsManager;

        public UltraToolbarsDockArea()
        {
            SetStyle(ControlStyles.Selectable, false);
            DockedPosition = DockedPosition.Top;
        }

        /// <summary>
        /// Край формы, у которого находится область
        /// </summary>
        public DockedPosition DockedPosition
        {
            get { return m_dockedPosition; }
            set
            {
                m_dockedPosition = value;
                switch (value)
                {
                    case DockedPosition.Top: Dock = DockStyle.Top; break;
                    case DockedPosition.Bottom: Dock = DockStyle.Bottom; break;
                    case DockedPosition.Left: Dock = DockStyle.Left; break;
                    case DockedPosition.Right: Dock = DockStyle.Right; break;
                }
            }
        }

        /// <summary>
        /// Менеджер, панели которого показывает область
        /// </summary>
        public UltraToolbarsManager ToolbarsManager
        {
            get { return m_toolbarsManager; }
            set
            {
                m_toolbarsManager = value;
                if (value != null)
                    value.RegisterDockArea(this);
            }
        }

        private bool IsHorizontal
        {
            get { return m_dockedPosition == DockedPosition.Top || m_dockedPosition == DockedPosition.Bottom; }
        }

        /// <summary>
        /// Shows these toolbar strips, in this order, and no others.
        /// </summary>
        internal void ShowStrips(IList<ToolStrip> strips)
        {
            SuspendLayout();
            foreach (ToolStrip strip in m_strips)
                if (!strips.Contains(strip) && strip.Parent == this)
                    Controls.Remove(strip);
            m_strips.Clear();
            m_strips.AddRange(strips);
            foreach (ToolStrip strip in m_strips)
            {
                strip.Dock = DockStyle.None;
                strip.AutoSize = false;
                if (strip.Parent != this)
                    Controls.Add(strip);
            }
            ResumeLayout(true);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            int offset = 0;
            foreach (ToolStrip strip in m_strips)
            {
                Size size = PreferredSize(strip);
                if (IsHorizontal)
                {
                    strip.SetBounds(0, offset, Width, size.Height);
                    offset += size.Height;
                }
                else
                {
                    strip.SetBounds(offset, 0, size.Width, Height);
                    offset += size.Width;
                }
            }
            if (IsHorizontal && Height != offset)
                Height = offset;
            else if (!IsHorizontal && Width != offset)
                Width = offset;
        }

        /// <summary>
        /// The size the strip's items need (a strip with AutoSize off reports its own size, grown by its padding).
        /// </summary>
        private static Size PreferredSize(ToolStrip strip)
        {
            int width = 0, height = 0;
            foreach (ToolStripItem item in strip.Items)
            {
                if (!item.Available) continue;
                Size s = item.GetPreferredSize(Size.Empty);
                width = Math.Max(width, s.Width + item.Margin.Horizontal);
                height = Math.Max(height, s.Height + item.Margin.Vertical);
            }
            return new Size(Math.Max(width + strip.Padding.Horizontal, 25), Math.Max(height + strip.Padding.Vertical, 25));
        }
    }
}
