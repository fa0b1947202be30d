/*
 * Loads the rows of a DocPropertyRefer into a grid on a background worker, lets the user check
 * rows through cell edits and toolbar commands, and saves them back through the same worker. Each
 * worker run is steered by m_asyncOpMode, which must be set before RunWorkerAsync because both
 * DoWork and RunWorkerCompleted switch on it. DataChanged tracks unsaved edits and keeps the Apply
 * button and save tool enabled only while they exist. A save requested by OK or by the closing
 * prompt runs in SaveDataAndClose mode, and the completion handler closes the form once the save
 * succeeds.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;
using Infragistics.Win.UltraWinToolbars;

using KSCommon.Services;

using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.Service;

namespace VALSANO.Web.SmartBudget.Settings
{
    public partial class FormDocumentSettingsRefer : BoundsStorableForm
    {
        /// <summary>
        /// Chosen before each worker run. Default is the value before the first run; DoWork treats
        /// it as unknown, logs an error and returns a null result.
        /// </summary>
        private enum BwMode
        {
            LoadData,
            SaveDataAndClose,
            SaveData,
            Default
        }

        private bool m_changeFlag;

        /// <summary>
        /// The setter also enables or disables Apply and the save tool; writing m_changeFlag
        /// directly skips that.
        /// </summary>
        public bool DataChanged
        {
            get { return m_changeFlag; }
            private set
            {
                m_changeFlag = value;
                applyButton.Enabled = m_changeFlag;
                toolbarsManager.Tools["saveTool"].SharedProps.Enabled = m_changeFlag;
            }
        }

        private readonly DocPropertyRefer m_property;

        /// <summary>
        /// Set only after RenderData succeeds; until then cell edits do not count as changes, and
        /// Apply and every toolbar command except quit are ignored.
        /// </summary>
        private bool m_dataLoaded;

        private bool m_saveResult;

        /// <summary>
        /// Set by OK or by a Yes on the closing prompt; SaveData reads it to pick SaveDataAndClose
        /// over SaveData.
        /// </summary>
        private bool m_closeAfterSave;

        private BwMode m_asyncOpMode = BwMode.Default;

        private readonly StatusBarManager m_statusmanager;

        //** Public **//
        public FormDocumentSettingsRefer(DocPropertyRefer refer)
        {
            InitializeComponent();
            m_statusmanager = new StatusBarManager(statusBar, IsBusy);
            LoadBounds();
            // refer is indexed here before it is stored, so a null refer throws at this point.
            ClientLogger.Debug(string.Format("Создание экземпляра формы редактирования элементов типа Refer[{0}]", refer.PropertyDescription[0]));
            m_property = refer;
            // The customizer is static, so these prompts apply to every UltraGrid in the process,
            // not just this form.
            Infragistics.Shared.ResourceCustomizer resCust = Infragistics.Win.UltraWinGrid.Resources.Customizer;
            resCust.SetCustomizedString("GroupByBoxDefaultPrompt", "Перетащите сюда заголовок колонки, для группировки.");
            resCust.SetCustomizedString("GroupByButtonToolTip", "Нажмите, для изменения порядка сортировки.");
        }
        //** EventHandlers **//
        private void FormDocumentSettingsRefer_Load(object sender, EventArgs e)
        {
            ClientLogger.Debug("Открытие формы редактирования элементов типа Refer");
            DataChanged = false;
            // In single-select mode the bulk check commands are hidden, since they can check many
            // rows at once.
            if(!m_property.AllowMutliSelect)
            {
                toolbarsManager.Tools["galkaTool"].SharedProps.Visible = false;
                toolbarsManager.Tools["unMarkTool"].SharedProps.Visible = false;
            }
            // Set before starting the worker, because DoWork reads the mode on the worker thread.
            m_asyncOpMode = BwMode.LoadData;
            bwGetData.RunWorkerAsync();
            m_statusmanager.StartProgress("Загрузка данных", false);
        }

        /// <summary>
        /// Runs on the worker thread. Exceptions are caught and turned into a ServerResult, so the
        /// completion handler receives a result object instead of an error.
        /// </summary>
        private void bwGetData_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            ServerResult res = null;
            switch (m_asyncOpMode)
            {
                case BwMode.LoadData:
                    try
                    {
                        ObjectManager mgr = ObjectManager.PrepareManager(m_property);
                        mgr.Load();
                        res = m_property.LoadResult;
                    }
                    catch (Exception ex)
                    {
                        ClientLogger.Error("Ошибка загрузки данных для refer", ex);
                        res = ServiceWrapper.GetResultObject(null, ex);
                    }
                    break;
                case BwMode.SaveDataAndClose:
                case BwMode.SaveData:
                    try
                    {
                        res = m_property.SaveToWebService();
                    }
                    catch (Exception ex)
                    {
                        ClientLogger.Error("Необработанная ошибка сохранения данных типа Refer", ex);
                        res = ServiceWrapper.GetResultObject(null, ex);
                    }
                    break;
                default:
                    ClientLogger.Error("Получение данных в неизвестном режиме");
                    break;
            }
            // A result with S false means the server reported failure; its L text is added to the
            // log.
            if ((res != null) && (!res.S))
            {
                ClientLogger.Error("Ошибка операции с данными типа REFER на сервере." + res.L);
            }
            e.Result = res;
        }

        private void bwGetData_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            ServerResult res = e.Result as ServerResult;
            // If ShowErrMsg returns true for the result, or the run was cancelled, the form closes
            // without applying the mode-specific steps.
            if (CommonUtils.ShowErrMsg(res, "Ошибка операции с данными. ") || e.Cancelled)
            {
                // Clearing the field directly makes FormClosing skip the save prompt for this
                // close.
                m_changeFlag = false;
                Close();
                return;
            }
            switch (m_asyncOpMode)
            {
                case BwMode.LoadData:
                    // The table is added after binding and filled by RenderData. Load starts this
                    // mode once per form; adding a second table named GridData would throw.
                    dataGrid.DataSource = mainDataSet;
                    mainDataSet.Tables.Add("GridData");
                    if (m_property.RenderData(dataGrid, mainDataSet.Tables["GridData"]))
                    {
                        // RenderData is expected to produce a CHECKED column; the descending
                        // indicator sorts checked rows above unchecked ones.
                        dataGrid.DisplayLayout.Bands[0].Columns["CHECKED"].SortIndicator = SortIndicator.Descending;
                        m_dataLoaded = true;
                    }
                    else
                    {
                        MessageBox.Show("Ошибка вывода данных", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    break;
                case BwMode.SaveDataAndClose:
                case BwMode.SaveData:
                    m_saveResult = res.S;
                    if (m_saveResult)
                    {
                        ClientLogger.Debug("Данные успешно сохранены");
                        DataChanged = false;
                        // Plain SaveData leaves the form open after a successful save.
                        if (m_asyncOpMode == BwMode.SaveDataAndClose)
                        {
                            Close();
                        }
                    }
                    else
                    {
                        MessageBox.Show("Ошибка сохранения данных", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    break;
            }
        }

        private void dataGrid_CellChange(object sender, CellEventArgs e)
        {
            // In single-select mode an edit to a checkbox cell passes its row index to
            // UncheckPrev.
            if (m_dataLoaded && !m_property.AllowMutliSelect && (e.Cell.Column.Style == ColumnStyle.CheckBox))
            {
                m_property.UncheckPrev(e.Cell.Row.Index);
            }
            // Edits made while data is still being rendered (m_dataLoaded false) do not mark the
            // form as changed.
            DataChanged = m_dataLoaded;
        }

        //** Утилитные методы **//
        private void toolbarsManager_ToolClick(object sender, ToolClickEventArgs e)
        {
            // Quit is handled before the loaded check so the user can leave while data is still
            // loading.
            if (e.Tool.Key.Equals("quitTool", StringComparison.InvariantCultureIgnoreCase))
            {
                cancelButton_Click(null, null);
                return;
            }
            if (!m_dataLoaded) return;
            switch (e.Tool.Key)
            {
                case "saveTool":
                    applyButton_Click(null, null);
                    break;
                case "inverse":
                // Clicking the popup itself does the same as its Inverse item.
                case "galkaTool":
                    DocumentSettingsCommon.SelectChecks(dataGrid, ChecksSelectMode.Inverse);
                    DataChanged = true;
                    break;
                case "markAll":
                    DocumentSettingsCommon.SelectChecks(dataGrid, ChecksSelectMode.SelectAll);
                    DataChanged = true;
                    break;
                case "fromBegin":
                    DocumentSettingsCommon.SelectChecks(dataGrid, ChecksSelectMode.FromBeginToCurrent);
                    DataChanged = true;
                    break;
                case "toEnd":
                    DocumentSettingsCommon.SelectChecks(dataGrid, ChecksSelectMode.FromCurrentToEnd);
                    DataChanged = true;
                    break;
                case "beetweenChecked":
                    DocumentSettingsCommon.SelectChecks(dataGrid, ChecksSelectMode.BeetweenChecked);
                    DataChanged = true;
                    break;
                case "unMarkTool":
                    DocumentSettingsCommon.SelectChecks(dataGrid, ChecksSelectMode.DeselectAll);
                    DataChanged = true;
                    break;
                // Sort and total do not touch DataChanged; search folds in the property's own
                // change flag.
                case "sortTool":
                    SortData();
                    break;
                case "totalTool":
                    TotalCount();
                    break;
                case "searchTool":
                    SearchData();
                    break;
            }
        }

        private void SortData()
        {
            ClientLogger.Debug("Сортировка данных");
            if(m_property.ShowSortForm())
            {
                m_property.SortGrid();
            }
        }

        private void TotalCount()
        {
            ClientLogger.Debug("Подсчет тотала");
            m_property.ShowTotalForm();
        }

        private void SearchData()
        {
            ClientLogger.Debug("Поиск данных");
            if (!m_property.ShowSearchForm()) return;
            if (!m_property.SearchData()) 
            {
                MessageBox.Show("Данные не найдены", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            // OR keeps an earlier unsaved edit from being cleared by a search that changed
            // nothing.
            DataChanged = DataChanged || m_property.DataChanged;
        }

        private void FormDocumentSettingsRefer_FormClosing(object sender, FormClosingEventArgs e)
        {
            ClientLogger.Debug("Попытка закрытия формы данных типа REFER");
            // The prompt appears only with unsaved edits and an idle worker. Cancel keeps the form
            // open. Yes starts a save and cancels this close; the SaveDataAndClose completion then
            // calls Close again, when DataChanged is already false, so the prompt is not repeated.
            // No closes without saving.
            if (DataChanged && !IsBusy())
            {
                DialogResult dr = MessageBox.Show("Сохранить измененные данные", "Внимание", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if(dr == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
                if (dr == DialogResult.Yes)
                {
                    m_closeAfterSave = true;
                    applyButton_Click(null, null);
                    e.Cancel = true;
                }
                if(e.Cancel) return;
            }
            ClientLogger.Debug("Закрытие формы данных типа REFER");
            // Window bounds are stored only when the close actually goes ahead.
            SaveBounds();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Clearing the flag first makes FormClosing skip the save prompt, so unsaved edits are
            // discarded.
            DataChanged = false;
            Close();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // With unsaved edits the form closes later, from the completion handler after a
            // successful save; otherwise it closes at once.
            if (DataChanged && !IsBusy())
            {
                m_closeAfterSave = true;
                applyButton_Click(sender, e);
            }
            else
            {
                Close();
            }
        }

        private void SaveData()
        {
            ClientLogger.Debug("Сохранение данных типа Refer");
            // Example: OK sets m_closeAfterSave true, so the run uses SaveDataAndClose; Apply
            // without it uses SaveData.
            m_asyncOpMode = m_closeAfterSave ? BwMode.SaveDataAndClose : BwMode.SaveData;
            bwGetData.RunWorkerAsync();
            m_statusmanager.StartProgress("Сохранение данных", false);
        }

        private void applyButton_Click(object sender, EventArgs e)
        {
            // Checking IsBusy avoids calling RunWorkerAsync on a running worker, which would throw
            // InvalidOperationException.
            if(m_dataLoaded && DataChanged && !bwGetData.IsBusy)
            {
                SaveData();
            }
        }
        //** Вспомогательные процедуры **//

        private bool IsBusy()
        {
            // Returns false once the status bar is gone or disposed, such as during teardown, even
            // if the worker is still running.
            return (statusBar != null) && 
                   (!statusBar.IsDisposed) && 
                   (bwGetData.IsBusy);
        }

        private void dataGrid_Resize(object sender, EventArgs e)
        {
            // Scales each column by the grid width over the total column width, keeping
            // proportions. Example: widths 100 and 300 (total 400) in a 600-wide grid become 150
            // and 450; integer division rounds down. With no columns neither loop body runs.
            int siz = 0;
            foreach(UltraGridColumn col in dataGrid.DisplayLayout.Bands[0].Columns)
            {
                siz += col.Width;
            }
            foreach (UltraGridColumn col in dataGrid.DisplayLayout.Bands[0].Columns)
            {
                col.Width = dataGrid.Width * col.Width / siz;
            }
        }

    }
}
