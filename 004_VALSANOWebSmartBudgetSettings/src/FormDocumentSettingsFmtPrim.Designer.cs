using System;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;
namespace VALSANO.Web.SmartBudget.Settings
{
    /// <summary>
    /// Форма просмотра и редактирования формата строки
    /// </summary>
    public class FormDocumentSettingsFmtPrim : BoundsStorableForm
    {
        private System.ComponentModel.IContainer components;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager toolbarsManager;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Left;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Right;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Top;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Bottom;
        private System.Windows.Forms.ImageList imageList;
        private Infragistics.Win.UltraWinTree.UltraTree formatTree;
        private Infragistics.Win.Misc.UltraGroupBox conditionPanel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox fieldsCombo;
        private System.Windows.Forms.TextBox condValue;
        private Infragistics.Win.Misc.UltraGroupBox functionPanel;
        private System.Windows.Forms.RadioButton orRadio;
        private System.Windows.Forms.RadioButton andRadio;
        private System.Windows.Forms.RadioButton notRadio;
        private Infragistics.Win.Misc.UltraGroupBox fieldPanel;
        private System.Windows.Forms.TextBox fieldName;
        private System.Windows.Forms.ComboBox funcCombo;
        private System.ComponentModel.BackgroundWorker bwLoadData;
        private Infragistics.Win.UltraWinStatusBar.UltraStatusBar statusBar;
        private Infragistics.Win.Misc.UltraButton exitButton;
        private Infragistics.Win.Misc.UltraButton saveButton;
        private Infragistics.Win.Misc.UltraButton execButton;
        private System.ComponentModel.BackgroundWorker bwSaveData;

        private readonly DocPropertyFmtPrim m_property;
        private bool m_dataLoaded;
        private bool m_changeFlag;
        private bool m_closeAfterSave;
        private Infragistics.Win.UltraWinTree.UltraTreeNode m_currentNode;
        private bool m_nodeChanged;
        private bool m_saveResult;
        private readonly StatusBarManager m_statusmanager;

