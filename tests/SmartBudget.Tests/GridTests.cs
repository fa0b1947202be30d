using System;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.Forms;
using Xunit;

namespace SmartBudget.Tests
{
    /// <summary>
    /// The grouping dialog (FormGroup) on its grid bound to a DataTable, used as the user uses it.
    /// Needs a display (run under xvfb-run where there is none).
    /// </summary>
    public class GridTests
    {
        [Fact]
        public void GroupDialogSavesTickedRowsInTheOrderTheUserMovedThem()
        {
            DataTable groups = new DataTable("GroupTable");
            groups.Columns.Add("field");
            groups.Columns.Add("orders", typeof(int));
            groups.Columns.Add("name");
            groups.Columns.Add("checked", typeof(int));
            groups.Columns.Add("link_up");
            groups.Rows.Add("dep", 1, "Ведомство", 0, "7");
            groups.Rows.Add("div", 2, "Раздел", 0, "7");
            groups.Rows.Add("tgt", 3, "Целевая статья", 1, "7");

            using (FormGroup form = new FormGroup(groups))
            {
                form.Show();
                Application.DoEvents();
                DataGridView view = Ui.FindControl<DataGridView>(form);

                // The user ticks "Раздел", makes "Целевая статья" current and moves it up twice.
                ClickCell(view, "Раздел", "Выбрать");
                view.CurrentCell = FindRow(view, "Целевая статья").Cells[ColumnIndex(view, "Наименование")];
                Ui.FindItem(form, "Вверх").PerformClick();
                Ui.FindItem(form, "Вверх").PerformClick();
                Ui.FindItem(form, "ButtonSave").PerformClick();

                Assert.Equal(DialogResult.OK, form.DialogResult);
                DataTable saved = form.DsGroup.Tables["GroupTable1"];
                Assert.Equal(new object[] { "tgt", 1, "Целевая статья", 1, 7 }, saved.Rows[0].ItemArray);
                Assert.Equal(new object[] { "dep", 2, "Ведомство", 0, 7 }, saved.Rows[1].ItemArray);
                Assert.Equal(new object[] { "div", 3, "Раздел", 1, 7 }, saved.Rows[2].ItemArray);
                // The dialog worked on a copy: the caller's table is unchanged.
                Assert.Equal(0, groups.Rows[1]["checked"]);
            }
        }

        /// <summary>
        /// A mouse click on the cell of the row showing this text, in the column with this header.
        /// </summary>
        private static void ClickCell(DataGridView view, string rowText, string header)
        {
            int row = FindRow(view, rowText).Index;
            int column = ColumnIndex(view, header);
            MethodInfo click = typeof(DataGridView).GetMethod("OnCellMouseClick", BindingFlags.Instance | BindingFlags.NonPublic);
            click.Invoke(view, new object[] { new DataGridViewCellMouseEventArgs(column, row, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
        }

        private static DataGridViewRow FindRow(DataGridView view, string text)
        {
            foreach (DataGridViewRow row in view.Rows)
                foreach (DataGridViewCell cell in row.Cells)
                    if (text.Equals(cell.Value))
                        return row;
            throw new InvalidOperationException("Нет строки " + text);
        }

        private static int ColumnIndex(DataGridView view, string header)
        {
            foreach (DataGridViewColumn column in view.Columns)
                if (column.HeaderText == header)
                    return column.Index;
            throw new InvalidOperationException("Нет колонки " + header);
        }
    }
}
