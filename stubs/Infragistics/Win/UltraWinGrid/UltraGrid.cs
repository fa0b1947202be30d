// Stand-in for Infragistics.Win.UltraWinGrid.UltraGrid (Infragistics WinForms): the grid control.
// It shows band 0's rows in a System.Windows.Forms.DataGridView (check-box columns as check boxes,
// hidden columns left out, the filter row on top, group rows, a footer with the column totals) and,
// when the data has a second band, the active row's child rows in a second one below it. The grid
// raises InitializeRow for every row it makes (ReInitialize when a row's data changes), CellChange
// while the user edits a cell (the cell's Text is then the editor's text), AfterExitEditMode when an
// edit ends, AfterRowActivate when the active row changes, DoubleClickRow and DoubleClickCell.
// A check-box click is written to the data source at once, after CellChange.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Грид данных
    /// </summary>
    public class UltraGrid : UltraGridBase, ISupportInitialize
    {
        private readonly GridView m_mainView;
        private readonly GridView m_childView;
        private readonly SplitContainer m_split;
        private readonly GroupByBoxPanel m_groupByBox;
        private readonly HashSet<UltraGridRow> m_initializingRows = new HashSet<UltraGridRow>();
        private bool m_rebuildPosted;
        private bool m_viewDirty = true;

        public UltraGrid()
        {
            m_mainView = new GridView(this, false);
            m_childView = new GridView(this, true);
            m_split = new SplitContainer();
            m_split.Dock = DockStyle.Fill;
            m_split.Orientation = Orientation.Horizontal;
            m_split.Panel2.Controls.Add(m_childView);
            m_split.Visible = false;
            m_groupByBox = new GroupByBoxPanel(this);
            m_mainView.Dock = DockStyle.Fill;
            m_childView.Dock = DockStyle.Fill;
            Controls.Add(m_mainView);
            Controls.Add(m_split);
            Controls.Add(m_groupByBox);
        }

        #region События

        /// <summary>
        /// Пользователь меняет значение ячейки (значение еще не записано, Text - текст редактора)
        /// </summary>
        public event CellEventHandler CellChange;

        /// <summary>
        /// Строка создана или ее данные изменились
        /// </summary>
        public event InitializeRowEventHandler InitializeRow;

        /// <summary>
        /// Редактирование ячейки закончено
        /// </summary>
        public event EventHandler AfterExitEditMode;

        /// <summary>
        /// Сменилась активная строка
        /// </summary>
        public event EventHandler AfterRowActivate;

        public event DoubleClickCellEventHandler DoubleClickCell;

        public event DoubleClickRowEventHandler DoubleClickRow;

        #endregion

        /// <summary>
        /// Предварительный просмотр печати строк грида
        /// </summary>
        public void PrintPreview()
        {
            CommitEdit();
            using (PrintDocument document = new GridPrintDocument(this))
            using (PrintPreviewDialog dialog = new PrintPreviewDialog())
            {
                dialog.Document = document;
                dialog.ShowDialog(FindForm());
            }
        }

        public void BeginInit()
        {
            BeginInitCore();
        }

        public void EndInit()
        {
            EndInitCore();
            InvalidateView();
        }

        #region Для частей грида

        internal GridView MainView
        {
            get { return m_mainView; }
        }

        internal GridView ChildView
        {
            get { return m_childView; }
        }

        internal override void RaiseInitializeRow(UltraGridRow row, bool reInitialize)
        {
            // A handler that sets a cell of the row changes its data again; that change is not
            // reported to the same handler while it runs.
            if (InitializeRow == null || !m_initializingRows.Add(row))
                return;
            try
            {
                InitializeRow(this, new InitializeRowEventArgs(row, reInitialize));
            }
            finally
            {
                m_initializingRows.Remove(row);
            }
        }

        internal override void OnAfterRowActivate()
        {
            if (AfterRowActivate != null)
                AfterRowActivate(this, EventArgs.Empty);
        }

        internal void OnCellChange(UltraGridCell cell)
        {
            if (CellChange != null)
                CellChange(this, new CellEventArgs(cell));
        }

        internal void OnAfterExitEditMode()
        {
            if (AfterExitEditMode != null)
                AfterExitEditMode(this, EventArgs.Empty);
        }

        internal void OnDoubleClickCell(UltraGridCell cell)
        {
            if (DoubleClickCell != null)
                DoubleClickCell(this, new DoubleClickCellEventArgs(cell));
        }

        internal void OnDoubleClickRow(UltraGridRow row)
        {
            if (DoubleClickRow != null)
                DoubleClickRow(this, new DoubleClickRowEventArgs(row));
        }

        internal override bool TryGetEditText(UltraGridCell cell, out string text)
        {
            return m_mainView.TryGetEditText(cell, out text) || m_childView.TryGetEditText(cell, out text);
        }

        internal override void CommitEdit()
        {
            m_mainView.Commit();
            m_childView.Commit();
        }

        internal override void InvalidateView()
        {
            m_viewDirty = true;
            if (IsUpdating || m_rebuildPosted || !IsHandleCreated)
                return;
            m_rebuildPosted = true;
            BeginInvoke(new MethodInvoker(RebuildNow));
        }

        internal override void ActiveRowChanged()
        {
            if (m_viewDirty)
                return;
            UltraGridRow row = ActiveRow;
            UltraGridRow mainRow = row != null && row.ParentRow != null ? row.ParentRow : row;
            m_mainView.Select(mainRow);
            if (m_split.Visible)
            {
                if (!m_childView.ShowsChildrenOf(mainRow))
                    m_childView.Rebuild(ChildRowsOf(mainRow));
                if (row != mainRow)
                    m_childView.Select(row);
            }
        }

        /// <summary>
        /// The user made another row of the main view active.
        /// </summary>
        internal void MainRowActivated(UltraGridRow row)
        {
            if (m_split.Visible && !m_childView.ShowsChildrenOf(row))
                m_childView.Rebuild(ChildRowsOf(row));
        }

        /// <summary>
        /// Builds what the grid shows again from the bands and rows.
        /// </summary>
        internal void RebuildNow()
        {
            m_rebuildPosted = false;
            if (IsDisposed || IsUpdating)
                return;
            if (m_mainView.IsCurrentCellInEditMode || m_childView.IsCurrentCellInEditMode)
            {
                // An edit in progress is finished first; the grid is built again when it ends.
                // Values set meanwhile are shown at once; rows added or removed end the edit.
                if (!m_rowsChanged)
                {
                    m_mainView.RefreshTexts();
                    m_childView.RefreshTexts();
                    return;
                }
                CommitEdit();
            }
            m_rowsChanged = false;
            m_viewDirty = false;
            bool multiBand = DisplayLayout.Bands.Items.Count > 1 && DisplayLayout.ViewStyle != ViewStyle.SingleBand;
            if (multiBand != m_split.Visible)
            {
                SuspendLayout();
                if (multiBand)
                {
                    m_split.Panel1.Controls.Add(m_mainView);
                    m_split.Visible = true;
                    m_split.SplitterDistance = Math.Max(25, Height * 3 / 5);
                }
                else
                {
                    Controls.Add(m_mainView);
                    m_mainView.BringToFront();
                    m_split.Visible = false;
                }
                ResumeLayout();
            }
            m_groupByBox.Rebuild();
            m_mainView.Rebuild(Rows);
            UltraGridRow active = ActiveRow;
            UltraGridRow mainRow = active != null && active.ParentRow != null ? active.ParentRow : active;
            if (multiBand)
            {
                m_childView.Rebuild(ChildRowsOf(mainRow));
                if (active != mainRow)
                    m_childView.Select(active);
            }
        }

        internal bool ViewDirty
        {
            get { return m_viewDirty; }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (m_viewDirty)
                InvalidateView();
        }

        private static RowsCollection ChildRowsOf(UltraGridRow row)
        {
            if (row == null || row is UltraGridGroupByRow || row.ChildBands.Items.Count == 0)
                return null;
            return row.ChildBands[0].Rows;
        }

        #endregion
    }
}
