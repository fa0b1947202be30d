/*
 * Lists document schemas found on disk together with the dictionaries each one references, and
 * lets the user force selected dictionaries to download again. On load, a background scan
 * (ScanDoWork) fills treeData and a two-table DataSet; ScanComplete binds that to the grid as
 * parent schema rows with child dictionary rows. The refresh tool collects the checked child codes
 * (GetChecked) and hands them to a second worker (WorkHandler), which looks the dictionaries up in
 * the same treeData. CompleteHandler then writes per-row statuses back into the grid. Because of
 * this, refresh depends on the scan having finished, and m_currentWorker always tracks whichever
 * worker is running so that closing the form can cancel it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Service;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Interfaces;
using System.IO;

namespace VALSANO.Web.SmartBudget.Forms
{
    public partial class FormDictionaryUpdateNew : VALSANO.Web.SmartBudget.Classes.BoundsStorableForm
    {
        #region Внутренние классы

        /// <summary>
        /// Класс, описывающий иерархию отображения
        /// </summary>
        private class CacheData
        {
            /// <summary>
            /// Holds the DocumentSchema that the dictionaries below were taken from; its ObjectName
            /// is used as the parent row's name.
            /// </summary>
            public object BaseObject;
            /// <summary>
            /// Keyed by each dictionary's save code, so GetChecked and WorkHandler can find a
            /// dictionary again from the grid's obj_code cell.
            /// </summary>
            public readonly Dictionary<string, Dictionary> Dicts;

            public CacheData()
            {
                Dicts = new Dictionary<string, Dictionary>();
            }
        }

        #endregion

        #region Поля класса

        /// <summary>
        /// These names serve both as DataTable column names and as grid column keys; status_column
        /// is also the key of the first status bar panel in the designer.
        /// </summary>
        private const string checked_column = "checked";
        /// <summary>
        /// Parent-table key; each schema row gets a running number here, starting at 1.
        /// </summary>
        private const string link_column = "link";
        /// <summary>
        /// Child-table copy of the parent number; the DataRelation joins on it, so the dictionaries
        /// with value 1 appear under the first schema row.
        /// </summary>
        private const string link_self_column = "link_self";
        private const string obj_name_column = "obj_name";
        private const string obj_code_column = "obj_code";
        private const string status_column = "status";

        /// <summary>
        /// The scan or refresh worker currently running, or null; FormClosing checks it to cancel
        /// unfinished work.
        /// </summary>
        private BackgroundWorker m_currentWorker;
        /// <summary>
        /// Filled by the scan and read by WorkHandler; it stays null if the scan failed, and
        /// ScanComplete reports that case.
        /// </summary>
        private Dictionary<string, CacheData> treeData;
        private StatusBarManager m_statusManager;
        #endregion

        #region Конструктор



        public FormDictionaryUpdateNew()
        {
            InitializeComponent();
            this.LoadBounds();
        }

        #endregion

        #region Обработчики событий


        private void FormDictionaryUpdate_Load(object sender, System.EventArgs e)
        {
            LoadDictionariesData();
        }

        private void LoadDictionariesData()
        {
            try
            {
                // The status manager is created here and reused by RefreshDictionaries and both
                // completion handlers.
                m_statusManager = new StatusBarManager(this.statusBar, null);

                // The third argument is the worker argument; the scan needs none, unlike the
                // refresh worker.
                m_currentWorker = Utils.StartToWork(ScanDoWork, ScanComplete, null);

                m_statusManager.ShowProgress = true;
                m_statusManager.StartProgress("Получение списка справочников", false, false);

            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка открытия списка справочников. ", ex);
                MessageBox.Show(
                    "Ошибка открытия списка справочников.",
                    "Ошибка",
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Error);
            }
        }

        private void ScanDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                List<DocumentSchema> schs = new List<DocumentSchema>();
                // Only files matching this name pattern are scanned; a file whose LoadCached
                // returns null is skipped silently.
                string[] files = Directory.GetFiles(Mapper.SchemesPath, "schema_DOCUMENT*.xml");
                foreach (string f in files)
                {
                    DocumentSchema sch = new DocumentSchema("");
                    if(ObjectManager.LoadCached(sch, f) != null)
                        schs.Add(sch);
                }

                treeData = new Dictionary<string, CacheData>();
                foreach (DocumentSchema sch in schs)
                {
                    // Schemas that have no call parameters never enter treeData, so they get no
                    // grid row.
                    DictionaryCallParametres[] dcps = MacroProcessor.GetCallParams(sch);
                    if(dcps != null && dcps.Length > 0)
                    {
                        CacheData data = new CacheData { BaseObject = sch };
                        foreach (DictionaryCallParametres dictionaryCallParametrese in dcps)
                        {
                            // Each dictionary is prepared with empty coordinates purely to obtain
                            // its save code and schema for display.
                            var dict = Dictionary.PrepareDictionary(DataCoordinates.Empty, dictionaryCallParametrese);
                            var codeToSave = dict.GetSaveCode();
                            // When two call parameters give the same save code, the first
                            // dictionary is kept and later ones are dropped.
                            if(!data.Dicts.ContainsKey(codeToSave))
                                data.Dicts.Add(codeToSave, dict);
                        }

                        // Dictionary.Add throws on a repeated schema ObjectCode, which sends the
                        // whole scan into the catch block and leaves treeData null.
                        treeData.Add(sch.ObjectCode, data);
                    }
                }

                //создадим наборы данных
                DataSet ds = new DataSet();
                DataTable dt1 = new DataTable(); //схемы
                DataTable dt2 = new DataTable(); //справочники
                ds.Tables.Add(dt1);
                ds.Tables.Add(dt2);

                //добавим связующие ключевые колонки
                dt1.Columns.Add(link_column);
                dt2.Columns.Add(link_self_column);

                //добавим поля   
                for (int i = 0; i < ds.Tables.Count; i++)
                {
                    // Columns are added without a type, so they hold strings; a check value is
                    // stored as "True" or "False", and for that reason later code reads it with
                    // bool.Parse on the cell text.
                    ds.Tables[i].Columns.Add(checked_column);          
                    ds.Tables[i].Columns.Add(obj_name_column);
                    ds.Tables[i].Columns.Add(obj_code_column);
                    ds.Tables[i].Columns.Add(status_column);

                    // The check column is moved in front of link_column, which was added first in
                    // the parent table.
                    ds.Tables[i].Columns[checked_column].SetOrdinal(0);
                    ds.Tables[i].Columns[checked_column].Caption = "M";
                    ds.Tables[i].Columns[obj_name_column].Caption = "Объект";
                    ds.Tables[i].Columns[obj_code_column].Caption = "";
                    ds.Tables[i].Columns[status_column].Caption = "Статус";

                }

                // This relation is what makes the grid show dictionary rows as a child band under
                // each schema row.
                ds.Relations.Add(new DataRelation("rel", dt1.Columns[link_column], dt2.Columns[link_self_column]));

                //теперь надо проитерировать treeData и заполнить таблички
                int num = 1;
                foreach (var node in treeData)
                {
                    DataRow dr1 = dt1.NewRow();
                    dr1[link_column] = num;
                    dr1[checked_column] = false;
                    dr1[obj_code_column] = node.Key;
                    if(node.Value.BaseObject is IDocumentSchema)
                        dr1[obj_name_column] = ((IDocumentSchema) node.Value.BaseObject).ObjectName;
                    dt1.Rows.Add(dr1);

                    foreach (var dict in node.Value.Dicts)
                    {
                        // Dictionaries without a DictionaryCode stay in treeData but are left out
                        // of the grid, so the user can never select them.
                        if (Misc.IsStringEmpty(dict.Value.CallParams.DictionaryCode))
                            continue;

                            DataRow dr2 = dt2.NewRow();
                            dr2[link_self_column] = num;
                            dr2[checked_column] = false;
                            dr2[obj_code_column] = dict.Key;
                            // The status stays empty unless the dictionary is already cached.
                            if (ObjectManager.IsCached(dict.Value))
                                dr2[status_column] = "В кэше";
                            // The name comes from the cached schema when it loads; otherwise it is
                            // looked up by dictionary code, falling back to the schema's own
                            // ObjectName when the lookup is empty.
                            if (ObjectManager.IsCached(dict.Value.Schema) &&
                                ObjectManager.LoadCached(dict.Value.Schema) != null)
                            {
                                dr2[obj_name_column] = dict.Value.Schema.ObjectName;
                            }
                            else
                            {
                                string name = CommonUtils.GetObjectName(dict.Value.CallParams.DictionaryCode);
                                if (Misc.IsStringEmpty(name))
                                    name = dict.Value.Schema.ObjectName;
                                dr2[obj_name_column] = name;
                            }
                            dt2.Rows.Add(dr2);
                        
                    }

                    num++;
                }

                ds.AcceptChanges();
                // The result is set only on success; the catch block leaves it null and clears
                // treeData, and ScanComplete shows an error for either case.
                e.Result = ds;

            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка построения дерева справочников", ex);
                treeData = null;
            }

        }

        private void ScanComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            // The worker is cleared first so that FormClosing will not try to cancel a worker that
            // has already finished.
            m_currentWorker = null;
            // Completion can arrive after the form has been closed and disposed; touching the grid
            // or status bar then must be avoided.
            if (IsDisposed)
                return;
            // Progress is hidden before the cancel check, so it disappears on cancellation as
            // well.
            m_statusManager.ShowProgress = false;

            if (e.Cancelled)
                return;

            if(treeData == null || e.Result == null)
            {
                if (treeData == null)
                {
                    ClientLogger.Error("Ошибка построения дерева справочников. treeData == null");
                }
                else if (e.Result == null)
                {
                    ClientLogger.Error("Ошибка построения дерева справочников. e.Result == null");
                }
                MessageBox.Show(
                    "Ошибка построения дерева справочников",
                    "Ошибка",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return;
            }

            cacheGrid.DataSource = e.Result;

            #region Формирование грида
            foreach (UltraGridBand band in cacheGrid.DisplayLayout.Bands)
            {
                foreach (UltraGridColumn col in band.Columns)
                {
                    // In every band only the name, status and check columns stay visible; the link
                    // and code columns remain bound but hidden.
                    band.Columns[col.Key].Hidden = !(col.Key.Equals(obj_name_column, StringComparison.InvariantCultureIgnoreCase) ||
                                                          col.Key.Equals(status_column, StringComparison.InvariantCultureIgnoreCase) ||
                                                          col.Key.Equals(checked_column, StringComparison.InvariantCultureIgnoreCase));
                }
                // The string column is shown as a checkbox that toggles on a single click.
                band.Columns[checked_column].Style = ColumnStyle.CheckBox;
                band.Columns[checked_column].CellClickAction = CellClickAction.Edit;
                band.Columns[checked_column].Width = 15;
            }


            #endregion
        }

        private void toolbarsManager_ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
        {
            // These keys match the tool keys set in the designer; any other key is ignored.
            switch (e.Tool.Key)
            {
                case "selectAllTool":
                    SetAllChecks(true);
                    break;
                case "unselectAllTool":
                    SetAllChecks(false);
                    break;

                case "refreshTool":
                    RefreshDictionaries();
                    break;

                case "exitTool":
                    Close();
                    break;
            }
        }

        private void SetAllChecks(bool val)
        {
            SetAllChecks(cacheGrid.Rows, val);
        }

        /// <summary>
        /// Recurses into child band 0, which is the only child band because the DataSet has a
        /// single relation.
        /// </summary>
        private static void SetAllChecks(IEnumerable<UltraGridRow> rows, bool val)
        {
            foreach (UltraGridRow row in rows)
            {
                row.Cells[checked_column].Value = val;
                if (row.HasChild())
                {
                    SetAllChecks(row.ChildBands[0].Rows, val);
                }
            }
        }


        #endregion



        #region Обновление



        private void cacheGrid_CellChange(object sender, CellEventArgs e)
        {
            // Checking or unchecking a schema row copies the state to all of its dictionary rows;
            // the new state is parsed from the cell text.
            if (e.Cell.Column.Key == checked_column && e.Cell.Row.HasChild())
            {
                SetAllChecks(e.Cell.Row.ChildBands[0].Rows, bool.Parse(e.Cell.Text));
            }
        }

        private void RefreshDictionaries()
        {
            // The codes are collected on the UI thread before the worker starts, because the
            // worker only receives this plain dictionary.
            var checkedDicts = GetChecked();

            m_statusManager.ShowProgress = true;
            m_statusManager.StartProgress("Обновление справочников", false, false);
            // checkedDicts arrives in WorkHandler as e.Argument.
            m_currentWorker = Utils.StartToWork(WorkHandler, CompleteHandler, checkedDicts);

        }

        /// <summary>
        /// Returns schema code mapped to the checked dictionary save codes. For example, schema A
        /// with dictionaries x and y, where only y is checked, gives {A: [y]}. A schema with no
        /// checked children is left out, even when its own box is ticked.
        /// </summary>
        private Dictionary<string, string[]> GetChecked()
        {
            var res = new Dictionary<string, string[]>();
            foreach (UltraGridRow row in cacheGrid.Rows)
            {
                if (row.HasChild())
                {
                    List<string> dictList = new List<string>();
                    foreach (UltraGridRow childRow in row.ChildBands[0].Rows)
                    {
                        if (bool.Parse(childRow.Cells[checked_column].Text))
                        {
                            dictList.Add(childRow.Cells[obj_code_column].Text);
                        }
                    }
                    if (dictList.Count > 0)
                    {
                        res.Add(row.Cells[obj_code_column].Text, dictList.ToArray());
                    }
                }
            }
            return res;

        }

        private void WorkHandler(object sender, DoWorkEventArgs e)
        {
            // The codes came from grid rows built out of treeData, so the lookups below expect the
            // matching keys to be present.
            var checkedDicts = (Dictionary<string, string[]>) e.Argument;

            // Per schema code, maps each dictionary code to an empty string on success or to a
            // short error text for the grid.
            var res = new Dictionary<string, Dictionary<string, string>>();


            foreach (var checkedNode in checkedDicts)
            {
                var node = treeData[checkedNode.Key];
                var nodeRes = new Dictionary<string, string>();
                res.Add(checkedNode.Key, nodeRes);
                foreach (string checkedDict in checkedNode.Value)
                {
                    var dict = node.Dicts[checkedDict];
                    var manager = ObjectManager.PrepareManager(dict);
                    if (manager == null)
                    {
                        ClientLogger.Error(string.Format("Ошибка обновления {0}. manager == null", checkedDict));
                        nodeRes.Add(checkedDict, "Ошибка соединения");
                        continue;
                    }
                    // Forcing download makes Load fetch fresh data instead of returning the cached
                    // copy.
                    manager.ForceDownload = true;
                    var loaded = manager.Load();
                    if (loaded == null)
                    {
                        ClientLogger.Error(string.Format("Ошибка обновления {0}. manager.Load() == null", checkedDict));
                        nodeRes.Add(checkedDict, "Ошибка загрузки");
                    }
                    else
                    {
                        nodeRes.Add(checkedDict, "");
                    }
                }
            }

            e.Result = res;

        }

        private void CompleteHandler(object sender, RunWorkerCompletedEventArgs e)
        {
            m_currentWorker = null;
            if (IsDisposed)
                return;
            m_statusManager.ShowProgress = false;

            if (e.Cancelled)
                return;

            // Exceptions thrown by WorkHandler, for example by PrepareManager or Load, arrive here
            // as e.Error.
            if (e.Error != null)
            {
                ClientLogger.Error("Ошибка обновления справочников", e.Error);
                MessageBox.Show(
                    "Ошибка обновления справочников",
                    "Ошибка",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return;
            }

            var result = (Dictionary<string, Dictionary<string, string>>) e.Result;

            // Only schema rows present in the result are updated; children that were not processed
            // keep their earlier status.
            foreach (UltraGridRow row in cacheGrid.Rows)
            {
                if (row.HasChild())
                {
                    var nodeCode = row.Cells[obj_code_column].Text;
                    if (result.ContainsKey(nodeCode))
                    {
                        int loaded = 0;
                        int processed = 0;
                        foreach (UltraGridRow childRow in row.ChildBands[0].Rows)
                        {
                            var dictCode = childRow.Cells[obj_code_column].Text;
                            if (result[nodeCode].ContainsKey(dictCode))
                            {
                                processed++;
                                var str = result[nodeCode][dictCode];
                                if (Misc.IsStringEmpty(str))
                                {
                                    childRow.Cells[status_column].Value = "Загружен";
                                    // An empty message means the load succeeded. With three
                                    // checked dictionaries where one fails, the parent row shows
                                    // "Загружено 2 из 3" and the failed child shows its error
                                    // text.
                                    loaded++;
                                }
                                else
                                {
                                    childRow.Cells[status_column].Value = str;
                                }
                            }
                        }
                        row.Cells[status_column].Value = String.Format("Загружено {0} из {1}", loaded, processed);
                    }
                }
            }

            // All checks are cleared after a refresh, so the next refresh starts from an empty
            // selection.
            SetAllChecks(false);
        }

        #endregion

        private void FormDictionaryUpdateNew_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_currentWorker != null && m_currentWorker.IsBusy)
            {
                // Cancellation is only requested; both completion handlers still run and rely on
                // their IsDisposed check once the form is gone.
                m_currentWorker.CancelAsync();
            }
        }

 

    }
}
