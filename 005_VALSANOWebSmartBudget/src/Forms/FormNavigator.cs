/*
 * Navigator window of the smart client. On load it starts a once-a-day background backup of the
 * common data folder, then loads the main toolbar asynchronously; the toolbar's completion
 * handler, or a cancelled toolbar load, then starts loading the navigator tree. Opening a tree
 * leaf looks up the object's init method on a background worker, and ProcessList then picks a
 * target: plugins, a settings card, a report, the export dialog or a document list. Toolbar
 * buttons run plugins named by their tags, and this form is passed in for "FORM" parameters. A
 * timer pings the application server host while online, and closing the window asks for
 * confirmation and ends the application.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Forms.Properties;
using Resources = VALSANO.Web.SmartBudget.Forms.Properties.Resources;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSDial;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Plugins;
using VALSANO.Web.SmartBudget.Service;
using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// MDI child holding the navigator tree, the main toolbar, the status bar with progress, and
    /// the keep-alive ping timer.
    /// </summary>
    public class FormNavigator : BaseMDIChildForm
    {
        /// <summary>
        /// Assigned in Load by PrepareTreeManager before the toolbar load starts. GetTreeAsync and
        /// buildTree_Completed both read it, so it must be set before the toolbar chain reaches the
        /// tree load.
        /// </summary>
        private NavigatorTree m_treeManager;
        /// <summary>
        /// Wraps statusBar. Its ShowProgress flag also serves as the "load in progress" test in
        /// UpdateFromServer.
        /// </summary>
        private readonly StatusBarManager m_statusmanager;
        /// <summary>
        /// Set once the user confirms the exit. Application.Exit raises FormClosing again, and this
        /// flag makes that second pass return at once without a second prompt.
        /// </summary>
        private bool m_exitAsked;
        /// <summary>
        /// One Ping instance is reused for every timer tick. Its completion handler is attached in
        /// the constructor.
        /// </summary>
        private readonly Ping m_pingAlive = new Ping();
        /// <summary>
        /// True between SendAsync and PingCompleted. Ticks are skipped while it is set, because a
        /// Ping object cannot run two asynchronous requests at once.
        /// </summary>
        private bool m_pingProcessing;

        private IContainer components;
        private Infragistics.Win.UltraWinStatusBar.UltraStatusBar statusBar;
        private UltraToolbarsManager utm;
        private Panel FormNavigator_Fill_Panel;
        private UltraToolbarsDockArea Toolbars_Dock_Area_Left;
        private UltraToolbarsDockArea Toolbars_Dock_Area_Right;
        private UltraToolbarsDockArea Toolbars_Dock_Area_Top;
        private UltraToolbarsDockArea Toolbars_Dock_Area_Bottom;
        private Infragistics.Win.UltraWinTree.UltraTree utNavigator;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem tuningItem;
        private Timer pingTimer;

        public FormNavigator()
        {
            InitializeComponent();
            // InitializeComponent must run first, because statusBar only exists after it, and the
            // manager wraps that control.
            m_statusmanager = new StatusBarManager(statusBar);
            LoadBounds();
            m_pingAlive.PingCompleted += PingCompleted;
        }

        private void FormNavigator_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_exitAsked) return;
            // Bounds are saved before the prompt, so they are stored even when the user answers No
            // and the form stays open.
            SaveBounds();
            if (!m_exitAsked && MessageBox.Show(@"Завершить сеанс?", @"Выход", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                e.Cancel = true;
                return;
            }
            m_exitAsked = true;
            // When the close came from Application.Exit itself, calling it again is skipped.
            // Otherwise closing the navigator ends the whole application.
            if (e.CloseReason != CloseReason.ApplicationExitCall)
                Application.Exit();
        }

        /// <summary>
        /// DoWork handler. It builds at most one archive per calendar day, named
        /// loc_yyyy_MM_dd_.zip from the current date. Every exception is caught and logged here, so
        /// a backup failure never reaches the user interface.
        /// </summary>
        private static void BackupBackground(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Фильтр бэкапа, по умолчанию архив, можно изменить на папку
                // чтобы сразу появлялись кнопки восстановления из каталога
                string backupFileName = string.Format("loc_{0}_.zip", DateTime.Now.ToString("yyyy_MM_dd"));
                // Имя и маршрут архива
                string backupPath = string.Format("{0}\\{1}", Mapper.BackupsPath, backupFileName);
                // An archive already made today means there is nothing to do, so later launches on
                // the same day skip the backup.
                if (File.Exists(backupPath))
                    return;
                // Из-за того, что бэкап может долго выполняться 
                // нам нельзя лочить из работе архив, следовательно,
                // мы во временную папку скопируем папки на сохранение
                // и уже из нее все запакуем

                // Получаем пути
                string backupDir = string.Format(@"{0}\Backup", Mapper.TemporaryPath);
                string commonDir = Mapper.CommonDataPath; 
                // With no common data folder, or one whose size is zero, no archive is produced.
                if (!Directory.Exists(commonDir))
                    return;
                // Может не быть данных, тогда нечего и проверять 
                if (Misc.GetDirectorySize(commonDir) == 0)
                    return;

                // Копируем
                FormSelectTemporary.CopyDirectory(commonDir, backupDir, false);
                    
                // Архивируем
                string dirName = Path.GetDirectoryName(backupPath);
                // Creates the backups folder on first use so that ZipDirectory has a target
                // directory.
                if (!Directory.Exists(dirName))
                    Directory.CreateDirectory(dirName);
                // A failed zip is only logged. The temporary copy is still deleted on the next
                // line.
                if (!KSZipHandler.ZipDirectory(backupDir, backupPath, ""))
                    ClientLogger.Error(string.Format("Ошибка архивации бэкапа {0}", backupPath));
                // Удаляем каталог
                Directory.Delete(backupDir, true);
            }
            catch (Exception e1)
            {
                ClientLogger.Error("Ошибка создания бэкапа", e1);
            }
        }

        /// <summary>
        /// Completion has nothing to do, because the worker logs its own errors.
        /// </summary>
        private static void BackupComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            // Нечего не делаем, считаем что все нормально
        }


        /// <summary>
        /// Order matters here. The backup runs in the background, the tree manager is prepared, and
        /// then the toolbar load starts, which later chains into the tree load. The ping timer is
        /// enabled last, since the designer leaves it off.
        /// </summary>
        private void FormNavigator_Load(object sender, EventArgs e)
        {
            ClientLogger.Debug("Загрузка формы навигатора.");
            Utils.StartToWork(BackupBackground, BackupComplete, null);
            // Must come before GetToolbarAsync, because the toolbar completion calls GetTreeAsync,
            // which uses m_treeManager.
            PrepareTreeManager();
            GetToolbarAsync();
            pingTimer.Enabled = true;
        }


        private void PrepareTreeManager()
        {
            m_treeManager = NavigatorTree.GetNavigatorTree();
        }


        private void GetToolbarAsync()
        {
            ToolBarManager toolBarManager = ToolBarManager.PrepareToolBarManager("MAIN_MENU_WEB", "navigator", false, "");

            // На сервере уже могли обновить тулбар, в таком случае он считывается с диска
            ObjectManager manager = ObjectManager.PrepareManager(toolBarManager);
            // A null manager means the toolbar load was cancelled. The tree is still loaded
            // directly, so the navigator fills even without a toolbar.
            if (manager == null)
            {
                ClientLogger.Debug("Получение тулбара отменено пользователем");
                GetTreeAsync(false);
                return;
            }
            // Раз есть что грузить запускаем индикатор
            m_statusmanager.ShowProgress = true;
            // Меняем надпись на строке состояния
            m_statusmanager.StartProgress(Resources.ProgressNavigatorToolbar, false);
            // Асинхронная загрузка информации для тула
            manager.Loaded += buildToolBar_Completed;
            // The Loaded handler is attached before LoadAsync, so the completion cannot be missed.
            manager.LoadAsync();
        }

        /// <summary>
        /// forceServer is false on the normal startup chain and true from UpdateFromServer, where
        /// it sets ForceDownload. A null manager returns without showing progress, which leaves the
        /// tree as it is (empty after UpdateFromServer cleared it).
        /// </summary>
        private void GetTreeAsync(bool forceServer)
        {
            // На сервере уже могли обновить дерево, в таком случае оно считывается с диска
            ObjectManager manager = ObjectManager.PrepareManager(m_treeManager);
            if (manager == null)
            {
                return;
            }
            // Раз есть что грузить запускаем индикатор
            m_statusmanager.ShowProgress = true;
            // Меняем надпись на строке состояния
            m_statusmanager.StartProgress(Resources.ProgressNavigatorTree, false);
            // Асинхронная загрузка информации для дерева
            manager.Loaded += buildTree_Completed;
            manager.ForceDownload = forceServer;
            manager.LoadAsync();
        }

        /// <summary>
        /// Also reached by the Enter key through utNavigator_KeyUp. The method ignores a missing
        /// active node, a node that has children, and a node without a tag.
        /// </summary>
        private void UtNavigator_DoubleClick(object sender, EventArgs e)
        {
            // Если ветка с подветками, ничего не надо делать
            if ((utNavigator.ActiveNode == null) ||
                (utNavigator.ActiveNode.HasNodes) ||
                (utNavigator.ActiveNode.Tag == null)) return;

            // Для парента с дочерними объектами не показываем, но если нет дочерних, показываем
            var leaf = (TreeLeaf)utNavigator.ActiveNode.Tag;
            string docName = leaf.ObjectCode;
            // At this point the node has no child nodes, so any leaf flagged IsParent stops here.
            if (leaf.IsParent && (utNavigator.ActiveNode.Nodes.Count == 0))
                return;
            if (string.IsNullOrEmpty(docName) && !leaf.IsParent)
            {
                MessageBox.Show(@"Ошибка получения свойств узла навигатора.", @"Ошибка", MessageBoxButtons.OK,
                                MessageBoxIcon.Stop);
                return;
            }
            // Раз есть что грузить запускаем индикатор
            m_statusmanager.ShowProgress = true;
            // Меняем надпись на строке состояния
            m_statusmanager.StartProgress("Инициализация", false);
            // The object code goes to the worker as its argument. The progress indicator stays
            // visible until PrepareOpenCompleteHandler hides it.
            Utils.StartToWork(PrepareOpenWorkHandler, PrepareOpenCompleteHandler, docName);
        }

        private static void PrepareOpenWorkHandler(object sender, DoWorkEventArgs e)
        {
            try
            {
                e.Result = NavigatorTree.GetInitMethod((string)e.Argument);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения метода инициализации объекта. ", ex);
                // On failure the result is an empty string, so ProcessList treats it as "no init
                // method" and falls back to dispatching on the object code.
                e.Result = "";
            }
        }


        private void PrepareOpenCompleteHandler(object sender, RunWorkerCompletedEventArgs e)
        {
            m_statusmanager.ShowProgress = false;
            // "as string" yields null for a non-string result, and ProcessList then takes the
            // object-code path.
            ProcessList(e.Result as string);
        }


        /// <summary>
        /// Checks run in this order: a non-empty init method runs XML plugins; a code starting with
        /// NASTR_ opens document settings; a code starting with QUERY or SQUERY opens a report
        /// after an access check; PROTOCOLS_EOD_TAX_OUT opens the export dialog; anything else
        /// opens FormDocList. Prefix tests ignore case, so "squery_x" takes the report branch. The
        /// leaf is read again from the current ActiveNode.
        /// </summary>
        private void ProcessList(string initMethod)
        {
            if (!Misc.IsStringEmpty(initMethod))
            {
                // Any argument the plugins ask to resolve comes back as null from
                // NavigatorArgResolver.
                CommonUtils.ExecuteXmlPlugins(null, initMethod, NavigatorArgResolver);
                return;
            }
            // Если маршрута к nastr_ нет, то будем грузить казенные карточки
            var leaf = (TreeLeaf)utNavigator.ActiveNode.Tag;
            string docName = leaf.ObjectCode;

            if (docName.StartsWith("NASTR_", StringComparison.InvariantCultureIgnoreCase))
            {
                var showSet = new ShowDocumentSettings();
                showSet.Execute(new object[] { docName });
                return;
            }

            // Если стандартный запрос, нужно делать вывод возможных параметров
            if (docName.StartsWith("QUERY", StringComparison.InvariantCultureIgnoreCase) ||
                docName.StartsWith("SQUERY", StringComparison.InvariantCultureIgnoreCase))
            {
                // Сначала получим сервис, чтобы узнать версию 
                ServerGetResult r = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (CommonUtils.ShowErrMsg(r, "Ошибка открытия запроса. "))
                    return;

                // Access is checked with the selected node's Key, not its object code, plus the
                // current user name. When ShowErrMsg returns true, the open stops.
                ServerResult result = r.Service.GetUserSqueryAccess(SmartClientSettings.ConnectionString,
                                                                    utNavigator.SelectedNodes[0].Key,
                                                                    SmartClientSettings.UserName);
                if (CommonUtils.ShowErrMsg(result, "Данный запрос недоступен для текущего пользователя."))
                    return;

                ClientLogger.Debug(string.Format("Переход на форму отчета [{0}-{1}-{2}].", docName,
                                                 utNavigator.SelectedNodes[0].Key,
                                                 utNavigator.SelectedNodes[0].Text));


                // A new FormNewReport is passed to ReportClass, which then gets its toolbar, then
                // its controls, and then draws.
                var report = new FormNewReport();
                var reportQuery = new ReportClass(report, "null", utNavigator.SelectedNodes[0].Key, docName, "excel");
                reportQuery.getToolBar();
                reportQuery.getReportControls();
                reportQuery.Draw();

                return;
            }
            // Для внешних расчетов, нужна своя форма вызова 
            if (docName.Equals("PROTOCOLS_EOD_TAX_OUT", StringComparison.InvariantCultureIgnoreCase))
            {
                ClientLogger.Debug("Открытие формы выгрузки документов 28Н");
                var frm = new FormExport28n();
                // Modal, so the navigator is blocked until the export form closes. The document
                // list opened below is modeless.
                frm.ShowDialog();
                return;
            }

            ClientLogger.Debug(string.Format("Открытие формы редактирования документа [{0}]", docName));

            // The document list gets both the object code and the selected node's Key.
            var editForm = new FormDocList(docName, utNavigator.SelectedNodes[0].Key);
            editForm.Show();
        }

        /// <summary>
        /// Returns null for every request, so plugins started from the navigator receive no
        /// resolved arguments.
        /// </summary>
        private static object NavigatorArgResolver(string s, string key, string[] strings)
        {
            return null;
        }

        private void buildTree_Completed(ILoadResult managedObject, object sender)
        {
            // Построение дерева
            m_statusmanager.ShowProgress = false;

            // Progress is hidden first, so it clears on failure too. The error check is made on
            // m_treeManager, not on managedObject.
            if (CommonUtils.ShowErrMsg(m_treeManager, "Ошибка загрузки навигатора. "))
            {
                return;
            }
            //Строим дерево из менеджера

            m_treeManager.BuildTree(utNavigator);

            // Сворачиваем все, кроме первого
            if ((utNavigator.Nodes != null) && (utNavigator.Nodes.Count != 0))
                utNavigator.Nodes[0].Expanded = true;
        }

        /// <summary>
        /// The tree load is started on every path out of this method, so at startup the tree always
        /// loads after the toolbar attempt.
        /// </summary>
        private void buildToolBar_Completed(ILoadResult managedObject, object sender)
        {
            m_statusmanager.ShowProgress = false;
            var toolManager = managedObject as ToolBarManager;
            if (CommonUtils.ShowErrMsg(toolManager, "Ошибка загрузки панели инструментов. ") ||
                (toolManager == null))
            {
                GetTreeAsync(false);
                return;
            }
            // Строим тулбар, 63 - все без Настройка и Выход
            toolManager.BuildToolBar(utm, 63);
            // When this toolbar is merged into the MDI parent's manager, the merge is refreshed so
            // the newly built tools appear there.
            if (utm.MdiMergeable && utm.MdiParentManager != null)
                utm.RefreshMerge();
            GetTreeAsync(false);
        }
        #region Toolbar and Navigator commands

        /// <summary>
        /// Validation runs step by step: the sender must be a toolbars manager, the key must be
        /// non-blank, the tool must exist, and its tag must be non-empty. Each failure shows the
        /// same message but logs its own reason.
        /// </summary>
        private void UtmNavigator_ToolClick(object sender, ToolClickEventArgs e)
        {
            var manager = sender as UltraToolbarsManager;
            if ((manager == null) || (e == null) ||
                (e.Tool == null) || (e.Tool.Key == null) ||
                string.IsNullOrEmpty(e.Tool.Key.Trim()))
            {
                MessageBox.Show(@"Ошибка вызова модуля.", @"Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                ClientLogger.Error("Ошибка вызова модуля, в кнопке не прописан код.");
                return;
            }

            if (manager.Tools[e.Tool.Key] == null)
            {
                MessageBox.Show(@"Ошибка вызова модуля.", @"Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                ClientLogger.Error(string.Format("Ошибка вызова модуля, не найдена кнопка. [{0}]", e.Tool.Key));
                return;
            }

            object pluginCallString = manager.Tools[e.Tool.Key].Tag;
            // The assert fires only in debug builds. In release a null tag falls through to the
            // IsStringEmpty check below.
            Debug.Assert(pluginCallString != null, "Ошибка вызова модуля тулбара, тег кнопки нулевой");
            if (Misc.IsStringEmpty(pluginCallString))
            { 
                ClientLogger.Error("Не вызываем плагин, строка вызова плагина пуста.");
                MessageBox.Show(@"Ошибка вызова модуля.", @"Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }
            ExecutePlugin(pluginCallString.ToString());
        }

        private void ExecutePlugin(string pluginCallString)
        {
            ClientLogger.Debug(string.Format("Получение интерфейса плагина [{0}].", pluginCallString));
            string pluginName;
            Utils.ExtractPluginArguments(pluginCallString, out pluginName);
            // The plugin name is taken from the call string by ExtractPluginArguments. An unknown
            // plugin is only logged, with no message box.
            IPluginInterface pluginInterface = AssemblyHandler.GetPluginInterface(pluginName);
            if (pluginInterface == null)
            {
                ClientLogger.Error(string.Format("Интерфейс не найден [{0}].", pluginName));
                return;
            }
            try
            {
                // Механизм параметров и передачи аргументов непомню уже кем и когда продуман
                // Для этого есть соглашение, что навигатор есть парент всех визуалных форм открываемых из него

                //1) Получаем атрибут
                var info = Utils.GetCallParameters(pluginInterface);
                if (info == null)
                {
                    //значит нарушили кодинг конвенешн
                    MessageBox.Show(@"Ошибка получения параметров модуля.", @"Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    ClientLogger.Error(
                        string.Format(
                            "Ошибка получения параметров модуля (CallParametersAttribute == null) [{0}].",
                            pluginName));
                    return;
                }
                // 2) Получаем аргументы из навигатора, т.е. вызывающей стороны, в нем самом в этом случает по идее только НАВИГАТОР
                string argsString = info.MethodParams;
                // For example, MethodParams "ID, FORM, MODE" gives three slots. Slot 1 gets this
                // form and the rest stay null. Only the first FORM entry is filled, because of the
                // break.
                string[] argsArray = argsString.Split(',');
                var transferdObjects = new object[argsArray.Length];
                for (int i = 0; i < argsArray.Length; i++)
                {
                    if (!argsArray[i].Trim().Equals("FORM", StringComparison.InvariantCultureIgnoreCase)) continue;
                    transferdObjects[i] = this;
                    break;
                }
                ClientLogger.Debug(string.Format("Вызов плагина [{0}] из навигатора", pluginName));
                // 3) Вызываем plugr
                pluginInterface.Execute(transferdObjects);
            }
            catch (Exception ex)
            {
                // Exceptions thrown inside the plugin's Execute are caught here, logged and
                // reported to the user.
                ClientLogger.Error(string.Format("Ошибка вызова модуля [{0}].", pluginName), ex);
                MessageBox.Show(@"Ошибка вызова модуля.", @"Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        private void utNavigator_MouseDown(object sender, MouseEventArgs e)
        {
            // Right-clicking selects the node under the cursor, so the context menu works on that
            // node. A click on empty space leaves the selection unchanged.
            if (e.Button != MouseButtons.Right) return;
            // Определим наведен или нет курсор в поле одного из объекта
            Infragistics.Win.UltraWinTree.UltraTreeNode uTreeNode = utNavigator.GetNodeFromPoint(e.X, e.Y);
            if (uTreeNode == null) return;
            utNavigator.ActiveNode = uTreeNode;
            uTreeNode.Selected = true;
        }

        private void contextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The menu opens only when the first selected node has no children and its Tag is
            // neither null nor DBNull. Otherwise the opening is cancelled.
            if ((utNavigator.SelectedNodes == null) ||
                (utNavigator.SelectedNodes.Count == 0) ||
                (utNavigator.SelectedNodes[0].Nodes.Count != 0))
            {
                e.Cancel = true;
                return;
            }
            if ((utNavigator.SelectedNodes[0].Tag != DBNull.Value) && (utNavigator.SelectedNodes[0].Tag != null))
                return;
            e.Cancel = true;
        }

        private void contextMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (!e.ClickedItem.Name.Equals("tuningItem", StringComparison.InvariantCultureIgnoreCase))
                return;
            // The same node checks are repeated here. The tag's ToString() is used as the document
            // code, whereas the double-click path reads TreeLeaf.ObjectCode.
            if ((utNavigator.SelectedNodes == null) ||
                (utNavigator.SelectedNodes.Count == 0) ||
                (utNavigator.SelectedNodes[0].Nodes.Count != 0))
                return;
            if ((utNavigator.SelectedNodes[0].Tag == DBNull.Value) || (utNavigator.SelectedNodes[0].Tag == null)) return;
            string docName = utNavigator.SelectedNodes[0].Tag.ToString();
            if (Misc.IsStringEmpty(docName))
            {
                MessageBox.Show(@"Ошибка получения свойств узла навигатора.", @"Ошибка", MessageBoxButtons.OK,
                                MessageBoxIcon.Stop);
                return;
            }
            ClientLogger.Debug(string.Format("Открытие формы настроек документа [{0}]", docName));
            var showSet = new ShowDocumentSettings();
            showSet.Execute(new object[] { docName });
        }

        /// <summary>
        /// Подготавливает и инициализирует обновление с сервера.
        /// </summary>
        public void UpdateFromServer()
        {
            // Если уже идет загрузка, ничего не будем делать
            if (m_statusmanager.ShowProgress) return;

            // While any toolbar, tree or open load is showing progress, the request is ignored.
            // Otherwise the tree is cleared and reloaded with ForceDownload set.
            utNavigator.Nodes.Clear();
            GetTreeAsync(true);
        }

        private void pingTimer_Tick(object sender, EventArgs e)
        {
            // Если offline, ничего не делаем
            if (!ObjectManager.IsOnline || !SmartClientSettings.KeepAlive || !DialClass.ConnectionIsActive() || m_pingProcessing)
                return;
            try
            {
                // Пингуем
                m_pingProcessing = true;
                var ub = new UriBuilder(SmartClientSettings.AppServer);
                // Only the host part of the AppServer URI is pinged. With the 45000 ms interval
                // the timeout is 40000 ms, so a ping ends before the next tick.
                m_pingAlive.SendAsync(ub.Host, pingTimer.Interval - 5000, null);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка пинга", ex);
            }

        }

        private void PingCompleted(object sender, PingCompletedEventArgs e)
        {
            // The reply and its status are not inspected. Only the busy flag is cleared, so the
            // next tick can ping again.
            m_pingProcessing = false;
        }


        #endregion

        private void utNavigator_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter on a node behaves like a double-click.
            if (e.KeyCode != Keys.Return) return;
            UtNavigator_DoubleClick(sender, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // Disposes the components container, which holds utm, contextMenu and pingTimer.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. It defines the status bar panels keyed "status", "progress" and
        /// "period", sets the ping timer interval to 45000 ms (left disabled until Load), and wires
        /// the tree, menu, toolbar and form event handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel2 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel3 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar1 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("utNavigator");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ButtonTool1");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ButtonTool2");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool3 = new Infragistics.Win.UltraWinToolbars.ButtonTool("EDELoadDocument");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormNavigator));
            this.statusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            this.utm = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this.FormNavigator_Fill_Panel = new System.Windows.Forms.Panel();
            this.utNavigator = new Infragistics.Win.UltraWinTree.UltraTree();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tuningItem = new System.Windows.Forms.ToolStripMenuItem();
            this.Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.pingTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.utm)).BeginInit();
            this.FormNavigator_Fill_Panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.utNavigator)).BeginInit();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 628);
            this.statusBar.Name = "statusBar";
            ultraStatusPanel1.Key = "status";
            ultraStatusPanel1.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Automatic;
            ultraStatusPanel1.Width = 200;
            ultraStatusPanel1.WrapText = Infragistics.Win.DefaultableBoolean.False;
            ultraStatusPanel2.Key = "progress";
            ultraStatusPanel2.ProgressBarInfo.Label = "Загрузка дерева";
            ultraStatusPanel2.ProgressBarInfo.Maximum = 500;
            ultraStatusPanel2.ProgressBarInfo.Value = 20;
            ultraStatusPanel2.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.Progress;
            ultraStatusPanel2.Text = "Кэширование";
            ultraStatusPanel2.ToolTipText = "Кэширование данных...";
            ultraStatusPanel2.Width = 200;
            ultraStatusPanel3.Key = "period";
            ultraStatusPanel3.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Automatic;
            ultraStatusPanel3.ToolTipText = "Расчетный период";
            ultraStatusPanel3.WrapText = Infragistics.Win.DefaultableBoolean.False;
            this.statusBar.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
            ultraStatusPanel1,
            ultraStatusPanel2,
            ultraStatusPanel3});
            this.statusBar.Size = new System.Drawing.Size(338, 23);
            this.statusBar.TabIndex = 0;
            this.statusBar.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.Office2007;
            // 
            // utm
            // 
            this.utm.DesignerFlags = 1;
            this.utm.DockWithinContainer = this;
            this.utm.LockToolbars = true;
            this.utm.MenuAnimationStyle = Infragistics.Win.UltraWinToolbars.MenuAnimationStyle.None;
            this.utm.RuntimeCustomizationOptions = Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions.None;
            this.utm.ShowFullMenusDelay = 500;
            this.utm.ShowQuickCustomizeButton = false;
            this.utm.ShowShortcutsInToolTips = true;
            this.utm.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.Office2003;
            ultraToolbar1.DockedColumn = 0;
            ultraToolbar1.DockedRow = 0;
            ultraToolbar1.Text = "Навигатор";
            this.utm.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            ultraToolbar1});
            this.utm.ToolbarSettings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
            buttonTool1.SharedProps.Caption = "ButtonTool1";
            buttonTool2.SharedProps.Caption = "ButtonTool2";
            buttonTool3.SharedProps.Caption = "EDELoadDocument";
            this.utm.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool1,
            buttonTool2,
            buttonTool3});
            this.utm.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.UtmNavigator_ToolClick);
            // 
            // FormNavigator_Fill_Panel
            // 
            this.FormNavigator_Fill_Panel.Controls.Add(this.utNavigator);
            this.FormNavigator_Fill_Panel.Cursor = System.Windows.Forms.Cursors.Default;
            this.FormNavigator_Fill_Panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FormNavigator_Fill_Panel.Location = new System.Drawing.Point(0, 20);
            this.FormNavigator_Fill_Panel.Name = "FormNavigator_Fill_Panel";
            this.FormNavigator_Fill_Panel.Size = new System.Drawing.Size(338, 608);
            this.FormNavigator_Fill_Panel.TabIndex = 1;
            // 
            // utNavigator
            // 
            this.utNavigator.ContextMenuStrip = this.contextMenu;
            this.utNavigator.Dock = System.Windows.Forms.DockStyle.Fill;
            this.utNavigator.Location = new System.Drawing.Point(0, 0);
            this.utNavigator.Name = "utNavigator";
            this.utNavigator.ScrollBounds = Infragistics.Win.UltraWinTree.ScrollBounds.ScrollToLastItem;
            this.utNavigator.Size = new System.Drawing.Size(338, 608);
            this.utNavigator.TabIndex = 0;
            this.utNavigator.MouseDown += new System.Windows.Forms.MouseEventHandler(this.utNavigator_MouseDown);
            this.utNavigator.KeyUp += new System.Windows.Forms.KeyEventHandler(this.utNavigator_KeyUp);
            this.utNavigator.DoubleClick += new System.EventHandler(this.UtNavigator_DoubleClick);
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tuningItem});
            this.contextMenu.Name = "contextMenuStrip";
            this.contextMenu.Size = new System.Drawing.Size(152, 26);
            this.contextMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenu_ItemClicked);
            this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_Opening);
            // 
            // tuningItem
            // 
            this.tuningItem.Name = "tuningItem";
            this.tuningItem.Size = new System.Drawing.Size(151, 22);
            this.tuningItem.Text = "&Настройка...";
            // 
            // Toolbars_Dock_Area_Left
            // 
            this.Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this.Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(229, 229, 215);
            this.Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this.Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 20);
            this.Toolbars_Dock_Area_Left.Name = "Toolbars_Dock_Area_Left";
            this.Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 608);
            this.Toolbars_Dock_Area_Left.ToolbarsManager = this.utm;
            // 
            // Toolbars_Dock_Area_Right
            // 
            this.Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this.Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(229, 229, 215);
            this.Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this.Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(338, 20);
            this.Toolbars_Dock_Area_Right.Name = "Toolbars_Dock_Area_Right";
            this.Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 608);
            this.Toolbars_Dock_Area_Right.ToolbarsManager = this.utm;
            // 
            // Toolbars_Dock_Area_Top
            // 
            this.Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this.Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(229, 229, 215);
            this.Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this.Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this.Toolbars_Dock_Area_Top.Name = "Toolbars_Dock_Area_Top";
            this.Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(338, 20);
            this.Toolbars_Dock_Area_Top.ToolbarsManager = this.utm;
            // 
            // Toolbars_Dock_Area_Bottom
            // 
            this.Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this.Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(229, 229, 215);
            this.Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this.Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 628);
            this.Toolbars_Dock_Area_Bottom.Name = "Toolbars_Dock_Area_Bottom";
            this.Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(338, 0);
            this.Toolbars_Dock_Area_Bottom.ToolbarsManager = this.utm;
            // 
            // pingTimer
            // 
            this.pingTimer.Interval = 45000;
            this.pingTimer.Tick += new System.EventHandler(this.pingTimer_Tick);
            // 
            // FormNavigator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(338, 651);
            this.Controls.Add(this.FormNavigator_Fill_Panel);
            this.Controls.Add(this.Toolbars_Dock_Area_Left);
            this.Controls.Add(this.Toolbars_Dock_Area_Right);
            this.Controls.Add(this.Toolbars_Dock_Area_Top);
            this.Controls.Add(this.Toolbars_Dock_Area_Bottom);
            this.Controls.Add(this.statusBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "FormNavigator";
            this.Text = "Навигатор";
            this.Load += new System.EventHandler(this.FormNavigator_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormNavigator_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.utm)).EndInit();
            this.FormNavigator_Fill_Panel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.utNavigator)).EndInit();
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
