/*
 * Shows the operation tree for one operation number in a window that has a toolbar, a tree and a
 * status bar. Load starts a background worker that calls GetRelation on the OperationTree. When it
 * completes, the server result is checked and ShowOperTree builds the nodes level by level from
 * the first returned table. Each node's Tag holds "link@code", which the journal button splits to
 * open FormOperationJournal. Refresh clears the tree and repeats Load, but only when the worker is
 * idle; LoadBounds runs in the constructor and SaveBounds on closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinToolbars;

using KSCommon.Services;
using VALSANO.Web.SmartBudget.Forms.Properties;
using Resources = VALSANO.Web.SmartBudget.Forms.Properties.Resources;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.Settings;

namespace VALSANO.Web.SmartBudget.Forms
{
    public class FormOperationTree : VALSANO.Web.SmartBudget.Classes.BoundsStorableForm
    {
        private readonly string m_operationNum;
        /// <summary>
        /// Created on the first search and kept, so the dialog reopens with the previous criteria;
        /// index 0 is the settings array and index 1 is the search data array.
        /// </summary>
        private List<string[]> m_searchParams;
        private readonly OperationTree m_opTree;
        private readonly StatusBarManager m_statusmanager;

        private System.ComponentModel.IContainer components;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager utm;
        private Infragistics.Win.UltraWinTree.UltraTree operTree;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormOperationTree_Toolbars_Dock_Area_Left;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormOperationTree_Toolbars_Dock_Area_Right;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormOperationTree_Toolbars_Dock_Area_Top;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormOperationTree_Toolbars_Dock_Area_Bottom;
        private System.Windows.Forms.ImageList buttonList;
        private Infragistics.Win.UltraWinStatusBar.UltraStatusBar statusBar;
        private System.ComponentModel.BackgroundWorker bwGetTree;

        public FormOperationTree(string operNum)
        {
            ClientLogger.Debug("Создание экземпляра формы дерева операций");
            InitializeComponent();
            LoadBounds();
            m_operationNum = operNum;
            m_opTree = new OperationTree(m_operationNum);
            // IsBusy is passed as a callback, so the manager can ask whether loading is still
            // running.
            m_statusmanager = new StatusBarManager(statusBar, IsBusy);
        }

        #region Главная загрузка формы

        private void FormOperationTree_Load(object sender, EventArgs e)
        {
            ClientLogger.Debug("Открытие(обновление) формы дерева операций");
            InitToolbar();
            // The tree is filled only in the RunWorkerCompleted handler; here the worker is
            // started and progress is shown.
            bwGetTree.RunWorkerAsync();
            m_statusmanager.StartProgress(Resources.ProgressOperationTree, false);
        }

        /// <summary>
        /// Рекурсивно построить поддерево
        /// </summary>
        /// <param name="operTable">таблица с данными дерева</param>
        /// <param name="treeNodes">визуальное дерево для добавления узлов</param>
        /// <param name="level">текущий уровень для просмотра</param>
        private int BuildSubTree(DataTable operTable, IList<UltraTreeNode> treeNodes, int level)
        {
            // Only rows of the current depth are taken; because of this, every parent must be
            // created at a lower level before its children.
            var rows = operTable.Select(String.Format("LEVELS = {0}", level));
            //картинка связки
            var imgDocChild = AssemblyHandler.GetImage("doc_child");
            //картинка документа
            var imgDoc = AssemblyHandler.GetImage("document");

            foreach (DataRow dataRow in rows)
            {
                // link_self is a 1-based position in treeNodes, the flat list of every node
                // created so far in creation order; for example, link_self 3 attaches the row
                // under treeNodes[2], and 0 makes it a root. A non-numeric or empty value makes
                // int.Parse throw, and ShowOperTree catches that.
                int parentIndex = int.Parse(dataRow["link_self"].ToString()) - 1;
                UltraTreeNode node;
                if (parentIndex >= 0)
                {
                    node = treeNodes[parentIndex].Nodes.Add();
                    treeNodes[parentIndex].Expanded = true;
                }
                else
                    node = operTree.Nodes.Add();

                node.Tag = String.Format("{0}@{1}", dataRow["link"], dataRow["code"]);
                // Image ids 4 to 7 get the doc_child picture; any other id, including an empty
                // one, gets the document picture.
                switch (dataRow["image_id"].ToString())
                {
                    case "4":
                    case "5":
                    case "6":
                    case "7":
                        node.Override.NodeAppearance.Image = imgDocChild;
                        break;
                    default:
                        node.Override.NodeAppearance.Image = imgDoc;
                        break;
                }
                node.Text = dataRow["name"].ToString();
                // Appending after every row keeps list positions aligned with the link_self
                // numbering used by later levels.
                treeNodes.Add(node);
            }
            // The caller adds this count to its running total to know when every row has been
            // placed.
            return rows.Length;
        }


        /// <summary>
        /// Отобразить дерево операций
        /// </summary>
        /// <param name="operTable">данные для деревы</param>
        private void ShowOperTree(DataTable operTable)
        {
            try
            {
                var treeNodes = new List<UltraTreeNode>();
                int level = 0;
                int curRow = 0;
                // Levels are processed from 0 upward until the placed-row total reaches the table
                // size; for example, 5 rows split 1/3/1 across levels 0, 1 and 2 give totals 1, 4
                // and 5, so the loop stops after level 2. A level with no rows adds nothing, and
                // the loop moves on to the next level.
                while (curRow < operTable.Rows.Count)
                {
                    curRow += BuildSubTree(operTable, treeNodes, level);
                    level++;
                }
            }
            catch (Exception ex)
            {
                // Any failure while building the tree is logged and shown, and then the form
                // closes.
                ClientLogger.Error("Ошибка построения дерева операций", ex);
                MessageBox.Show("Ошибка построения дерева операций", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                Close();
            }
        }

        #endregion

        #region Фоновый процесс

        private bool IsBusy()
        {
            // Reports false once the status bar is missing or disposed, so callbacks that arrive
            // after closing do not count as busy.
            return (!(statusBar == null || statusBar.IsDisposed) && bwGetTree.IsBusy);
        }

        #endregion

        #region BackGroundWorker

        private void bwGetTree_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs off the UI thread; the server result goes to the completion handler through
            // e.Result.
            e.Result = m_opTree.GetRelation();
        }

        private void bwGetTree_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var result = e.Result as ServerResult;
            // When ShowErrMsg reports an error for the result, the form closes without building
            // the tree.
            if (CommonUtils.ShowErrMsg(result, "Ошибка получения дерева операций. "))
            {
                Close();
                return;
            }

            // Assumes a successful result is a ServerQueryResult whose D is a DataSet; only its
            // first table is used.
            ShowOperTree(((DataSet)((ServerQueryResult)result).D).Tables[0]);
        }
        #endregion

        #region инициалиция панелей инструментов

        private void InitToolbar()
        {
            // utm_ToolClick handles only search, journal and refresh; these other tools are
            // disabled again on every load, including refresh.
            utm.Tools["newlistButton"].SharedProps.Enabled = false;
            utm.Tools["editButton"].SharedProps.Enabled = false;
            utm.Tools["deleteButton"].SharedProps.Enabled = false;
            utm.Tools["linkButton"].SharedProps.Enabled = false;
            utm.Tools["unlinkButton"].SharedProps.Enabled = false;
            utm.Tools["printButton"].SharedProps.Enabled = false;
            utm.Tools["unloadButton"].SharedProps.Enabled = false;
        }

        #endregion

        #region Выход из формы

        private void FormOperationTree_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveBounds();
            ClientLogger.Debug("Закрытие формы причин браковок");
        }
        #endregion

        #region Поиск в дереве

        /// <summary>
        /// Произвести поиск в дереве
        /// </summary>
        /// <param name="settings">1-кнопка 2-регистр 3-все элементы 4-(не используется)</param>
        /// <param name="searchData">1-стобец 2-текст где 3-тчо искать</param>
        public bool Search(string[] settings, string[] searchData)
        {
            UltraTreeNode node = null;
            // Settings index 2 turns on the start-from-active-node mode, and index 1 counts only
            // in that mode; index 3 sets case sensitivity. A "=" in searchData[2] asks for an
            // exact match, and searchData[3] is the text to find.
            bool all = "1".Equals(settings[2]);
            bool siblings = all && "1".Equals(settings[1]);
            bool isEqual = "=".Equals(searchData[2]);
            bool caseSensitive = "1".Equals(settings[3]);
            if (all && operTree.ActiveNode != null)
                node = operTree.ActiveNode;
            UltraTreeNode foundedNode = DocumentSettingsCommon.SearchInTree(operTree, node, searchData[3],
                                                                            siblings, isEqual, caseSensitive);
            if (foundedNode == null)
                return false;
            // Focus, activation, selection and scrolling make the found node visible to the user.
            operTree.Focus();
            operTree.ActiveNode = foundedNode;
            foundedNode.Selected = true;
            foundedNode.BringIntoView(true);
            return true;
        }

        /// <summary>
        /// Ввод параметров поиска и поиск
        /// </summary>
        private void SearchValue()
        {
            if (m_searchParams == null)
            {
                // Defaults on first use: empty settings, and a search on the NAME column captioned
                // "Название".
                m_searchParams = new List<string[]>
                                     {
                                         new[] {"", "", "", "", "0"},
                                         new[] {"Название", "NAME", "", ""}
                                     };
            }

            FormDocumentSettingsReferUtils form =
                new FormDocumentSettingsReferUtils(ReferFormMode.Search, m_searchParams, null);
            form.ShowDialog();
            // The search runs only if the settings array's first entry equals "searchButton" after
            // the dialog closes (case ignored); any other value stops here silently.
            if (!"searchButton".Equals(m_searchParams[0][0], StringComparison.InvariantCultureIgnoreCase))
                return;
            if (!Search(m_searchParams[0], m_searchParams[1]))
                MessageBox.Show("Данные не найдены", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }



        #endregion

        #region Операции с элементом дерева

        /// <summary>
        /// Обработать кнопку
        /// </summary>
        private void utm_ToolClick(object sender, ToolClickEventArgs e)
        {
            switch (e.Tool.Key)
            {
                case "searchButton":
                    {
                        SearchValue();
                    }
                    break;
                case "journalButton":
                    {
                        if (operTree.ActiveNode == null)
                        {
                            MessageBox.Show("Выберите элемент дерева операций", "Внимание", MessageBoxButtons.OK,
                                            MessageBoxIcon.Information);
                            break;
                        }

                        string dataViewJournal = operTree.ActiveNode.Tag as string;
                        if (dataViewJournal == null)
                        {
                            MessageBox.Show("Отсутствуют даные журнала", "Информация", MessageBoxButtons.OK,
                                            MessageBoxIcon.Information);
                            break;
                        }
                        // The Tag was built as "link@code" in BuildSubTree; for example, "12@A7"
                        // gives link "12" and code "A7".
                        string[] dataForJournal = dataViewJournal.Split('@');
                        string link = dataForJournal[0].Trim();
                        // An empty link or the literal text "null" stops here silently, and no
                        // journal opens.
                        if (string.IsNullOrEmpty(link) || link.Equals("null", StringComparison.InvariantCultureIgnoreCase))
                            break;
                        FormOperationJournal surveyOpJournal = new FormOperationJournal(dataForJournal[0],
                                                                                        dataForJournal[1]);
                        surveyOpJournal.ShowDialog();
                    }
                    break;
                case "refreshButton":
                    {
                        // A click during loading is ignored; otherwise the old nodes are cleared
                        // first, because BuildSubTree only appends. The Load handler then restarts
                        // the worker and the progress display.
                        if (bwGetTree.IsBusy)
                            break;
                        operTree.Nodes.Clear();
                        FormOperationTree_Load(null, null);
                    }
                    break;
            }

        }

        #endregion

        #region Код конструктора формы

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // The container owns utm and buttonList, which were created with it in
                // InitializeComponent.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the key names in the image list match the Appearance.Image names of the
        /// tools, and the toolbar, worker, Load and FormClosing handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinToolbars.UltraToolbar mainToolbar = new Infragistics.Win.UltraWinToolbars.UltraToolbar("mainToolbar");
            Infragistics.Win.UltraWinToolbars.ButtonTool toolbarNewListButton = new Infragistics.Win.UltraWinToolbars.ButtonTool("newListButton");
            Infragistics.Win.UltraWinToolbars.ButtonTool toolbarEditButton = new Infragistics.Win.UltraWinToolbars.ButtonTool("editButton");
            Infragistics.Win.UltraWinToolbars.ButtonTool toolbarDeleteButton = new Infragistics.Win.UltraWinToolbars.ButtonTool("deleteButton");
            Infragistics.Win.UltraWinToolbars.ButtonTool toolbarLinkButton = new Infragistics.Win.UltraWinToolbars.ButtonTool("linkButton");
            Infragistics.Win.UltraWinToolbars.ButtonTool toolbarUnlinkButton = new Infragistics.Win.UltraWinToolbars.ButtonTool("unlinkButton");
            Infragistics.Win.UltraWinToolbars.ButtonTool toolbarSearchButton = new Infragistics.Win.UltraWinToolbars.ButtonTool("searchButton");
            Infragistics.Win.UltraWinToolbars.ButtonTool toolbarJournalButton = new Infragistics.Win.UltraWinToolbars.ButtonTool("journalButton");
            Infragistics.Win.UltraWinToolbars.ButtonTool toolbarPrintButton = new Infragistics.Win.UltraWinToolbars.ButtonTool("printButton");
            Infragistics.Win.UltraWinToolbars.ButtonTool toolbarUnloadButton = new Infragistics.Win.UltraWinToolbars.ButtonTool("unloadButton");
            Infragistics.Win.UltraWinToolbars.ButtonTool toolbarRefreshButton = new Infragistics.Win.UltraWinToolbars.ButtonTool("refreshButton");
            Infragistics.Win.UltraWinToolbars.ButtonTool newListButton = new Infragistics.Win.UltraWinToolbars.ButtonTool("newListButton");
            Infragistics.Win.Appearance newListAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool editButton = new Infragistics.Win.UltraWinToolbars.ButtonTool("editButton");
            Infragistics.Win.Appearance editAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool deleteButton = new Infragistics.Win.UltraWinToolbars.ButtonTool("deleteButton");
            Infragistics.Win.Appearance deleteAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool linkButton = new Infragistics.Win.UltraWinToolbars.ButtonTool("linkButton");
            Infragistics.Win.Appearance linkAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool unlinkButton = new Infragistics.Win.UltraWinToolbars.ButtonTool("unlinkButton");
            Infragistics.Win.Appearance unlinkAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool searchButton = new Infragistics.Win.UltraWinToolbars.ButtonTool("searchButton");
            Infragistics.Win.Appearance searchAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool journalButton = new Infragistics.Win.UltraWinToolbars.ButtonTool("journalButton");
            Infragistics.Win.Appearance journalAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool printButton = new Infragistics.Win.UltraWinToolbars.ButtonTool("printButton");
            Infragistics.Win.Appearance printAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool unloadButton = new Infragistics.Win.UltraWinToolbars.ButtonTool("unloadButton");
            Infragistics.Win.Appearance unloadAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool refreshButton = new Infragistics.Win.UltraWinToolbars.ButtonTool("refreshButton");
            Infragistics.Win.Appearance refreshAppearance = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel statusPanel = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel progressPanel = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel periodPanel = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormOperationTree));
            this.utm = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this.buttonList = new System.Windows.Forms.ImageList(this.components);
            this._FormOperationTree_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormOperationTree_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormOperationTree_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormOperationTree_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.operTree = new Infragistics.Win.UltraWinTree.UltraTree();
            this.statusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            this.bwGetTree = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.utm)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.operTree)).BeginInit();
            this.SuspendLayout();
            // 
            // utm
            // 
            this.utm.DesignerFlags = 1;
            this.utm.DockWithinContainer = this;
            this.utm.DockWithinContainerBaseType = typeof(VALSANO.Web.SmartBudget.Classes.BoundsStorableForm);
            this.utm.ImageListSmall = this.buttonList;
            this.utm.LockToolbars = true;
            this.utm.RuntimeCustomizationOptions = Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions.None;
            this.utm.ShowFullMenusDelay = 500;
            this.utm.ShowQuickCustomizeButton = false;
            this.utm.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.Office2003;
            mainToolbar.DockedColumn = 0;
            mainToolbar.DockedRow = 0;
            toolbarEditButton.InstanceProps.IsFirstInGroup = true;
            toolbarLinkButton.InstanceProps.IsFirstInGroup = true;
            toolbarSearchButton.InstanceProps.IsFirstInGroup = true;
            toolbarRefreshButton.InstanceProps.IsFirstInGroup = true;
            mainToolbar.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
                toolbarNewListButton,
                toolbarEditButton,
                toolbarDeleteButton,
                toolbarLinkButton,
                toolbarUnlinkButton,
                toolbarSearchButton,
                toolbarJournalButton,
                toolbarPrintButton,
                toolbarUnloadButton,
                toolbarRefreshButton});
            mainToolbar.Text = "mainToolbar";
            this.utm.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
                mainToolbar});
            this.utm.ToolbarSettings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
            this.utm.ToolbarSettings.AllowDockBottom = Infragistics.Win.DefaultableBoolean.False;
            this.utm.ToolbarSettings.AllowDockLeft = Infragistics.Win.DefaultableBoolean.False;
            this.utm.ToolbarSettings.AllowDockRight = Infragistics.Win.DefaultableBoolean.False;
            this.utm.ToolbarSettings.AllowDockTop = Infragistics.Win.DefaultableBoolean.False;
            this.utm.ToolbarSettings.AllowFloating = Infragistics.Win.DefaultableBoolean.False;
            this.utm.ToolbarSettings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
            newListAppearance.Image = "Window_New.gif";
            newListButton.SharedProps.AppearancesSmall.Appearance = newListAppearance;
            newListButton.SharedProps.Caption = "Новый список";
            editAppearance.Image = "edit.gif";
            editButton.SharedProps.AppearancesSmall.Appearance = editAppearance;
            editButton.SharedProps.Caption = "Изменить";
            deleteAppearance.Image = "delete.gif";
            deleteButton.SharedProps.AppearancesSmall.Appearance = deleteAppearance;
            deleteButton.SharedProps.Caption = "Удалить";
            linkAppearance.Image = "rel_add.gif";
            linkButton.SharedProps.AppearancesSmall.Appearance = linkAppearance;
            linkButton.SharedProps.Caption = "Привязать документ";
            unlinkAppearance.Image = "rel_del.gif";
            unlinkButton.SharedProps.AppearancesSmall.Appearance = unlinkAppearance;
            unlinkButton.SharedProps.Caption = "Отвязать документ";
            searchAppearance.Image = "search.gif";
            searchButton.SharedProps.AppearancesSmall.Appearance = searchAppearance;
            searchButton.SharedProps.Caption = "Поиск...";
            journalAppearance.Image = "Journal.gif";
            journalButton.SharedProps.AppearancesSmall.Appearance = journalAppearance;
            journalButton.SharedProps.Caption = "Системный журнал";
            printAppearance.Image = "print.gif";
            printButton.SharedProps.AppearancesSmall.Appearance = printAppearance;
            printButton.SharedProps.Caption = "Печать документа";
            unloadAppearance.Image = "Structure.gif";
            unloadButton.SharedProps.AppearancesSmall.Appearance = unloadAppearance;
            unloadButton.SharedProps.Caption = "Выгрузка структуры документа";
            refreshAppearance.Image = "refresh.gif";
            refreshButton.SharedProps.AppearancesSmall.Appearance = refreshAppearance;
            refreshButton.SharedProps.Caption = "Обновить";
            this.utm.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
                newListButton,
                editButton,
                deleteButton,
                linkButton,
                unlinkButton,
                searchButton,
                journalButton,
                printButton,
                unloadButton,
                refreshButton});
            this.utm.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.utm_ToolClick);
            // 
            // buttonList
            // 
            this.buttonList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("buttonList.ImageStream")));
            this.buttonList.TransparentColor = System.Drawing.Color.Transparent;
            this.buttonList.Images.SetKeyName(0, "Window_New.gif");
            this.buttonList.Images.SetKeyName(1, "edit.gif");
            this.buttonList.Images.SetKeyName(2, "delete.gif");
            this.buttonList.Images.SetKeyName(3, "rel_add.gif");
            this.buttonList.Images.SetKeyName(4, "rel_del.gif");
            this.buttonList.Images.SetKeyName(5, "search.gif");
            this.buttonList.Images.SetKeyName(6, "Journal.gif");
            this.buttonList.Images.SetKeyName(7, "print.gif");
            this.buttonList.Images.SetKeyName(8, "Structure.gif");
            this.buttonList.Images.SetKeyName(9, "refresh.gif");
            // 
            // _FormOperationTree_Toolbars_Dock_Area_Left
            // 
            this._FormOperationTree_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormOperationTree_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormOperationTree_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._FormOperationTree_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormOperationTree_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 28);
            this._FormOperationTree_Toolbars_Dock_Area_Left.Name = "_FormOperationTree_Toolbars_Dock_Area_Left";
            this._FormOperationTree_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 372);
            this._FormOperationTree_Toolbars_Dock_Area_Left.ToolbarsManager = this.utm;
            // 
            // _FormOperationTree_Toolbars_Dock_Area_Right
            // 
            this._FormOperationTree_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormOperationTree_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormOperationTree_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._FormOperationTree_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormOperationTree_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(570, 28);
            this._FormOperationTree_Toolbars_Dock_Area_Right.Name = "_FormOperationTree_Toolbars_Dock_Area_Right";
            this._FormOperationTree_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 372);
            this._FormOperationTree_Toolbars_Dock_Area_Right.ToolbarsManager = this.utm;
            // 
            // _FormOperationTree_Toolbars_Dock_Area_Top
            // 
            this._FormOperationTree_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormOperationTree_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormOperationTree_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._FormOperationTree_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormOperationTree_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._FormOperationTree_Toolbars_Dock_Area_Top.Name = "_FormOperationTree_Toolbars_Dock_Area_Top";
            this._FormOperationTree_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(570, 28);
            this._FormOperationTree_Toolbars_Dock_Area_Top.ToolbarsManager = this.utm;
            // 
            // _FormOperationTree_Toolbars_Dock_Area_Bottom
            // 
            this._FormOperationTree_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormOperationTree_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormOperationTree_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._FormOperationTree_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormOperationTree_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 400);
            this._FormOperationTree_Toolbars_Dock_Area_Bottom.Name = "_FormOperationTree_Toolbars_Dock_Area_Bottom";
            this._FormOperationTree_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(570, 0);
            this._FormOperationTree_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.utm;
            // 
            // operTree
            // 
            this.operTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.operTree.Location = new System.Drawing.Point(6, 27);
            this.operTree.Name = "operTree";
            this.operTree.Size = new System.Drawing.Size(558, 371);
            this.operTree.TabIndex = 4;
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 400);
            this.statusBar.Name = "statusBar";
            statusPanel.Key = "status";
            statusPanel.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Automatic;
            statusPanel.WrapText = Infragistics.Win.DefaultableBoolean.False;
            progressPanel.Key = "progress";
            progressPanel.ProgressBarInfo.Label = "Кэширование";
            progressPanel.ProgressBarInfo.Maximum = 500;
            progressPanel.ProgressBarInfo.Value = 50;
            progressPanel.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.Progress;
            progressPanel.Width = 300;
            periodPanel.Key = "period";
            periodPanel.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Automatic;
            periodPanel.ToolTipText = "Расчетный период";
            periodPanel.WrapText = Infragistics.Win.DefaultableBoolean.False;
            this.statusBar.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
                statusPanel,
                progressPanel,
                periodPanel});
            this.statusBar.Size = new System.Drawing.Size(570, 23);
            this.statusBar.TabIndex = 9;
            this.statusBar.Text = "ultraStatusBar1";
            this.statusBar.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.Office2003;
            // 
            // bwGetTree
            // 
            this.bwGetTree.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwGetTree_DoWork);
            this.bwGetTree.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwGetTree_RunWorkerCompleted);
            // 
            // FormOperationTree
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(570, 423);
            this.Controls.Add(this.operTree);
            this.Controls.Add(this._FormOperationTree_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._FormOperationTree_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._FormOperationTree_Toolbars_Dock_Area_Top);
            this.Controls.Add(this._FormOperationTree_Toolbars_Dock_Area_Bottom);
            this.Controls.Add(this.statusBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormOperationTree";
            this.Text = "Информация по операции";
            this.Load += new System.EventHandler(this.FormOperationTree_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormOperationTree_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.utm)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.operTree)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

    }
}
