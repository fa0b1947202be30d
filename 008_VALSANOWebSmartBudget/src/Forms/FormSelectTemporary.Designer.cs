using Infragistics.Win.UltraWinToolbars;
namespace VALSANO.Web.SmartBudget.Forms
{
    partial class FormSelectTemporary
    {
        /// <summary> 
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary> 
        /// Обязательный метод для поддержки конструктора - не изменяйте 
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinTree.Override overrideProp = new Infragistics.Win.UltraWinTree.Override();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSelectTemporary));
            Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar1 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("UltraToolbar1");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool1 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("execTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("selectAll");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("deselectAll");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool3 = new Infragistics.Win.UltraWinToolbars.ButtonTool("clearAll");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool4 = new Infragistics.Win.UltraWinToolbars.ButtonTool("markDelete");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool5 = new Infragistics.Win.UltraWinToolbars.ButtonTool("markUnload");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool6 = new Infragistics.Win.UltraWinToolbars.ButtonTool("refreshTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool7 = new Infragistics.Win.UltraWinToolbars.ButtonTool("closeTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool28 = new Infragistics.Win.UltraWinToolbars.ButtonTool("deselectAll");
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool29 = new Infragistics.Win.UltraWinToolbars.ButtonTool("markDelete");
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool30 = new Infragistics.Win.UltraWinToolbars.ButtonTool("markUnload");
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool31 = new Infragistics.Win.UltraWinToolbars.ButtonTool("closeTool");
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool32 = new Infragistics.Win.UltraWinToolbars.ButtonTool("clearAll");
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool2 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("execTool");
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool33 = new Infragistics.Win.UltraWinToolbars.ButtonTool("loadData");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool34 = new Infragistics.Win.UltraWinToolbars.ButtonTool("fillCache");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool35 = new Infragistics.Win.UltraWinToolbars.ButtonTool("loadData");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool36 = new Infragistics.Win.UltraWinToolbars.ButtonTool("selectAll");
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool37 = new Infragistics.Win.UltraWinToolbars.ButtonTool("refreshTool");
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool38 = new Infragistics.Win.UltraWinToolbars.ButtonTool("fillCache");
            this.cacheTree = new Infragistics.Win.UltraWinTree.UltraTree();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.openMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.cancelFileItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cancelDirectoryItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteFileItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteDirectoryItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unloadFileItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unloadDirectoryItem = new System.Windows.Forms.ToolStripMenuItem();
            this.refreshFileItem = new System.Windows.Forms.ToolStripMenuItem();
            this.refreshDirectoryItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.toolbarsManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this._FormSelectTemporary_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormSelectTemporary_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormSelectTemporary_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormSelectTemporary_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            ((System.ComponentModel.ISupportInitialize)(this.cacheTree)).BeginInit();
            this.contextMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).BeginInit();
            this.SuspendLayout();
            // 
            // cacheTree
            // 
            this.cacheTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cacheTree.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.cacheTree.Location = new System.Drawing.Point(12, 29);
            this.cacheTree.Name = "cacheTree";
            this.cacheTree.NodeConnectorColor = System.Drawing.SystemColors.ControlDark;
            overrideProp.AllowCopy = Infragistics.Win.DefaultableBoolean.False;
            overrideProp.AllowCut = Infragistics.Win.DefaultableBoolean.False;
            overrideProp.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            overrideProp.AllowPaste = Infragistics.Win.DefaultableBoolean.False;
            overrideProp.NodeStyle = Infragistics.Win.UltraWinTree.NodeStyle.CheckBox;
            this.cacheTree.Override = overrideProp;
            this.cacheTree.ScrollBounds = Infragistics.Win.UltraWinTree.ScrollBounds.ScrollToFill;
            this.cacheTree.Size = new System.Drawing.Size(520, 256);
            this.cacheTree.TabIndex = 0;
            this.cacheTree.AfterCheck += new Infragistics.Win.UltraWinTree.AfterNodeChangedEventHandler(this.cacheTree_AfterCheck);
            this.cacheTree.MouseClick += new System.Windows.Forms.MouseEventHandler(this.cacheTree_MouseClick);
            this.cacheTree.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.cacheTree_MouseDoubleClick);
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openMenuItem,
            this.toolStripSeparator1,
            this.cancelFileItem,
            this.cancelDirectoryItem,
            this.deleteFileItem,
            this.deleteDirectoryItem,
            this.unloadFileItem,
            this.unloadDirectoryItem,
            this.refreshFileItem,
            this.refreshDirectoryItem});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new System.Drawing.Size(165, 208);
            this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_Opening);
            // 
            // openMenuItem
            // 
            this.openMenuItem.Name = "openMenuItem";
            this.openMenuItem.Size = new System.Drawing.Size(164, 22);
            this.openMenuItem.Text = "Редактировать";
            this.openMenuItem.Click += new System.EventHandler(this.openMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(161, 6);
            // 
            // cancelFileItem
            // 
            this.cancelFileItem.Image = global::BrateVik.Properties.Resources.doc;
            this.cancelFileItem.Name = "cancelFileItem";
            this.cancelFileItem.Size = new System.Drawing.Size(164, 22);
            this.cancelFileItem.Text = "Отменить";
            this.cancelFileItem.Click += new System.EventHandler(this.unDeleteItem_Click);
            // 
            // cancelDirectoryItem
            // 
            this.cancelDirectoryItem.Image = global::BrateVik.Properties.Resources.folder;
            this.cancelDirectoryItem.Name = "cancelDirectoryItem";
            this.cancelDirectoryItem.Size = new System.Drawing.Size(164, 22);
            this.cancelDirectoryItem.Text = "Отменить";
            this.cancelDirectoryItem.Click += new System.EventHandler(this.unDeleteItem_Click);
            // 
            // deleteFileItem
            // 
            this.deleteFileItem.Image = ((System.Drawing.Image)(resources.GetObject("deleteFileItem.Image")));
            this.deleteFileItem.Name = "deleteFileItem";
            this.deleteFileItem.Size = new System.Drawing.Size(164, 22);
            this.deleteFileItem.Text = "Удалить";
            this.deleteFileItem.Click += new System.EventHandler(this.deleteItem_Click);
            // 
            // deleteDirectoryItem
            // 
            this.deleteDirectoryItem.Image = global::BrateVik.Properties.Resources.folder_del;
            this.deleteDirectoryItem.Name = "deleteDirectoryItem";
            this.deleteDirectoryItem.Size = new System.Drawing.Size(164, 22);
            this.deleteDirectoryItem.Text = "Удалить";
            this.deleteDirectoryItem.Click += new System.EventHandler(this.deleteItem_Click);
            // 
            // unloadFileItem
            // 
            this.unloadFileItem.Image = global::BrateVik.Properties.Resources.doc_unload;
            this.unloadFileItem.Name = "unloadFileItem";
            this.unloadFileItem.Size = new System.Drawing.Size(164, 22);
            this.unloadFileItem.Text = "Выгрузить";
            this.unloadFileItem.Click += new System.EventHandler(this.unloadFileItem_Click);
            // 
            // unloadDirectoryItem
            // 
            this.unloadDirectoryItem.Image = global::BrateVik.Properties.Resources.folder_unload;
            this.unloadDirectoryItem.Name = "unloadDirectoryItem";
            this.unloadDirectoryItem.Size = new System.Drawing.Size(164, 22);
            this.unloadDirectoryItem.Text = "Выгрузить";
            this.unloadDirectoryItem.Click += new System.EventHandler(this.unloadFileItem_Click);
            // 
            // refreshFileItem
            // 
            this.refreshFileItem.Image = global::BrateVik.Properties.Resources.doc_update;
            this.refreshFileItem.Name = "refreshFileItem";
            this.refreshFileItem.Size = new System.Drawing.Size(164, 22);
            this.refreshFileItem.Text = "Обновить";
            this.refreshFileItem.Click += new System.EventHandler(this.refreshFileItem_Click);
            // 
            // refreshDirectoryItem
            // 
            this.refreshDirectoryItem.Image = global::BrateVik.Properties.Resources.folder_update;
            this.refreshDirectoryItem.Name = "refreshDirectoryItem";
            this.refreshDirectoryItem.Size = new System.Drawing.Size(164, 22);
            this.refreshDirectoryItem.Text = "Обновить";
            this.refreshDirectoryItem.Click += new System.EventHandler(this.refreshDirectoryItem_Click);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.Filter = "Пакет файлов SmartБюджет (*.smdz)|*.smdz";
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "Пакет файлов SmartБюджет (*.smdz)|*.smdz";
            // 
            // toolbarsManager
            // 
            this.toolbarsManager.DesignerFlags = 1;
            this.toolbarsManager.DockWithinContainer = this;
            this.toolbarsManager.DockWithinContainerBaseType = typeof(VALSANO.Web.SmartBudget.Classes.BoundsStorableForm);
            this.toolbarsManager.LockToolbars = true;
            this.toolbarsManager.ShowFullMenusDelay = 500;
            ultraToolbar1.DockedColumn = 0;
            ultraToolbar1.DockedRow = 0;
            ultraToolbar1.FloatingLocation = new System.Drawing.Point(50, 162);
            ultraToolbar1.FloatingSize = new System.Drawing.Size(102, 126);
            popupMenuTool1.InstanceProps.IsFirstInGroup = true;
            buttonTool1.InstanceProps.IsFirstInGroup = true;
            buttonTool3.InstanceProps.IsFirstInGroup = true;
            buttonTool7.InstanceProps.IsFirstInGroup = true;
            ultraToolbar1.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            popupMenuTool1,
            buttonTool1,
            buttonTool2,
            buttonTool3,
            buttonTool4,
            buttonTool5,
            buttonTool6,
            buttonTool7});
            ultraToolbar1.Text = "UltraToolbar1";
            this.toolbarsManager.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            ultraToolbar1});
            this.toolbarsManager.ToolbarSettings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
            this.toolbarsManager.ToolbarSettings.AllowDockBottom = Infragistics.Win.DefaultableBoolean.False;
            this.toolbarsManager.ToolbarSettings.AllowDockLeft = Infragistics.Win.DefaultableBoolean.False;
            this.toolbarsManager.ToolbarSettings.AllowDockRight = Infragistics.Win.DefaultableBoolean.False;
            this.toolbarsManager.ToolbarSettings.AllowDockTop = Infragistics.Win.DefaultableBoolean.False;
            this.toolbarsManager.ToolbarSettings.AllowFloating = Infragistics.Win.DefaultableBoolean.False;
            this.toolbarsManager.ToolbarSettings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
            appearance1.Image = global::BrateVik.Properties.Resources.unmark;
            buttonTool28.SharedPropsInternal.AppearancesSmall.Appearance = appearance1;
            buttonTool28.SharedPropsInternal.Caption = "Снять выделение";
            appearance2.Image = global::BrateVik.Properties.Resources.folder_del;
            buttonTool29.SharedPropsInternal.AppearancesSmall.Appearance = appearance2;
            buttonTool29.SharedPropsInternal.Caption = "Отметить для удаления";
            appearance3.Image = global::BrateVik.Properties.Resources.folder_unload;
            buttonTool30.SharedPropsInternal.AppearancesSmall.Appearance = appearance3;
            buttonTool30.SharedPropsInternal.Caption = "Отметить для выгрузки";
            appearance4.Image = global::BrateVik.Properties.Resources.exit;
            buttonTool31.SharedPropsInternal.AppearancesSmall.Appearance = appearance4;
            buttonTool31.SharedPropsInternal.Caption = "Закрыть";
            appearance5.Image = global::BrateVik.Properties.Resources.folder;
            buttonTool32.SharedPropsInternal.AppearancesSmall.Appearance = appearance5;
            buttonTool32.SharedPropsInternal.Caption = "Сбросить состояние";
            popupMenuTool2.DropDownArrowStyle = Infragistics.Win.UltraWinToolbars.DropDownArrowStyle.Flat;
            popupMenuTool2.Settings.ToolDisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText;
            appearance6.Image = global::BrateVik.Properties.Resources.eod;
            popupMenuTool2.SharedPropsInternal.AppearancesSmall.Appearance = appearance6;
            popupMenuTool2.SharedPropsInternal.Caption = "Выполнить";
            buttonTool34.InstanceProps.IsFirstInGroup = true;
            popupMenuTool2.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool33,
            buttonTool34});
            buttonTool35.SharedPropsInternal.Caption = "Загрузить...";
            appearance7.Image = global::BrateVik.Properties.Resources.galka;
            buttonTool36.SharedPropsInternal.AppearancesSmall.Appearance = appearance7;
            buttonTool36.SharedPropsInternal.Caption = "Выделить все";
            buttonTool36.SharedPropsInternal.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText;
            appearance8.Image = global::BrateVik.Properties.Resources.folder_update;
            buttonTool37.SharedPropsInternal.AppearancesSmall.Appearance = appearance8;
            buttonTool37.SharedPropsInternal.Caption = "Отметить для обновления";
            buttonTool38.SharedPropsInternal.Caption = "Заполнить кэш...";
            this.toolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool28,
            buttonTool29,
            buttonTool30,
            buttonTool31,
            buttonTool32,
            popupMenuTool2,
            buttonTool35,
            buttonTool36,
            buttonTool37,
            buttonTool38});
            this.toolbarsManager.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.toolbarsManager_ToolClick);
            // 
            // _FormSelectTemporary_Toolbars_Dock_Area_Right
            // 
            this._FormSelectTemporary_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormSelectTemporary_Toolbars_Dock_Area_Right.BackColor = System.Drawing.SystemColors.Control;
            this._FormSelectTemporary_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._FormSelectTemporary_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormSelectTemporary_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(544, 27);
            this._FormSelectTemporary_Toolbars_Dock_Area_Right.Name = "_FormSelectTemporary_Toolbars_Dock_Area_Right";
            this._FormSelectTemporary_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 266);
            this._FormSelectTemporary_Toolbars_Dock_Area_Right.ToolbarsManager = this.toolbarsManager;
            // 
            // _FormSelectTemporary_Toolbars_Dock_Area_Left
            // 
            this._FormSelectTemporary_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormSelectTemporary_Toolbars_Dock_Area_Left.BackColor = System.Drawing.SystemColors.Control;
            this._FormSelectTemporary_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._FormSelectTemporary_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormSelectTemporary_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 27);
            this._FormSelectTemporary_Toolbars_Dock_Area_Left.Name = "_FormSelectTemporary_Toolbars_Dock_Area_Left";
            this._FormSelectTemporary_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 266);
            this._FormSelectTemporary_Toolbars_Dock_Area_Left.ToolbarsManager = this.toolbarsManager;
            // 
            // _FormSelectTemporary_Toolbars_Dock_Area_Bottom
            // 
            this._FormSelectTemporary_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormSelectTemporary_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.SystemColors.Control;
            this._FormSelectTemporary_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._FormSelectTemporary_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormSelectTemporary_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 293);
            this._FormSelectTemporary_Toolbars_Dock_Area_Bottom.Name = "_FormSelectTemporary_Toolbars_Dock_Area_Bottom";
            this._FormSelectTemporary_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(544, 0);
            this._FormSelectTemporary_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.toolbarsManager;
            // 
            // _FormSelectTemporary_Toolbars_Dock_Area_Top
            // 
            this._FormSelectTemporary_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormSelectTemporary_Toolbars_Dock_Area_Top.BackColor = System.Drawing.SystemColors.Control;
            this._FormSelectTemporary_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._FormSelectTemporary_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormSelectTemporary_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._FormSelectTemporary_Toolbars_Dock_Area_Top.Name = "_FormSelectTemporary_Toolbars_Dock_Area_Top";
            this._FormSelectTemporary_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(544, 27);
            this._FormSelectTemporary_Toolbars_Dock_Area_Top.ToolbarsManager = this.toolbarsManager;
            // 
            // FormSelectTemporary
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(544, 293);
            this.Controls.Add(this.cacheTree);
            this.Controls.Add(this._FormSelectTemporary_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._FormSelectTemporary_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._FormSelectTemporary_Toolbars_Dock_Area_Top);
            this.Controls.Add(this._FormSelectTemporary_Toolbars_Dock_Area_Bottom);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(540, 300);
            this.Name = "FormSelectTemporary";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Менеджер кэша";
            this.Load += new System.EventHandler(this.FormSelectTemporary_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormSelectTemporary_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormSelectTemporary_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.cacheTree)).EndInit();
            this.contextMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Infragistics.Win.UltraWinTree.UltraTree cacheTree;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        private System.Windows.Forms.ToolStripMenuItem cancelFileItem;
        private System.Windows.Forms.ToolStripMenuItem cancelDirectoryItem;
        private System.Windows.Forms.ToolStripMenuItem deleteFileItem;
        private System.Windows.Forms.ToolStripMenuItem deleteDirectoryItem;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.ToolStripMenuItem unloadFileItem;
        private System.Windows.Forms.ToolStripMenuItem unloadDirectoryItem;
        private UltraToolbarsManager toolbarsManager;
        private UltraToolbarsDockArea _FormSelectTemporary_Toolbars_Dock_Area_Left;
        private UltraToolbarsDockArea _FormSelectTemporary_Toolbars_Dock_Area_Right;
        private UltraToolbarsDockArea _FormSelectTemporary_Toolbars_Dock_Area_Top;
        private UltraToolbarsDockArea _FormSelectTemporary_Toolbars_Dock_Area_Bottom;
        private System.Windows.Forms.ToolStripMenuItem openMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem refreshFileItem;
        private System.Windows.Forms.ToolStripMenuItem refreshDirectoryItem;
    }
}
