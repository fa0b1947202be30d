/*
 * Shows one document in a card: on load it loads the document schema and then the document itself
 * when they have not been loaded yet, closes the form if either cannot be obtained, draws the
 * document into the panel and loads the card's toolbar from the server in the background. Each
 * edit made in the document refreshes the window title. A toolbar click runs a plugin whose
 * arguments are resolved by name against this form. The window size and position are saved and
 * restored under a key built from the schema's object code.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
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
    /// Карточка документа: поля и таблицы документа (Document.Draw) и панель инструментов карточки
    /// с сервера (ToolBarManager, режим правки). Аргументы плагинов панели: DOCUMENT, CUR_COORD
    /// (текущее поле или ячейка), CUR_CONTROL (элемент в фокусе), ARGS, FORM.
    /// </summary>
    public class FormDocument : BaseMDIChildForm
    {
        #region Поля

        /// <summary>
        /// Set once by the constructor; its ValueChanged subscription is added in Load and removed
        /// in FormClosing.
        /// </summary>
        private readonly Document m_document;
        private readonly StatusBarManager m_statusmanager;

        private IContainer components;
        private Infragistics.Win.UltraWinStatusBar.UltraStatusBar statusBar;
        private UltraToolbarsManager utm;
        private UltraToolbarsDockArea Toolbars_Dock_Area_Top;
        private Panel documentPanel;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Новый документ схемы schema в списке documentList
        /// </summary>
        public FormDocument(DocumentSchema schema, IDocumentList documentList)
            : this(new Document(schema, Document.NEW_LINK, documentList), false)
        {
        }

        /// <summary>
        /// Документ link схемы schema в списке documentList
        /// </summary>
        public FormDocument(IDocumentSchema schema, string link, IDocumentList documentList)
            : this(new Document(schema, link, documentList), false)
        {
        }

        /// <summary>
        /// Карточка документа document (modal - окно-диалог)
        /// </summary>
        public FormDocument(Document document, bool modal)
            : base(modal)
        {
            m_document = document;
            InitializeComponent();
            // Must follow InitializeComponent, because statusBar is created there.
            m_statusmanager = new StatusBarManager(statusBar);
            // Relies on m_document already being assigned, since the bounds key reads its schema.
            LoadBounds(GetBoundsKey());
        }

        /// <summary>
        /// Карточка документа начального ввода (modal - окно-диалог)
        /// </summary>
        public FormDocument(InitialDocument document, bool modal)
            : this((Document)document, modal)
        {
        }

        /// <summary>
        /// Открывает локальный документ link типа code
        /// </summary>
        public static void ShowDocument(string code, string link)
        {
            // The null list makes the toolbar request use an empty list link, and the card opens
            // non-modal.
            DocumentSchema schema = SchemaBuilder.CreateSchema(code);
            FormDocument form = new FormDocument(schema, link, null);
            form.Show();
        }

        #endregion

        /// <summary>
        /// Документ карточки
        /// </summary>
        public Document Document
        {
            get { return m_document; }
        }

        private string GetBoundsKey()
        {
            // All cards of one schema share saved bounds; for ObjectCode "INV" the key is
            // "FormDocument_INV".
            return string.Format("FormDocument_{0}", m_document.Schema.ObjectCode);
        }

        #region Загрузка

        private void FormDocument_Load(object sender, EventArgs e)
        {
            Text = m_document.Schema.ObjectName;
            DocumentSchema schema = m_document.Schema as DocumentSchema;
            // Only a DocumentSchema without a LoadResult is loaded; any other IDocumentSchema is
            // used as it is.
            if (schema != null && schema.LoadResult == null)
            {
                ObjectManager schemaLoader = ObjectManager.PrepareManager(schema);
                // A null manager means there is no connection and no saved copy, so the card
                // cannot be shown.
                if (schemaLoader == null)
                {
                    MessageBox.Show("Нет соединения с сервером, сохраненной копии схемы документа нет.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Close();
                    return;
                }
                schemaLoader.LoadWithProgress();
                // A true result is treated as a load failure, and the form closes.
                if (CommonUtils.ShowErrMsg(schema, "Ошибка загрузки схемы документа. "))
                {
                    Close();
                    return;
                }
            }
            // A new document has nothing to load, and a document that already has a LoadResult
            // reuses it.
            if (!m_document.IsNewDocument && m_document.LoadResult == null)
            {
                ObjectManager loader = ObjectManager.PrepareManager(m_document);
                if (loader == null)
                {
                    MessageBox.Show("Нет соединения с сервером, сохраненной копии документа нет.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Close();
                    return;
                }
                loader.LoadWithProgress();
                if (CommonUtils.ShowErrMsg(m_document, "Ошибка загрузки документа. "))
                {
                    Close();
                    return;
                }
            }
            // Reached only after both loads have succeeded, so Draw always works on a loaded
            // schema and document.
            m_document.Draw(documentPanel);
            // Removed in FormClosing, so the document does not keep calling a closed form.
            m_document.ValueChanged += document_ValueChanged;
            SetTitle();

            DocumentList list = m_document.DocumentList as DocumentList;
            // When the list is not a DocumentList (null included), an empty link is sent.
            ToolBarManager toolManager = ToolBarManager.PrepareToolBarManager(m_document.Schema.ObjectCode, true, list == null ? "" : list.Link);
            ObjectManager toolbarLoader = ObjectManager.PrepareManager(toolManager);
            // Without a manager the card stays usable without its server toolbar, and no message
            // is shown.
            if (toolbarLoader != null)
            {
                toolbarLoader.Loaded += toolBar_Loaded;
                toolbarLoader.LoadAsync();
            }
        }

        private void toolBar_Loaded(ILoadResult obj, object sender)
        {
            ToolBarManager toolManager = obj as ToolBarManager;
            // The callback can arrive after the card has closed, so IsDisposed is checked first,
            // and the error message is shown only for an open card.
            if (IsDisposed || toolManager == null || CommonUtils.ShowErrMsg(toolManager, "Ошибка загрузки панели инструментов. "))
                return;
            toolManager.BuildToolBar(utm, 0);
        }

        private bool document_ValueChanged(IDataCoordinates coord, object value)
        {
            SetTitle();
            // Always returns true after refreshing the title.
            return true;
        }

        /// <summary>
        /// Заголовок: вид документа, номер и где он хранится
        /// </summary>
        private void SetTitle()
        {
            // Examples: a new document gives "Name (новый)"; server document 15 gives "Name (№
            // 15)"; local document 15 gives "Name (№ 15, локальный)".
            string state = m_document.IsNewDocument ? "новый" : (m_document.IsServerDocument ? "" : "локальный");
            string number = m_document.IsNewDocument ? "" : string.Format("№ {0}", m_document.Number);
            // Empty parts are dropped, so no stray comma appears, and an empty suffix leaves only
            // the name.
            string suffix = string.Join(", ", Array.FindAll(new[] { number, state }, s => !Misc.IsStringEmpty(s)));
            Text = Misc.IsStringEmpty(suffix) ? m_document.Schema.ObjectName : string.Format("{0} ({1})", m_document.Schema.ObjectName, suffix);
        }

        private void FormDocument_FormClosing(object sender, FormClosingEventArgs e)
        {
            m_document.ValueChanged -= document_ValueChanged;
            SaveBounds(GetBoundsKey());
        }

        #endregion

        #region Аргументы плагинов

        /// <summary>
        /// Аргумент плагина по имени
        /// </summary>
        private object ArgumentResolver(string arg, string pressedToolKey, string[] args)
        {
            // Matching ignores case and surrounding spaces, so " document " resolves to DOCUMENT.
            // An unknown name is logged and resolves to null.
            switch (arg.Trim().ToUpperInvariant())
            {
                case "DOCUMENT":
                    return m_document;
                case "CUR_COORD":
                    return m_document.GetActiveCoord();
                case "CUR_CONTROL":
                    return GetActiveControl(this);
                case "ARGS":
                    return args;
                case "FORM":
                    return this;
            }
            ClientLogger.Error(string.Format("Неизвестный аргумент плагина карточки документа [{0}]", arg));
            return null;
        }

        /// <summary>
        /// Элемент карточки в фокусе (самый вложенный)
        /// </summary>
        private static Control GetActiveControl(ContainerControl container)
        {
            Control control = container.ActiveControl;
            ContainerControl inner = control as ContainerControl;
            // Descends through nested containers to the innermost focused control. Returns null
            // when nothing on the form has focus.
            while (inner != null && inner.ActiveControl != null)
            {
                control = inner.ActiveControl;
                inner = control as ContainerControl;
            }
            return control;
        }

        private void utm_ToolClick(object sender, ToolClickEventArgs e)
        {
            // The plugin may close the form or change the document's number or storage, so the
            // title is refreshed only if the form still exists.
            Utils.ExecutePlugin(utm, e.Tool.Key, ArgumentResolver);
            if (!IsDisposed)
                SetTitle();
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

        /// <summary>
        /// Controls are added fill panel first and status bar last; WinForms docks from the end of
        /// the collection, so the status bar and toolbar area take their edges and documentPanel
        /// fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel statusPanel = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel progressPanel = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            statusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            utm = new UltraToolbarsManager(components);
            Toolbars_Dock_Area_Top = new UltraToolbarsDockArea();
            documentPanel = new Panel();
            ((ISupportInitialize)utm).BeginInit();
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
            statusBar.Panels.AddRange(new[] { statusPanel, progressPanel });
            statusBar.Size = new Size(660, 23);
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
            // documentPanel
            // 
            documentPanel.AutoScroll = true;
            documentPanel.Dock = DockStyle.Fill;
            documentPanel.Name = "documentPanel";
            // 
            // FormDocument
            // 
            ClientSize = new Size(660, 420);
            Controls.Add(documentPanel);
            Controls.Add(Toolbars_Dock_Area_Top);
            Controls.Add(statusBar);
            KeyPreview = true;
            Name = "FormDocument";
            Load += FormDocument_Load;
            FormClosing += FormDocument_FormClosing;
            ((ISupportInitialize)utm).EndInit();
            ResumeLayout(false);
        }
    }
}
