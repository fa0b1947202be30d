/*
 * Lets the user choose and order grouping fields, each shown as a grid row, working on a copy of
 * the given table. Load binds the grid to that copy, hides helper columns and sets the toolbar
 * icons. The toolbar buttons move the active row up or down, or save. Saving rebuilds the table
 * with orders numbered by grid position, replaces the dataset's contents and closes with OK.
 * Callers then read DsGroup.
 */
using System;
using System.Data;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSBase;
using Infragistics.Win.UltraWinGrid;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;
using Infragistics.Win.UltraWinToolbars;

namespace VALSANO.Web.SmartBudget.Forms
{
    public partial class FormGroup : BoundsStorableForm
    {
        /// <summary>
        /// Holds the working copy. After a save, it holds only the rebuilt table named GroupTable1.
        /// </summary>
        private readonly DataSet m_dsGroup = new DataSet();
        public DataSet DsGroup
        {
            get { return m_dsGroup; }
        }

        public FormGroup()
        {
            InitializeComponent();
            LoadBounds();
        }

        public FormGroup(DataTable dt)
        {
            if (dt == null)
            {
                throw new ArgumentNullException("dt", "Не инициализирована таблица.");
            }

            // The grid edits this copy, so the caller's table is left unchanged.
            m_dsGroup.Tables.Add(dt.Copy());
            InitializeComponent();


        }

        private void FormGroup_Load(object sender, EventArgs e)
        {
            uwg1.DataSource = m_dsGroup.Tables[0];
            uwg1.DataBind();

            // The table must have columns checked, FIELD, orders, link_up and name; indexing a
            // missing name fails here.
            uwg1.DisplayLayout.Bands[0].Columns["checked"].Style = ColumnStyle.CheckBox;
            uwg1.DisplayLayout.Bands[0].Columns["FIELD"].Hidden = true;
            uwg1.DisplayLayout.Bands[0].Columns["orders"].Hidden = true;
            uwg1.DisplayLayout.Bands[0].Columns["link_up"].Hidden = true;

            uwg1.DisplayLayout.Bands[0].Columns["checked"].Header.Caption = "Выбрать";
            uwg1.DisplayLayout.Bands[0].Columns["name"].Header.Caption = "Наименование";

            uwg1.DisplayLayout.Bands[0].Columns["name"].CellActivation = Activation.NoEdit;

            (utm.Toolbars[0].Tools)["ButtonUp"].CustomizedImage = AssemblyHandler.GetImage("up");
            (utm.Toolbars[0].Tools)["ButtonDown"].CustomizedImage = AssemblyHandler.GetImage("down");
            (utm.Toolbars[0].Tools)["ButtonSave"].CustomizedImage = AssemblyHandler.GetImage("save");

        }

        private void moveUp()
        {
            // The first row (index 0) cannot move up. An active row at index 2 moves to index 1.
            if (uwg1.ActiveRow != null && uwg1.ActiveRow.Index > 0)
            {
                uwg1.Rows.Move(uwg1.ActiveRow, uwg1.ActiveRow.Index - 1, true);
            }
        }

        private void moveDown()
        {
            // The last row cannot move down.
            if (uwg1.ActiveRow != null && uwg1.ActiveRow.Index < uwg1.Rows.Count - 1)
            {
                uwg1.Rows.Move(uwg1.ActiveRow, uwg1.ActiveRow.Index + 1, true);
            }
        }

        private void btnSave_Click()
        {
            // Commits pending cell edits so that a checkbox the user just toggled is read.
            uwg1.UpdateData();

            var dt = new DataTable();

            dt.Columns.Add("field");
            dt.Columns.Add("orders", Type.GetType("System.Int32"));
            dt.Columns.Add("name");
            dt.Columns.Add("checked", Type.GetType("System.Int32"));
            dt.Columns.Add("link_up", Type.GetType("System.Int32"));

            // Orders follow the current grid order, so three rows get 1, 2 and 3 whatever their
            // old orders were.
            int i = 1;

            foreach (UltraGridRow row in uwg1.Rows)
            {
                dt.Rows.Add(new[] {
                            row.Cells["field"].Value, i, row.Cells["name"].Value, row.Cells["checked"].Value,
                            m_dsGroup.Tables[0].Rows[0]["link_up"]
                        });
                i++;
            }

            dt.TableName = "GroupTable1";

            // Clearing first makes the new table Tables[0] for callers.
            m_dsGroup.Tables.Clear();
            m_dsGroup.Tables.Add(dt);

            DialogResult = DialogResult.OK;
            Close();
        }

        private void FormGroup_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveBounds();
        }

        #region event handlers

        private void utm_ToolClick(object sender, ToolClickEventArgs e)
        {
            // Keys match the tools registered in the toolbar manager. Any other key is ignored.
            switch (e.Tool.Key)
            {
                case "ButtonUp":
                    this.moveUp();
                    break;
                case "ButtonDown":
                    this.moveDown();
                    break;
                case "ButtonSave":
                    btnSave_Click();
                    break;

            }
        }

        #endregion
    }
}