        /// <summary>
        /// Освобождение ресурсов
        /// </summary>
        /// <param name="disposing">Признак освобождения управляемых ресурсов</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Инициализация элементов формы
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar1 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("mainToolbar");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("newTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("editTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool3 = new Infragistics.Win.UltraWinToolbars.ButtonTool("deleteTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool4 = new Infragistics.Win.UltraWinToolbars.ButtonTool("addLineTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool5 = new Infragistics.Win.UltraWinToolbars.ButtonTool("copyTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool6 = new Infragistics.Win.UltraWinToolbars.ButtonTool("pasteTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool7 = new Infragistics.Win.UltraWinToolbars.ButtonTool("squeryTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool8 = new Infragistics.Win.UltraWinToolbars.ButtonTool("exportTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool9 = new Infragistics.Win.UltraWinToolbars.ButtonTool("exitTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool10 = new Infragistics.Win.UltraWinToolbars.ButtonTool("newTool");
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("editTool");
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool12 = new Infragistics.Win.UltraWinToolbars.ButtonTool("deleteTool");
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool13 = new Infragistics.Win.UltraWinToolbars.ButtonTool("addLineTool");
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool14 = new Infragistics.Win.UltraWinToolbars.ButtonTool("copyTool");
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool15 = new Infragistics.Win.UltraWinToolbars.ButtonTool("pasteTool");
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool16 = new Infragistics.Win.UltraWinToolbars.ButtonTool("squeryTool");
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool17 = new Infragistics.Win.UltraWinToolbars.ButtonTool("exportTool");
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool18 = new Infragistics.Win.UltraWinToolbars.ButtonTool("exitTool");
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel2 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel3 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDocumentSettingsFmtPrim));
            this.toolbarsManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.formatTree = new Infragistics.Win.UltraWinTree.UltraTree();
            this.fieldPanel = new Infragistics.Win.Misc.UltraGroupBox();
            this.fieldName = new System.Windows.Forms.TextBox();
            this.functionPanel = new Infragistics.Win.Misc.UltraGroupBox();
            this.orRadio = new System.Windows.Forms.RadioButton();
            this.andRadio = new System.Windows.Forms.RadioButton();
            this.notRadio = new System.Windows.Forms.RadioButton();
            this.conditionPanel = new Infragistics.Win.Misc.UltraGroupBox();
            this.funcCombo = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.fieldsCombo = new System.Windows.Forms.ComboBox();
            this.condValue = new System.Windows.Forms.TextBox();
            this.bwLoadData = new System.ComponentModel.BackgroundWorker();
            this.statusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            this.exitButton = new Infragistics.Win.Misc.UltraButton();
            this.saveButton = new Infragistics.Win.Misc.UltraButton();
            this.execButton = new Infragistics.Win.Misc.UltraButton();
            this.bwSaveData = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.formatTree)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.fieldPanel)).BeginInit();
            this.fieldPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.functionPanel)).BeginInit();
            this.functionPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.conditionPanel)).BeginInit();
            this.conditionPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolbarsManager
            // 
            this.toolbarsManager.DesignerFlags = 1;
            this.toolbarsManager.DockWithinContainer = this;
            this.toolbarsManager.DockWithinContainerBaseType = typeof(BoundsStorableForm);
            this.toolbarsManager.ImageListSmall = this.imageList;
            this.toolbarsManager.LockToolbars = true;
            this.toolbarsManager.RuntimeCustomizationOptions = Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions.None;
            this.toolbarsManager.ShowFullMenusDelay = 500;
            this.toolbarsManager.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.Office2003;
            ultraToolbar1.DockedColumn = 0;
            ultraToolbar1.DockedRow = 0;
            buttonTool4.InstanceProps.IsFirstInGroup = true;
            buttonTool5.InstanceProps.IsFirstInGroup = true;
            buttonTool7.InstanceProps.IsFirstInGroup = true;
            buttonTool8.InstanceProps.IsFirstInGroup = true;
            buttonTool9.InstanceProps.IsFirstInGroup = true;
            ultraToolbar1.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool1,
            buttonTool2,
            buttonTool3,
            buttonTool4,
            buttonTool5,
            buttonTool6,
            buttonTool7,
            buttonTool8,
            buttonTool9});
            ultraToolbar1.Text = "mainToolbar";
            this.toolbarsManager.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            ultraToolbar1});
            this.toolbarsManager.ToolbarSettings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
            this.toolbarsManager.ToolbarSettings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
            appearance1.Image = "new.ico";
            buttonTool10.SharedProps.AppearancesSmall.Appearance = appearance1;
            buttonTool10.SharedProps.Caption = "Добавить формат строки";
            buttonTool10.SharedProps.ToolTipText = "Добавить формат строки";
            appearance2.Image = "edit.ico";
            buttonTool11.SharedProps.AppearancesSmall.Appearance = appearance2;
            buttonTool11.SharedProps.Caption = "Открыть формат строки";
            buttonTool11.SharedProps.ToolTipText = "Открыть формат строки";
            appearance3.Image = "delete.ico";
            buttonTool12.SharedProps.AppearancesSmall.Appearance = appearance3;
            buttonTool12.SharedProps.Caption = "Удалить";
            buttonTool12.SharedProps.ToolTipText = "Удалить";
            appearance4.Image = "add_element.ico";
            buttonTool13.SharedProps.AppearancesSmall.Appearance = appearance4;
            buttonTool13.SharedProps.Caption = "Добавить элемент условия";
            buttonTool13.SharedProps.ToolTipText = "Добавить элемент условия";
            appearance5.Image = "copy.ico";
            buttonTool14.SharedProps.AppearancesSmall.Appearance = appearance5;
            buttonTool14.SharedProps.Caption = "Копировать";
            buttonTool14.SharedProps.ToolTipText = "Копировать";
            appearance6.Image = "Paste.ico";
            buttonTool15.SharedProps.AppearancesSmall.Appearance = appearance6;
            buttonTool15.SharedProps.Caption = "Вставить";
            buttonTool15.SharedProps.ToolTipText = "Вставить";
            appearance7.Image = "squery.ico";
            buttonTool16.SharedProps.AppearancesSmall.Appearance = appearance7;
            buttonTool16.SharedProps.Caption = "Выбор запроса";
            buttonTool16.SharedProps.ToolTipText = "Выбор запроса";
            appearance8.Image = "import.ico";
            buttonTool17.SharedProps.AppearancesSmall.Appearance = appearance8;
            buttonTool17.SharedProps.Caption = "Передача настроек";
            buttonTool17.SharedProps.ToolTipText = "Передача настроек";
            appearance9.Image = "exit.ico";
            buttonTool18.SharedProps.AppearancesSmall.Appearance = appearance9;
            buttonTool18.SharedProps.Caption = "Выход";
            buttonTool18.SharedProps.ToolTipText = "Выход";
            this.toolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool10,
            buttonTool11,
            buttonTool12,
            buttonTool13,
            buttonTool14,
            buttonTool15,
            buttonTool16,
            buttonTool17,
            buttonTool18});
            this.toolbarsManager.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.toolbarsManager_ToolClick);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "new.ico");
            this.imageList.Images.SetKeyName(1, "edit.ico");
            this.imageList.Images.SetKeyName(2, "delete.ico");
            this.imageList.Images.SetKeyName(3, "add_element.ico");
            this.imageList.Images.SetKeyName(4, "copy.ico");
            this.imageList.Images.SetKeyName(5, "Paste.ico");
            this.imageList.Images.SetKeyName(6, "squery.ico");
            this.imageList.Images.SetKeyName(7, "import.ico");
            this.imageList.Images.SetKeyName(8, "exit.ico");
            // 
            // _FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Left
            // 
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(229, 229, 215);
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 28);
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Left.Name = "_FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Left";
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 232);
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Left.ToolbarsManager = this.toolbarsManager;
            // 
            // _FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Right
            // 
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(229, 229, 215);
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(614, 28);
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Right.Name = "_FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Right";
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 232);
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Right.ToolbarsManager = this.toolbarsManager;
            // 
            // _FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Top
            // 
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(229, 229, 215);
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Top.Name = "_FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Top";
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(614, 28);
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Top.ToolbarsManager = this.toolbarsManager;
            // 
            // _FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Bottom
            // 
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(229, 229, 215);
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 260);
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Bottom.Name = "_FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Bottom";
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(614, 0);
            this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.toolbarsManager;
            // 
            // formatTree
            // 
            this.formatTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.formatTree.Location = new System.Drawing.Point(12, 30);
            this.formatTree.Name = "formatTree";
            this.formatTree.ScrollBounds = Infragistics.Win.UltraWinTree.ScrollBounds.ScrollToFill;
            this.formatTree.Size = new System.Drawing.Size(348, 195);
            this.formatTree.TabIndex = 4;
            this.formatTree.AfterSelect += new Infragistics.Win.UltraWinTree.AfterNodeSelectEventHandler(this.formatTree_AfterSelect);
            this.formatTree.Click += new System.EventHandler(this.formatTree_Click);
            // 
            // fieldPanel
            // 
            this.fieldPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.fieldPanel.Controls.Add(this.fieldName);
            this.fieldPanel.Location = new System.Drawing.Point(370, 30);
            this.fieldPanel.Name = "fieldPanel";
            this.fieldPanel.Size = new System.Drawing.Size(236, 62);
            this.fieldPanel.TabIndex = 8;
            this.fieldPanel.Text = "Наименование формата поля";
            // 
            // fieldName
            // 
            this.fieldName.Location = new System.Drawing.Point(6, 30);
            this.fieldName.Name = "fieldName";
            this.fieldName.Size = new System.Drawing.Size(224, 20);
            this.fieldName.TabIndex = 0;
            this.fieldName.KeyUp += new System.Windows.Forms.KeyEventHandler(this.fieldName_KeyUp);
            // 
            // functionPanel
            // 
            this.functionPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.functionPanel.Controls.Add(this.orRadio);
            this.functionPanel.Controls.Add(this.andRadio);
            this.functionPanel.Controls.Add(this.notRadio);
            this.functionPanel.Location = new System.Drawing.Point(370, 98);
            this.functionPanel.Name = "functionPanel";
            this.functionPanel.Size = new System.Drawing.Size(236, 104);
            this.functionPanel.TabIndex = 9;
            this.functionPanel.Text = "Выбор функции";
            // 
            // orRadio
            // 
            this.orRadio.AutoSize = true;
            this.orRadio.Location = new System.Drawing.Point(35, 73);
            this.orRadio.Name = "orRadio";
            this.orRadio.Size = new System.Drawing.Size(49, 17);
            this.orRadio.TabIndex = 2;
            this.orRadio.TabStop = true;
            this.orRadio.Text = "ИЛИ";
            this.orRadio.UseVisualStyleBackColor = true;
            this.orRadio.Click += new System.EventHandler(this.notRadio_Click);
            // 
            // andRadio
            // 
            this.andRadio.AutoSize = true;
            this.andRadio.Location = new System.Drawing.Point(35, 52);
            this.andRadio.Name = "andRadio";
            this.andRadio.Size = new System.Drawing.Size(33, 17);
            this.andRadio.TabIndex = 1;
            this.andRadio.TabStop = true;
            this.andRadio.Text = "И";
            this.andRadio.UseVisualStyleBackColor = true;
            this.andRadio.Click += new System.EventHandler(this.notRadio_Click);
            // 
            // notRadio
            // 
            this.notRadio.AutoSize = true;
            this.notRadio.Location = new System.Drawing.Point(35, 30);
            this.notRadio.Name = "notRadio";
            this.notRadio.Size = new System.Drawing.Size(40, 17);
            this.notRadio.TabIndex = 0;
            this.notRadio.TabStop = true;
            this.notRadio.Text = "НЕ";
            this.notRadio.UseVisualStyleBackColor = true;
            this.notRadio.Click += new System.EventHandler(this.notRadio_Click);
            // 
            // conditionPanel
            // 
            this.conditionPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.conditionPanel.Controls.Add(this.funcCombo);
            this.conditionPanel.Controls.Add(this.label3);
            this.conditionPanel.Controls.Add(this.label2);
            this.conditionPanel.Controls.Add(this.label1);
            this.conditionPanel.Controls.Add(this.fieldsCombo);
            this.conditionPanel.Controls.Add(this.condValue);
            this.conditionPanel.Location = new System.Drawing.Point(124, 30);
            this.conditionPanel.Name = "conditionPanel";
            this.conditionPanel.Size = new System.Drawing.Size(236, 172);
            this.conditionPanel.TabIndex = 10;
            this.conditionPanel.Text = "Редактор условий";
            // 
            // funcCombo
            // 
            this.funcCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.funcCombo.FormattingEnabled = true;
            this.funcCombo.Location = new System.Drawing.Point(18, 93);
            this.funcCombo.Name = "funcCombo";
            this.funcCombo.Size = new System.Drawing.Size(64, 21);
            this.funcCombo.TabIndex = 5;
            this.funcCombo.SelectedIndexChanged += new System.EventHandler(this.funcCombo_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 125);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(138, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Значение из справочника";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 76);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(57, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Операция";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(55, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Реквизит";
            // 
            // fieldsCombo
            // 
            this.fieldsCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.fieldsCombo.FormattingEnabled = true;
            this.fieldsCombo.Location = new System.Drawing.Point(18, 41);
            this.fieldsCombo.Name = "fieldsCombo";
            this.fieldsCombo.Size = new System.Drawing.Size(200, 21);
            this.fieldsCombo.TabIndex = 1;
            this.fieldsCombo.SelectedIndexChanged += new System.EventHandler(this.fieldsCombo_SelectedIndexChanged);
            // 
            // condValue
            // 
            this.condValue.Location = new System.Drawing.Point(18, 141);
            this.condValue.Name = "condValue";
            this.condValue.Size = new System.Drawing.Size(200, 20);
            this.condValue.TabIndex = 0;
            this.condValue.DoubleClick += new System.EventHandler(this.condValue_DoubleClick);
            this.condValue.KeyUp += new System.Windows.Forms.KeyEventHandler(this.condValue_KeyUp);
            // 
            // bwLoadData
            // 
            this.bwLoadData.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwLoadData_DoWork);
            this.bwLoadData.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwLoadData_RunWorkerCompleted);
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 260);
            this.statusBar.Name = "statusBar";
            ultraStatusPanel1.Key = "status";
            ultraStatusPanel1.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Automatic;
            ultraStatusPanel1.WrapText = Infragistics.Win.DefaultableBoolean.False;
            ultraStatusPanel2.Key = "progress";
            ultraStatusPanel2.ProgressBarInfo.Label = "Кэширование";
            ultraStatusPanel2.ProgressBarInfo.Maximum = 500;
            ultraStatusPanel2.ProgressBarInfo.Value = 50;
            ultraStatusPanel2.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.Progress;
            ultraStatusPanel2.Width = 300;
            ultraStatusPanel3.Key = "period";
            ultraStatusPanel3.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Automatic;
            ultraStatusPanel3.ToolTipText = "Расчетный период";
            ultraStatusPanel3.WrapText = Infragistics.Win.DefaultableBoolean.False;
            this.statusBar.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
            ultraStatusPanel1,
            ultraStatusPanel2,
            ultraStatusPanel3});
            this.statusBar.Size = new System.Drawing.Size(614, 23);
            this.statusBar.TabIndex = 28;
            this.statusBar.Text = "ultraStatusBar1";
            this.statusBar.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.Office2007;
            // 
            // exitButton
            // 
            this.exitButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.exitButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.exitButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.exitButton.Location = new System.Drawing.Point(530, 229);
            this.exitButton.Name = "exitButton";
            this.exitButton.Size = new System.Drawing.Size(77, 23);
            this.exitButton.TabIndex = 29;
            this.exitButton.Tag = "";
            this.exitButton.Text = "&Выход";
            this.exitButton.Click += new System.EventHandler(this.exitButton_Click);
            // 
            // saveButton
            // 
            this.saveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.saveButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.saveButton.Location = new System.Drawing.Point(446, 229);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(77, 23);
            this.saveButton.TabIndex = 30;
            this.saveButton.Tag = "";
            this.saveButton.Text = "&Сохранить";
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // execButton
            // 
            this.execButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.execButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.execButton.Location = new System.Drawing.Point(361, 229);
            this.execButton.Name = "execButton";
            this.execButton.Size = new System.Drawing.Size(77, 23);
            this.execButton.TabIndex = 31;
            this.execButton.Tag = "";
            this.execButton.Text = "&Выполнить";
            this.execButton.Click += new System.EventHandler(this.execButton_Click);
            // 
            // bwSaveData
            // 
            this.bwSaveData.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwSaveData_DoWork);
            this.bwSaveData.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwSaveData_RunWorkerCompleted);
            // 
            // FormDocumentSettingsFmtPrim
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.exitButton;
            this.ClientSize = new System.Drawing.Size(614, 283);
            this.Controls.Add(this.execButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.exitButton);
            this.Controls.Add(this.conditionPanel);
            this.Controls.Add(this.functionPanel);
            this.Controls.Add(this.fieldPanel);
            this.Controls.Add(this.formatTree);
            this.Controls.Add(this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Top);
            this.Controls.Add(this._FormDocumentSettingsFmtPrim_Toolbars_Dock_Area_Bottom);
            this.Controls.Add(this.statusBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(622, 317);
            this.Name = "FormDocumentSettingsFmtPrim";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Настройка условий формирования строки";
            this.Load += new System.EventHandler(this.FormDocumentSettingsFmtPrim_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormDocumentSettingsFmtPrim_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.formatTree)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.fieldPanel)).EndInit();
            this.fieldPanel.ResumeLayout(false);
            this.fieldPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.functionPanel)).EndInit();
            this.functionPanel.ResumeLayout(false);
            this.functionPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.conditionPanel)).EndInit();
            this.conditionPanel.ResumeLayout(false);
            this.conditionPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Свойство  для установки/проверки факта изменения данных на форме
        /// </summary>
        public bool DataChanged 
        {
            get { return m_changeFlag; }
            private set
            {
                m_changeFlag = value;
                saveButton.Enabled=m_changeFlag;
            }
        }

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="fmtProperty">Класс для работы с шаблонами данных</param>
        public FormDocumentSettingsFmtPrim(DocPropertyFmtPrim fmtProperty)
        {
            InitializeComponent();
            KSBase.ClientLogger.Debug(string.Format("Создание экземпляра формы данных типа {1} [{0}]", fmtProperty.PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.SETTING_PROP],"FMT_EDIT"));
            m_property = fmtProperty;
            DataChanged = false;
            LoadBounds();
            m_statusmanager = new StatusBarManager(statusBar, IsBusy);
        }

        /// <summary>
        /// Обработчик собатыия форма загрузилась
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e">Аргументы события</param>
        private void FormDocumentSettingsFmtPrim_Load(object sender, EventArgs e)
        {
            KSBase.ClientLogger.Debug("Открытие формы редактирования данных типа FMT_EDIT");
            m_dataLoaded = false;
            m_saveResult = false;
            SetVisiblePanel(-1);
            formatTree_Click(null, null);
            bwLoadData.RunWorkerAsync(m_property);
            m_statusmanager.StartProgress("Загрузка формата строки", false);
        }

        /// <summary>
        /// Выбор отиброжаемой на форме панели свойств
        /// </summary>
        /// <param name="index">Индекс выбранной панели</param>
        public void SetVisiblePanel(int index)
        {
            fieldPanel.Visible = false;
            functionPanel.Visible = false;
            conditionPanel.Visible = false;
            Infragistics.Win.Misc.UltraGroupBox panel=null;
            switch (index)
            {
                case 0:
                    panel = fieldPanel;
                    break;
                case 1:
                    panel = functionPanel;
                    break;
                case 2:
                    panel = conditionPanel;
                    break;
            }
            if (panel == null)
                return;
            panel.Left = fieldPanel.Left;
            panel.Top = fieldPanel.Top;
            panel.Visible = true;
        }

        /// <summary>
        /// Обработчик нажатия кнопки выхода
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e">Аргументы события</param>
        private void exitButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Обработчик события нажатия кноптки на панели инструментов
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e">Аргументы события</param>
        private void toolbarsManager_ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
        {
            if (e.Tool.Key.Equals("exitTool", StringComparison.InvariantCultureIgnoreCase))
            {
                exitButton_Click(null, null);
                return;
            }
            if (!m_dataLoaded)
                return;
            switch (e.Tool.Key)
            {
                case "newTool":
                    NewFieldFormat();
                    break;
                case "editTool":
                    EditFieldFormat();
                    break;
                case "deleteTool":
                    DeleteItem();
                    break;
                case "addLineTool":
                    AddItem();
                    break;
                case "copyTool":
                    CopyItem();
                    break;
                case "pasteTool":
                    PasteItem();
                    break;
                case "squeryTool":
                    SelectQuery();
                    break;
                case "exportTool":
                    ExportFormatString();
                    break;
            }
        }
        /// <summary>
        /// Определение нового элемента условия
        /// </summary>
        public void NewFieldFormat()
        {
            Infragistics.Win.UltraWinTree.UltraTreeNode node = m_property.ShowNewFieldForm();
            if (node == null)
                return;
            formatTree.ActiveNode = node;
            DataChanged=true;
            node.Selected = true;
            formatTree_Click(null, null);
        }


        /// <summary>
        /// Редактирование параметров элемента форматирования
        /// </summary>
        private void EditFieldFormat()
        {
            m_property.ShowFieldEditForm(m_currentNode);
            if (m_property.DataChanged)
                DataChanged = true;
        }

        /// <summary>
        /// Добавление нового элемента условия
        /// </summary>
        public void AddItem()
        {
            Infragistics.Win.UltraWinTree.UltraTreeNode node=m_property.AddItem(m_currentNode);
            if (node == null) return;
            
                node.Selected = true;
                formatTree.ActiveNode = node;
            formatTree_Click(null, null);
            DataChanged=true;
        }

        /// <summary>
        /// Удаление элемента условия
        /// </summary>
        public void DeleteItem()
        {
           Infragistics.Win.UltraWinTree.UltraTreeNode node=m_property.DeleteItem(m_currentNode);
           if ((node == null) && (formatTree.Nodes.Count>0))
           {
               MessageBox.Show("Ошибка удаления элемента", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
               return;
           }
           if (node != null)
           {
               formatTree.ActiveNode = node;
               node.Selected = true;
           }
           else
           {
               formatTree.ActiveNode = null;
           }
           formatTree_Click(null, null);
           DataChanged = true;
        }

        /// <summary>
        /// Отображение формата строки на форме
        /// </summary>
        private void DisplayFmtPrim()
        {
            if (m_property.RenderData(formatTree, fieldsCombo, funcCombo))
                m_dataLoaded = true;
            else
                MessageBox.Show("Ошибка вывода данных", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Загрузка формата строки
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e">Аргументы события</param>
        private void bwLoadData_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                var Fmtprim = (DocPropertyFmtPrim)e.Argument;
                var objectmanager = VALSANO.Web.SmartBudget.Service.ObjectManager.PrepareManager(Fmtprim);
                objectmanager.Load();
                e.Result = Fmtprim.LoadResult;
            }
            catch (Exception exc)
            {
                KSBase.ClientLogger.Error("Ошибка загрузки данных для FMR_PRIM", exc);
                e.Result = global::KSCommon.Services.ServiceWrapper.GetResultObject(null, exc);
            }

        }

        /// <summary>
        /// Вывод фотмата строки после его загрузки
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e">Аргументы события</param>
        private void bwLoadData_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            var res = e.Result as global::KSCommon.Services.ServerResult;
            if (KSCommon.CommonUtils.ShowErrMsg(res, "Ошибка получения данных формата строки. "))
            {
                this.Close();
                return;
            }
            DisplayFmtPrim();
        }
        
        /// <summary>
        /// Сохранение формата строк
        /// </summary>
        /// <returns>Результат сохранения фромата</returns>
        private global::KSCommon.Services.ServerResult SaveData()
        {
            KSBase.ClientLogger.Debug("Сохранение формата строки");
            m_statusmanager.StartProgress("Сохранение формата строки", false);
            global::KSCommon.Services.ServerResult resultdata;
            try
            {
                resultdata = m_property.SaveToWebService();
            }
            catch (Exception exc) 
            {
                KSBase.ClientLogger.Error("Ошибка сохранения данных для FMT_PRIM", exc);
                resultdata=global::KSCommon.Services.ServiceWrapper.GetResultObject(null, exc);
            }
            return resultdata;
        }

        /// <summary>
        /// Обработчик собатыия кнопки сохранения данных
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e">Аргументы события</param>
        private void saveButton_Click(object sender, EventArgs e)
        {
            if (bwSaveData.IsBusy)
                return;
            m_closeAfterSave = false;
            if (!m_dataLoaded)
                return;
            KSBase.ClientLogger.Debug("Сохранение формата строки");
            bwSaveData.RunWorkerAsync();
            m_statusmanager.StartProgress("Сохранение формата строки", false);
        }
        /// <summary>
        /// Обработчик события закрытия формы
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e">Аргументы события</param>
        private void FormDocumentSettingsFmtPrim_FormClosing(object sender, FormClosingEventArgs e)
        {
            KSBase.ClientLogger.Debug("Попытка закрытия формы данных типа FMT_STR");
            if (!DataChanged || IsBusy())
                return;
            e.Cancel = false;
            DialogResult result = MessageBox.Show("Сохранить измененные данные", "Внимание", MessageBoxButtons.YesNoCancel,
                                                  MessageBoxIcon.Question);
            if (result == DialogResult.Cancel)
            {
                e.Cancel = true;
                return;
            }
            if (result == DialogResult.Yes)
            {
                m_saveResult = !KSCommon.CommonUtils.ShowErrMsg(SaveData(), "Ошибка сохранения формата строки. ");
                e.Cancel = !m_saveResult;
            }
            if (e.Cancel)
                return;
            SaveBounds();
            KSBase.ClientLogger.Debug("Закрытие формы редактирования данных типа FMT_EDIT");
        }

        /// <summary>
        /// Обработчик события выбора элемента в дереве формата
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e">Аргументы события</param>
        private void formatTree_Click(object sender, EventArgs e)
        {
            m_nodeChanged = true;
            m_currentNode = formatTree.Nodes.Count > 0 ? formatTree.ActiveNode : null;
            bool editButtonEnable=(DocPropertyFmtPrim.IsField(m_currentNode) && m_dataLoaded);
            toolbarsManager.Tools["editTool"].SharedProps.Enabled = editButtonEnable;
            toolbarsManager.Tools["copyTool"].SharedProps.Enabled = editButtonEnable;
            if (editButtonEnable)
            {
                SetVisiblePanel(0);
                DocPropertyFmtPrim.InitFieldName(m_currentNode, fieldName);
            }
            if (m_dataLoaded && DocPropertyFmtPrim.IsFunction(m_currentNode))
            {
                SetVisiblePanel(1);
                DocPropertyFmtPrim.InitFunction(m_currentNode, notRadio, andRadio, orRadio);
            }
            if (m_dataLoaded && DocPropertyFmtPrim.IsCondition(m_currentNode))
            {
                SetVisiblePanel(2);
                DocPropertyFmtPrim.InitCondition(m_currentNode, fieldsCombo, funcCombo, condValue);
            }
            m_nodeChanged = false;
        }

        /// <summary>
        /// Обработчик события изменения наименования реквизита
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e">Аргументы события</param>
        private void fieldName_KeyUp(object sender, KeyEventArgs e)
        {
            if (!m_dataLoaded || m_currentNode == null)
                return;
            DataChanged = DocPropertyFmtPrim.ProcessFieldNameChange(m_currentNode, fieldName) || DataChanged;
        }

        /// <summary>
        /// Обработчик события изменения операции И ИЛИ НЕ
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e">Аргументы события</param>
        private void notRadio_Click(object sender, EventArgs e)
        {
            if (!m_dataLoaded || m_currentNode == null)
                return;
            DataChanged = DocPropertyFmtPrim.ProcessOperationChange(m_currentNode, notRadio, andRadio, orRadio) || DataChanged;
        }

        /// <summary>
        /// Обработчик события изменения реквизита условия
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e">Аргументы события</param>
        private void fieldsCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!m_dataLoaded || m_currentNode == null)
                return;
            var resFieldChange = m_property.ProcessFieldsChange(m_currentNode, fieldsCombo, condValue, !m_nodeChanged);
            if (!m_nodeChanged)
                DataChanged = resFieldChange || DataChanged;
        }

        /// <summary>
        /// обработчик события изменения операции условия
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e">Аргументы события</param>
        private void funcCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!m_dataLoaded || m_currentNode == null)
                return;
            var resFuncChange = DocPropertyFmtPrim.ProcessFunctionChange(m_currentNode, funcCombo);
            if (!m_nodeChanged)
                DataChanged = resFuncChange || DataChanged;
        }

        /// <summary>
        /// Обработчик события изменения значения условия
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e">Аргументы события</param>
        private void condValue_KeyUp(object sender, KeyEventArgs e)
        {
            if (!m_dataLoaded || m_currentNode == null) 
                return;
            var resValueChange = DocPropertyFmtPrim.ProcessCondValueChange(m_currentNode, condValue);
            if (!m_nodeChanged)
                DataChanged = resValueChange || DataChanged;
        }

        /// <summary>
        /// Копирование элемента форматирования
        /// </summary>
        private void CopyItem()
        {
            if (m_property.CopyItem(m_currentNode)) return;
            MessageBox.Show("Ошибка копирования элемента", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        
        /// <summary>
        /// Вставка элемента форматирования
        /// </summary>
        private void PasteItem()
        {
            if (!m_property.PasteItem())
                MessageBox.Show("Ошибка вставки элемента", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            else
                DataChanged = true;
        }

        /// <summary>
        /// Выбор запроса для формата строки 
        /// </summary>
        private void SelectQuery()
        {
            if (!m_property.SelectQuery()) return;
            FormDocumentSettingsFmtPrim_Load(null, null);
        }

        /// <summary>
        ///  Обработчик события двойного щелчка по полю условия с целью выбора значения из справочника
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e">Аргументы события</param>
        private void condValue_DoubleClick(object sender, EventArgs e)
        {
            if (!m_property.ShowConditionValuesForm(m_currentNode)) 
                return;
            formatTree_Click(null, null);
            DataChanged = true;
        }

        /// <summary>
        /// Обработчик события нажатия на кнопку выполнить
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e">Аргументы события</param>
        private void execButton_Click(object sender, EventArgs e)
        {
            if (!IsBusy())
                saveButton_Click(null,null);
            m_closeAfterSave = true;
        }

        /// <summary>
        /// Выгрузка формата строки выбранного запроса в Excel
        /// </summary>
        public void ExportFormatString()
        {
            DocPropertyFmtPrim.ShowExportForm();
        }
        /// <summary>
        /// гпределяет происходит ли какое-либо длительное действие
        /// </summary>
        /// <returns>Результат проверки</returns>
        private bool IsBusy()
        {
            if (statusBar == null || statusBar.IsDisposed)
                return false;
 		    return bwLoadData.IsBusy || bwSaveData.IsBusy;
        }

        /// <summary>
        /// Обработчик Выбора элемента в дереве 
        /// 
        /// </summary>
        /// <param name="sender">отправитель</param>
        /// <param name="e">аргументы</param>
        private void formatTree_AfterSelect(object sender, Infragistics.Win.UltraWinTree.SelectEventArgs e)
        {
            formatTree_Click(null, null);
        }

        /// <summary>
        /// Сохранение формата строки
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e">Аргументы события</param>
        private void bwSaveData_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            KSBase.ClientLogger.Debug("Сохранение формата строки");
            m_statusmanager.StartProgress("Сохранение формата строки", false);
            try
            {
                e.Result = m_property.SaveToWebService();
            }
            catch (Exception exc)
            {
                KSBase.ClientLogger.Error("Ошибка сохранения данных для FMT_PRIM", exc);
                e.Result = global::KSCommon.Services.ServiceWrapper.GetResultObject(null, exc);
            }
        }

        /// <summary>
        /// Обработчик события "сохранение формата строки завершено"
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e">Аргументы события</param>
        private void bwSaveData_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (KSCommon.CommonUtils.ShowErrMsg(e.Result as global::KSCommon.Services.ServerResult, "Ошибка сохранения формата строки. "))
                return;
            DataChanged = false;
            if (m_closeAfterSave)
                DialogResult=DialogResult.Yes;
        }
    }
}
