// Part of the stand-in for Infragistics.Win.UltraWinGrid.UltraGrid (Infragistics WinForms): what
// UltraGrid.PrintPreview prints, band 0's visible columns and rows as a ruled table, page after page.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Prints a grid's rows.
    /// </summary>
    internal class GridPrintDocument : PrintDocument
    {
        private readonly List<UltraGridColumn> m_columns = new List<UltraGridColumn>();
        private readonly List<UltraGridRow> m_rows = new List<UltraGridRow>();
        private readonly Font m_font;
        private int m_next;

        public GridPrintDocument(UltraGrid grid)
        {
            m_font = grid.Font;
            UltraGridBand band = grid.DisplayLayout.Bands[0];
            foreach (UltraGridColumn column in band.Columns)
                if (!column.Hidden)
                    m_columns.Add(column);
            AddRows(grid.Rows);
        }

        private void AddRows(RowsCollection rows)
        {
            foreach (UltraGridRow row in rows)
            {
                UltraGridGroupByRow group = row as UltraGridGroupByRow;
                if (group != null)
                    AddRows(group.Rows);
                else if (!row.IsFilteredOut)
                    m_rows.Add(row);
            }
        }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            base.OnBeginPrint(e);
            m_next = 0;
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            Rectangle area = e.MarginBounds;
            int total = 0;
            foreach (UltraGridColumn column in m_columns)
                total += column.Width;
            float scale = total > area.Width ? (float)area.Width / total : 1f;
            float lineHeight = m_font.GetHeight(e.Graphics) + 4;
            float y = area.Top;
            using (Font bold = new Font(m_font, FontStyle.Bold))
            {
                y = PrintLine(e.Graphics, bold, area.Left, y, lineHeight, scale, delegate(UltraGridColumn c) { return c.Header.Caption; });
                while (m_next < m_rows.Count && y + lineHeight <= area.Bottom)
                {
                    UltraGridRow row = m_rows[m_next++];
                    y = PrintLine(e.Graphics, m_font, area.Left, y, lineHeight, scale, delegate(UltraGridColumn c) { return row.Cells[c].Text; });
                }
            }
            e.HasMorePages = m_next < m_rows.Count;
        }

        private float PrintLine(Graphics graphics, Font font, float x, float y, float height, float scale, Func<UltraGridColumn, string> text)
        {
            foreach (UltraGridColumn column in m_columns)
            {
                RectangleF cell = new RectangleF(x, y, column.Width * scale, height);
                graphics.DrawRectangle(Pens.Gray, cell.X, cell.Y, cell.Width, cell.Height);
                graphics.DrawString(text(column), font, Brushes.Black, new RectangleF(cell.X + 2, cell.Y + 2, cell.Width - 4, cell.Height - 2));
                x += cell.Width;
            }
            return y + height;
        }
    }
}
