using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using VALSANO.Web.SmartBudget.Classes;
using Xunit;

namespace SmartBudget.Tests
{
    /// <summary>
    /// A toolbar built by UToolbarsBuilder on a form, clicked as the user clicks it. Needs a display
    /// (run under xvfb-run where there is none).
    /// </summary>
    public class ToolbarsTests
    {
        [Fact]
        public void ToolbarBuiltFromDataRowRaisesToolClickWithTheClickedToolsKey()
        {
            using (Form form = new Form())
            using (Container components = new Container())
            {
                UltraToolbarsManager utm = new UltraToolbarsManager(components);
                utm.DockWithinContainer = form;
                // key, text, main menu, column, row, float, hide, customize, fill row, in list, visible
                DataTable toolbars = new DataTable();
                toolbars.Columns.Add("key", typeof(string));
                toolbars.Columns.Add("text", typeof(string));
                foreach (string flag in new[] { "main", "column", "row", "float", "hide", "custom", "fill", "list", "visible" })
                    toolbars.Columns.Add(flag, typeof(int));
                toolbars.Rows.Add("docs", "Документы", 0, 1, 1, 0, 0, 0, 0, 1, 1);

                utm.Toolbars.Add(UToolbarsBuilder.CreateToolbarObject(utm, toolbars.Rows[0]));
                utm.Tools.Add(UToolbarsBuilder.CreateToolBase(UToolsType.Button, "save", "Сохранить", null));
                utm.Tools.Add(UToolbarsBuilder.CreateToolBase(UToolsType.Button, "print", "Печать", null));
                UToolbarsBuilder.FillToolbar(utm, "docs", new[] { "save", "print" });
                string clickedKey = null;
                string activeKey = null;
                object clickSender = null;
                utm.ToolClick += delegate(object sender, ToolClickEventArgs e)
                {
                    clickSender = sender;
                    clickedKey = e.Tool.Key;
                    activeKey = ((UltraToolbarsManager)sender).ActiveTool.Key;
                };
                form.Show();
                Application.DoEvents();

                Ui.FindItem(form, "Печать").PerformClick();

                Assert.Same(utm, clickSender);
                Assert.Equal("print", clickedKey);
                Assert.Equal("print", activeKey);
            }
        }
    }
}
