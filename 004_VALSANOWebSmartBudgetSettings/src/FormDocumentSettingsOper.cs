/*
 * Edits an operation automat, shown as a tree of operations, their functions and conditions,
 * through a dialog that hands almost all data work to the DocPropertyOper passed in. The load
 * handler starts bwGetOperData, and its completion handler draws the tree through RenderData.
 * Toolbar commands, tree clicks and the three condition combos then call into the same
 * DocPropertyOper and raise DataChanged, which drives the save controls. Saving calls the web
 * service on the UI thread and, where SQL generation is allowed, starts a rebuild on
 * bwLongOperationDo. That worker also runs export and import, steered by m_asyncOperMode and
 * m_asyncOperFlag, which must be set before RunWorkerAsync because DoWork reads them from the
 * worker thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.Service;

using global::KSCommon.Services;

using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinStatusBar;

namespace VALSANO.Web.SmartBudget.Settings
{
    public class FormDocumentSettingsOper : BoundsStorableForm
    {
        /// <summary>
        /// Selects what bwLongOperationDo_DoWork runs. Degault is the initial value; DoWork has no
        /// case for it, so the result stays null.
        /// </summary>
        enum LongOperationType {ReBuildAutomat, ExportAutomat, ImportAutomat, Degault};

        private readonly DocPropertyOper m_property; // Описатель операций
        private bool m_dataLoaded; // Данные загружены в окно

        private UltraTreeNode m_currentNode; // Выбранны узел
        private bool m_changeFlag; // Признак изменения данных
        private bool m_hasChangedFlag; // Признак того, что данные менялись
        private bool m_saveResult; // Результат сохранения
        private bool m_isValueInitializing; // Выполняется инициализация значения
        private bool m_bufferedData; // Есть ли в буфере обмена данные
        /// <summary>
        /// Its meaning depends on the mode. For export it says whether every top-level operation is
        /// exported; for import it says whether the existing automat is cleared first.
        /// </summary>
        private bool m_asyncOperFlag; // Очищать предыдущие данные при импорте
        /// <summary>
        /// Written on the UI thread just before bwLongOperationDo starts and read by both of its
        /// handlers. LongOperationRefused keeps it from changing while the worker runs.
        /// </summary>
        private LongOperationType m_asyncOperMode = LongOperationType.Degault; // Режим работы асинхронной процедуры
        private readonly StatusBarManager m_statusmanager; // Менеджер status бара
        /// <summary>
        /// Set by execButton_Click from the save result. The rebuild completion handler reads it to
        /// decide whether to close the form.
        /// </summary>
        private bool m_closeAfterGenerate; // Закрыть форму после пересоздания автомата

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Disposes the designer container. The controls and the two BackgroundWorkers were created
        /// with that container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The tool keys set here ("newOperTool", "pasteTool", …) are the strings that
        /// ultraToolbarsManager_ToolClick switches on and that operTree_Click, DataChanged and
        /// DataInBuffer look up in toolbarsManager.Tools. Renaming a key here without changing
        /// those lookups breaks them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinToolbars.UltraToolbar MainToolbar = new Infragistics.Win.UltraWinToolbars.UltraToolbar("MainToolbar");
            Infragistics.Win.UltraWinToolbars.ButtonTool newOperTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("newOperTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool delOperTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("delOperTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool addCondTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("addCondTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool editCondTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("editCondTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool delCondTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("delCondTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool cutTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("cutTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool copyTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("copyTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool pasteTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("pasteTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool exportTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("exportTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool importTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("importTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool saveTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("saveTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool printTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("printTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool checkTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("checkTool");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool refreshTool = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("refreshTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool downTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("downTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool upTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("upTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool exitTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("exitTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool newOperTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("newOperTool");
            Infragistics.Win.Appearance appearance22 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool delOperTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("delOperTool");
            Infragistics.Win.Appearance appearance23 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool addCondTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("addCondTool");
            Infragistics.Win.Appearance appearance24 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool editCondTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("editCondTool");
            Infragistics.Win.Appearance appearance25 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool delCondTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("delCondTool");
            Infragistics.Win.Appearance appearance26 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool cutTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("cutTool");
            Infragistics.Win.Appearance appearance27 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool copyTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("copyTool");
            Infragistics.Win.Appearance appearance28 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool pasteTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("pasteTool");
            Infragistics.Win.Appearance appearance29 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool exportTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("exportTool");
            Infragistics.Win.Appearance appearance30 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool importTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("importTool");
            Infragistics.Win.Appearance appearance31 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool saveTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("saveTool");
            Infragistics.Win.Appearance appearance32 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool printTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("printTool");
            Infragistics.Win.Appearance appearance33 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool checkTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("checkTool");
            Infragistics.Win.Appearance appearance34 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool downTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("downTool");
            Infragistics.Win.Appearance appearance35 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool upTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("upTool");
            Infragistics.Win.Appearance appearance36 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool exitTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("exitTool");
            Infragistics.Win.Appearance appearance37 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.PopupMenuTool refreshTool1 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("refreshTool");
            Infragistics.Win.Appearance appearance38 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool collapseAllTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("collapseAllTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool collapseAllTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("collapseAllTool");
            Infragistics.Win.UltraWinTree.Override override4 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel statusPanel = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel progressPanel = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel periodPanel = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDocumentSettingsOper));
            this.toolbarsManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.searchValue = new System.Windows.Forms.TextBox();
            this.searchDownButton = new Infragistics.Win.Misc.UltraButton();
            this.searchUpButton = new Infragistics.Win.Misc.UltraButton();
            this.operTree = new Infragistics.Win.UltraWinTree.UltraTree();
            this.ultraGroupBox1 = new Infragistics.Win.Misc.UltraGroupBox();
            this.dictButton = new Infragistics.Win.Misc.UltraButton();
            this.valueLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.fieldLabel = new System.Windows.Forms.Label();
            this.valueBox = new System.Windows.Forms.ComboBox();
            this.functionBox = new System.Windows.Forms.ComboBox();
            this.fieldBox = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.quitButton = new Infragistics.Win.Misc.UltraButton();
            this.saveButton = new Infragistics.Win.Misc.UltraButton();
            this.execButton = new Infragistics.Win.Misc.UltraButton();
            this.generateButton = new Infragistics.Win.Misc.UltraButton();
            this.bwGetOperData = new System.ComponentModel.BackgroundWorker();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.bwLongOperationDo = new System.ComponentModel.BackgroundWorker();
            this.statusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            ((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.operTree)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).BeginInit();
            this.ultraGroupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolbarsManager
            // 
            this.toolbarsManager.DesignerFlags = 1;
            this.toolbarsManager.DockWithinContainer = this;
            this.toolbarsManager.DockWithinContainerBaseType = typeof(VALSANO.Web.SmartBudget.Classes.BoundsStorableForm);
            this.toolbarsManager.ImageListSmall = this.imageList;
            this.toolbarsManager.LockToolbars = true;
            this.toolbarsManager.RuntimeCustomizationOptions = Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions.None;
            this.toolbarsManager.ShowFullMenusDelay = 500;
            this.toolbarsManager.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.Office2003;
            MainToolbar.DockedColumn = 0;
            MainToolbar.DockedRow = 0;
            addCondTool.InstanceProps.IsFirstInGroup = true;
            cutTool.InstanceProps.IsFirstInGroup = true;
            exportTool.InstanceProps.IsFirstInGroup = true;
            saveTool.InstanceProps.IsFirstInGroup = true;
            refreshTool.InstanceProps.IsFirstInGroup = true;
            exitTool.InstanceProps.IsFirstInGroup = true;
            MainToolbar.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            newOperTool,
            delOperTool,
            addCondTool,
            editCondTool,
            delCondTool,
            cutTool,
            copyTool,
            pasteTool,
            exportTool,
            importTool,
            saveTool,
            printTool,
            checkTool,
            refreshTool,
            downTool,
            upTool,
            exitTool});
            MainToolbar.Settings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
            MainToolbar.Settings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
            MainToolbar.Text = "MainToolbar";
            this.toolbarsManager.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            MainToolbar});
            appearance22.Image = "new.ico";
            newOperTool1.SharedProps.AppearancesSmall.Appearance = appearance22;
            newOperTool1.SharedProps.Caption = "Добавить объект";
            newOperTool1.SharedProps.ToolTipText = "Добавить операцию";
            appearance23.Image = "delete.ico";
            delOperTool1.SharedProps.AppearancesSmall.Appearance = appearance23;
            delOperTool1.SharedProps.Caption = "Удалить объект";
            delOperTool1.SharedProps.ToolTipText = "Удалить операцию";
            appearance24.Image = "rel_add.ico";
            addCondTool1.SharedProps.AppearancesSmall.Appearance = appearance24;
            addCondTool1.SharedProps.Caption = "Добавить элемент условия";
            addCondTool1.SharedProps.ToolTipText = "Добавить элементы условия";
            appearance25.Image = "dict_edit.ico";
            editCondTool1.SharedProps.AppearancesSmall.Appearance = appearance25;
            editCondTool1.SharedProps.Caption = "Изменить элемент условия";
            editCondTool1.SharedProps.ToolTipText = "Изменить элемент условия";
            appearance26.Image = "rel_del.ico";
            delCondTool1.SharedProps.AppearancesSmall.Appearance = appearance26;
            delCondTool1.SharedProps.Caption = "Удалить элемент условия";
            delCondTool1.SharedProps.ToolTipText = "Удалить элемент условия";
            appearance27.Image = "Cut.ico";
            cutTool1.SharedProps.AppearancesSmall.Appearance = appearance27;
            cutTool1.SharedProps.Caption = "Вырезать условие";
            cutTool1.SharedProps.ToolTipText = "Вырезать условие";
            appearance28.Image = "copy.ico";
            copyTool1.SharedProps.AppearancesSmall.Appearance = appearance28;
            copyTool1.SharedProps.Caption = "Скопировать условие";
            copyTool1.SharedProps.ToolTipText = "Скопировать условие";
            appearance29.Image = "Paste.ico";
            pasteTool1.SharedProps.AppearancesSmall.Appearance = appearance29;
            pasteTool1.SharedProps.Caption = "Вставить условие";
            pasteTool1.SharedProps.ToolTipText = "Вставить условие";
            appearance30.Image = "export.ico";
            exportTool1.SharedProps.AppearancesSmall.Appearance = appearance30;
            exportTool1.SharedProps.Caption = "Экспорт";
            exportTool1.SharedProps.ToolTipText = "Экспорт";
            appearance31.Image = "import.ico";
            importTool1.SharedProps.AppearancesSmall.Appearance = appearance31;
            importTool1.SharedProps.Caption = "Импорт";
            importTool1.SharedProps.ToolTipText = "Импорт";
            appearance32.Image = "Save.ico";
            saveTool1.SharedProps.AppearancesSmall.Appearance = appearance32;
            saveTool1.SharedProps.Caption = "Сохранить";
            saveTool1.SharedProps.ToolTipText = "Сохранить";
            appearance33.Image = "Print.ico";
            printTool1.SharedProps.AppearancesSmall.Appearance = appearance33;
            printTool1.SharedProps.Caption = "Печать";
            printTool1.SharedProps.ToolTipText = "Печать";
            appearance34.Image = "control.ico";
            checkTool1.SharedProps.AppearancesSmall.Appearance = appearance34;
            checkTool1.SharedProps.Caption = "Контроль автомата";
            checkTool1.SharedProps.ToolTipText = "Контроль автомата";
            appearance35.Image = "Down.ico";
            downTool1.SharedProps.AppearancesSmall.Appearance = appearance35;
            downTool1.SharedProps.Caption = "Вниз";
            downTool1.SharedProps.ToolTipText = "Вниз";
            appearance36.Image = "Up.ico";
            upTool1.SharedProps.AppearancesSmall.Appearance = appearance36;
            upTool1.SharedProps.Caption = "Вверх";
            upTool1.SharedProps.ToolTipText = "Вверх";
            appearance37.Image = "exit.ico";
            exitTool1.SharedProps.AppearancesSmall.Appearance = appearance37;
            exitTool1.SharedProps.Caption = "Выход";
            exitTool1.SharedProps.ToolTipText = "Выход";
            refreshTool1.DropDownArrowStyle = Infragistics.Win.UltraWinToolbars.DropDownArrowStyle.SeparateDropDownButton;
            refreshTool1.InstanceProps.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.Image;
            appearance38.Image = "refresh.ico";
            refreshTool1.SharedProps.AppearancesSmall.Appearance = appearance38;
            refreshTool1.SharedProps.Caption = "Обновить";
            refreshTool1.SharedProps.ToolTipText = "Обновить";
            refreshTool1.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            collapseAllTool});
            collapseAllTool1.SharedProps.Caption = "Свернуть все";
            this.toolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            newOperTool1,
            delOperTool1,
            addCondTool1,
            editCondTool1,
            delCondTool1,
            cutTool1,
            copyTool1,
            pasteTool1,
            exportTool1,
            importTool1,
            saveTool1,
            printTool1,
            checkTool1,
            downTool1,
            upTool1,
            exitTool1,
            refreshTool1,
            collapseAllTool1});
            this.toolbarsManager.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.ultraToolbarsManager_ToolClick);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "Paste.ico");
            this.imageList.Images.SetKeyName(1, "rel_add.ico");
            this.imageList.Images.SetKeyName(2, "rel_del.ico");
            this.imageList.Images.SetKeyName(3, "control.ico");
            this.imageList.Images.SetKeyName(4, "copy.ico");
            this.imageList.Images.SetKeyName(5, "Cut.ico");
            this.imageList.Images.SetKeyName(6, "delete.ico");
            this.imageList.Images.SetKeyName(7, "dict_edit.ico");
            this.imageList.Images.SetKeyName(8, "export.ico");
            this.imageList.Images.SetKeyName(9, "import.ico");
            this.imageList.Images.SetKeyName(10, "new.ico");
            this.imageList.Images.SetKeyName(11, "Save.ico");
            this.imageList.Images.SetKeyName(12, "Up.ico");
            this.imageList.Images.SetKeyName(13, "Down.ico");
            this.imageList.Images.SetKeyName(14, "exit.ico");
            this.imageList.Images.SetKeyName(15, "Print.ico");
            this.imageList.Images.SetKeyName(16, "refresh.ico");
            // 
            // _FormDocumentSettingsOper_Toolbars_Dock_Area_Left
            // 
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 28);
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Left.Name = "_FormDocumentSettingsOper_Toolbars_Dock_Area_Left";
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 319);
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Left.ToolbarsManager = this.toolbarsManager;
            // 
            // _FormDocumentSettingsOper_Toolbars_Dock_Area_Right
            // 
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(564, 28);
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Right.Name = "_FormDocumentSettingsOper_Toolbars_Dock_Area_Right";
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 319);
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Right.ToolbarsManager = this.toolbarsManager;
            // 
            // _FormDocumentSettingsOper_Toolbars_Dock_Area_Top
            // 
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Top.Name = "_FormDocumentSettingsOper_Toolbars_Dock_Area_Top";
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(564, 28);
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Top.ToolbarsManager = this.toolbarsManager;
            // 
            // _FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom
            // 
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 347);
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom.Name = "_FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom";
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(564, 0);
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.toolbarsManager;
            // 
            // searchValue
            // 
            this.searchValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.searchValue.Location = new System.Drawing.Point(91, 32);
            this.searchValue.Name = "searchValue";
            this.searchValue.Size = new System.Drawing.Size(389, 20);
            this.searchValue.TabIndex = 5;
            // 
            // searchDownButton
            // 
            this.searchDownButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.searchDownButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.VisualStudio2005ButtonToolbarCommand;
            this.searchDownButton.Location = new System.Drawing.Point(486, 30);
            this.searchDownButton.Name = "searchDownButton";
            this.searchDownButton.Size = new System.Drawing.Size(28, 23);
            this.searchDownButton.TabIndex = 6;
            this.searchDownButton.Text = "\\/";
            this.searchDownButton.Click += new System.EventHandler(this.searchDownButton_Click);
            // 
            // searchUpButton
            // 
            this.searchUpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.searchUpButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.VisualStudio2005ButtonToolbarCommand;
            this.searchUpButton.Location = new System.Drawing.Point(517, 30);
            this.searchUpButton.Name = "searchUpButton";
            this.searchUpButton.Size = new System.Drawing.Size(28, 23);
            this.searchUpButton.TabIndex = 7;
            this.searchUpButton.Text = "/\\";
            this.searchUpButton.Click += new System.EventHandler(this.searchUpButton_Click);
            // 
            // operTree
            // 
            this.operTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.operTree.HideSelection = false;
            this.operTree.Location = new System.Drawing.Point(5, 58);
            this.operTree.Name = "operTree";
            override4.NodeStyle = Infragistics.Win.UltraWinTree.NodeStyle.Standard;
            this.operTree.Override = override4;
            this.operTree.ScrollBounds = Infragistics.Win.UltraWinTree.ScrollBounds.ScrollToLastItem;
            this.operTree.Size = new System.Drawing.Size(552, 186);
            this.operTree.TabIndex = 8;
            this.operTree.AfterSelect += new Infragistics.Win.UltraWinTree.AfterNodeSelectEventHandler(this.operTree_AfterSelect);
            this.operTree.Click += new System.EventHandler(this.operTree_Click);
            // 
            // ultraGroupBox1
            // 
            this.ultraGroupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraGroupBox1.Controls.Add(this.dictButton);
            this.ultraGroupBox1.Controls.Add(this.valueLabel);
            this.ultraGroupBox1.Controls.Add(this.label3);
            this.ultraGroupBox1.Controls.Add(this.fieldLabel);
            this.ultraGroupBox1.Controls.Add(this.valueBox);
            this.ultraGroupBox1.Controls.Add(this.functionBox);
            this.ultraGroupBox1.Controls.Add(this.fieldBox);
            this.ultraGroupBox1.Location = new System.Drawing.Point(5, 250);
            this.ultraGroupBox1.Name = "ultraGroupBox1";
            this.ultraGroupBox1.Size = new System.Drawing.Size(552, 67);
            this.ultraGroupBox1.TabIndex = 9;
            // 
            // dictButton
            // 
            this.dictButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.dictButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.VisualStudio2005ButtonToolbarCommand;
            this.dictButton.Location = new System.Drawing.Point(518, 29);
            this.dictButton.Name = "dictButton";
            this.dictButton.Size = new System.Drawing.Size(28, 23);
            this.dictButton.TabIndex = 14;
            this.dictButton.Text = "...";
            this.dictButton.Click += new System.EventHandler(this.dictButton_Click);
            // 
            // valueLabel
            // 
            this.valueLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.valueLabel.AutoSize = true;
            this.valueLabel.Location = new System.Drawing.Point(419, 11);
            this.valueLabel.Name = "valueLabel";
            this.valueLabel.Size = new System.Drawing.Size(55, 13);
            this.valueLabel.TabIndex = 3;
            this.valueLabel.Text = "Значение";
            this.valueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(283, 11);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Оператор";
            // 
            // fieldLabel
            // 
            this.fieldLabel.AutoSize = true;
            this.fieldLabel.Location = new System.Drawing.Point(83, 11);
            this.fieldLabel.Name = "fieldLabel";
            this.fieldLabel.Size = new System.Drawing.Size(119, 13);
            this.fieldLabel.TabIndex = 3;
            this.fieldLabel.Text = "Поле или переменная";
            this.fieldLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // valueBox
            // 
            this.valueBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.valueBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.valueBox.FormattingEnabled = true;
            this.valueBox.Location = new System.Drawing.Point(344, 31);
            this.valueBox.Name = "valueBox";
            this.valueBox.Size = new System.Drawing.Size(170, 21);
            this.valueBox.TabIndex = 2;
            this.valueBox.SelectedIndexChanged += new System.EventHandler(this.valueBox_SelectedValueChanged);
            this.valueBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.valueBox_KeyUp);
            // 
            // functionBox
            // 
            this.functionBox.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
            this.functionBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.functionBox.FormattingEnabled = true;
            this.functionBox.Location = new System.Drawing.Point(257, 31);
            this.functionBox.Name = "functionBox";
            this.functionBox.Size = new System.Drawing.Size(87, 21);
            this.functionBox.TabIndex = 1;
            this.functionBox.SelectedIndexChanged += new System.EventHandler(this.functionBox_SelectedIndexChanged);
            // 
            // fieldBox
            // 
            this.fieldBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.fieldBox.FormattingEnabled = true;
            this.fieldBox.Location = new System.Drawing.Point(7, 31);
            this.fieldBox.Name = "fieldBox";
            this.fieldBox.Size = new System.Drawing.Size(250, 21);
            this.fieldBox.TabIndex = 0;
            this.fieldBox.SelectedIndexChanged += new System.EventHandler(this.fieldBox_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 35);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(82, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Строка поиска";
            // 
            // quitButton
            // 
            this.quitButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.quitButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.VisualStudio2005ButtonToolbarCommand;
            this.quitButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.quitButton.Location = new System.Drawing.Point(482, 320);
            this.quitButton.Name = "quitButton";
            this.quitButton.Size = new System.Drawing.Size(75, 23);
            this.quitButton.TabIndex = 14;
            this.quitButton.Text = "В&ыход";
            this.quitButton.Click += new System.EventHandler(this.quitButton_Click);
            // 
            // saveButton
            // 
            this.saveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.saveButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.VisualStudio2005ButtonToolbarCommand;
            this.saveButton.Location = new System.Drawing.Point(404, 320);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.TabIndex = 15;
            this.saveButton.Text = "&Сохранить";
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // execButton
            // 
            this.execButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.execButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.VisualStudio2005ButtonToolbarCommand;
            this.execButton.Location = new System.Drawing.Point(326, 320);
            this.execButton.Name = "execButton";
            this.execButton.Size = new System.Drawing.Size(75, 23);
            this.execButton.TabIndex = 16;
            this.execButton.Text = "&Выполнить";
            this.execButton.Click += new System.EventHandler(this.execButton_Click);
            // 
            // generateButton
            // 
            this.generateButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.generateButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.VisualStudio2005ButtonToolbarCommand;
            this.generateButton.Location = new System.Drawing.Point(248, 320);
            this.generateButton.Name = "generateButton";
            this.generateButton.Size = new System.Drawing.Size(75, 23);
            this.generateButton.TabIndex = 17;
            this.generateButton.Text = "Ген. SQL";
            this.generateButton.Click += new System.EventHandler(this.generateButton_Click);
            // 
            // bwGetOperData
            // 
            this.bwGetOperData.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwGetOperData_DoWork);
            this.bwGetOperData.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwGetOperData_RunWorkerCompleted);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "sql";
            this.saveFileDialog.FileName = "Automat_Export";
            this.saveFileDialog.Filter = "Файлы SQL(*.sql) | *.sql";
            this.saveFileDialog.Title = "Экспорт автомата";
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "sql";
            this.openFileDialog.FileName = "Automat_Export";
            this.openFileDialog.Filter = "Файлы SQL(*.sql) | *.sql";
            this.openFileDialog.Title = "Импорт автомата";
            // 
            // bwLongOperationDo
            // 
            this.bwLongOperationDo.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwLongOperationDo_DoWork);
            this.bwLongOperationDo.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwLongOperationDo_RunWorkerCompleted);
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 347);
            this.statusBar.Name = "statusBar";
            statusPanel.Key = "status";
            statusPanel.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Automatic;
            statusPanel.WrapText = Infragistics.Win.DefaultableBoolean.False;
            progressPanel.Key = "progress";
            progressPanel.ProgressBarInfo.Label = "Кэширование";
            progressPanel.ProgressBarInfo.Maximum = 500;
            progressPanel.ProgressBarInfo.Value = 50;
            progressPanel.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.ProgressBar;
            progressPanel.Width = 300;
            periodPanel.Key = "period";
            periodPanel.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Automatic;
            periodPanel.ToolTipText = "Расчетный период";
            periodPanel.WrapText = Infragistics.Win.DefaultableBoolean.False;
            this.statusBar.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
            statusPanel,
            progressPanel,
            periodPanel});
            this.statusBar.Size = new System.Drawing.Size(564, 23);
            this.statusBar.TabIndex = 30;
            this.statusBar.Text = "ultraStatusBar1";
            this.statusBar.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.Office2007;
            // 
            // FormDocumentSettingsOper
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.quitButton;
            this.ClientSize = new System.Drawing.Size(564, 370);
            this.Controls.Add(this.generateButton);
            this.Controls.Add(this.execButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.quitButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.ultraGroupBox1);
            this.Controls.Add(this.operTree);
            this.Controls.Add(this.searchUpButton);
            this.Controls.Add(this.searchDownButton);
            this.Controls.Add(this.searchValue);
            this.Controls.Add(this._FormDocumentSettingsOper_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._FormDocumentSettingsOper_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._FormDocumentSettingsOper_Toolbars_Dock_Area_Top);
            this.Controls.Add(this._FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom);
            this.Controls.Add(this.statusBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(570, 402);
            this.Name = "FormDocumentSettingsOper";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Автомат операций";
            this.Load += new System.EventHandler(this.FormDocumentSettingsOper_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormDocumentSettingsOper_FormClosing);
            this.Resize += new System.EventHandler(this.FormDocumentSettingsOper_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.operTree)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).EndInit();
            this.ultraGroupBox1.ResumeLayout(false);
            this.ultraGroupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager toolbarsManager;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormDocumentSettingsOper_Toolbars_Dock_Area_Left;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormDocumentSettingsOper_Toolbars_Dock_Area_Right;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormDocumentSettingsOper_Toolbars_Dock_Area_Top;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom;
        private System.Windows.Forms.ImageList imageList;
        private UltraButton searchUpButton;
        private UltraButton searchDownButton;
        private TextBox searchValue;
        private UltraGroupBox ultraGroupBox1;
        private UltraTree operTree;
        private Label label2;
        private UltraButton dictButton;
        private Label valueLabel;
        private Label label3;
        private Label fieldLabel;
        private ComboBox valueBox;
        private ComboBox functionBox;
        private ComboBox fieldBox;
        private UltraButton generateButton;
        private UltraButton execButton;
        private UltraButton saveButton;
        private UltraButton quitButton;
        /// <summary>
        /// Loads the automat structure off the UI thread. It is started only by the load handler.
        /// </summary>
        private BackgroundWorker bwGetOperData;
        private SaveFileDialog saveFileDialog;
        private OpenFileDialog openFileDialog;
        /// <summary>
        /// Shared by rebuild, export and import, so only one of them can run at a time.
        /// </summary>
        private BackgroundWorker bwLongOperationDo;
        private UltraStatusBar statusBar;

        /// <summary>
        /// Есть ли изменения в форме
        /// </summary>
        public bool DataChanged
        {
            // Holds unsaved edits. The setter keeps the save button, the execute button and the
            // save tool in step with it.
            get { return m_changeFlag; }
            private set
            {
                // A true-to-false change happens after a successful save or a reload.
                // DataHasChanged can then still report that edits were made during the form's
                // lifetime.
                if (m_changeFlag && !value)
                {
                    // Если данные были, а теперь их нет - запоминаем признак
                    m_hasChangedFlag = true;
                }
                m_changeFlag = value;
                saveButton.Enabled = m_changeFlag;
                execButton.Enabled = m_changeFlag;
                // Every assignment refreshes the three controls, even when the value does not
                // change, so writing DataChanged = DataChanged just re-syncs the buttons.
                toolbarsManager.Tools["saveTool"].SharedProps.Enabled = m_changeFlag;
            }
        }

        /// <summary>
        /// Были ли изменения в форме
        /// </summary>
        public bool DataHasChanged
        {
            // Set once and never cleared in this form. It stays true after the first time
            // DataChanged drops from true to false.
            get { return m_hasChangedFlag; }
        }

        /// <summary>
        /// Свойство, показывающее наличие данных в буфере обмена
        /// </summary>
        protected bool DataInBuffer
        {
            // Tracks only what this form has cut or copied through m_property. The setter enables
            // the paste tool to match.
            get { return m_bufferedData; }
            private set
            {
                m_bufferedData = value;
                toolbarsManager.Tools["pasteTool"].SharedProps.Enabled = value;
            }
        }

        #region Инициализация класса описателя операции
        /// <summary>
        /// Инициализация класса
        /// </summary>
        /// <param name="operProp">объект параметров операции</param>
        public FormDocumentSettingsOper(DocPropertyOper operProp)
        {
            // Logs before InitializeComponent runs, so it reads only the passed object, not any
            // control.
            ClientLogger.Debug(string.Format("Создание экземпляра класса для формы данных типа OPERATION[{0}]", operProp.PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.SETTING_PROP]));
            // Must run before the StatusBarManager is created, because statusBar is built here.
            InitializeComponent();

            // Инициализация свойств
            m_property = operProp;

            // IsBusy is passed as a delegate, so the manager can check both workers whenever it
            // needs to.
            m_statusmanager = new StatusBarManager(statusBar, IsBusy);

            // Инициализируем положение формы на экран
            LoadBounds();
        }
        #endregion

        #region Загрузка формы
        /// <summary>
        /// Загрузка данных в форму
        /// </summary>
        private void FormDocumentSettingsOper_Load(object sender, EventArgs e)
        {
            // Also serves as the refresh and post-import reload path, called with null arguments.
            ClientLogger.Debug("Открытие(обновление) формы редактирования данных типа OPERATION");
            // Recomputes tool and editor enablement before the tree is cleared. On the first load
            // m_dataLoaded is still false, so every node-dependent tool and combo is disabled.
            operTree_Click(null, null);
            operTree.Nodes.Clear();
            // Видимость кнопки сохранить
            generateButton.Visible = false;

            // On a refresh with pending edits, this drop to false also sets m_hasChangedFlag.
            DataChanged = false;
            DataInBuffer = false;

            // Запускаем получение данных для интерфейса
            bwGetOperData.RunWorkerAsync();
            // Progress starts after the worker is launched. IsBusy then sees bwGetOperData as
            // busy.
            m_statusmanager.StartProgress("Получение структуры автомата", false);
        }

        /// <summary>
        /// Вывод дерева операций в элементе управления
        /// </summary>
        private void DisplayAutomat()
        {
            // RenderData fills the tree, the three condition combos and the dictionary button.
            // m_dataLoaded, which unlocks toolbar commands and saving, is set only when it
            // succeeds.
            if (m_property.RenderData(operTree, fieldBox, functionBox, valueBox, dictButton))
            {
                m_dataLoaded = true; // Данные загружены
                // The SQL-generation button, hidden at load, appears only if the property object
                // allows generation.
                generateButton.Visible = m_property.AllowSqlGen;

                Text = m_property.Caption;
            }
            else
            {
                // Ошибка
                MessageBox.Show("Ошибка вывода данных", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // A render failure closes the dialog. FormClosing still runs, but DataChanged was
                // reset at load, so no save prompt appears.
                Close();
            }
        }

        /// <summary>
        /// Выполнение получения данных для запроса
        /// </summary>
        private void bwGetOperData_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread and must not touch controls.
            try
            {
                ObjectManager manager = ObjectManager.PrepareManager(m_property);
                manager.Load();
                // The result comes from m_property.LoadResult after the manager loads, not from
                // Load's return value.
                e.Result = m_property.LoadResult;
            }
            catch(Exception ex)
            {
                ClientLogger.Error("Ошибка загрузки данных для OPERATION", ex);
                // Exceptions are turned into a result object rather than rethrown, so the
                // completion handler shows them like server errors.
                e.Result = ServiceWrapper.GetResultObject(default(object), ex);
            }
        }

        /// <summary>
        /// Конец асинхронного получения деталей документа
        /// </summary>
        private void bwGetOperData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // ShowErrMsg returning true is treated as an error already shown to the user, and the
            // dialog closes without drawing anything.
            if (CommonUtils.ShowErrMsg(e.Result as ServerResult, "Ошибка получения данных. "))
            {
                // Если есть ошибка, закрываемся
                Close();
                return;
            }

            DisplayAutomat();
        }
        #endregion

        #region Обработка команд из тулбара

        /// <summary>
        /// Щелчок по элементу управления из тулбара
        /// </summary>
        private void ultraToolbarsManager_ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
        {
            // Закрытие формы
            if (toolbarsManager.ActiveTool.Key.Equals("exitTool", StringComparison.InvariantCultureIgnoreCase))
            {
                // Checked before the m_dataLoaded guard, so exit works while data is still
                // loading.
                Close();
                return;
            }

            // Every other command is ignored until the automat has been rendered.
            if (!m_dataLoaded || toolbarsManager.ActiveTool == null)
            {
                return;
            }
            
            switch (toolbarsManager.ActiveTool.Key)
            {
                // Добавление новой операции
                case "newOperTool":
                    UltraTreeNode newNode = m_property.ShowNewOperationForm();
                    // The OR keeps an earlier pending change: a cancelled dialog (null node) never
                    // clears the flag.
                    DataChanged = DataChanged || newNode != null;
                    operTree.ActiveNode = newNode;
                    if (newNode != null)
                    {
                        newNode.Selected = true;
                    }
                    // Re-evaluates the tool states for the new selection, or for no selection when
                    // the dialog was cancelled.
                    operTree_Click(null, null);
                    break;

                // Удаление операции или функции
                case "delCondTool":
                // One handler serves both tools. m_property.DeleteElem decides from the active
                // node what is removed.
                case "delOperTool":
                    if (m_property.DeleteElem(operTree.ActiveNode))
                    {
                        DataChanged = true;
                    }
                    else
                    {
                        MessageBox.Show("Ошибка удаления элемента", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    break;

                // Добавление условия
                case "addCondTool":
                    UltraTreeNode newCond = m_property.ShowNewConditionForm(operTree.ActiveNode);
                    DataChanged = DataChanged || newCond != null;
                    if (newCond != null)
                    {
                        operTree.ActiveNode = newCond;
                        newCond.Selected = true;
                        operTree_Click(null, null);
                    }
                    break;
                
                // Редактирование условия
                case "editCondTool":
                    // Static call. It edits the active node itself, and the tree and combos are
                    // refreshed only when it reports a change.
                    if (DocPropertyOper.ShowEditFunctionForm(operTree.ActiveNode))
                    {
                        DataChanged = true;
                        operTree_Click(null, null);
                    }
                    break;

                // Вырезание операции или функции
                case "cutTool":
                    // Cutting changes the automat and fills the buffer. Copying below fills only
                    // the buffer and leaves DataChanged alone.
                    if (m_property.CutNode(operTree.ActiveNode))
                    {
                        DataChanged = true;
                        DataInBuffer = true;
                    }
                    else
                    {
                        MessageBox.Show("Ошибка вырезания элемента", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);                
                    }
                    break;

                // Копирование операции или функции
                case "copyTool":
                    if (m_property.CopyNode(operTree.ActiveNode))
                    {
                        DataInBuffer = true;
                    }
                    else
                    {
                        MessageBox.Show("Ошибка копирования элемента", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    break;

                // Вставка операции или функции
                case "pasteTool":
                    ClientLogger.Debug("Вставляем элемент дерева");
                    // Paste targets either a function node or an operation with no children. An
                    // operation whose only child is a function is redirected to that function.
                    // Example: an operation holding one function pastes into that function; an
                    // operation with two children is skipped silently, with no message.
                    UltraTreeNode toNode = operTree.ActiveNode;
                    // Если это нода операции, то вставляем в первый элемент условия
                    if (DocPropertyOper.IsOperation(toNode) && toNode.Nodes.Count ==1 && DocPropertyOper.IsFunction(toNode.Nodes[0]))
                    {
                        toNode = toNode.Nodes[0];
                    }

                    // Если мы выбрали функцию или пустую операцию - выполняем вставку
                    if ((!DocPropertyOper.IsOperation(toNode) || toNode.Nodes.Count!=0) && !DocPropertyOper.IsFunction(toNode))
                    {
                        break;
                    }
                    else
                    {
                        // Копирование родителя
                        if (m_property.PasteNode(toNode))
                        {
                            DataChanged = true;
                            // The buffer is cleared after a paste, so each cut or copy can be
                            // pasted once.
                            DataInBuffer = false;
                        }
                        else
                        {
                            MessageBox.Show("Ошибка вставки элемента", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    break;

                // Экспорт автомата
                case "exportTool":
                    ExportAutomat();
                    break;

                // Импорт автомата
                case "importTool":
                    ImportAutomat();
                    break;

                // Сохранение автомата
                case "saveTool":
                    SaveAutomat();
                    break;

                case "printTool":
                    // Static call. It uses nothing from this form's state.
                    DocPropertyOper.PrintAutomat();
                    break;

                case "checkTool":
                    CheckAutomat();
                    break;
                
                // Обновление формы
                case "refreshTool":
                    // Reuses the load handler. Edits are discarded without a prompt, and the drop
                    // of DataChanged sets m_hasChangedFlag.
                    FormDocumentSettingsOper_Load(null, null);
                    break;

                // Свернуть дерево
                case "collapseAllTool":
                    operTree.CollapseAll();
                    break;

                case "upTool":
                case "downTool":
                    if (operTree.ActiveNode != null)
                    {
                        // Only the node's position among its siblings is passed. The direction
                        // flag is true for the down tool and false for up.
                        int activeChildIdx = operTree.ActiveNode.Index;

                        if (m_property.MoveOperationOneStep(activeChildIdx, toolbarsManager.ActiveTool.Key.Equals("downTool", StringComparison.InvariantCultureIgnoreCase)))
                        {
                            operTree.ActiveNode.Selected = true;
                            operTree.ActiveNode.BringIntoView(true);

                            // The OR with true always leaves the flag set after a successful move.
                            DataChanged = DataChanged || true;
                        }
                    }
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Клик по кнопке ВЫХОД
        /// </summary>
        private void quitButton_Click(object sender, EventArgs e)
        {
            // Закрытие формы
            Close();
        }

        /// <summary>
        /// Обработка щелчка по дереву
        /// </summary>
        private void operTree_Click(object sender, EventArgs e)
        {
            // Caches the active node. The combo handlers and the dictionary button act on this
            // cached node, not on operTree.ActiveNode.
            m_currentNode = operTree.ActiveNode;

            // Every flag is false until the data is loaded, so before that all node tools and the
            // condition editor are disabled.
            bool elemSelected = m_currentNode != null && m_dataLoaded;
            bool operSelected = elemSelected && DocPropertyOper.IsOperation(m_currentNode);
            bool funcSelected = elemSelected && DocPropertyOper.IsFunction(m_currentNode);
            bool condSelected = elemSelected && DocPropertyOper.IsCondition(m_currentNode);

            // Кнопки удаления операции и условия
            toolbarsManager.Tools["delOperTool"].SharedProps.Enabled = operSelected;
            // Conditions can be added under any loaded node type. Edit needs a function, and
            // delete, cut and copy need a function or a condition.
            toolbarsManager.Tools["addCondTool"].SharedProps.Enabled = elemSelected;
            toolbarsManager.Tools["editCondTool"].SharedProps.Enabled = funcSelected;
            toolbarsManager.Tools["delCondTool"].SharedProps.Enabled = funcSelected || condSelected;
            toolbarsManager.Tools["cutTool"].SharedProps.Enabled = funcSelected || condSelected;
            toolbarsManager.Tools["copyTool"].SharedProps.Enabled = funcSelected || condSelected;
            toolbarsManager.Tools["upTool"].SharedProps.Enabled = operSelected;
            toolbarsManager.Tools["downTool"].SharedProps.Enabled = operSelected;

            fieldBox.Enabled = condSelected;
            functionBox.Enabled = condSelected;
            valueBox.Enabled = condSelected;
            // Raised around the combo setup, so SelectedIndexChanged events fired while the combos
            // are filled for the selected condition do not count as user edits.
            m_isValueInitializing = true;
            dictButton.Enabled = elemSelected && DocPropertyOper.HasDictionary(m_currentNode);

            if (condSelected)
            {
                // Only condition nodes load values into the combos. For other nodes the combos are
                // just disabled, and their old contents stay.
                m_property.SetConditionCombos(m_currentNode);
            }

            m_isValueInitializing = false;
        }

        /// <summary>
        /// Изменение выбора в комбобоксе поля данных
        /// </summary>
        private void fieldBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Guards against events raised while a non-condition node is cached, including those
            // fired by InitializeComponent-time setup.
            if (!DocPropertyOper.IsCondition(m_currentNode))
            {
                return;
            }
            // The second argument is true only for a user change, so programmatic selection during
            // initialisation is handled differently by ProcessFieldChange.
            m_property.ProcessFieldChange(m_currentNode, !m_isValueInitializing);
            dictButton.Enabled = DocPropertyOper.HasDictionary(m_currentNode);
            DataChanged = DataChanged || !m_isValueInitializing;

            // A field with no operator gets the first operator entry. Setting SelectedIndex also
            // raises functionBox's own handler when the index actually changes.
            if (functionBox.SelectedIndex < 0)
            {   // Если функция не выбрана - выбираем равно
                functionBox.SelectedIndex = 0;
                m_property.ProcessFunctionChange(m_currentNode);
            }
            // The previous value no longer fits a new field. Clearing it raises
            // valueBox_SelectedValueChanged whenever an item was selected.
            valueBox.SelectedIndex = -1;
        }

        /// <summary>
        /// Изменение выбора в комбобоксе функция
        /// </summary>
        private void functionBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!DocPropertyOper.IsCondition(m_currentNode))
            {
                return;
            }
            m_property.ProcessFunctionChange(m_currentNode);
            // As with the other combos, a change marks the data dirty only when it comes from the
            // user, not from operTree_Click's setup.
            DataChanged = DataChanged || !m_isValueInitializing;
        }

        /// <summary>
        /// Изменение значения в комбобоксе значения 
        /// </summary>
        private void valueBox_SelectedValueChanged(object sender, EventArgs e)
        {
            if (!DocPropertyOper.IsCondition(m_currentNode))
            {
                return;
            }

            m_property.ProcessValueChange(m_currentNode);
            DataChanged = DataChanged || !m_isValueInitializing;

            // A value chosen before any operator gets the first operator entry, the same as in the
            // field handler.
            if (functionBox.SelectedIndex < 0)
            {
                functionBox.SelectedIndex = 0;
                m_property.ProcessFunctionChange(m_currentNode);
            }
        }

        /// <summary>
        ///  Реакция на нажатие кнопки в комбо значения
        /// </summary>
        private void valueBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Every key release reruns the value handler. Keyboard navigation in the drop-down
            // list is processed even when SelectedIndexChanged is not what the code relies on.
            valueBox_SelectedValueChanged(null, null);
        }

        /// <summary>
        /// Событие закрытия окна
        /// </summary>
        private void FormDocumentSettingsOper_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Bounds are saved before the change check, so size and position persist on every
            // close attempt, even a cancelled one.
            ClientLogger.Debug("Попытка закрытия формы данных типа OPERATION");
            // Запоминаем размер и положение
            SaveBounds();
            // Если ничего не менялось - выходим
            if (!DataChanged)
            {
                return; 
            }

            // Cancel is reset to false here; the rest of the handler decides whether to keep it.
            // Outcomes: Cancel keeps the form open; Yes saves and stays open only if the save
            // failed; No closes and drops the edits.
            e.Cancel = false;

            // Спрашиваем пользователя, надо ли сохранить данные
            DialogResult res = MessageBox.Show("Сохранить измененные данные", "Внимание", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (res == DialogResult.Cancel)
            {
                e.Cancel = true;
                return;
            }

            if (res == DialogResult.Yes)
            {
                // Runs SaveAutomat synchronously. Any rebuild it starts is asynchronous and may
                // still be running as the form closes.
                saveButton_Click(null, null);
                e.Cancel = !m_saveResult;
            }
            
            if (!e.Cancel)
            {
                ClientLogger.Debug("Закрытие формы данных типа OPERATION");
            }
        }

        /// <summary>
        /// Сохранение операции в WEB-сервисе
        /// </summary>
        private void saveButton_Click(object sender, EventArgs e)
        {
            SaveAutomat();
        }

        /// <summary>
        /// Сохранение и выполнение автомата операций
        /// </summary>
        private void execButton_Click(object sender, EventArgs e)
        {
            saveButton_Click(null, null);
            // Read after SaveAutomat returns. The rebuild completion handler runs later on the UI
            // thread, so the value is already in place when it checks whether to close. A failed
            // save leaves it false.
            m_closeAfterGenerate = m_saveResult;
        }

        /// <summary>
        /// Выполнение контроля автомата
        /// </summary>
        private void CheckAutomat()
        {
            string msg;
            // The message from m_property is shown only on failure; success shows a fixed text.
            if (m_property.CheckAutomat(out msg))
            {
                MessageBox.Show("Контроль автомата пройден успешно", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(msg, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Сохранение изменений в обработчике
        /// </summary>
        private void SaveAutomat()
        {
            // Before loading finishes nothing is saved, and m_saveResult keeps its previous value.
            if (!m_dataLoaded)
            {
                return;
            }
            ClientLogger.Debug("Сохранение данных типа OPER");
            m_statusmanager.StartProgress("Сохранение автомата", false);
            // Получаем данные, отправляем на сервер...
            try
            {
                // A synchronous web-service call on the UI thread. S is read as the success flag,
                // and any exception is logged and counted as a failure.
                m_saveResult = m_property.SaveToWebService().S;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Необработанная ошибка сохранения данных типа Refer", ex);
                m_saveResult = false;
            }

            if (!m_saveResult)
            {
                ClientLogger.Error(string.Format("Ошибка сохранения автомата операций.{0}", m_property.SaveErrorMessage));
                MessageBox.Show(m_property.SaveErrorMessage, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // On failure DataChanged stays true, so the save controls remain enabled and
                // closing will prompt again.
                return;
            }

            if (m_property.AllowSqlGen)
            {
                // The stored-procedure rebuild is started as a background job. Save counts as done
                // even if that job is refused or later fails.
                generateButton_Click(null, null);
            }
            else
            {
                MessageBox.Show("Для пересоздания хранимой процедуры обратитесь к системному администратору.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            // Cleared only after a successful save. Through the DataChanged setter this also
            // records that changes were made.
            DataChanged = false;
        }
        /// <summary>
        /// Нажатие на кнопку экспорта автомата на панели инструментов
        /// </summary>
        private void ExportAutomat()
        {
            // Checked before any prompt, so a busy worker refuses the export without asking
            // anything.
            if (LongOperationRefused())
                return;
            // Запрашиваем подтверждение, если есть изменения в автомате 
            if (DataChanged)
            {
                DialogResult res = MessageBox.Show("Внимание! Несохраненные данные экспортированы не будут! Продолжить?", "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (res != DialogResult.Yes)
                {
                    return;
                }
            }

            // Example: with 3 top-level operations, all 3 checked gives flag true and 2 checked
            // gives false. With none checked, the user's answer sets the flag, and the empty array
            // is still passed either way.
            string[] elements = m_property.GetCheckedOperations();
            m_asyncOperFlag = elements.Length == operTree.Nodes.Count;
            if (elements.Length == 0)
            {
                DialogResult res =
                    MessageBox.Show("Не отмечены объекты для экспорта. Экспортировать все объекты?", "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                m_asyncOperFlag = res == DialogResult.Yes;
            }
            ClientLogger.Debug("Выполнение экспорта автомата");
            m_statusmanager.StartProgress("Экспорт автомата", false);

            m_asyncOperMode = LongOperationType.ExportAutomat;
            // The array travels as the worker argument, while mode and flag go through fields read
            // in DoWork.
            bwLongOperationDo.RunWorkerAsync(elements);
        }

        /// <summary>
        /// Нажатие на кнопку импорта автомата на панели инструментов
        /// </summary>
        private void ImportAutomat()
        {
            if (LongOperationRefused())
                return;
            // The file is read completely before the user confirms the import, so a read error is
            // reported before any data-loss question.
            if (openFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // Читаем файл, который выбрал пользователь
            string fileData = "";
            Stream stream = null;
            bool readRes;
            try
            {
                stream = openFileDialog.OpenFile();
                StreamReader reader = new StreamReader(stream);
                fileData = reader.ReadToEnd();
                readRes = true;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка чтения импортируемых данных", ex);
                readRes = false;
            }
            finally
            {
                if (stream != null)
                {
                    // Only the underlying stream is closed in finally, whether or not reading
                    // succeeded.
                    stream.Close();
                }
            }

            if (!readRes)
            {
                MessageBox.Show("Ошибка чтения импортируемых данных", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Запрашиваем подтверждения, потеря данных
            if (MessageBox.Show("Произвести импорт автомата? Несохраненные данные будут утеряны.", "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            // Как вставлять в базу данных - перезаписать или вставить
            DialogResult res = MessageBox.Show("Импортировать с удалением предыдущего автомата?", "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            // Yes means the existing automat is removed before the import; this is passed on
            // through m_asyncOperFlag.
            bool clearRes = res == DialogResult.Yes;

            ClientLogger.Debug("Выполнение импорта автомата");
            m_asyncOperMode = LongOperationType.ImportAutomat;
            m_asyncOperFlag = clearRes;
            // The file text is the worker argument. Progress starts only after the worker is
            // launched.
            bwLongOperationDo.RunWorkerAsync(fileData);
            m_statusmanager.StartProgress("Импорт автомата", false);
        }

        /// <summary>
        /// Запустить форму редактирования условия отбора
        /// </summary>
        private void dictButton_Click(object sender, EventArgs e)
        {
            // m_currentNode may be any node type here; the button is enabled only when
            // HasDictionary says so. A cancelled edit leaves the tree and DataChanged untouched.
            if (!m_property.ShowCondEditForm(m_currentNode))
            {
                return;
            }
            operTree_Click(null, null);
            DataChanged = true;
        }

        #region Пересоздание автоматической части обработчика
        /// <summary>
        /// Пересоздание хранимой процедуры
        /// </summary>
        private void generateButton_Click(object sender, EventArgs e)
        {
            ClientLogger.Debug("Пересоздание хранимой процедуры автомата");
            // Called both from the button and from SaveAutomat, so a busy worker refuses the
            // rebuild in either case.
            if (LongOperationRefused())
                return;
            m_asyncOperMode = LongOperationType.ReBuildAutomat;
            bwLongOperationDo.RunWorkerAsync();
            m_statusmanager.StartProgress("Пересоздание хранимой процедуры автомата", false);
        }

        /// <summary>
        /// Выполнение асинхронной работы
        /// </summary>
        private void bwLongOperationDo_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread and only forwards to m_property. Each branch must return a
            // ServerResult for the completion handler.
            switch (m_asyncOperMode)
            {
                case LongOperationType.ReBuildAutomat:
                    // Takes no argument. The export and import branches read the argument passed
                    // to RunWorkerAsync by their starters.
                    e.Result = m_property.ReBuildAutomat();
                    break;
                case LongOperationType.ExportAutomat:
                    e.Result = m_property.ExportAutomat(e.Argument as string[], m_asyncOperFlag);
                    break;
                case LongOperationType.ImportAutomat:
                    e.Result = m_property.ImportAutomat(e.Argument as string, m_asyncOperFlag);
                    break;
            }
        }

        /// <summary>
        /// Обработка завершения асинхронной работы
        /// </summary>
        private void bwLongOperationDo_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Errors that ShowErrMsg reports end the handler here, so the cast below runs only
            // when it finds none.
            if (CommonUtils.ShowErrMsg(e.Result as ServerResult, "Ошибка выполнения операции. "))
            {
                return;
            }

            // Тут идет обработка результата при различных вариантах
            ServerResult result = (ServerResult)e.Result;
            switch (m_asyncOperMode)
            {
                case LongOperationType.ReBuildAutomat:
                    if (!result.S)
                    {
                        MessageBox.Show("Ошибка пересоздания автомата. " + result.U, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        // Only a successful rebuild started through execButton closes the form.
                        // Closing goes through FormClosing, where DataChanged is already false
                        // after the save.
                        if (m_closeAfterGenerate)
                        {
                            quitButton_Click(null, null);
                        }
                    }
                    break;

                case LongOperationType.ExportAutomat:
                    if (!result.S)
                    {
                        MessageBox.Show("Ошибка экспорта автомата. " + result.U, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    }
                    // An export result is expected to be a ServerQueryResult carrying the document
                    // as a string in D.
                    string exportDoc =((ServerQueryResult) result).D as string;
                    // This marker, compared case-insensitively, means there is nothing to write,
                    // so no file dialog is shown.
                    if (!"$NO_EXPORT$".Equals(exportDoc, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (saveFileDialog.ShowDialog() != DialogResult.OK)
                        {
                            // Cancelling the file dialog discards the exported text; exporting
                            // again needs a new server call.
                            return;
                        }
                        // Сохраняем в выбранный файл
                        StreamWriter writer = null;
                        try
                        {
                            Stream stream = saveFileDialog.OpenFile();
                            writer = new StreamWriter(stream);
                            writer.Write(exportDoc);
                        }
                        catch (Exception ex)
                        {
                            ClientLogger.Error("Ошибка сохранения экспортируемого файла", ex);
                            MessageBox.Show("Ошибка сохранения файла", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        finally
                        {
                            if (writer != null)
                            {
                                writer.Close();
                            }
                        }
                    }
                    break;

                case LongOperationType.ImportAutomat:
                    if (result.S)
                    {
                        // A successful import reloads the whole form through the load handler,
                        // discarding any edits on screen without a prompt.
                        FormDocumentSettingsOper_Load(null, null);
                    }
                    else
                    {
                        MessageBox.Show("Ошибка импорта автомата. " + result.U, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    break;
            }
        }
        #endregion

        #region Поиск по дереву настроек
        /// <summary>
        /// Поиск вверх
        /// </summary>
        private void searchUpButton_Click(object sender, EventArgs e)
        {
            // The second argument is true for searching upward and false for downward. Search
            // reports whether a match was found; on a match nothing more happens here.
            if (m_property.Search(searchValue.Text, true))
            {
                return;
            }
            MessageBox.Show("Текст не найден", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);
            operTree.Focus();
        }

        /// <summary>
        /// Поиск вниз
        /// </summary>
        private void searchDownButton_Click(object sender, EventArgs e)
        {
            if (m_property.Search(searchValue.Text, false))
            {
                return;
            }
            MessageBox.Show("Текст не найден", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);
            operTree.Focus();
        }
        #endregion

        /// <summary>
        /// Есть ли запущенные в фоновом режиме операции
        /// </summary>
        private bool IsBusy()
        {
            // Если форма закрылась, а асинхронная операция еще была в работе, возвращаем false - после закрытия формы не будет доступа к статусбару
            if (statusBar == null || statusBar.IsDisposed)
            {
                // Reports idle once the status bar is gone, so the StatusBarManager stops working
                // with a disposed control when a worker finishes after the form closes.
                return false;
            }
            return bwGetOperData.IsBusy || bwLongOperationDo.IsBusy;
        }

        /// <summary>
        /// Export, import and rebuild share one worker: while it runs, another of them is refused
        /// with a notice
        /// </summary>
        private bool LongOperationRefused()
        {
            if (!bwLongOperationDo.IsBusy)
                return false;
            MessageBox.Show("Выполняется другая операция. Повторите попытку позже.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return true;
        }

        #region Обработка событий контролов
        /// <summary>
        /// Событие изменения размера окна
        /// </summary>
        private void FormDocumentSettingsOper_Resize(object sender, EventArgs e)
        {
            // Изменение ширины контролов
            fieldBox.Width = functionBox.Left - fieldBox.Left;
            // The value box keeps its right edge and starts where the operator box ends, and the
            // field box stretches up to the operator box. Example: if the operator box ends up at
            // Left 300, width 87, and the value box spans 430–600, the field box becomes 300−7 =
            // 293 wide and the value box becomes Left 387, width 213.
            valueBox.Width = (valueBox.Left + valueBox.Width) - (functionBox.Left + functionBox.Width);
            valueBox.Left = functionBox.Left + functionBox.Width;

            // Выравнивание ярлыков
            fieldLabel.Left = fieldBox.Left + (fieldBox.Width / 2) - (fieldLabel.Width/2);
            // Both labels are centred over their recomputed boxes. The operator label is left
            // alone.
            valueLabel.Left = valueBox.Left + (valueBox.Width / 2) - (valueLabel.Width / 2);
        }
        #endregion

        /// <summary>
        /// Keyboard and programmatic selection go through the same enablement logic as a mouse
        /// click.
        /// </summary>
        private void operTree_AfterSelect(object sender, SelectEventArgs e)
        {
            operTree_Click(null, null);
        }

    }
}
