// Part of the stand-in for Infragistics.Win.UltraWinGrid.UltraGrid (Infragistics WinForms): the
// group-by box above the grid (DisplayLayout.ViewStyleBand = OutlookGroupBy). A column header dragged
// onto it groups band 0's rows by that column (grid.Rows then holds UltraGridGroupByRow rows); a
// click on a grouped column's button turns its sort order round; the button dragged back onto the
// grid ends the grouping. Its prompt and tool tip are the customizable "GroupByBoxDefaultPrompt" and
// "GroupByButtonToolTip" strings.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// The group-by box of a grid.
    /// </summary>
    internal class GroupByBoxPanel : FlowLayoutPanel
    {
        private readonly UltraGrid m_owner;
        private readonly ToolTip m_toolTip = new ToolTip();

        public GroupByBoxPanel(UltraGrid owner)
        {
            m_owner = owner;
            Dock = DockStyle.Top;
            Height = 30;
            Padding = new Padding(3);
            AllowDrop = true;
            BackColor = SystemColors.ControlDark;
            Visible = false;
            m_owner.MainView.AllowDrop = true;
            m_owner.MainView.DragEnter += OnGridDragEnter;
            m_owner.MainView.DragDrop += OnGridDragDrop;
        }

        public void Rebuild()
        {
            UltraGridLayout layout = m_owner.DisplayLayout;
            UltraGridBand band = layout.Bands.Items[0];
            bool visible = layout.ViewStyleBand == ViewStyleBand.OutlookGroupBy && !layout.GroupByBox.Hidden &&
                           band.Resolve(o => o.AllowGroupBy) != DefaultableBoolean.False;
            Visible = visible;
            Controls.Clear();
            if (!visible)
                return;
            if (layout.GroupByBox.Appearance != null && !layout.GroupByBox.Appearance.BackColor.IsEmpty)
                BackColor = layout.GroupByBox.Appearance.BackColor;
            if (band.GroupByColumns.Count == 0)
            {
                Label prompt = new Label();
                prompt.AutoSize = true;
                prompt.Margin = new Padding(3, 5, 3, 3);
                prompt.Text = Resources.Customizer.GetString("GroupByBoxDefaultPrompt", "Drag a column header here to group by that column.");
                prompt.ForeColor = SystemColors.GrayText;
                prompt.BackColor = SystemColors.Window;
                Controls.Add(prompt);
                return;
            }
            foreach (UltraGridColumn column in band.GroupByColumns)
            {
                Button button = new Button();
                button.AutoSize = true;
                button.Text = column.Header.Caption + (column.SortIndicator == SortIndicator.Descending ? " ▼" : " ▲");
                button.Tag = column;
                button.BackColor = SystemColors.Control;
                m_toolTip.SetToolTip(button, Resources.Customizer.GetString("GroupByButtonToolTip", "Click here to toggle the sort order."));
                button.Click += OnButtonClick;
                button.MouseMove += OnButtonMouseMove;
                Controls.Add(button);
            }
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            drgevent.Effect = drgevent.Data.GetDataPresent(typeof(UltraGridColumn)) ? DragDropEffects.Move : DragDropEffects.None;
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            UltraGridColumn column = drgevent.Data.GetData(typeof(UltraGridColumn)) as UltraGridColumn;
            UltraGridBand band = m_owner.DisplayLayout.Bands.Items[0];
            if (column == null || column.Band != band || band.GroupByColumns.Contains(column))
                return;
            // Here the column always becomes the last grouping level, wherever in the box it is
            // dropped; the Infragistics grid places a dropped header at the drop position among
            // the existing group-by buttons.
            band.GroupByColumns.Add(column);
            // Grouped columns sort before the others, in the order they were grouped.
            band.SortedColumns.Remove(column);
            band.SortedColumns.Items.Insert(band.GroupByColumns.Count - 1, column);
            if (column.SortIndicator == SortIndicator.None)
                column.SetSortIndicator(SortIndicator.Ascending);
            m_owner.SortBand(band);
        }

        private void OnButtonClick(object sender, EventArgs e)
        {
            UltraGridColumn column = (UltraGridColumn)((Control)sender).Tag;
            column.SetSortIndicator(column.SortIndicator == SortIndicator.Descending ? SortIndicator.Ascending : SortIndicator.Descending);
            m_owner.SortBand(column.Band);
        }

        private void OnButtonMouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                ((Control)sender).DoDragDrop(new GroupByButtonData((UltraGridColumn)((Control)sender).Tag), DragDropEffects.Move);
        }

        private void OnGridDragEnter(object sender, DragEventArgs e)
        {
            e.Effect = e.Data.GetDataPresent(typeof(GroupByButtonData)) ? DragDropEffects.Move : DragDropEffects.None;
        }

        private void OnGridDragDrop(object sender, DragEventArgs e)
        {
            GroupByButtonData data = e.Data.GetData(typeof(GroupByButtonData)) as GroupByButtonData;
            if (data == null)
                return;
            UltraGridBand band = data.Column.Band;
            band.GroupByColumns.Remove(data.Column);
            m_owner.LayoutChanged();
        }

        /// <summary>
        /// A grouped column's button being dragged off the box.
        /// </summary>
        private class GroupByButtonData
        {
            public GroupByButtonData(UltraGridColumn column)
            {
                Column = column;
            }

            public UltraGridColumn Column { get; private set; }
        }
    }
}
