/*
 * Computes account state for a document on the server and shows the result in an Infragistics
 * grid. EvaluateState runs EvaluateDoWork through Utils.StartToWork, with EvaluateComplete as the
 * completion handler. EvaluateDoWork first loads the grid column schema once. It then builds one
 * SQL batch that stages the account rows under a fresh GUID, runs the procedure that matches the
 * schema type, deletes the staged rows, and keeps the returned DataSet. BindGrid can only show
 * data after both the column schema and the evaluation result exist. GetActiveBk reads the grid
 * that BindGrid last bound, and ExportExcel writes a grid to an .xls file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Infragistics.Excel;
using Infragistics.Win.UltraWinGrid;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;
using DateTimeConverter = VALSANO.Web.SmartBudget.KSPrimary.DateTimeConverter;
using Infragistics.Win.UltraWinGrid.ExcelExport;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Service;
using Document = VALSANO.Web.SmartBudget.DocumentClasses.Document;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    public class LsDocument : Document
    {
        /// <summary>
        /// Column metadata (field_data, title, tooltip, order_number) that InitGridSChema caches on
        /// its first successful query.
        /// </summary>
        private DataSet m_gridSchema;
        /// <summary>
        /// Result of the last successful evaluation, set in EvaluateDoWork; it keeps its previous
        /// value when an evaluation fails.
        /// </summary>
        private DataSet m_evalData;

        /// <summary>
        /// Grid that BindGrid last bound; GetActiveBk reads its active row.
        /// </summary>
        private UltraGridBase m_grid;

        private readonly LsDocumentView m_view;

        public event EventHandler BeforeButtonAction;
        public event EventHandler ButtonAction;
        public event EventHandler AfterEvaluateState;

        /// <summary>
        /// Boolean selection column that BindGrid adds to the result table and that the static
        /// ExportExcel hides while it writes the sheet.
        /// </summary>
        public const string CHECKED_KEY = "checked";

        public LsDocument(IDocumentSchema schema, string link):
            base(schema, new LsDocumentController(), new LsDocumentView(),
                link, null)
        {
            // Casts the base view field to LsDocumentView so view-specific calls such as
            // GetAnchorPoint are available.
            m_view = (LsDocumentView) m_docViewBase;
        }

        public override void Init()
        {
            // Uses the loaded values when they exist and the document values otherwise. The first
            // table gets one empty row if it has none, and AcceptChanges marks that row unchanged
            // rather than added. base.Init runs afterwards, so it always sees at least one row.
            var tmp = m_loadedValues == null ? m_documentValues : m_loadedValues;
            if (tmp.Tables[0].Rows.Count == 0)
            {
                tmp.Tables[0].Rows.Add(tmp.Tables[0].NewRow());
                tmp.Tables[0].AcceptChanges();
            }
            base.Init();
        }

        public void FillDocument(string account)
        {
            DataCoordinates coord_first = new DataCoordinates(Schema.ResolveAlias("0"), "CACCOUNT");
            // The header account is read before base.FillDocument, so it reflects the document as
            // it was before filling.
            string AssignedAccount = GetText(coord_first);

            base.FillDocument();
            // An account passed in wins and is written into the header. Otherwise the earlier
            // header account is validated. If both are empty, nothing is validated.
            if(!Misc.IsStringEmpty(account))
                SetValue(coord_first, account);
            else if(!Misc.IsStringEmpty(AssignedAccount))
            {
                account = AssignedAccount;
            }
            else
            {
                return;
            }

            OnValidate(coord_first, account);
        }

        public Point GetAnchorPoint()
        {
            return m_view.GetAnchorPoint();
        }

        public void OnButtonAction()
        {
            // Subscribers to BeforeButtonAction always run before those of ButtonAction; an event
            // with no subscribers is skipped.
            if(BeforeButtonAction != null)
                BeforeButtonAction(this, EventArgs.Empty);

            if(ButtonAction != null)
                ButtonAction(this, EventArgs.Empty);
        }

        public void EvaluateState()
        {
            Utils.StartToWork(EvaluateDoWork, EvaluateComplete, "");
        }

   

        /// <summary>
        /// Builds one {ACCOUNT, BACCOUNT, CORR} triple per row of the alias "1" table; note the
        /// output order differs from the read order. Empty fields become the text "NULL", which
        /// ToSqlLiteral later emits as a bare SQL NULL. For example, a row with ACCOUNT "A1", empty
        /// BACCOUNT and CORR "C1" gives {"A1", "NULL", "C1"}.
        /// </summary>
        public string[][] GetAccountsData()
        {
            var tableName = Schema.ResolveAlias("1");
            int rowCount = GetRowCount(tableName);

            var rows = new List<string[]>();

            var coord = new MultiRowCoord(tableName, "");
            for (int i = 0; i < rowCount; i++)
            {
                coord.RowNum = i;
                coord.Field = "BACCOUNT";
                var baccount = GetText(coord);
                baccount = Misc.IsStringEmpty(baccount) ? "NULL" : baccount;
                coord.Field = "ACCOUNT";
                var account = GetText(coord);
                account = Misc.IsStringEmpty(account) ? "NULL" : account;
                coord.Field = "CORR";
                var corr = GetText(coord);
                corr = Misc.IsStringEmpty(corr) ? "NULL" : corr;



                rows.Add(new[] {account, baccount, corr});
            }

            return rows.ToArray();
        }

        private void EvaluateDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The grid schema is loaded here in the background, so BindGrid finds it once the
                // evaluation has finished.
                InitGridSChema();
                StringBuilder qBuilder = new StringBuilder("");

                var tableName = Schema.ResolveAlias("1");
                var accData = GetAccountsData();
                var eDate = "";

                // This GUID tags this run's rows in Sys_Control_Corr_Acc. It is passed to the
                // procedure as @RID, and the final DELETE removes only these rows.
                var guid = Guid.NewGuid().ToString();
                if (accData.Length > 0)
                {
                    var serverCorr = "Sys_Control_Corr_Acc";

                    for (int i = 0; i < accData.Length; ++i)
                    {
                        var account = accData[i][0];
                        var baccount = accData[i][1];
                        var corr = accData[i][2];

                        qBuilder.AppendFormat(
                            "INSERT [dbo].[" + serverCorr + "](RID,account,baccount,corr) select '{0}', {1}, {2}, {3}\r\n",
                            guid, ToSqlLiteral(account), ToSqlLiteral(baccount), ToSqlLiteral(corr));
                    }
                    // The end date comes from row 0, and only when at least one account row
                    // exists; with no rows, eDate stays empty.
                    var paramCoordinate = new MultiRowCoord(tableName, "DATE", 0);
                    var paramData = GetValue(paramCoordinate);
                    if (paramData is DateTime)
                    {
                        eDate = DateTimeConverter.ConvertDBDate((DateTime) paramData);
                    }
                    else
                        eDate = paramData.ToString();
                }

                // Single quotes are doubled because eDate is placed inside a quoted SQL literal.
                eDate = eDate.Replace("'", "''");

                // StateSchema passes the document's own Link to AccStateShow.
                if (Schema is StateSchema)
                    qBuilder.AppendFormat(
                        "EXECUTE [dbo].[AccStateShow] @nLink = {0}, @cEndDate = '{1}', @RID = '{2}'\r\n", Link, eDate,
                        guid);
                // BoSchema does not use Link here: the batch looks up @link in Object_Var and
                // passes it to AccStateBOEx.
                if (Schema is BoSchema)
                {
                    qBuilder.AppendFormat(
                        "declare @link int \r\nSELECT @link = ov.[link] FROM [dbo].[Object_Var] ov WHERE ov.[object] = dbo.obj_id('DOCUMENTS_ACCSTATE') AND ov.[code] = 'DOCUMENTS_EXEC_BO'\r\n" +
                        " EXECUTE [dbo].[AccStateBOEx] @RID = '{0}',@nLink = @link, @cEndDate = '{1}' \r\n",
                        guid, eDate);
                }


                // Cleanup runs in the same batch after the procedure, so the staged rows live only
                // for this one server call.
                qBuilder.AppendFormat("DELETE FROM [dbo].[Sys_Control_Corr_Acc] WHERE [rid] ='{0}'\r\n", guid);

                ServerResult result = CommonUtils.GetDataSet(qBuilder.ToString());

                e.Result = result;
                // e.Result is already set, so EvaluateComplete can report the failure; m_evalData
                // is left unchanged.
                if (!result.S)
                {
                    ClientLogger.Error(string.Format("Ошибка вычисления состояния счета. {0}", result.L));
                    return;
                }

                m_evalData = ((ServerQueryResult) result).D as DataSet;
            }
            catch (Exception ex)
            {
                // An exception leaves e.Result unset, so EvaluateComplete receives a null result.
                ClientLogger.Error("Ошибка вычисления состояния счета.", ex);
            }
        }



        /// <summary>
        /// Turns null or "NULL" into a bare NULL. Any other value becomes an N-prefixed Unicode
        /// literal with its quotes doubled, so a'b becomes N'a''b'.
        /// </summary>
        private static string ToSqlLiteral(string value)
        {
            if (value == null || value == "NULL")
                return "NULL";
            return "N'" + value.Replace("'", "''") + "'";
        }

        /// <summary>
        /// AfterEvaluateState is raised before the error check, so listeners run whether or not the
        /// evaluation succeeded. A second error is logged whenever ShowErrMsg returns true.
        /// </summary>
        private void EvaluateComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            ServerResult res = e.Result as ServerResult;

            if (AfterEvaluateState != null)
                AfterEvaluateState(this, EventArgs.Empty);

            if (CommonUtils.ShowErrMsg(res, "Ошибка вычисления состояния счета. "))
                ClientLogger.Error("Не удалось вычислить состояние счета");
        }

        /// <summary>
        /// Formats the alias "1" DATE as a short date when it is a DateTime and uses ToString
        /// otherwise. The two trailing strings are empty, so this overload never writes the second
        /// title line.
        /// </summary>
        public object ExportExcel(UltraGrid ultraGrid)
        {
            var dateStr = "";
            var date =
                GetValue(
                         new DataCoordinates(this.Schema.ResolveAlias("1"), "DATE"));
            if (date is DateTime)
            {
                DateTime dt = (DateTime) date;
                dateStr = dt.ToShortDateString();
            }
            else
            {
                dateStr = date.ToString();
            }

            return ExportExcel(ultraGrid, this.Schema.ObjectCode, Schema.ObjectName, new[]{dateStr, "", ""});
        }

        /// <summary>
        /// Writes the grid to a file in Mapper.ProtocolsPath, named from code and adjusted by
        /// GetUtcAppendedFileName, and then opens it. Every path returns null. Errors are logged
        /// and shown in a message box instead of being thrown, except a null grid, which throws
        /// before the try block.
        /// </summary>
        public static object ExportExcel(UltraGrid ultraGrid,
                                         string code,
                                         string title, String[] exportData)
        {
            ClientLogger.Debug(string.Format("Выводим {0} в Excel", code));
            if (ultraGrid == null)
            {
                throw new ArgumentNullException("ultraGrid", "Не инициализирован грид.");
            }

            String rep = string.Format("{0}{1}{2}.xls", Mapper.ProtocolsPath, Path.DirectorySeparatorChar, code);
            String repName = Utils.GetUtcAppendedFileName(rep);

            try
            {
                Directory.CreateDirectory(Mapper.ProtocolsPath);
                Workbook wb = new Workbook();
                Worksheet ws = wb.Worksheets.Add("Лист");

                // exportData must hold at least three entries; entry 0 is the "as of" text in the
                // title.
                ws.Rows[1].Cells[1].Value = string.Format(title + " на: {0}", exportData[0]);

                // The second header line is written only when both parts are non-empty and takes
                // the form "(part1)part2".
                if (!Misc.IsStringEmpty(exportData[1]) && !Misc.IsStringEmpty(exportData[2]))
                    ws.Rows[2].Cells[1].Value = string.Format("({0}){1}",
                                                              exportData[1],
                                                              exportData[2]);


                ws.Rows[1].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
                ws.Columns[1].Width = 7680;


                // The selection column is hidden so it does not appear in the sheet, and it is
                // shown again after the file is written.
                bool createSelectColumn =
                    ultraGrid.DisplayLayout.Bands[0].Columns.IndexOf(CHECKED_KEY) > -1;
                if (createSelectColumn)
                {
                    ultraGrid.DisplayLayout.Bands[0].Columns[CHECKED_KEY].Hidden = true;
                }

                UltraGridExcelExporter exporter = new UltraGridExcelExporter();

                // Grid content starts at row 5, column 0, below the title lines.
                exporter.Export(ultraGrid, ws, 5, 0);

                BIFF8Writer.WriteWorkbookToFile(wb, repName);

                if (createSelectColumn)
                {
                    ultraGrid.DisplayLayout.Bands[0].Columns[CHECKED_KEY].Hidden = false;
                }

                ExcelWrapper.OpenFile(repName);

            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка при выводе {0} в Excel", code), ex);
                MessageBox.Show("Не удалость вывести в Excel", "Ошибка", MessageBoxButtons.OK,
                                MessageBoxIcon.Hand);
                return null;
            }
            return null;
        }

        /// <summary>
        /// Does nothing once m_gridSchema is set. A failed query leaves it null, so the next
        /// evaluation tries again.
        /// </summary>
        private void InitGridSChema()
        {
            if (m_gridSchema != null)
                return;
            string qString = "";
            if (Schema is StateSchema)
            {
                // AccStateShow called with only @nLink returns the column metadata that BindGrid
                // reads from its first table.
                qString = string.Format("EXECUTE [dbo].[AccStateShow] @nLink = {0}", m_link);
            }
            if (Schema is BoSchema)
            {
                qString =
                    "SELECT ov.[link] FROM [dbo].[Object_Var] ov WHERE ov.[object] = dbo.obj_id('DOCUMENTS_ACCSTATE') AND ov.[code] = 'DOCUMENTS_EXEC_BO'";
                ServerResult linkRes = CommonUtils.GetDataSet(qString);
                if (linkRes.S)
                {
                    DataSet linkSet = ((ServerQueryResult) linkRes).D as DataSet;
                    if (linkSet != null && linkSet.Tables.Count != 0)
                    {
                        // Takes the first column of the first returned row; a non-empty value
                        // replaces Link before the metadata query.
                        String tmplnk = linkSet.Tables[0].Rows[0][0].ToString();
                        if(!Misc.IsStringEmpty(tmplnk))
                            Link = tmplnk;
                    }
                

                }
                else
                {
                    ClientLogger.Error("Ошибка получения линка БО");
                }

                qString = string.Format("EXECUTE [dbo].[AccStateBOEx] @nLink = {0}", m_link);
            }

            ServerResult result = CommonUtils.GetDataSet(qString);
            if (!result.S)
            {
                ClientLogger.Error(string.Format("Ошибка получения схемы грида. {0}", result.L));
                return;
            }

            m_gridSchema = ((ServerQueryResult) result).D as DataSet;

        }

        /// <summary>
        /// Returns early, logging an error, when the schema is missing, and returns silently when
        /// no evaluation result exists yet. Every column is hidden first. Then only the columns
        /// listed in the schema, taken in ascending order_number and present in the band, are shown
        /// with their titles and tooltips.
        /// </summary>
        public void BindGrid(UltraGridBase ultraGrid)
        {
            if (m_gridSchema == null)
            {
                ClientLogger.Error("Не инициализирована схема грида.");
                return;
            }

            if (m_evalData == null)
                return;

            m_grid = ultraGrid;
            // Clearing DataSource drops the previous binding before the new table is assigned.
            ultraGrid.DataSource = null;

            DataTable resTable = m_evalData.Tables[0];
            // Adds the selection column to the evaluation table itself, so it exists for both
            // binding and export.
            if (resTable.Columns.IndexOf(CHECKED_KEY) < 0)
            {
                resTable.Columns.Add(CHECKED_KEY, typeof (Boolean));
            }
            ultraGrid.DataSource = resTable;


            foreach (UltraGridColumn column in ultraGrid.DisplayLayout.Bands[0].Columns)
            {
                column.Hidden = true;
            }

            var schemaTable = m_gridSchema.Tables[0];
            DataRow[] schemaRows = schemaTable.Select("", "order_number ASC");
            foreach (DataRow schemaRow in schemaRows)
            {
                string column = schemaRow["field_data"].ToString().Trim();
                if (ultraGrid.DisplayLayout.Bands[0].Columns.IndexOf(column) >= 0)
                {
                    UltraGridColumn gridColumn = ultraGrid.DisplayLayout.Bands[0].Columns[column];
                    gridColumn.Hidden = false;
                    gridColumn.Header.Caption = schemaRow["title"].ToString();
                    gridColumn.Header.ToolTipText = schemaRow["tooltip"].ToString();

                    // The selection column is an editable checkbox that selects the whole row;
                    // other columns can be activated but not edited.
                    if (column.Equals(CHECKED_KEY, StringComparison.InvariantCultureIgnoreCase ))
                    {
                        gridColumn.Style = ColumnStyle.CheckBox;
                        gridColumn.CellClickAction = CellClickAction.RowSelect;
                        gridColumn.CellActivation = Infragistics.Win.UltraWinGrid.Activation.AllowEdit;
                    }
                    else
                    {
                        gridColumn.CellClickAction = CellClickAction.CellSelect;
                        gridColumn.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;

                    }
                }
            }
        }

        /// <summary>
        /// Returns seven values in the order of keys. A value stays "NULL" when there is no grid,
        /// no active row, no such cell, or the cell text is empty.
        /// </summary>
        public string[] GetActiveBk()
        {
            string[] keys = {"dep", "div", "tgt", "exp", "item", "add_bk", "lcl"};

            String[] result = {"NULL", "NULL", "NULL", "NULL", "NULL", "NULL", "NULL"};
            if (m_grid != null && m_grid.ActiveRow != null)
            {
                for (int i = 0; i < keys.Length; i++)
                {
                    if (m_grid.ActiveRow.Cells.IndexOf(keys[i]) >= 0)
                    {
                        result[i] = m_grid.ActiveRow.Cells[keys[i]].Text;
                        if(Misc.IsStringEmpty(result[i]))
                            result[i] = "NULL";
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Only StateSchema yields a date; every other schema returns "". A DateTime goes through
        /// ConvertDBDate.
        /// </summary>
        public string GetDateStr()
        {
            if (Schema is StateSchema)
            {
                var paramCoordinate = new DataCoordinates(this.Schema.ResolveAlias("1"), "DATE");
                var paramData = GetValue(paramCoordinate);
                String eDate = "";
                if (paramData is DateTime)
                {
                    eDate = DateTimeConverter.ConvertDBDate((DateTime) paramData);
                }
                else
                {
                    // Text that DateTime.TryParse accepts is converted the same way; unparsable
                    // text is returned unchanged.
                    eDate = paramData.ToString();
                    DateTime dt;
                    var res = DateTime.TryParse(eDate,
                                                out dt);
                    if (res)
                        eDate = DateTimeConverter.ConvertDBDate(dt);
                }

                return eDate;
            }

            return "";
        }

    }
}
