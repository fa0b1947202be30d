/*
 * Loads, edits and saves the client settings and the server-side defaults shown on the first tab.
 * On load it hides the admin tab and, when the first tab is enabled, loads the default accounting
 * period. The default personal account is then loaded inside DateRecieved, so the two loads always
 * run in that order. Next it fills the editors from SmartClientSettings and starts a background
 * check that decides whether the admin tab appears. OK writes only local settings. "Записать на
 * сервер" saves the period, whose Saved handler then saves the account, and writes the report
 * format. m_currentWorker is shared by the admin check and cache clearing, and the four period
 * editors stay in sync through m_userDate.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSDial;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Service;
using VALSANO.Web.SmartBudget.Settings;

namespace VALSANO.Web.SmartBudget.Forms
{
    public partial class FormSettings : BoundsStorableForm
    {
        /// <summary>
        /// Holds the background worker that is running, either the admin check or cache clearing.
        /// Completion handlers set it back to null, and FormClosing asks it to cancel while it is
        /// busy.
        /// </summary>
        private BackgroundWorker m_currentWorker;
        /// <summary>
        /// True when the account text came from SelectAccount or SetAccount. TextChanged clears it,
        /// so that Leave validates text the user typed.
        /// </summary>
        private bool m_accountSelected = true;
        /// <summary>
        /// Kept so that the account load started from DateRecieved uses the same download mode as
        /// the date load.
        /// </summary>
        private bool m_forceDownload;
        /// <summary>
        /// Created again on each ShowServerData call, together with m_personalAccount; each call
        /// subscribes the Saved handlers on the new objects.
        /// </summary>
        private DateManager m_userDate;
        private Classes.PersonalAccount m_personalAccount;  
        /// <summary>
        /// The modal "Очистка кэша" message, shown while the cache is cleared and closed by
        /// clearCacheCompleteHandler.
        /// </summary>
        private FormMessage m_form;
        public FormSettings()
        {
            InitializeComponent();
            // Restores the stored window bounds; FormClosing saves them again.
            LoadBounds();
        }

        public FormSettings(bool disableComplexSettings)
        {
            InitializeComponent();
            if (disableComplexSettings)
            {
                // With the first tab disabled, FormSettings_Load skips ShowServerData, so the date
                // and account objects are not created. This constructor does not call LoadBounds.
                utcSettings.Tabs[0].Enabled = false;
            }
        }
        private void FormSettings_Load(object sender, EventArgs e)
        {
            // Stays hidden until CheckAdminCompleteHandler sets it from the service answer.
            utcSettings.Tabs["admin"].Visible = false;
            Text += string.Format(".  Сборка: {0}", FormLogin.AppVersion);
            if (utcSettings.Tabs[0].Enabled)
            {
                ShowServerData(false);
            }
            // Init must run before ShowSettings, because ShowSettings picks the connection by
            // searching the combo items that Init adds.
            Init();
            ShowSettings();
        }

        ///<summary>
        /// Устанавливает цветовую схему, кнопки редакторов путей и лицевого счета,
        /// заполняет список соединений и показывает скрытую вкладку при необходимости
        ///</summary>
        private void Init()
        {
            Infragistics.Win.Office2007ColorTable.ColorScheme = Infragistics.Win.Office2007ColorScheme.Silver;

            //Настройка компонента ввода пути к АПС Ридеру
            Infragistics.Win.UltraWinEditors.EditorButton readerDllButton = new Infragistics.Win.UltraWinEditors.EditorButton("pathButton");
            readerDllButton.Text = "...";
            readerDllButton.Click += readerPath_ButtonClick;
            readerDllPath.ButtonsRight.Add(readerDllButton);
            //Настройка компонента ввода директории сканированных документов ОД
            Infragistics.Win.UltraWinEditors.EditorButton primaryButton = new Infragistics.Win.UltraWinEditors.EditorButton("pathButt");
            primaryButton.Text = "...";
            primaryButton.Click += primaryButton_OnClick;
            primaryPath.ButtonsRight.Add(primaryButton);

            Infragistics.Win.UltraWinEditors.EditorButton accButton = new Infragistics.Win.UltraWinEditors.EditorButton("accButton");
            accButton.Text = "...";
            accButton.Click += selectAccountButton_Click;
            personalAccountEdit.ButtonsRight.Add(accButton);

            //Добавление списка соединений
            try
            {
                //вставляем список соединений и заменяем тексты
                StringDictionary connList = DialClass.GetConnectionList();
                // The "0" entry goes first, so index 0 is the fallback that ShowSettings selects
                // when the stored ConnectionId matches no item.
                connCombo.Items.Add(new ComboBoxItem("0", "Не подключаться"));
                foreach (DictionaryEntry entry in connList)
                {
                    connCombo.Items.Add(new ComboBoxItem(entry.Key.ToString(), entry.Value.ToString()));
                }
            }
            catch (Exception e)
            {
                // The error is only logged and the form keeps loading, with whatever combo items
                // were added before the failure.
                ClientLogger.Error("Ошибка инициализации списка подключений", e);
            }
            // Index 4 is the "Дополнительно" tab, which the designer hides; this setting can show
            // it again.
            utcSettings.Tabs[4].Visible = SmartClientSettings.ShowHiddenTab;
        }

        private void readerPath_ButtonClick(object sender, Infragistics.Win.UltraWinEditors.EditorButtonEventArgs args)
        {
            // The path editor is read-only, so this button is the only way to change the path;
            // cancelling keeps the old value.
            if (openReaderDllDialog.ShowDialog() != DialogResult.OK) return;
            readerDllPath.Text = openReaderDllDialog.FileName;
        }

        private void primaryButton_OnClick(object sender, Infragistics.Win.UltraWinEditors.EditorButtonEventArgs e)
        {
            // Opens the browser at the current folder so the user starts from the saved path.
            folderBrowserDialog.SelectedPath = primaryPath.Text;
            if (folderBrowserDialog.ShowDialog() != DialogResult.OK) return;
            primaryPath.Text = folderBrowserDialog.SelectedPath;
        }

        private void ShowServerData(bool forceDownload)
        {
            // The ForceComplexSettings setting overrides the argument. For example, setting true
            // with forceDownload false still gives true.
            m_forceDownload = SmartClientSettings.ForceComplexSettings ? true : forceDownload;
            // Выводим расчетный период по умолчанию
            m_userDate = DateManager.GetDateManager();
            m_personalAccount = new Classes.PersonalAccount();
            m_userDate.Saved += UserDateSavedHandler;
            m_personalAccount.Saved += AccountSavedHandler;
            // A null manager is logged as a cancel by the user. DateRecieved is then called
            // directly so the account load still follows.
            ObjectManager manager = ObjectManager.PrepareManager(m_userDate);
            if (manager != null)
            {
                manager.Loaded += DateRecieved;
                manager.ForceDownload = m_forceDownload;
                manager.LoadWithProgress();
            }
            else
            {
                ClientLogger.Debug("Получение расчетного периода по умолчанию отменено пользователем");
                DateRecieved(null, null);
            }
        }

        private void DateRecieved(ILoadResult managable, object result)
        {
            // On a load error the method returns here, before the account load, so the account
            // editor stays empty.
            if (CommonUtils.ShowErrMsg(managable, "Ошибка получения расчетного периода. ")) return;
            GetRepGenFormat();
            // The handlers are detached so that filling the editors does not trigger the
            // recalculation and overwrite the loaded Begin and End.
            DisableControlsEventHandling();
            uceChangeDateEveryDay.Checked = m_userDate.ChangeDateEveryDay;
            uceShowFor.Items.Clear();
            foreach (string s in m_userDate.ShowForList)
            {
                uceShowFor.Items.Add(s);
            }
            // ShowFor is 1-based and the combo index is 0-based, so ShowFor 1 selects index 0.
            uceShowFor.SelectedIndex = m_userDate.ShowFor-1;
            // With daily change on, the current date becomes today and the period is recalculated
            // from it before the editors are filled.
            if (uceChangeDateEveryDay.Checked)
            {
                m_userDate.Current = DateTime.Today;
                m_userDate.UpdatePeriodParams(DateManager.BaseDate.CurrentDate);
            }
            udteCurrent.Value = m_userDate.Current;
            udteBegin.Value = m_userDate.Begin;
            udteEnd.Value = m_userDate.End;
            EnableControlsEventHandling();
            
            // Читаем лицевой счёт по умолчанию
            ObjectManager manager = ObjectManager.PrepareManager(m_personalAccount);
            // A cancelled account load still calls AccountRecieved, so the editor is filled from
            // the account object.
            if (manager == null)
            {
                ClientLogger.Error("Получение лицевого счета по умолчанию отменено пользователем");
                AccountRecieved(null, null);
                return;
            }
            manager.ForceDownload = m_forceDownload;
            manager.Loaded += AccountRecieved;
            manager.LoadWithProgress();
        }
        
        private void GetRepGenFormat()
        {
            string value = "";
            try
            {
                // The server setting holds a 1-based selected index followed by '#'-separated
                // format names.
                var res = CommonUtils.GetDataSet("select dbo.get_val('NASTR_SERVER_REPORT_MODE','CASE_VALUE', 0)");
                if (!res.S)
                {
                    ClientLogger.Error(string.Format("Ошибка получения форматов печати. {0}", res.L));
                    return;
                }
                var dsRes  = (global::KSCommon.Services.ServerQueryResult)res;
                var ds = dsRes.D as DataSet;
                // An empty or null result returns without logging and leaves the combo as it was.
                if (ds == null || ds.Tables.Count <= 0 || ds.Tables[0].Rows.Count <= 0 || ds.Tables[0].Columns.Count <= 0 ||
                    ds.Tables[0].Rows[0][0] == DBNull.Value)
                    return;
                value = ds.Tables[0].Rows[0][0].ToString();
                if (Misc.IsStringEmpty(value))
                {
                    ClientLogger.Error("Ошибка получения форматов печати. Получена пустая строка.");
                    return;
                }
                // A value without '#' cannot be split into an index and names, so the user is told
                // and the built-in default is used.
                if (!value.Contains("#"))
                {
                    ClientLogger.Error(string.Format("Ошибка при построении настройки \"Формат генерируемых отчётов\".Некорректное значение настройки.{0}", value));    
                    MessageBox.Show("Ошибка при построении настройки \"Формат генерируемых отчётов\".\r\nНекорректное значение настройки.\r\nУстанавливаем значение настройки по умолчанию.");
                    value = "4#Excel#OpenOffice#HTML#На клиенте";    
                }
                // Drops the leading index and its '#' and splits the rest. For the default
                // "4#Excel#OpenOffice#HTML#На клиенте", the prefix "4#" has length 2, leaving four
                // names.
                var formatString = (value.Substring((value.Split('#')[0] + "#").Length)).Split('#');
                cmbRepGenFormat.Items.Clear();
                foreach (string s in formatString)
                {
                    cmbRepGenFormat.Items.Add(s);    
                }
                // Continuing the example, index 4 becomes SelectedIndex 3, "На клиенте". A
                // non-numeric or out-of-range index throws and is handled by the catch below.
                cmbRepGenFormat.SelectedIndex = Convert.ToInt32(value.Split('#')[0]) - 1;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка при построении настройки \"Формат генерируемых отчётов\"." + (value ?? ""), ex);
                MessageBox.Show("Ошибка при построении настройки \"Формат генерируемых отчётов\".");   
            }

        }

        private void AccountRecieved(ILoadResult obj, object result)
        {
            // The error is shown, but the editor is filled anyway. Setting Text raises
            // TextChanged, which clears m_accountSelected, so the next Leave passes this value
            // through SetAccount.
            CommonUtils.ShowErrMsg(obj, "Ошибка получения лицевого счета по умолчанию. ");
            personalAccountEdit.Text = m_personalAccount.Account;
        }

        private void ShowSettings()
        {
            uceForceToolbar.Checked = SmartClientSettings.ForceToolbar;
            uceForceNode.Checked = SmartClientSettings.ForceNavigator;
            uceForceDocumentSchema.Checked = SmartClientSettings.ForceDocumentSchema;

            uceForceDates.Checked = SmartClientSettings.ForceDates;
            uceForceComplexSettings.Checked = SmartClientSettings.ForceComplexSettings;
            uceCompressPrimary.Checked = SmartClientSettings.CompressPrimary;
            uteSqlTimeout.Text = SmartClientSettings.ConnectionTimeout.ToString();
            // ServiceTimeout is stored in milliseconds and shown in whole seconds. For example,
            // 30000 shows "30", and integer division turns 1500 into "1".
            uteServiceTimeout.Text = (SmartClientSettings.ServiceTimeout/1000).ToString();
            uteAppServer.Text = SmartClientSettings.AppServer;
            uteSqlServer.Text = SmartClientSettings.SqlServer;
            uteDataBase.Text = SmartClientSettings.DataBase;
            uceLan.Checked = SmartClientSettings.Lan;
            uceSignPrimarySave.Checked = SmartClientSettings.SignPrimarySave;
            uceSaveServerDocs.Checked = SmartClientSettings.SaveServerDocs;
            uceRefreshDocList.Checked = SmartClientSettings.RefreshDocumentList;
            // The log level string selects the option whose DataValue matches: "OFF", "ERROR" or
            // "DEBUG".
            uosLogging.Value = ClientLogger.LogLevel;
            readerDllPath.Text = SmartClientSettings.ReaderDllPath;
            keepAliveCheck.Checked = SmartClientSettings.KeepAlive;
            primaryPath.Text = SmartClientSettings.PrimaryScannedPath;
           
            // ShowConnectDialog is read and written only on the NT family; elsewhere the checkbox
            // is disabled and ubOK_Click leaves the setting alone.
            if (Utils.IsNtFamily)
            {
                showConnectDialogCheck.Checked = SmartClientSettings.ShowConnectDialog;
            }
            else
            {
                showConnectDialogCheck.Enabled = false;
            }

            int selectedIndex = -1;
            // Every item is checked, so the last item with a matching key wins; with no match the
            // index falls back to 0.
            for (int i = 0; i < connCombo.Items.Count; i++)
            {
                ComboBoxItem item = (ComboBoxItem) connCombo.Items[i];
                if (item.Key == SmartClientSettings.ConnectionId)
                {
                    selectedIndex = i;
                }
            }
            if (selectedIndex < 0) selectedIndex = 0;
            connCombo.SelectedIndex = selectedIndex;
            // The admin check runs in the background so that a slow service does not block the
            // dialog.
            m_currentWorker = Utils.StartToWork(CheckAdminWorkHandler, CheckAdminCompleteHandler, null);
        }

        private static void CheckAdminWorkHandler(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Set first so that every failure path leaves false, which the completion handler
                // casts to bool.
                e.Result = false;
                global::KSCommon.Services.ServerGetResult res = global::KSCommon.Services.ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!res.S)
                {
                    ClientLogger.Error("Не удалось подключиться к сервису.");
                    return;
                }
                // The service answer alone decides whether the admin tab is shown.
                e.Result = res.Service.ShowAdditionalData(SmartClientSettings.ConnectionString);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка проверки прав администратора.", ex);
            }
        }

        private void CheckAdminCompleteHandler(object sender, RunWorkerCompletedEventArgs e)
        {
            m_currentWorker = null;
            // The tab's Visible value comes from the bool in e.Result.
            utcSettings.Tabs["admin"].Visible = (bool) e.Result;
        }

        private void ubOK_Click(object sender, EventArgs e)
        {
            // Сохраняем все настройки
            SmartClientSettings.ForceDocumentSchema = uceForceDocumentSchema.Checked;
            SmartClientSettings.ForceNavigator = uceForceNode.Checked;
            SmartClientSettings.ForceToolbar = uceForceToolbar.Checked;
            SmartClientSettings.ForceDates = uceForceDates.Checked;
            SmartClientSettings.ForceComplexSettings = uceForceComplexSettings.Checked;
            SmartClientSettings.CompressPrimary = uceCompressPrimary.Checked;
            SmartClientSettings.AppServer = uteAppServer.Text;
            SmartClientSettings.SqlServer = uteSqlServer.Text;
            SmartClientSettings.DataBase = uteDataBase.Text;
            // Non-numeric timeout text makes this conversion or the next one throw. The settings
            // above are then already written, and the ones below are not.
            SmartClientSettings.ConnectionTimeout = Convert.ToInt32(uteSqlTimeout.Text);
            // Seconds are converted back to milliseconds, the reverse of ShowSettings. For
            // example, "30" gives 30000.
            SmartClientSettings.ServiceTimeout = int.Parse(uteServiceTimeout.Text)*1000;
            SmartClientSettings.Lan = uceLan.Checked;
            SmartClientSettings.SignPrimarySave = uceSignPrimarySave.Checked;
            SmartClientSettings.SaveServerDocs = uceSaveServerDocs.Checked;
            SmartClientSettings.RefreshDocumentList = uceRefreshDocList.Checked;
            SmartClientSettings.ReaderDllPath = readerDllPath.Text;
            SmartClientSettings.PrimaryScannedPath = primaryPath.Text;
            ClientLogger.LogLevel = uosLogging.Value.ToString();
            ComboBoxItem item = connCombo.SelectedItem as ComboBoxItem;
            // With no selected item, the stored ConnectionId keeps its previous value.
            if (item != null)
            {
                SmartClientSettings.ConnectionId = item.Key;
            }
            SmartClientSettings.KeepAlive = keepAliveCheck.Checked;
            if (Utils.IsNtFamily)
            {
                SmartClientSettings.ShowConnectDialog = showConnectDialogCheck.Checked;
            }
            // Only local settings are written here; the period, account and report format reach
            // the server only through ubSaveToServer_Click.
            Close();
        }

        private bool SetRepGenFormat()
        {
            try
            {
                //формируем строку формата печати
                string format = "";
                // Builds "#name" for every item. Four items give "#Excel#OpenOffice#HTML#На
                // клиенте", the form that GetRepGenFormat parses after the index.
                foreach (var item in cmbRepGenFormat.Items)
                {
                    format += "#" + item;
                }
                // An empty combo yields an empty string, and nothing is sent.
                if (Misc.IsStringEmpty(format))
                {
                    ClientLogger.Error("Ошибка сохранения настроек печати. Не удалось сформировать строку формата печати.");
                    return false;
                }
                // The index is turned back to 1-based. SelectedIndex 3 gives "4", and no selection
                // gives "0".
                string formatIndex =  (cmbRepGenFormat.SelectedIndex + 1).ToString(); 
                var res = global::KSCommon.Services.ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!res.S)
                {
                    ClientLogger.Error(string.Format("Ошибка при получении сервиса {0}", res.L));
                    return false;
                }
                // Single quotes in the names are doubled so that they stay inside the SQL literal;
                // Misc serializes and compresses the command text before it is sent.
                var result = res.Service.ExecNonQuery(SmartClientSettings.ConnectionString,
                                                       Misc.SerializeAndCompress(
                                                           String.Format(
                                                               "declare @uid int set @uid=user_id(suser_sname()) execute g_adm_change_property 'NASTR_SERVER_REPORT_MODE','CASE_VALUE','{0}{1}',@uid",
                                                               formatIndex, format.Replace("'", "''"))));
                if (!result.S)
                {
                    ClientLogger.Error(String.Format("Ошибка сохранения формата печати. {0}", result.L));
                }
                // The caller shows its error message whenever this is false.
                return result.S;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка сохранения формата печати на сервер. ", ex);
            }
            return false;

        }

        private void ubCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void ubUpdateDictionary_Click(object sender, EventArgs e)
        {
            FormDictionaryUpdateNew fduForm = new FormDictionaryUpdateNew();
            fduForm.ShowDialog();
        }

        private void DisableControlsEventHandling()
        {
            // Each call must be followed by EnableControlsEventHandling; attaching twice would run
            // each handler twice per change.
            uceShowFor.ValueChanged -= uceShowFor_ValueChanged;
            udteCurrent.ValueChanged -= udteCurrent_ValueChanged;
            udteEnd.ValueChanged -= udteEnd_ValueChanged;
            udteBegin.ValueChanged -= udteBegin_ValueChanged;
        }

        private void EnableControlsEventHandling()
        {
            uceShowFor.ValueChanged += uceShowFor_ValueChanged;
            udteCurrent.ValueChanged += udteCurrent_ValueChanged;
            udteEnd.ValueChanged += udteEnd_ValueChanged;
            udteBegin.ValueChanged += udteBegin_ValueChanged;
        }
        /// <summary>
        /// Сохранение выбранных настроек на сервер
        /// </summary>
        private void ubSaveToServer_Click(object sender, EventArgs e)
        {
            // The editors are copied into m_userDate before Save; the account is saved afterwards
            // from UserDateSavedHandler.
            m_userDate.Current = udteCurrent.DateTime;
            m_userDate.Begin = udteBegin.DateTime;
            m_userDate.End = udteEnd.DateTime;
            m_userDate.ChangeDateEveryDay = uceChangeDateEveryDay.Checked;
            m_userDate.ShowFor = uceShowFor.SelectedIndex +1;
            m_userDate.Save();
            // The report format is written right after Save is called, whatever the result of the
            // date save.
            if (!SetRepGenFormat())
            {
                MessageBox.Show("Ошибка сохранения формата печати.","Ошибка",MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void UserDateSavedHandler(object sender, OperationResult result)
        {
            // OperationResult.None is treated as success; any other value shows an error.
            if (result != OperationResult.None)
            {
                MessageBox.Show("Ошибка записи расчетного периода на сервер.","Ошибка", MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
            }
            // The account is saved after every date save, failed ones included.
            m_personalAccount.SaveToServer();
        }

        private static void AccountSavedHandler(object sender, OperationResult result)
        {
            if (result != OperationResult.None) 
            {
                MessageBox.Show("Ошибка  при сохранении лицевого счета по умолчанию на сервер.", "Ошибка",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Если изменится значение UceShowFor - пересчитываем значения дат
        /// начала и окончания периода. 
        /// </summary>
        private void uceShowFor_ValueChanged(object sender, EventArgs e)
        {
            // The selected index is converted to the 1-based ShowFor, and the period is
            // recalculated with the current date as its base.
            m_userDate.ShowFor = uceShowFor.SelectedIndex + 1;
            m_userDate.UpdatePeriodParams(DateManager.BaseDate.CurrentDate);
            DisableControlsEventHandling();
            // Begin and End are written with the handlers detached, so these assignments do not
            // start another recalculation.
            udteBegin.Value = m_userDate.Begin;
            udteEnd.Value = m_userDate.End;
            EnableControlsEventHandling();
        }
        /// <summary>
        /// Если изменилось значение текущей даты - пересчитываем
        /// дату окончания периода и его количественные порамеры
        /// </summary>
        private void udteCurrent_ValueChanged(object sender, EventArgs e)
        {
            m_userDate.Current = udteCurrent.DateTime;
            m_userDate.UpdatePeriodParams(DateManager.BaseDate.CurrentDate);
            DisableControlsEventHandling();
            udteBegin.Value = m_userDate.Begin;
            udteEnd.Value = m_userDate.End;
            EnableControlsEventHandling();
        }
        /// <summary>
        /// Если изменилась дата окончания периода - вычисляем
        /// дату начала периода а также его количественные параметры
        /// </summary>
        private void udteEnd_ValueChanged(object sender, EventArgs e)
        {
            m_userDate.End = udteEnd.DateTime;
            // With the end date as the base, UpdatePeriodParams derives Begin. End is written back
            // as well, since the recalculation may change it.
            m_userDate.UpdatePeriodParams(DateManager.BaseDate.EndDate);
            DisableControlsEventHandling();
            udteBegin.Value = m_userDate.Begin;
            udteEnd.Value = m_userDate.End;
            EnableControlsEventHandling();
        }

        /// <summary>
        /// Если изменилась дата начала периода - вычисляем
        /// дату окончания периода
        /// </summary>
        private void udteBegin_ValueChanged(object sender, EventArgs e)
        {
            m_userDate.Begin = udteBegin.DateTime;
            // With the begin date as the base, End is derived and both editors are refreshed.
            m_userDate.UpdatePeriodParams(DateManager.BaseDate.BeginDate);
            DisableControlsEventHandling();
            udteBegin.Value = m_userDate.Begin;
            udteEnd.Value = m_userDate.End;
            EnableControlsEventHandling();
        }

        private void ubTemporaryFiles_Click(object sender, EventArgs e)
        {
            // Passes the two checkboxes from the "Дополнительно" tab; using disposes the form
            // after it closes.
            using (FormSelectTemporary form = new FormSelectTemporary(showLocalCheckBox.Checked,allowConfigDeleteCheckBox.Checked))
            {
                form.ShowDialog();
            }
        }
        //Определяет расположение файла лога приложения
        private static string DetermineLogPath()
        {
            // Looks in LOGS under the startup folder. File names start with "log", the year, then
            // a two-digit month and day; for example, day 5 becomes "05".
            string logFolder = string.Format(@"{0}\LOGS", Application.StartupPath);
            string simpleFileName = string.Format("log{0}{1:00}{2:00}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            // Directory.GetFiles throws when the LOGS folder is missing.
            string[] allFiles = Directory.GetFiles(logFolder, string.Format("{0}*", simpleFileName));
            // A single match is returned directly.
            if (allFiles.Length == 1) return allFiles[0];
            DateTime lastUpd = new DateTime(DateTime.Now.Year - 1);
            foreach (string file in allFiles)
            {
                DateTime updTime = File.GetLastWriteTime(file);
                // Skips every file that is not strictly newer than the best one so far, so the
                // loop ends with the file written last.
                if (updTime.Date <= lastUpd.Date && (updTime.Date != lastUpd.Date || updTime.TimeOfDay <= lastUpd.TimeOfDay)) continue;
                lastUpd = updTime;
                logFolder = file;
            }
            // With no match this returns the folder path, which ubShowLog_Click rejects through
            // File.Exists and reports as "Лог не найден.".
            return logFolder;
        }

        private void ubShowLog_Click(object sender, EventArgs e)
        {
            try
            {
                string filePath = DetermineLogPath();
                if (File.Exists(filePath))
                {
                    Process.Start("notepad.exe", filePath);
                }
                else
                {
                    MessageBox.Show("Лог не найден.", "Сообщение", MessageBoxButtons.OK,
                                    MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка открытия лога приложения", ex);
                MessageBox.Show(string.Format("Ошибка открытия лога. \r\n{0}", ex.Message), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void FormSettings_FormClosing(object sender, FormClosingEventArgs e)
        {
            // CancelAsync only requests cancellation; it does not stop the worker.
            if (m_currentWorker != null && m_currentWorker.IsBusy)
            {
                m_currentWorker.CancelAsync();
            }
            SaveBounds();
        }

        private void personalAccountEdit_Leave(object sender, EventArgs e)
        {
            // Text that came from a selection or from SetAccount is not validated again.
            if (m_accountSelected) return;
            // SetAccount returns the text to show. Setting it raises TextChanged and clears the
            // flag, so the flag must be set to true afterwards.
            personalAccountEdit.Text = m_personalAccount.SetAccount(personalAccountEdit.Text);
            m_accountSelected = true;
        }

        private void selectAccountButton_Click(object sender, EventArgs e)
        {
            if (!m_personalAccount.SelectAccount()) return;
            personalAccountEdit.Text = m_personalAccount.Account;
            // Set after the Text assignment, because that assignment clears the flag through
            // TextChanged.
            m_accountSelected = true;
        }

        private void registerButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The DLL path is quoted so that a startup folder containing spaces still reaches
                // regsvr32 as one argument.
                Process.Start("regsvr32", string.Format("\"{0}\\vfpoledb.dll\"", Application.StartupPath));
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка регистрации DLL", ex);
                MessageBox.Show(string.Format("Ошибка регистрации DLL.{0}", ex.Message), "Ошибка");
            }
        }

        private void udteCurrent_Leave(object sender, EventArgs e)
        {
            // The designer also wires this handler to the checkbox's Click, so the current date is
            // reapplied both on leaving the editor and on a click.
            uceChangeDateEveryDay_CheckedChanged(null, null);
        }
        
        private void uceChangeDateEveryDay_CheckedChanged(object sender, EventArgs e)
        {
            if (uceChangeDateEveryDay.Checked)
            {
                // Setting DateTime raises udteCurrent_ValueChanged, which recalculates the period
                // from the new current date.
                udteCurrent.DateTime = DateTime.Now;
            }
        }

        private void updateServerData_Click(object sender, EventArgs e)
        {
            // Passing true forces a download and builds new date and account objects.
            ShowServerData(true);
        }

        private void logCopyButton_Click(object sender, EventArgs e)
        {
            string currFile = DetermineLogPath();
            try
            {
                // Suggests the log's own file name as the copy target.
                saveFileDialog.FileName = Path.GetFileName(currFile);
                if (saveFileDialog.ShowDialog() != DialogResult.OK) return;
                string folder = Path.GetDirectoryName(saveFileDialog.FileName);
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                // File.Copy is called without overwrite, so an existing target file throws, and
                // the catch below reports it.
                File.Copy(currFile, saveFileDialog.FileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Ошибка копирования файла. {0}", ex.Message), "Ошибка",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void personalAccountEdit_TextChanged(object sender, EventArgs e)
        {
            m_accountSelected = false;
        }

        private void clearCacheButton_Click(object sender, EventArgs e)
        {
            // The modal message is made before the worker starts, so the completion handler always
            // finds it to close, however soon the work finishes.
            m_form = new FormMessage("Внимание", "Очистка кэша");
            // ShowDialog blocks here until clearCacheCompleteHandler closes the message on the UI
            // thread.
            m_currentWorker = Utils.StartToWork(clearCacheWorkHandler, clearCacheCompleteHandler, null);
            m_form.ShowDialog();
        }

        private static void clearCacheWorkHandler(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread, so it must not touch the form's controls.
            Mapper.ClearUserCache(true);
        }

        private void clearCacheCompleteHandler(object sender, RunWorkerCompletedEventArgs e)
        {
            m_currentWorker = null;
            // The guard returns when no message form is recorded.
            if (m_form == null) return;
            m_form.Close();
            m_form = null;
        }

        private void execWebService_Click(object sender, EventArgs e)
        {
            // Sends the three checkbox states as separate flags for the web service operations.
            Administrative.ExecOpers(clearCacheBox.Checked,clearTempBox.Checked,checkPrimary.Checked);
        }

        private void clearCacheBox_CheckedChanged(object sender, EventArgs e)
        {
            // Shared by all three checkboxes: the button is enabled when any of them is checked
            // and disabled when none is.
            execWebService.Enabled = (clearCacheBox.Checked || clearTempBox.Checked || checkPrimary.Checked);
        }

        private void backupButton_Click(object sender, EventArgs e)
        {
            // Opens the cache restore window modally; this form waits until it closes.
            FormRestoreCache formRestore=new FormRestoreCache();
            formRestore.ShowDialog();
        }
    }
}
