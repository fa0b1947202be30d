/*
 * Shows an editable view of one table of a document, chosen by a basis number, and writes the
 * edits back into that document. Loading runs on a background worker that copies the table, can
 * pass it through an init plugin and builds a schema with an object manager. The completion
 * handler then builds a basis document in the panel. The toolbar adds or deletes rows, saves or
 * exits. The two tables held in fields are what the plugin argument resolver hands out, so they
 * must be set before any plugin runs. Saving needs the basis document built on completion.
 */
namespace VALSANO.Web.SmartBudget.Forms
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Windows.Forms;
    using Infragistics.Win.UltraWinToolbars;
    using global::KSCommon.Services;
    using VALSANO.Web.SmartBudget.Classes;
    using VALSANO.Web.SmartBudget.DocumentClasses;
    using VALSANO.Web.SmartBudget.Interfaces;
    using VALSANO.Web.SmartBudget.KSBase;
    using VALSANO.Web.SmartBudget.KSCommon;
    using VALSANO.Web.SmartBudget.KSPrimary;
    using VALSANO.Web.SmartBudget.Service;
    using ServerResult = global::KSCommon.Services.ServerResult;
    using ServerQueryResult = global::KSCommon.Services.ServerQueryResult;



    /// <summary>
    /// The saved window bounds are kept under the schema's object code, so restoring and saving
    /// both happen only after a schema exists.
    /// </summary>
    public class FormBasis : BoundsStorableForm
    {
        private const string SAVE_BUTTON = "SAVE";
        private const string ADD_LINE_BUTTON = "ADD_LINE";
        private const string DEL_LINE_BUTTON = "DEL_LINE";
        private const string EXIT_BUTTON = "EXIT";

        private readonly IDocument m_doc;
        private readonly string m_dataAlias;
        private BackgroundWorker m_currentWorker;
        private DataTable m_dataTable, m_viewTable;
        private BasisesSchema m_basisesSchema;
        private StatusBarManager m_statusmanager;
        private BasisesDocument m_basisDoc;
        private readonly string m_code;
        private readonly int m_bitMask;
        private bool m_activeEdit;
        private bool m_saveOk;
        private readonly IDataCoordinates m_activeCoord;
        private readonly string m_initPlugin;
        private readonly string m_savePlugin;
        private readonly bool m_basisMode;
        private IContainer components;
        private UltraToolbarsManager utm;
        private UltraToolbarsDockArea _FormBasis_Toolbars_Dock_Area_Left;
        private UltraToolbarsDockArea _FormBasis_Toolbars_Dock_Area_Right;
        private UltraToolbarsDockArea _FormBasis_Toolbars_Dock_Area_Top;
        private UltraToolbarsDockArea _FormBasis_Toolbars_Dock_Area_Bottom;
        private ImageList imageList;
        internal Infragistics.Win.UltraWinStatusBar.UltraStatusBar statusBar;
        private Panel panel;


        /// <summary>
        /// Passes bit mask -1 so that Init leaves the toolbar alone and active edit stays off. It
        /// also passes no plugins and no active coordinate. It then sets basis mode, in which
        /// saving clears the target rows and adds them again before writing values.
        /// </summary>
        public FormBasis(IDocument doc, int basisNum)
            : this(doc, basisNum, "", -1, "", "", null)
        {
            m_basisMode = true;
        }

        /// <summary>
        /// The alias is resolved from the basis number as text, e.g. 3 becomes "3", through the
        /// document schema. Basis mode stays false on this path, so saving only overwrites rows
        /// that already exist.
        /// </summary>
        public FormBasis(IDocument doc, int basisNum, string code, int bitMask, string initPlugin, string savePlugin, IDataCoordinates activeCrd)
        {
            ClientLogger.Debug("Создание экземпляра формы оснований");
            if (doc == null)
                throw new ArgumentNullException("doc", "Передан не инициализированный документ");

            InitializeComponent();
            m_code = code;
            m_bitMask = bitMask;
            m_doc = doc;
            m_dataAlias = m_doc.Schema.ResolveAlias(basisNum.ToString());
            m_initPlugin = initPlugin;
            m_savePlugin = savePlugin;
            m_activeCoord = activeCrd;
        }
        
        /// <summary>
        /// The status manager is created before the worker starts because the completion handler
        /// turns its progress off.
        /// </summary>
        private void FormBasis_Load(object sender, EventArgs e)
        {
            GridUtilities.LocalizeUltraGridStrings();

            Init();

            m_statusmanager = new StatusBarManager(statusBar, null);

            m_currentWorker = Utils.StartToWork(SchemaWorkHandler, SchemaWorkComplete, null);
            m_statusmanager.ShowProgress = true;
            m_statusmanager.StartProgress("Загрузка схемы оснований", true, false);
        }

        private void Init()
        {
            // A negative mask keeps the designer's toolbar state and leaves active edit off.
            if (m_bitMask < 0)
                return;

            // Bit 1 enables Add, bit 2 enables Delete and bit 4 turns on row focusing after load.
            // For example, mask 5 enables Add, disables Delete and turns active edit on.
            utm.Tools[ADD_LINE_BUTTON].SharedProps.Enabled = ((m_bitMask & 1) > 0);
            utm.Tools[DEL_LINE_BUTTON].SharedProps.Enabled = ((m_bitMask & 2) > 0);

            m_activeEdit = ((m_bitMask & 4) > 0);
        }

        /// <summary>
        /// Plugins ask for their inputs by name, matched ignoring case; an unknown name gives null.
        /// Which table each name yields depends on the moment. During load both names point at the
        /// document copy. During save, VIEW_TABLE is the edited copy while SRC_TABLE is still the
        /// previous table.
        /// </summary>
        private object PluginArgResolver(string arg, string pressedToolKey, string[] args)
        {
            if (arg.Equals("SRC_TABLE", StringComparison.InvariantCultureIgnoreCase))
            {
                return m_dataTable;
            }

            if (arg.Equals("VIEW_TABLE", StringComparison.InvariantCultureIgnoreCase))
            {
                return m_viewTable;
            }

            if (arg.Equals("NASTR_SINGLE_ORDER", StringComparison.InvariantCultureIgnoreCase))
            {
                ServerGetResult gr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!gr.S)
                    throw new Exception("Ошибка подключения к сервису. " + gr.L);

                // A null object code becomes empty, and single quotes are doubled so the code
                // stays inside the SQL string literal.
                string objectCode = (m_doc.Schema.ObjectCode ?? "").Replace("'", "''");
                string sql = string.Format("select dbo.get_val('{0}','{1}', 0)", objectCode, "NASTR_SINGLE_ORDER");

                ServerQueryResult qr = gr.Service.ExecutePackedDataSet(SmartClientSettings.ConnectionString, Misc.SerializeAndCompress(sql));
                if (!qr.S)
                    throw new Exception("Ошибка на сервисе при получении данных NASTR_SINGLE_ORDER." + qr.L);

                DataSet ds = Misc.UnPackData<DataSet>(qr.D as byte[]);
                // Only the first cell of the first returned row is used, as text.
                return ds.Tables[0].Rows[0][0].ToString();
            }

            return null;
        }

        private void SchemaWorkHandler(object sender, DoWorkEventArgs e)
        {
            try
            {
                m_dataTable = m_doc.GetDataTableCopy(m_dataAlias);

                // The view table is the same instance as the source until an init plugin supplies
                // another one.
                m_viewTable = m_dataTable;

                DataTable table;
                if (!Misc.IsStringEmpty(m_initPlugin))
                {
                    // A null result ends the work without setting a result, so no schema is built.
                    table = Utils.ExecutePlugin("Smartbudget." + m_initPlugin, "", PluginArgResolver) as DataTable;

                    if (table == null)
                    {
                        ClientLogger.Error(string.Format("Вызов плагина [{0}] вернул не инициализированную таблицу", m_initPlugin));
                        return;
                    }

                    m_viewTable = table;
                }

                if (Misc.IsStringEmpty(m_code))
                {
                    m_basisesSchema = new BasisesSchema(m_dataAlias, m_viewTable);
                }
                else 
                {
                    m_basisesSchema = new BasisesSchema(m_code, m_dataAlias, m_viewTable);
                }

                ObjectManager manager = ObjectManager.PrepareManager(m_basisesSchema);

                if (manager == null)
                {
                    ClientLogger.Error("Не удалось создать менеджер объектов.");
                    return;
                }

                // A null result from the manager's Load counts as a failed load.
                if (manager.Load() == null)
                {
                    ClientLogger.Error("Ошибка загрузки объекта.");
                    return;
                }

                BackgroundWorker worker = sender as BackgroundWorker;
                // Cancellation is checked only here, after all loading work is done.
                if (worker != null && worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                // On success, the result object wraps the schema for the completion handler to
                // check.
                e.Result = ServiceWrapper.GetResultObject(this.m_basisesSchema, true);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка загрузки схемы оснований",ex);
                // An exception is turned into an error result so the completion handler can report
                // it rather than crash the worker.
                e.Result = ServiceWrapper.GetResultObject(null, ex);
            }
        }

        private void SchemaWorkComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            // The worker is cleared first so that closing the form later does not try to cancel a
            // finished worker.
            m_currentWorker = null;

            // The form may have been closed while loading ran; its controls must not be touched
            // then.
            if (IsDisposed || Disposing)
                return;

            m_statusmanager.ShowProgress = false;

            if (e.Cancelled)
                return;

            // A true return means an error was shown, so the basis document is not built.
            if (CommonUtils.ShowErrMsg(e.Result as ServerResult, "Не удалось загрузить схему."))
                return;

            // Values come from the view table, so an init plugin's table is what the user edits.
            // The document is drawn into the panel before the bounds are restored and the values
            // filled.
            m_basisDoc = new BasisesDocument(m_basisesSchema);
            m_basisDoc.LoadBasisValues(m_viewTable);
            m_basisDoc.Init();
            m_basisDoc.Draw(panel, true);
            // восстанваливаем положение и размер формы
            LoadBounds(m_basisesSchema.ObjectCode);

            m_basisDoc.FillDocument();

            // Row focusing needs both the bit-4 flag and an active coordinate.
            if (!m_activeEdit || m_activeCoord==null)
                return;

            int activerow = 0;

            // The active row comes from the coordinate only when its alias is this form's alias;
            // otherwise row 0 is marked.
            if (m_activeCoord != null && m_dataAlias.Equals(m_activeCoord.Alias, StringComparison.InvariantCultureIgnoreCase))
                activerow = CommonUtils.GetRowNum(m_activeCoord);

            // Every row of the coordinate's table gets a focus message, flagged true only for the
            // active row. With 3 rows and active row 1, the flags are (0,false), (1,true),
            // (2,false).
            for (int i = 0, j = m_doc.GetRowCount(m_activeCoord.Alias); i < j; i++)
            {
                m_basisDoc.SendMessage(GUISubMessage.FOCUS_ITEM, new GUISubMessageArg(m_activeCoord.Alias + ".", new object[] { i, i == activerow }));
            }

        }

        private void AddNewLine()
        {
            // The row is added to this form's table; the empty field name addresses the whole row.
            m_basisDoc.AddRow(new DataCoordinates(m_dataAlias, ""));
        }
        private void RemLine()
        {
            m_basisDoc.DeleteRow(new DataCoordinates(m_dataAlias, ""));
        }

        private void utm_ToolClick(object sender, ToolClickEventArgs e)
        {
            // The keys match the tool keys set in InitializeComponent and the constants above.
            switch (e.Tool.Key)
            {
                case SAVE_BUTTON:
                    // The form closes only when SaveValues completed; otherwise the user is told
                    // and the form stays open.
                    SaveValues();
                    if (m_saveOk)
                        Close();
                    else
                        MessageBox.Show(this, "Не удалось сохранить значения оснований.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                case ADD_LINE_BUTTON:
                    AddNewLine();
                    break;
                case DEL_LINE_BUTTON:
                    RemLine();
                    break;
                case EXIT_BUTTON:
                    Close();
                    break;
            }
        }

        private void FormBasis_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // сохраняем положение и размер формы в конфигурации
            if (m_basisesSchema != null)
            {
                // Bounds are saved only if loading got as far as building a schema.
                SaveBounds(m_basisesSchema.ObjectCode);
            }

            // Cancelling only requests a stop; the handler checks for it only once loading is
            // done, so the load may still run to its end, and the completion handler returns early
            // when the result is marked cancelled.
            if (m_currentWorker != null && m_currentWorker.IsBusy)
            {
                m_currentWorker.CancelAsync();
            }
        }

        private void SaveValues()
        {
            // The flag is reset first and set true only on the last step. Any early return or
            // exception leaves it false, and the Save click then shows the error message.
            m_saveOk = false;

            try
            {
                MultiRowCoord mc = new MultiRowCoord(m_dataAlias, "");
                int rowCount = m_basisDoc.GetRowCount(m_dataAlias);
                // The row count and the edited values both come from the basis document, not from
                // the original table.
                m_viewTable = m_basisDoc.GetDataTableCopy(m_dataAlias);

                if (Misc.IsStringEmpty(m_savePlugin))
                {
                    // Without a save plugin, the edited copy itself decides which columns are
                    // written back.
                    m_dataTable = this.m_viewTable;
                }
                else
                {
                    // A save plugin sees the edited copy as VIEW_TABLE, and its table replaces the
                    // source.
                    DataTable table = Utils.ExecutePlugin("Smartbudget." + m_savePlugin, "", PluginArgResolver) as DataTable;

                    if (table == null)
                    {
                        ClientLogger.Error(string.Format("Плагин [{0}] вернул не инициализированную таблицу.", m_savePlugin));
                        return;
                    }
                    m_dataTable = table;
                }

                // In basis mode the existing rows are removed, so the loop below rebuilds the
                // table with exactly rowCount rows.
                if (m_basisMode && !m_doc.ClearRows(m_dataAlias))
                {
                    ClientLogger.Error("Не удалось удалить значения из таблицы оснований");
                    return;
                }

                for (int i = 0; i < rowCount; i++)
                {
                    if (m_basisMode && !m_doc.AddRow(mc))
                    {
                        ClientLogger.Error("Ошибка добавления ряда в таблицу оснований");
                        return;
                    }
                    // The row number is set after the row is added, so each value goes to row i.
                    mc.RowNum = i;
                    foreach (DataColumn column in m_dataTable.Columns)
                    {
                        mc.Field = column.ColumnName;
                        // A column is written only if the document has that field and it is not
                        // the relation's child field for this alias. For columns A, B and a child
                        // field C present in the document, only A and B are copied from the basis
                        // document.
                        if (m_doc.HasColumn(mc) && !m_doc.Schema.Relations[m_dataAlias].ChildField.Equals(column.ColumnName, StringComparison.InvariantCultureIgnoreCase))
                            m_doc.SetValue(mc, m_basisDoc.GetValue(mc));
                    }
                }

                m_saveOk = true;
            }
            catch (Exception e)
            {
                // Failures are only logged here; the click handler reports them to the user
                // through m_saveOk.
                ClientLogger.Error("Ошибка сохранения значений оснований", e);
            }

        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer's container is disposed here; the data tables and the basis
            // document are not released.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinToolbars.UltraToolbar mainUltraToolbar = new Infragistics.Win.UltraWinToolbars.UltraToolbar("MainToolbar");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("SAVE");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ADD_LINE");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool3 = new Infragistics.Win.UltraWinToolbars.ButtonTool("DEL_LINE");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool4 = new Infragistics.Win.UltraWinToolbars.ButtonTool("EXIT");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool5 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ADD_LINE");
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool6 = new Infragistics.Win.UltraWinToolbars.ButtonTool("DEL_LINE");
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool7 = new Infragistics.Win.UltraWinToolbars.ButtonTool("EXIT");
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool8 = new Infragistics.Win.UltraWinToolbars.ButtonTool("SAVE");
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel2 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel3 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormBasis));
            this.utm = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this._FormBasis_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormBasis_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormBasis_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormBasis_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.statusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            this.panel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.utm)).BeginInit();
            this.SuspendLayout();
            // 
            // utm
            // 
            this.utm.DesignerFlags = 1;
            this.utm.DockWithinContainer = this;
            this.utm.DockWithinContainerBaseType = typeof(VALSANO.Web.SmartBudget.Classes.BoundsStorableForm);
            this.utm.ImageListSmall = this.imageList;
            this.utm.LockToolbars = true;
            this.utm.RuntimeCustomizationOptions = Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions.None;
            this.utm.ShowFullMenusDelay = 500;
            this.utm.ShowQuickCustomizeButton = false;
            this.utm.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.WindowsXP;
            mainUltraToolbar.DockedColumn = 0;
            mainUltraToolbar.DockedRow = 0;
            buttonTool2.InstanceProps.IsFirstInGroup = true;
            buttonTool4.InstanceProps.IsFirstInGroup = true;
            mainUltraToolbar.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool1,
            buttonTool2,
            buttonTool3,
            buttonTool4});
            mainUltraToolbar.Text = "MainToolbar";
            this.utm.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            mainUltraToolbar});
            this.utm.ToolbarSettings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
            this.utm.ToolbarSettings.AllowFloating = Infragistics.Win.DefaultableBoolean.False;
            this.utm.ToolbarSettings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
            appearance1.Image = "add_element.ico";
            buttonTool5.SharedPropsInternal.AppearancesSmall.Appearance = appearance1;
            buttonTool5.SharedPropsInternal.Caption = "Добавить";
            appearance2.Image = "delete_element.ico";
            buttonTool6.SharedPropsInternal.AppearancesSmall.Appearance = appearance2;
            buttonTool6.SharedPropsInternal.Caption = "Удалить";
            appearance3.Image = "exit.ico";
            buttonTool7.SharedPropsInternal.AppearancesSmall.Appearance = appearance3;
            buttonTool7.SharedPropsInternal.Caption = "Выход";
            appearance4.Image = global::VALSANO.Web.SmartBudget.Forms.Properties.Resources.Save;
            buttonTool8.SharedPropsInternal.AppearancesSmall.Appearance = appearance4;
            buttonTool8.SharedPropsInternal.Caption = "Сохранить";
            this.utm.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool5,
            buttonTool6,
            buttonTool7,
            buttonTool8});
            this.utm.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.utm_ToolClick);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "add_element.ico");
            this.imageList.Images.SetKeyName(1, "add_element_d.ico");
            this.imageList.Images.SetKeyName(2, "delete_element.ico");
            this.imageList.Images.SetKeyName(3, "delete_element_d.ico");
            this.imageList.Images.SetKeyName(4, "exit.ico");
            this.imageList.Images.SetKeyName(5, "Exit_d.ico");
            // 
            // _FormBasis_Toolbars_Dock_Area_Left
            // 
            this._FormBasis_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormBasis_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormBasis_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._FormBasis_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormBasis_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 28);
            this._FormBasis_Toolbars_Dock_Area_Left.Name = "_FormBasis_Toolbars_Dock_Area_Left";
            this._FormBasis_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 209);
            this._FormBasis_Toolbars_Dock_Area_Left.ToolbarsManager = this.utm;
            // 
            // _FormBasis_Toolbars_Dock_Area_Right
            // 
            this._FormBasis_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormBasis_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormBasis_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._FormBasis_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormBasis_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(512, 28);
            this._FormBasis_Toolbars_Dock_Area_Right.Name = "_FormBasis_Toolbars_Dock_Area_Right";
            this._FormBasis_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 209);
            this._FormBasis_Toolbars_Dock_Area_Right.ToolbarsManager = this.utm;
            // 
            // _FormBasis_Toolbars_Dock_Area_Top
            // 
            this._FormBasis_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormBasis_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormBasis_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._FormBasis_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormBasis_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._FormBasis_Toolbars_Dock_Area_Top.Name = "_FormBasis_Toolbars_Dock_Area_Top";
            this._FormBasis_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(512, 28);
            this._FormBasis_Toolbars_Dock_Area_Top.ToolbarsManager = this.utm;
            // 
            // _FormBasis_Toolbars_Dock_Area_Bottom
            // 
            this._FormBasis_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormBasis_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormBasis_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._FormBasis_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormBasis_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 237);
            this._FormBasis_Toolbars_Dock_Area_Bottom.Name = "_FormBasis_Toolbars_Dock_Area_Bottom";
            this._FormBasis_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(512, 0);
            this._FormBasis_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.utm;
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 237);
            this.statusBar.Name = "statusBar";
            ultraStatusPanel1.Key = "status";
            ultraStatusPanel1.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
            ultraStatusPanel2.Key = "progress";
            ultraStatusPanel2.ProgressBarInfo.Maximum = 500;
            ultraStatusPanel2.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.ProgressBar;
            ultraStatusPanel2.Width = 300;
            ultraStatusPanel3.Key = "period";
            ultraStatusPanel3.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
            ultraStatusPanel3.ToolTipText = "Расчетный период";
            ultraStatusPanel3.WrapText = Infragistics.Win.DefaultableBoolean.False;
            this.statusBar.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
            ultraStatusPanel1,
            ultraStatusPanel2,
            ultraStatusPanel3});
            this.statusBar.Size = new System.Drawing.Size(512, 23);
            this.statusBar.TabIndex = 36;
            this.statusBar.Text = "statusBar";
            this.statusBar.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.Office2007;
            // 
            // panel
            // 
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(0, 28);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(512, 209);
            this.panel.TabIndex = 37;
            // 
            // FormBasis
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(512, 260);
            this.Controls.Add(this.panel);
            this.Controls.Add(this._FormBasis_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._FormBasis_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._FormBasis_Toolbars_Dock_Area_Top);
            this.Controls.Add(this._FormBasis_Toolbars_Dock_Area_Bottom);
            this.Controls.Add(this.statusBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(450, 200);
            this.Name = "FormBasis";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Основания";
            this.Load += new System.EventHandler(this.FormBasis_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormBasis_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.utm)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
