// Stand-in for Infragistics.Win.UltraWinStatusBar.UltraStatusBar (Infragistics WinForms): the status
// bar docked at the bottom of a form. It draws its visible panels left to right: text panels show
// their text, progress panels a bar filled to Value of Maximum with the Label over it. Fixed panels
// take Width, Automatic ones fit their text, Spring ones share what is left. Hovering over a panel
// shows its ToolTipText.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinStatusBar
{
    /// <summary>
    /// Строка состояния
    /// </summary>
    public class UltraStatusBar : Control
    {
        private readonly ToolTip m_toolTip = new ToolTip();
        private UltraStatusPanel m_toolTipPanel;

        public UltraStatusBar()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                     ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.Selectable, false);
            Panels = new StatusPanelsCollection(this);
            Dock = DockStyle.Bottom;
            Height = 23;
        }

        /// <summary>
        /// Панели строки
        /// </summary>
        public StatusPanelsCollection Panels { get; private set; }

        /// <summary>
        /// OnPaint never reads ViewStyle, so every view style draws the same plain panels here,
        /// while Infragistics changes the bar's look with it.
        /// </summary>
        public ViewStyle ViewStyle { get; set; }

        /// <summary>
        /// The bounds of each visible panel, left to right.
        /// </summary>
        private List<KeyValuePair<UltraStatusPanel, Rectangle>> LayoutPanels(Graphics g)
        {
            List<UltraStatusPanel> visible = new List<UltraStatusPanel>();
            for (int i = 0; i < Panels.Count; i++)
                if (Panels[i].Visible)
                    visible.Add(Panels[i]);
            int[] widths = new int[visible.Count];
            int used = 0;
            int springs = 0;
            for (int i = 0; i < visible.Count; i++)
            {
                UltraStatusPanel panel = visible[i];
                if (panel.SizingMode == PanelSizingMode.Spring)
                {
                    springs++;
                    continue;
                }
                if (panel.SizingMode == PanelSizingMode.Automatic && panel.Style == PanelStyle.Text)
                    widths[i] = TextRenderer.MeasureText(g, panel.Text ?? "", Font).Width + 8;
                else
                    widths[i] = panel.Width;
                used += widths[i] + 2;
            }
            int rest = Math.Max(Width - used - 2 * springs, 0);
            int x = 0;
            List<KeyValuePair<UltraStatusPanel, Rectangle>> result = new List<KeyValuePair<UltraStatusPanel, Rectangle>>();
            for (int i = 0; i < visible.Count; i++)
            {
                int width = visible[i].SizingMode == PanelSizingMode.Spring ? rest / springs : widths[i];
                result.Add(new KeyValuePair<UltraStatusPanel, Rectangle>(visible[i], new Rectangle(x, 2, width, Height - 3)));
                x += width + 2;
            }
            return result;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            if (Panels.Count == 0)
            {
                TextRenderer.DrawText(g, Text, Font, ClientRectangle, ForeColor,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
                return;
            }
            foreach (KeyValuePair<UltraStatusPanel, Rectangle> pair in LayoutPanels(g))
            {
                UltraStatusPanel panel = pair.Key;
                Rectangle r = pair.Value;
                ControlPaint.DrawBorder3D(g, r, Border3DStyle.SunkenOuter);
                Rectangle inner = Rectangle.Inflate(r, -2, -2);
                switch (panel.Style)
                {
                    case PanelStyle.Progress:
                    case PanelStyle.ProgressBar:
                    case PanelStyle.ExtendedProgressBar:
                        DrawProgress(g, inner, panel.ProgressBarInfo);
                        break;
                    // A control-container panel draws only its border here, while in Infragistics
                    // that panel style hosts a control inside the panel.
                    case PanelStyle.ControlContainer:
                        break;
                    default:
                        TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis;
                        if (panel.WrapText != DefaultableBoolean.True)
                            flags |= TextFormatFlags.SingleLine;
                        TextRenderer.DrawText(g, panel.Text ?? "", Font, inner, ForeColor, flags);
                        break;
                }
            }
        }

        private void DrawProgress(Graphics g, Rectangle bounds, ProgressBarInfo info)
        {
            int value = Math.Max(0, Math.Min(info.Value, info.Maximum));
            if (info.Maximum > 0 && value > 0)
            {
                Rectangle filled = new Rectangle(bounds.X, bounds.Y, (int)((long)bounds.Width * value / info.Maximum), bounds.Height);
                g.FillRectangle(SystemBrushes.Highlight, filled);
            }
            if (!string.IsNullOrEmpty(info.Label))
                TextRenderer.DrawText(g, info.Label, Font, bounds, ForeColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            UltraStatusPanel panel = null;
            using (Graphics g = CreateGraphics())
                foreach (KeyValuePair<UltraStatusPanel, Rectangle> pair in LayoutPanels(g))
                    if (pair.Value.Contains(e.Location))
                        panel = pair.Key;
            if (panel == m_toolTipPanel)
                return;
            m_toolTipPanel = panel;
            m_toolTip.SetToolTip(this, panel == null ? null : panel.ToolTipText);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_toolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}
