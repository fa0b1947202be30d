// Part of the stand-in for Infragistics.Win.UltraWinTabs (Infragistics WinForms): the row of tab
// headers that both the tab control and tabbed MDI show. It draws the headers it is given, with the
// selected one raised, and reports which header the mouse pressed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTabs
{
    /// <summary>
    /// One tab header: its text, whether it can be chosen, and its optional icon.
    /// </summary>
    internal class TabHeader
    {
        public string Text;
        public bool Enabled = true;
        public Image Image;
        public object Tag;
    }

    /// <summary>
    /// A row of tab headers.
    /// </summary>
    internal class TabStrip : Control
    {
        private readonly List<TabHeader> m_headers = new List<TabHeader>();
        private readonly List<Rectangle> m_bounds = new List<Rectangle>();
        private int m_selected = -1;

        public TabStrip()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                     ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.Selectable, false);
            Height = 20;
        }

        /// <summary>
        /// A header was pressed with the left button; the argument is its index.
        /// </summary>
        public event Action<int> HeaderClicked;

        /// <summary>
        /// A header was pressed with the right button: its index and the point in this control.
        /// </summary>
        public event Action<int, Point> HeaderRightClicked;

        /// <summary>
        /// Replaces the headers shown and the selected one (-1 for none).
        /// </summary>
        public void SetHeaders(IEnumerable<TabHeader> headers, int selected)
        {
            m_headers.Clear();
            m_headers.AddRange(headers);
            m_selected = selected;
            Invalidate();
        }

        private void ComputeBounds(Graphics g)
        {
            m_bounds.Clear();
            int x = 2;
            foreach (TabHeader header in m_headers)
            {
                int width = TextRenderer.MeasureText(g, header.Text ?? "", Font).Width + 14;
                if (header.Image != null)
                    width += 18;
                m_bounds.Add(new Rectangle(x, 2, width, Height - 2));
                x += width;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            ComputeBounds(g);
            using (Pen border = new Pen(SystemColors.ControlDark))
            {
                g.DrawLine(border, 0, Height - 1, Width, Height - 1);
                for (int i = 0; i < m_headers.Count; i++)
                {
                    Rectangle r = m_bounds[i];
                    bool selected = i == m_selected;
                    if (!selected)
                        r = new Rectangle(r.X, r.Y + 2, r.Width, r.Height - 3);
                    using (Brush fill = new SolidBrush(selected ? SystemColors.ControlLightLight : SystemColors.Control))
                        g.FillRectangle(fill, r);
                    g.DrawLine(border, r.Left, r.Bottom, r.Left, r.Top);
                    g.DrawLine(border, r.Left, r.Top, r.Right, r.Top);
                    g.DrawLine(border, r.Right, r.Top, r.Right, r.Bottom);
                    if (selected)
                        using (Pen clear = new Pen(SystemColors.ControlLightLight))
                            g.DrawLine(clear, r.Left + 1, Height - 1, r.Right - 1, Height - 1);
                    Rectangle textBounds = r;
                    TabHeader header = m_headers[i];
                    if (header.Image != null)
                    {
                        g.DrawImage(header.Image, new Rectangle(r.X + 4, r.Y + (r.Height - 16) / 2, 16, 16));
                        textBounds = new Rectangle(r.X + 18, r.Y, r.Width - 18, r.Height);
                    }
                    TextRenderer.DrawText(g, header.Text ?? "", Font, textBounds,
                        header.Enabled ? SystemColors.ControlText : SystemColors.GrayText,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            using (Graphics g = CreateGraphics())
                ComputeBounds(g);
            for (int i = 0; i < m_bounds.Count; i++)
            {
                if (!m_bounds[i].Contains(e.Location))
                    continue;
                if (e.Button == MouseButtons.Left && m_headers[i].Enabled && HeaderClicked != null)
                    HeaderClicked(i);
                else if (e.Button == MouseButtons.Right && HeaderRightClicked != null)
                    HeaderRightClicked(i, e.Location);
                return;
            }
        }
    }
}
