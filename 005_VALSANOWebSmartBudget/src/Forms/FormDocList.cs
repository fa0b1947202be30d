/*
 * Shows either the documents of one type under a navigator node or the primary documents of given
 * documents, and hosts the commands that toolbar plugins call. Loading is a chain. The schema
 * loads in the background; schema_Loaded then creates the DocumentList or PrimaryDocumentList,
 * starts the toolbar load and a forced server download of the list; list_Loaded draws the grid and
 * applies saved settings. Long commands go through RunAsync, which shows progress, runs work on a
 * background worker and calls completion back on the form's thread. The progress flag doubles as a
 * busy marker: server reloads are refused while it is on, and counts update only while it is off.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Infragistics.Excel;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Service;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Список документов типа (узла навигатора) или первичных документов документов: грид списка
    /// (DocumentList), панель инструментов списка с сервера (ToolBarManager) и команды списка.
    /// Аргументы плагинов панели: ACTIVE_LINKS (отмеченные документы), ACTIVE_CODE, DOC_LIST,
    /// DOC_SCHEMA, GRID, LINK (текущий документ), CODE, TOOL_CODE, ARGS, FORM.
    /// </summary>
    public class FormDocList : BaseMDIChildForm
    {
        #region Поля

        /// <summary>
        /// Type code of the listed documents; it also keys the saved grid settings and the toolbar
        /// request.
        /// </summary>
        private readonly string m_objectCode;
        /// <summary>
        /// Navigator node key, or in primary mode the comma-joined document links shown in the
        /// caption.
        /// </summary>
        private readonly string m_navNodeKey;
        /// <summary>
        /// Non-null only when built by the primary-documents constructor; every later branch tests
        /// it to tell the two modes apart.
        /// </summary>
        private readonly string[] m_primaryLinks;
        private readonly DocumentSchema m_schema;
        /// <summary>
        /// Null until the schema has loaded; commands, argument helpers and tool clicks return
        /// early while it is null.
        /// </summary>
        private DocumentList m_docList;
        private readonly StatusBarManager m_statusmanager;
        /// <summary>
        /// Last background load started, first the schema and then the list; FormClosing cancels it
        /// if it is still busy.
        /// </summary>
        private BackgroundWorker m_worker;

        private IContainer components;
        private Infragistics.Win.UltraWinStatusBar.UltraStatusBar statusBar;
        private UltraToolbarsManager utm;
        private UltraToolbarsDockArea Toolbars_Dock_Area_Top;
        private UltraGrid ultraGrid;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Список документов типа objCode узла навигатора navNodeKey
        /// </summary>
        public FormDocList(string objCode, string navNodeKey)
        {
            m_objectCode = objCode;
            m_navNodeKey = navNodeKey;
            // Only the schema object is created here; its content is fetched in FormDocList_Load.
            m_schema = SchemaBuilder.CreateSchema(objCode);
            InitializeComponent();
            m_statusmanager = new StatusBarManager(statusBar);
            LoadBounds();
        }

        /// <summary>
        /// Список первичных документов документов links
        /// </summary>
        public FormDocList(PrimaryDocumentSchema schema, string[] links)
        {
            m_schema = schema;
            m_objectCode = schema.ObjectCode;
            m_primaryLinks = links;
            // For example, links {"12", "15"} give "12,15", which the caption shows after the
            // schema name.
            m_navNodeKey = string.Join(",", links);
            InitializeComponent();
            m_statusmanager = new StatusBarManager(statusBar);
            LoadBounds();
        }

        #endregion

        #region Загрузка

        private void FormDocList_Load(object sender, EventArgs e)
        {
            Text = m_objectCode;
            m_statusmanager.ShowProgress = true;
            m_statusmanager.StartProgress("Загрузка схемы документа", false);
            ObjectManager manager = ObjectManager.PrepareManager(m_schema);
            // Unlike other errors below, this one is not followed by a close; the form stays open
            // with an empty grid.
            if (manager == null)
            {
                m_statusmanager.ShowProgress = false;
                MessageBox.Show("Нет соединения с сервером, сохраненной копии схемы документа нет.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            manager.Loaded += schema_Loaded;
            m_worker = manager.LoadAsync();
        }

        private void schema_Loaded(ILoadResult obj, object sender)
        {
            // The schema load can finish after the form has closed.
            if (IsDisposed)
                return;
            m_statusmanager.ShowProgress = false;
            // Schema errors stop the chain, so no list, toolbar or commands become available.
            if (CommonUtils.ShowErrMsg(m_schema, "Ошибка загрузки схемы документа. "))
                return;
            if (!Misc.IsStringEmpty(m_schema.ObjectName))
                Text = m_primaryLinks == null ? m_schema.ObjectName : string.Format("{0} документов {1}", m_schema.ObjectName, m_navNodeKey);
            // Primary mode builds a PrimaryDocumentList over the given links; normal mode lists
            // the node's documents.
            m_docList = m_primaryLinks == null ? new DocumentList(m_schema, m_navNodeKey) : new PrimaryDocumentList(m_schema, m_primaryLinks);
            m_docList.BeforeRefresh += docList_BeforeRefresh;
            m_docList.AfterRefresh += docList_AfterRefresh;
            m_docList.AfterAddRow += docList_AfterAddRow;

            // A primary list asks for its toolbar without a node key.
            ToolBarManager toolManager = ToolBarManager.PrepareToolBarManager(m_objectCode, false, m_primaryLinks == null ? m_navNodeKey : null);
            ObjectManager toolbarLoader = ObjectManager.PrepareManager(toolManager);
            if (toolbarLoader != null)
            {
                toolbarLoader.Loaded += toolBar_Loaded;
                toolbarLoader.LoadAsync();
            }

            m_statusmanager.ShowProgress = true;
            m_statusmanager.StartProgress("Загрузка списка документов", false);
            ObjectManager listLoader = ObjectManager.PrepareManager(m_docList);
            // A null loader is reported as no server connection and no saved list copy; progress
            // is switched off first so commands are not blocked.
            if (listLoader == null)
            {
                m_statusmanager.ShowProgress = false;
                MessageBox.Show("Нет соединения с сервером, сохраненной копии списка документов нет.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Документы списка - с сервера, пока он доступен; сохраненная копия - для работы без связи
            listLoader.ForceDownload = true;
            listLoader.Loaded += list_Loaded;
            // m_worker now refers to the list load, replacing the finished schema load.
            m_worker = listLoader.LoadAsync();
        }

        private void toolBar_Loaded(ILoadResult obj, object sender)
        {
            ToolBarManager toolManager = obj as ToolBarManager;
            if (IsDisposed || toolManager == null || CommonUtils.ShowErrMsg(toolManager, "Ошибка загрузки панели инструментов. "))
                return;
            toolManager.BuildToolBar(utm, 0);
        }

        private void list_Loaded(ILoadResult obj, object sender)
        {
            if (IsDisposed)
                return;
            m_statusmanager.ShowProgress = false;
            if (CommonUtils.ShowErrMsg(m_docList, "Ошибка загрузки списка документов. "))
                return;
            // Saved grid settings are applied after Draw so they act on the drawn columns; the
            // count then replaces the progress text.
            m_docList.Draw(ultraGrid);
            GridSettings.LoadGridSettings(ultraGrid, m_objectCode);
            ShowCount();
        }

        private void docList_BeforeRefresh(object sender, EventArgs e)
        {
            m_statusmanager.ShowProgress = true;
            m_statusmanager.StartProgress("Обновление списка документов", false);
        }

        private void docList_AfterRefresh(object sender, EventArgs e)
        {
            if (IsDisposed)
                return;
            m_statusmanager.ShowProgress = false;
            // Unlike list_Loaded, a refresh error does not stop the method: settings and the count
            // are applied anyway.
            CommonUtils.ShowErrMsg(m_docList, "Ошибка загрузки списка документов. ");
            GridSettings.LoadGridSettings(ultraGrid, m_objectCode);
            ShowCount();
        }

        /// <summary>
        /// Документ, сохраненный локально, добавлен в список: число документов в строке состояния
        /// (при загрузке списка в фоне число покажет конец загрузки)
        /// </summary>
        private bool docList_AfterAddRow(IDataCoordinates coord, object value)
        {
            // The handler may run on a background thread during a load. The count is updated only
            // on the form's thread and only while no progress is shown, and list_Loaded or
            // docList_AfterRefresh shows the final count.
            if (!IsDisposed && !InvokeRequired && !m_statusmanager.ShowProgress)
                ShowCount();
            return true;
        }

        private void ShowCount()
        {
            // The count goes into the status text with the progress indicator not started.
            m_statusmanager.StartProgress(string.Format("Документов: {0}", m_docList.GetDocumentsCount()), false);
        }

        private void FormDocList_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_worker != null && m_worker.IsBusy)
                m_worker.CancelAsync();
            SaveBounds();
        }

        #endregion

        #region Аргументы плагинов

        /// <summary>
        /// Аргумент плагина по имени
        /// </summary>
        private object ArgumentResolver(string arg, string pressedToolKey, string[] args)
        {
            // Names are trimmed and upper-cased; ACTIVE_CODE and CODE both give the schema code.
            switch (arg.Trim().ToUpperInvariant())
            {
                case "ACTIVE_LINKS":
                    string[] links = GetCheckedLinks();
                    // No checked documents gives null rather than ""; otherwise the links are
                    // comma-joined, e.g. "12,15".
                    return links.Length == 0 ? null : string.Join(",", links);
                case "ACTIVE_CODE":
                case "CODE":
                    return m_schema.ObjectCode;
                case "DOC_LIST":
                    return m_docList;
                case "DOC_SCHEMA":
                    return m_schema;
                case "GRID":
                    return ultraGrid;
                case "LINK":
                    return GetActiveLink();
                case "TOOL_CODE":
                    return pressedToolKey;
                case "ARGS":
                    return args;
                case "FORM":
                    return this;
                case "":
                    // плагин без параметров (CallParameters(""))
                    return null;
            }
            // Unknown names are logged and resolve to null.
            ClientLogger.Error(string.Format("Неизвестный аргумент плагина списка документов [{0}]", arg));
            return null;
        }

        /// <summary>
        /// Линки отмеченных документов (в порядке строк грида)
        /// </summary>
        private string[] GetCheckedLinks()
        {
            List<string> result = new List<string>();
            if (m_docList == null)
                return result.ToArray();
            // Commits pending checkbox edits so rows just clicked are counted.
            ultraGrid.UpdateData();
            foreach (UltraGridRow row in ultraGrid.Rows)
            {
                // Rows are visited in the grid's current order, and rows whose link is empty are
                // skipped.
                if (!GridUtilities.IsChecked(row))
                    continue;
                // ListIndex maps the grid row back to the list's own row position.
                string link = m_docList.GetRowLink(row.ListIndex);
                if (!Misc.IsStringEmpty(link))
                    result.Add(link);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Линк текущего документа; null - нет текущей строки
        /// </summary>
        private string GetActiveLink()
        {
            if (m_docList == null || ultraGrid.ActiveRow == null)
                return null;
            string link = m_docList.GetRowLink(ultraGrid.ActiveRow.ListIndex);
            return Misc.IsStringEmpty(link) ? null : link;
        }

        private void utm_ToolClick(object sender, ToolClickEventArgs e)
        {
            if (m_docList == null)
                return;
            Utils.ExecutePlugin(utm, e.Tool.Key, ArgumentResolver);
        }

        private void ultraGrid_DoubleClickRow(object sender, DoubleClickRowEventArgs e)
        {
            // Nothing happens without an active row or when its link is empty.
            string link = GetActiveLink();
            // У справочника (схема без таблиц документа) карточки нет
            if (link == null || m_schema.DocumentValues == null)
                return;
            // Primary documents open their file rather than a document card.
            if (m_schema is PrimaryDocumentSchema)
            {
                ShowPrimaryDocument(link);
                return;
            }
            // The card receives the schema, the link and the current list.
            FormDocument form = new FormDocument(m_schema, link, m_docList);
            form.Show();
        }

        #endregion

        #region Команды списка

        /// <summary>
        /// Загружает список документов с сервера заново
        /// </summary>
        public void LoadDocumentListFromServer()
        {
            // Refused before the list exists or while any progress is showing, so a reload never
            // starts over another load or command.
            if (m_docList == null || m_statusmanager.ShowProgress)
                return;
            m_docList.RefreshAsync(true);
        }

        /// <summary>
        /// Сохраняет список (с изменениями) в кэше. false - не сохранен (список, который не
        /// хранится в кэше, например первичных документов, загружается с сервера заново).
        /// </summary>
        public bool SaveDocumentListToCache()
        {
            // Returns false without saving when there is no list or the list is not cacheable.
            return m_docList != null && m_docList.IsCacheable && m_docList.SaveDocumentListToCache();
        }

        /// <summary>
        /// Копирует документ link в новый локальный документ (linked - в связи с исходным)
        /// </summary>
        public void CopyDocumentAsync(string link, bool linked)
        {
            // CopyDocument runs on the worker; on the form's thread a null or non-Document result
            // is reported, otherwise the copy is added to the list and the count shown.
            RunAsync("Копирование документа", delegate { return m_docList.CopyDocument(link, linked); },
                     delegate(object result)
                         {
                             Document copy = result as Document;
                             if (copy == null)
                             {
                                 MessageBox.Show("Не удалось скопировать документ.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                 return;
                             }
                             copy.AddToList();
                             ShowCount();
                         });
        }

        /// <summary>
        /// Копирует документы links в проекты (черновики) документов того же вида: новые локальные
        /// документы типа DOCUMENTS_T...
        /// </summary>
        public void CopyToDraftAsync(string[] links, bool linked)
        {
            // The draft code is computed on the form's thread before the work starts.
            string draftCode = GetDraftCode(m_schema.ObjectCode);
            RunAsync("Копирование в проекты", delegate { return CopyToDraft(draftCode, links, linked); },
                     delegate(object result)
                         {
                             // Checks are cleared whether or not copying failed; a string result
                             // is an error text, and anything else is the number of copies.
                             ResetChecks(links);
                             string error = result as string;
                             if (error != null)
                             {
                                 MessageBox.Show(error, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                 return;
                             }
                             MessageBox.Show(string.Format("Скопировано в проекты документов: {0}.", result), "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Information);
                         });
        }

        /// <summary>
        /// Код схемы проектов документов вида code: DOCUMENTS_X... - DOCUMENTS_TX...
        /// </summary>
        private static string GetDraftCode(string code)
        {
            const string prefix = "DOCUMENTS_";
            // For example, "DOCUMENTS_PP" gives DRAFT_PREFIX + "PP" (prefix matched
            // case-insensitively), while a code without the prefix gets DRAFT_PREFIX prepended to
            // the whole code.
            return code.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase)
                       ? CommonUtils.DRAFT_PREFIX + code.Substring(prefix.Length)
                       : CommonUtils.DRAFT_PREFIX + code;
        }

        /// <summary>
        /// Копирование в проекты: число скопированных документов или текст ошибки
        /// </summary>
        private object CopyToDraft(string draftCode, string[] links, bool linked)
        {
            DocumentSchema draftSchema = new DocumentSchema(draftCode);
            ObjectManager manager = ObjectManager.PrepareManager(draftSchema);
            // The schema loads synchronously because CopyToDraft already runs on a worker. A
            // failed load returns an error string that includes LoadResult.U when a result exists.
            if (manager == null || manager.Load() == null)
                return string.Format("Не удалось загрузить схему проектов документов {0}. {1}", draftCode,
                                     draftSchema.LoadResult == null ? "" : draftSchema.LoadResult.U);
            int count = 0;
            foreach (string link in links)
            {
                // Each source loads on its own; a source that fails to load is logged and skipped,
                // so the count can be less than the number of links.
                Document source = new Document(m_schema, link, m_docList);
                ObjectManager sourceLoader = ObjectManager.PrepareManager(source);
                if (sourceLoader == null || sourceLoader.Load() == null)
                {
                    ClientLogger.Error(string.Format("Не удалось загрузить документ [{0}, {1}] для копирования в проекты", m_schema.ObjectCode, link));
                    continue;
                }
                source.FillDocument();
                // Each draft is a new document with no list attached; it is initialized and then
                // filled with values from the filled source.
                Document draft = new Document(draftSchema, Document.NEW_LINK, (IDocumentList)null);
                draft.Init();
                draft.CopyValuesFrom(source);
                // link_class on the table with alias "1" receives the source link only when linked
                // is requested and the source is a server document; otherwise it is set to null.
                // Drafts without that column skip this.
                DataCoordinates linkClass = new DataCoordinates(draftSchema.ResolveAlias("1"), "link_class");
                if (draft.HasColumn(linkClass))
                    draft.SetValue(linkClass, linked && source.IsServerDocument ? link : null);
                // Required-field checks are off so incomplete drafts still save; only successful
                // local saves are counted.
                draft.CheckRequiredFields = false;
                if (draft.SaveToLocal())
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Копирует бюджетные обязательства links в платежные поручения (локальные проекты)
        /// </summary>
        public void CopyBoToPpAsync(string[] links)
        {
            // The work returns null. An exception reaches RunAsync's error message; otherwise
            // checks are cleared and a completion message is shown.
            RunAsync("Копирование БО в ПП", delegate
                                                {
                                                    m_docList.CopyBoToPp(links);
                                                    return null;
                                                },
                     delegate
                         {
                             ResetChecks(links);
                             MessageBox.Show("Копирование бюджетных обязательств в платежные поручения выполнено.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Information);
                         });
        }

        /// <summary>
        /// Удаляет документы links: локальные - с этого компьютера, серверные - с сервера (по
        /// выбору пользователя), с протоколом удаления
        /// </summary>
        public void DeleteDocuments(string[] links)
        {
            List<string> localLinks = new List<string>();
            List<string> serverLinks = new List<string>();
            foreach (string link in links)
            {
                // Cached documents count as local. Non-cached links starting with "-" go into
                // neither list, and all others count as server documents.
                if (new Document(m_schema, link, (IDocumentList)null).IsCached)
                    localLinks.Add(link);
                else if (!link.StartsWith("-"))
                    serverLinks.Add(link);
            }
            DeleteDocumentsAction action;
            // A mixed selection asks through the dialog what to delete; a purely local or purely
            // server selection gets a yes/no question that includes the count.
            if (localLinks.Count > 0 && serverLinks.Count > 0)
            {
                using (FormDeleteDocumentsDialog dialog = new FormDeleteDocumentsDialog())
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return;
                    action = dialog.DeleteAction;
                }
            }
            else if (localLinks.Count > 0)
            {
                if (MessageBox.Show(string.Format("Удалить локальные документы ({0})?", localLinks.Count), "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;
                action = DeleteDocumentsAction.LocalOnly;
            }
            else if (serverLinks.Count > 0)
            {
                if (MessageBox.Show(string.Format("Удалить документы ({0}) с сервера?", serverLinks.Count), "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;
                // The server-only confirmation maps to All; there are no local links in this
                // branch.
                action = DeleteDocumentsAction.All;
            }
            else
            {
                MessageBox.Show("Нет документов для удаления.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // A dialog answer of None deletes nothing.
            if (action == DeleteDocumentsAction.None)
                return;

            string[] fromServer;
            bool hasDeleted = false;
            // Local deletion runs first for any selection that has local links; hasDeleted records
            // whether a refresh is needed.
            if (localLinks.Count > 0)
                m_docList.DeleteLocalDocuments(localLinks.ToArray(), out fromServer, out hasDeleted);
            // Server deletion runs only for All. On success a non-empty protocol from D is shown;
            // after either outcome the list is reloaded from the server, which also reflects the
            // local deletions.
            if (action == DeleteDocumentsAction.All && serverLinks.Count > 0)
            {
                ServerResult result = m_docList.DeleteDocumentsFromServer(serverLinks.ToArray());
                if (!CommonUtils.ShowErrMsg(result, "Ошибка удаления документов. "))
                {
                    string protocol = ((ServerQueryResult)result).D as string;
                    if (!Misc.IsStringEmpty(protocol))
                    {
                        using (FormPrint form = new FormPrint(protocol))
                        {
                            form.Text = "Протокол удаления документов";
                            form.ShowDialog();
                        }
                    }
                }
                LoadDocumentListFromServer();
                return;
            }
            // With local deletion only, the list is refreshed without a server download, and only
            // if something was removed.
            if (hasDeleted)
                m_docList.RefreshAsync(false);
        }

        /// <summary>
        /// Файлы первичных документов документа link (SET_GET_PRIMARY_IMAGE в режиме argument):
        /// протокол
        /// </summary>
        public void MoveDS(string argument, string link)
        {
            // Synchronous server call; an error result is reported and nothing is shown.
            ServerResult result = m_docList.MoveDS(argument, link);
            if (CommonUtils.ShowErrMsg(result, "Ошибка обработки первичных документов. "))
                return;
            DataSet ds = ((ServerQueryResult)result).D as DataSet;
            // The first table of the returned DataSet, or an empty table, is rendered as HTML in
            // the print form.
            DataTable table = ds != null && ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
            using (FormPrint form = new FormPrint(FormPrint.TableToHtml(string.Format("Первичные документы документа {0}", link), table)))
            {
                form.Text = "Первичные документы";
                form.ShowDialog();
            }
        }

        /// <summary>
        /// Выводит строки документов links (видимые колонки) в Excel. false - ошибка.
        /// </summary>
        public bool PrintLinesToExcel(string[] links)
        {
            try
            {
                // The file goes into the protocols folder, created if missing, with a name made by
                // GetUtcAppendedFileName from "<code>.xls".
                Directory.CreateDirectory(Mapper.ProtocolsPath);
                string fileName = Utils.GetUtcAppendedFileName(Path.Combine(Mapper.ProtocolsPath, m_schema.ObjectCode + ".xls"));
                Workbook workbook = new Workbook();
                Worksheet worksheet = workbook.Worksheets.Add("Лист");
                // Sheet layout: row 0 holds the form caption, row 2 the headers, and data starts
                // at row 3.
                worksheet.Rows[0].Cells[0].Value = Text;
                List<UltraGridColumn> columns = new List<UltraGridColumn>();
                foreach (UltraGridColumn column in ultraGrid.DisplayLayout.Bands[0].Columns)
                {
                    // Hidden columns and the checkbox column are left out, and the rest are sorted
                    // by visible position so the sheet matches the grid.
                    if (!column.Hidden && !column.Key.Equals(GridUtilities.CHECKED_COLUMN, StringComparison.InvariantCultureIgnoreCase))
                        columns.Add(column);
                }
                columns.Sort(delegate(UltraGridColumn a, UltraGridColumn b) { return a.Header.VisiblePosition.CompareTo(b.Header.VisiblePosition); });
                for (int i = 0; i < columns.Count; i++)
                    worksheet.Rows[2].Cells[i].Value = columns[i].Header.Caption;
                List<string> printed = new List<string>(links);
                int rowIndex = 3;
                foreach (UltraGridRow row in ultraGrid.Rows)
                {
                    // Only rows whose link is in links are written, in grid order, using each
                    // cell's displayed text; a link listed twice still writes its row once.
                    if (!printed.Contains(m_docList.GetRowLink(row.ListIndex)))
                        continue;
                    for (int i = 0; i < columns.Count; i++)
                        worksheet.Rows[rowIndex].Cells[i].Value = row.Cells[columns[i].Key].Text;
                    rowIndex++;
                }
                BIFF8Writer.WriteWorkbookToFile(workbook, fileName);
                ClientLogger.Debug(string.Format("Строки списка [{0}] выведены в файл {1}", m_schema.ObjectCode, fileName));
                // Any exception, from creating the folder to opening the file, is logged and
                // reported as false.
                ExcelWrapper.OpenFile(fileName);
                return true;
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка вывода строк списка [{0}] в Excel", m_schema.ObjectCode), ex);
                return false;
            }
        }

        /// <summary>
        /// Открывает файл первичного документа link (загружается с сервера)
        /// </summary>
        public void ShowPrimaryDocument(string link)
        {
            // Only the first row with this link is used, with path at [0][0] and filename at
            // [0][1]; an empty path counts as not found.
            string[][] files = GetRowValues(link, new[] { "path", "filename" });
            if (files.Length == 0 || Misc.IsStringEmpty(files[0][0]))
            {
                MessageBox.Show("Файл первичного документа не найден.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            ServerResult result = DocumentList.LoadPrimaryDocument(new[] { files[0][0], files[0][1] });
            if (CommonUtils.ShowErrMsg(result, "Ошибка получения первичного документа. "))
                return;
            // The result's D is passed to OpenFile as a string.
            Utils.OpenFile("Ошибка просмотра первичного документа.", ((ServerQueryResult)result).D as string);
        }

        /// <summary>
        /// Значения колонок fields строки документа link
        /// </summary>
        private string[][] GetRowValues(string link, string[] fields)
        {
            List<string[]> result = new List<string[]>();
            int count = m_docList.GetDocumentsCount();
            // Links match case-insensitively here, and every matching row adds one entry.
            for (int i = 0; i < count; i++)
            {
                if (!link.Equals(m_docList.GetRowLink(i), StringComparison.InvariantCultureIgnoreCase))
                    continue;
                string[] values = new string[fields.Length];
                for (int j = 0; j < fields.Length; j++)
                    values[j] = m_docList.GetText(fields[j], i);
                result.Add(values);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Снимает отметку документов links
        /// </summary>
        private void ResetChecks(string[] links)
        {
            // Matching here uses exact List.Contains on the row link.
            List<string> reset = new List<string>(links);
            int count = m_docList.GetDocumentsCount();
            for (int i = 0; i < count; i++)
            {
                if (reset.Contains(m_docList.GetRowLink(i)))
                    m_docList.SetCheck(i, false);
            }
        }

        /// <summary>
        /// Выполняет работу в фоне с сообщением в строке состояния; done - в потоке формы
        /// </summary>
        private void RunAsync(string message, Func<object> work, Action<object> done)
        {
            // Without a list nothing runs and done is never called.
            if (m_docList == null)
                return;
            m_statusmanager.ShowProgress = true;
            m_statusmanager.StartProgress(message, false);
            // work runs on the worker and its return value becomes e.Result; the completion
            // handler then checks for disposal and errors before passing the result to done.
            Utils.StartToWork(delegate(object sender, DoWorkEventArgs e) { e.Result = work(); },
                              delegate(object sender, RunWorkerCompletedEventArgs e)
                                  {
                                      if (IsDisposed)
                                          return;
                                      m_statusmanager.ShowProgress = false;
                                      // An exception thrown by work is logged and shown with the
                                      // message in lower case, and done is skipped.
                                      if (e.Error != null)
                                      {
                                          ClientLogger.Error(string.Format("Ошибка: {0}", message), e.Error);
                                          MessageBox.Show(string.Format("Ошибка: {0}.", message.ToLower()), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                          return;
                                      }
                                      done(e.Result);
                                  }, null);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel statusPanel = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel progressPanel = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel periodPanel = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            statusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            utm = new UltraToolbarsManager(components);
            Toolbars_Dock_Area_Top = new UltraToolbarsDockArea();
            ultraGrid = new UltraGrid();
            ((ISupportInitialize)utm).BeginInit();
            ((ISupportInitialize)ultraGrid).BeginInit();
            SuspendLayout();
            // 
            // statusBar
            // 
            statusBar.Name = "statusBar";
            statusPanel.Key = "status";
            statusPanel.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Automatic;
            statusPanel.Width = 200;
            progressPanel.Key = "progress";
            progressPanel.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.Progress;
            progressPanel.Width = 200;
            periodPanel.Key = "period";
            periodPanel.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Automatic;
            periodPanel.ToolTipText = "Расчетный период";
            statusBar.Panels.AddRange(new[] { statusPanel, progressPanel, periodPanel });
            statusBar.Size = new System.Drawing.Size(760, 23);
            statusBar.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.Office2007;
            // 
            // utm
            // 
            utm.DockWithinContainer = this;
            utm.LockToolbars = true;
            utm.ShowQuickCustomizeButton = false;
            utm.Style = ToolbarStyle.Office2003;
            utm.ToolClick += utm_ToolClick;
            // 
            // Toolbars_Dock_Area_Top
            // 
            Toolbars_Dock_Area_Top.DockedPosition = DockedPosition.Top;
            Toolbars_Dock_Area_Top.Name = "Toolbars_Dock_Area_Top";
            Toolbars_Dock_Area_Top.ToolbarsManager = utm;
            // 
            // ultraGrid
            // 
            ultraGrid.Dock = DockStyle.Fill;
            ultraGrid.Name = "ultraGrid";
            ultraGrid.DoubleClickRow += ultraGrid_DoubleClickRow;
            // 
            // FormDocList
            // 
            ClientSize = new System.Drawing.Size(760, 480);
            Controls.Add(ultraGrid);
            Controls.Add(Toolbars_Dock_Area_Top);
            Controls.Add(statusBar);
            Name = "FormDocList";
            Load += FormDocList_Load;
            FormClosing += FormDocList_FormClosing;
            ((ISupportInitialize)utm).EndInit();
            ((ISupportInitialize)ultraGrid).EndInit();
            ResumeLayout(false);
        }
    }
}
