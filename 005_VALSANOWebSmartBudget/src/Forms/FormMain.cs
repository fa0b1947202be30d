/*
 * Runs the program's MDI main window. On load it starts an asynchronous fetch of complex settings,
 * builds a one-popup main menu, opens a navigator window and subscribes to a static manager state
 * event. The caption is rebuilt from user, server, database and connection mode whenever the load
 * completes or the state changes, and gains the complex title as a prefix once data is loaded.
 * Every menu click is forwarded to a plugin looked up by key, which receives the form name and
 * tool key. On closing it cancels a pending load, saves bounds, unsubscribes and stores the
 * tabbed-MDI choice.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Infragistics.Win.UltraWinTabbedMdi;
using Infragistics.Win.UltraWinToolbars;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.Service;

namespace VALSANO.Web.SmartBudget.Forms
{
	/// <summary>
	/// Main Form for the SmartБюджет
	/// </summary>
	public class FormMain : BoundsStorableForm
	{
		/// <summary>
		/// Worker returned by LoadAsync, kept so FormClosing can cancel a load still in progress;
		/// the completion handler sets it back to null.
		/// </summary>
		private System.ComponentModel.BackgroundWorker m_currentWorker;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private Infragistics.Win.UltraWinTabbedMdi.UltraTabbedMdiManager ultraTabbedMdiManager;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormMain_Toolbars_Dock_Area_Left;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager utm;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormMain_Toolbars_Dock_Area_Right;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormMain_Toolbars_Dock_Area_Top;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormMain_Toolbars_Dock_Area_Bottom;
		private delegate void SetFormTitleDelegate(string title);
		/// <summary>
		/// Raw caption as last assigned; the Text getter returns this, not the prefixed string
		/// actually shown in base.Text.
		/// </summary>
		private string m_text;

		private void SetPrefixedTitle(string text)
		{
			// With title "T" and text "[a@b::c, Автономный]" the window shows "T : [a@b::c,
			// Автономный]".
			base.Text = $"{ComplexData.Title} : {text}";
		}

		private void SetTitle(string text)
		{
			base.Text = text;
		}

		/// <summary>
		/// The designer's assignment of "Главная форма" in InitializeComponent already runs through
		/// this setter, so before data is loaded that caption is shown without a prefix.
		/// </summary>
		public override string Text
		{
			get { return m_text; }
			set
			{
				m_text = value;

				// Whether to prefix is decided at assignment time, so a caption set before loading
				// stays unprefixed until Text is assigned again.
				if (ComplexData.Loaded)
				{
					if (InvokeRequired)
					{
						var d = new SetFormTitleDelegate(SetPrefixedTitle);
						// Invoke blocks the calling thread until the UI thread has applied the
						// caption, so the setter is safe to call from a worker thread.
						Invoke(d, new object[] { m_text });
					}
					else
					{
						SetPrefixedTitle(m_text);
					}
				}
				else
				{
					if (InvokeRequired)
					{
						var d = new SetFormTitleDelegate(SetTitle);
						Invoke(d, new object[] { m_text });
					}
					else
					{
						SetTitle(m_text);
					}
				}
			}
		}

		/// <summary>
		/// Constructs the form. 
		/// </summary>
		public FormMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// LoadBounds pairs with SaveBounds in FormClosing, and ShowMDITabbed applies the saved
			// view choice before the form appears.
			utm.MdiMergeable = false;
			ShowMDITabbed(SmartClientSettings.TabbedMdiView);
			LoadBounds();

			//
			// Окончательная настройка ресурсов
			//
			var customizer = Infragistics.Win.UltraWinToolbars.Resources.Customizer;
			// Replaces the toolbar library's built-in MDI and customisation captions with Russian
			// text through its global customizer.
			customizer.SetCustomizedString("MdiCommandArrangeIcons", "&Упорядочить");
			customizer.SetCustomizedString("MdiCommandCascade", "&Каскадом");
			customizer.SetCustomizedString("MdiCommandCloseWindows", "&Закрыть все");
			customizer.SetCustomizedString("MdiCommandMinimizeWindows", "М&инимизировать");
			customizer.SetCustomizedString("MdiCommandTileHorizontal", "По &горизонтали");
			customizer.SetCustomizedString("MdiCommandTileVertical", "По &вертикали");
			customizer.SetCustomizedString("MdiCommandTileVertical", "По &вертикали");
			customizer.SetCustomizedString("AddRemoveButtons", "&Инструментарий");
			customizer.SetCustomizedString("Customize", "&Настроить");
			customizer.SetCustomizedString("ResetToolbar", "&Поумолчанию");
			customizer.SetCustomizedString("QuickCustomizeToolTipXP", "Настроить");
			//
			customizer = Infragistics.Win.UltraWinTabbedMdi.Resources.Customizer;
			customizer.SetCustomizedString("MenuItemCancel", "&Отмена");
			customizer.SetCustomizedString("MenuItemClose", "&Закрыть");
			customizer.SetCustomizedString("MenuItemNewHorizontalGroup", "Новая &горизонтальная группа");
			customizer.SetCustomizedString("MenuItemNewVerticalGroup", "Новая &вертикальная группа");
			customizer.SetCustomizedString("MenuItemMoveToNextGroup", "Переместить в &следующую группу");
			customizer.SetCustomizedString("MenuItemMoveToPreviousGroup", "Переместить в &предыдущую группу");
		}

		private void FormMain_Load(object sender, System.EventArgs e)
		{
			// Load Complex Data until Main Form load 
			var mgr = ObjectManager.PrepareManager(new ComplexData());
			// A null manager means the user cancelled the load; no worker is started and the
			// caption stays unprefixed.
			if (mgr != null)
			{
				mgr.Loaded += getComplexData_Completed;
				m_currentWorker = mgr.LoadAsync();
			}
			else
				ClientLogger.Debug("Пользователь отменил загрузку настроек комплекса  с сервера");

			// The menu and navigator are created whether or not the settings load was started.
			BuildMainMenu(utm);
			
			var nav = new FormNavigator();
			nav.Show();

			// Static subscription; FormClosing removes it again.
			ObjectManager.StateChanged += StateChangedHandle;
		}

		/// <summary>
		/// Creates the tools, registers them with the manager, links the two view options into a
		/// single-choice group, then nests them: view options under "mdv_style", that and the
		/// window list under "window", and "window" on the menu bar.
		/// </summary>
		private void BuildMainMenu(UltraToolbarsManager toolbarManager)
		{
			// Создаем единственную панель главного меню
			UltraToolbar mainMenuToolbar = UToolbarsBuilder.CreateToolbarObject(toolbarManager, UToolbarType.TT_MENU, "main_menu",
				"Главное меню программы");
			// Инструментарий
			ToolBase menuTools = UToolbarsBuilder.CreateToolBase(UToolsType.TT_POPUP_MENU, "window", "&Окно");
			// Список окон
			ToolBase mdiListTools = UToolbarsBuilder.CreateToolBase(UToolsType.TT_POPUP_MDI_TOOLS, "mdilist", "Окна");
			// Список опций отображения 
			ToolBase mdiViewTools = UToolbarsBuilder.CreateToolBase(UToolsType.TT_POPUP_MENU, "mdv_style", "&Отображать");

			// Default MDI
			ToolBase mdvDefault = UToolbarsBuilder.CreateToolBase(UToolsType.TT_OPTION_LIST_OPTION, "mds_default", "&Окна");
			// Tabbed MDI
			ToolBase mdvTabbed = UToolbarsBuilder.CreateToolBase(UToolsType.TT_OPTION_LIST_OPTION, "mds_tabbed", "&Вкладки");

			// The initially checked option mirrors the saved setting, matching what the
			// constructor applied through ShowMDITabbed.
			if (SmartClientSettings.TabbedMdiView)
				((StateButtonTool)mdvTabbed).Checked = true;
			else
				((StateButtonTool)mdvDefault).Checked = true;

			// Регистрируем панель
			toolbarManager.Toolbars.Add(mainMenuToolbar);
			// Регистрируем инструментарий
			toolbarManager.Tools.AddRange(new ToolBase[] { menuTools, mdiListTools, mdiViewTools, mdvDefault, mdvTabbed });
			// Создаем список опций
			UToolbarsBuilder.AddOptionGroup(toolbarManager, "mdi_style", false, "mds_default", "mds_tabbed");
			// Составляем список опций MDIViewStyle
			UToolbarsBuilder.FillPopup(toolbarManager, "mdv_style",
				"mds_default",
				"mds_tabbed");
			//Составляем список инструментов Window
			UToolbarsBuilder.FillPopup(toolbarManager, "window",
				"mdv_style",
				"mdilist");
			//Составляем panel MainMenu
			UToolbarsBuilder.FillToolbar(toolbarManager, "main_menu",
				"window");

			// регистрируем обработчик
			toolbarManager.ToolClick += utm_ToolClick;
		}

		private void utm_ToolClick(object sender, ToolClickEventArgs e)
		{
			// No key is handled here; the plugin receives the form name and the clicked tool key,
			// for example "mds_tabbed".
			ExecutePlugin("SmartBudget.FormMenuCommand()", new object[] {Name, e.Tool.Key});
		}

		/// <summary>
		/// A missing plugin is only logged; missing call parameters or any exception during the
		/// call also show an error box.
		/// </summary>
		protected virtual void ExecutePlugin(string pluginCallStr, object[] args)
		{
			string pluginKey;

			// Получаем ключ плагина из pluginCallStr
			Utils.ExtractPluginArguments(pluginCallStr, out pluginKey);

			// Получаем сам плагин по ключу
			IPluginInterface pluginInterface = AssemblyHandler.GetPluginInterface(pluginKey);
			ClientLogger.Debug(string.Format("Получение интерфейса плагина [{0}].", pluginKey));
			if (pluginInterface == null)
			{
				ClientLogger.Debug(string.Format("Интерфейс не найден [{0}].", pluginKey));
				return;
			}

			try
			{
				//Получаем информацию о параметрах плагина (CallParametersAttribute)
				var callAttributes = Utils.GetCallParameters(pluginInterface);
				if (callAttributes == null)
				{
					MessageBox.Show("Ошибка получения параметров модуля.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
					ClientLogger.Error(string.Format("Ошибка получения параметров модуля (CallParametersAttribute == null) [{0}].", pluginKey));
					return;
				}
				//	Если разбор модуля произошел успешно вызываем его
				string[] methodParamNames = callAttributes.MethodParams.Split(',');
				object[] methodArguments;

				// The array is sized by the comma-separated names in MethodParams and only the
				// first two slots are filled; with "a,b,c" the third stays null, while a single
				// name makes index 1 throw, which the catch below turns into an error box.
				methodArguments = new object[methodParamNames.Length];
				methodArguments[0] = args[0];
				methodArguments[1] = args[1];

				pluginInterface.Execute(methodArguments); //вызов плагина
			}
			catch (Exception e)
			{
				MessageBox.Show("Ошибка вызова модуля.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
				ClientLogger.Error(string.Format("Ошибка вызова модуля [{0}].", pluginCallStr), e);
			}
		}

		/// <summary>
		/// Enabling the tabbed manager shows child forms as tabs; disabling returns them to
		/// ordinary MDI windows.
		/// </summary>
		public void ShowMDITabbed(bool tabbed)
		{
			ultraTabbedMdiManager.Enabled = tabbed;
		}

		private void FormMain_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if (m_currentWorker != null && m_currentWorker.IsBusy)
				m_currentWorker.CancelAsync();

			ClientLogger.Debug("Выход из SmartБюджет");

			// Bounds are saved before the static handler is removed and the settings are written.
			SaveBounds();
			// The static event outlives this form when the program restarts after ExitComplecs.
			ObjectManager.StateChanged -= StateChangedHandle;
			// TabbedMdi View Save
			SmartClientSettings.TabbedMdiView = ultraTabbedMdiManager.Enabled;
			// The stored view comes from the manager's current state, so a switch made at runtime
			// survives a restart.
			SmartClientSettings.Save(true);
		}

		private void getComplexData_Completed(ILoadResult managedObject, Object sender)
		{
			// Clearing the worker stops FormClosing from cancelling a finished load.
			m_currentWorker = null;

			// The caption is refreshed before the success check, so it shows the mode even when
			// loading failed.
			SetMainTitle();
			if (ComplexData.Loaded)
				return;

			ClientLogger.Error("Ошибка загрузки данных комплекса");
		}

		private void SetMainTitle()
		{
			var mode = "Неизвестный режим";
			// A state outside the three listed cases keeps the "Неизвестный режим" label.
			switch (ObjectManager.State)
			{
				case ManagerState.Online:
					mode = "Соединенный";
					break;
				case ManagerState.Disconnected:
					mode = "Отсоединенный";
					break;
				case ManagerState.Offline:
					mode = "Автономный";
					break;
			}
			// Produces a caption such as "[user@server::db, Соединенный]"; going through Text adds
			// the prefix once data is loaded.
			Text = string.Format("[{0}@{1}::{2}, {3}]", SmartClientSettings.UserName, SmartClientSettings.SqlServer, SmartClientSettings.DataBase, mode);
		}

		private void StateChangedHandle()
		{
			// Fired by the static manager event, so each connection-mode change updates the
			// caption.
			SetMainTitle();
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on explicit disposal, not from a finalizer.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
			this.ultraTabbedMdiManager = new Infragistics.Win.UltraWinTabbedMdi.UltraTabbedMdiManager(this.components);
			this.utm = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
			this._FormMain_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._FormMain_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._FormMain_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._FormMain_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			((System.ComponentModel.ISupportInitialize)(this.ultraTabbedMdiManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.utm)).BeginInit();
			this.SuspendLayout();
			// 
			// ultraTabbedMdiManager
			// 
			this.ultraTabbedMdiManager.AllowNestedTabGroups = Infragistics.Win.DefaultableBoolean.True;
			this.ultraTabbedMdiManager.MdiParent = this;
			this.ultraTabbedMdiManager.SplitterWidth = 3;
			this.ultraTabbedMdiManager.TabGroupSettings.ScrollArrowStyle = Infragistics.Win.UltraWinTabs.ScrollArrowStyle.WhenNecessary;
			this.ultraTabbedMdiManager.TabGroupSettings.ScrollButtons = Infragistics.Win.UltraWinTabbedMdi.DefaultableTabScrollButtons.Both;
			this.ultraTabbedMdiManager.TabGroupSettings.ShowTabListButton = Infragistics.Win.DefaultableBoolean.True;
			this.ultraTabbedMdiManager.TabSettings.AllowDrag = Infragistics.Win.UltraWinTabbedMdi.MdiTabDragStyle.Immediate;
			this.ultraTabbedMdiManager.TabSettings.DisplayFormIcon = Infragistics.Win.DefaultableBoolean.True;
			this.ultraTabbedMdiManager.TabSettings.HotTrack = Infragistics.Win.DefaultableBoolean.True;
			// 
			// utm
			// 
			this.utm.DesignerFlags = 1;
			this.utm.DockWithinContainer = this;
			this.utm.DockWithinContainerBaseType = typeof(VALSANO.Web.SmartBudget.Classes.BoundsStorableForm);
			this.utm.LockToolbars = true;
			this.utm.RuntimeCustomizationOptions = Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions.None;
			this.utm.ShowFullMenusDelay = 500;
			this.utm.ToolbarSettings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
			this.utm.ToolbarSettings.AllowDockBottom = Infragistics.Win.DefaultableBoolean.False;
			this.utm.ToolbarSettings.AllowDockLeft = Infragistics.Win.DefaultableBoolean.False;
			this.utm.ToolbarSettings.AllowDockRight = Infragistics.Win.DefaultableBoolean.False;
			this.utm.ToolbarSettings.AllowDockTop = Infragistics.Win.DefaultableBoolean.False;
			this.utm.ToolbarSettings.AllowFloating = Infragistics.Win.DefaultableBoolean.False;
			// 
			// _FormMain_Toolbars_Dock_Area_Left
			// 
			this._FormMain_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._FormMain_Toolbars_Dock_Area_Left.BackColor = System.Drawing.SystemColors.Control;
			this._FormMain_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
			this._FormMain_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
			this._FormMain_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 0);
			this._FormMain_Toolbars_Dock_Area_Left.Name = "_FormMain_Toolbars_Dock_Area_Left";
			this._FormMain_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 471);
			this._FormMain_Toolbars_Dock_Area_Left.ToolbarsManager = this.utm;
			// 
			// _FormMain_Toolbars_Dock_Area_Right
			// 
			this._FormMain_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._FormMain_Toolbars_Dock_Area_Right.BackColor = System.Drawing.SystemColors.Control;
			this._FormMain_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
			this._FormMain_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
			this._FormMain_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(769, 0);
			this._FormMain_Toolbars_Dock_Area_Right.Name = "_FormMain_Toolbars_Dock_Area_Right";
			this._FormMain_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 471);
			this._FormMain_Toolbars_Dock_Area_Right.ToolbarsManager = this.utm;
			// 
			// _FormMain_Toolbars_Dock_Area_Top
			// 
			this._FormMain_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._FormMain_Toolbars_Dock_Area_Top.BackColor = System.Drawing.SystemColors.Control;
			this._FormMain_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
			this._FormMain_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
			this._FormMain_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
			this._FormMain_Toolbars_Dock_Area_Top.Name = "_FormMain_Toolbars_Dock_Area_Top";
			this._FormMain_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(769, 0);
			this._FormMain_Toolbars_Dock_Area_Top.ToolbarsManager = this.utm;
			// 
			// _FormMain_Toolbars_Dock_Area_Bottom
			// 
			this._FormMain_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._FormMain_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.SystemColors.Control;
			this._FormMain_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
			this._FormMain_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
			this._FormMain_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 471);
			this._FormMain_Toolbars_Dock_Area_Bottom.Name = "_FormMain_Toolbars_Dock_Area_Bottom";
			this._FormMain_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(769, 0);
			this._FormMain_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.utm;
			// 
			// FormMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(769, 471);
			this.Controls.Add(this._FormMain_Toolbars_Dock_Area_Left);
			this.Controls.Add(this._FormMain_Toolbars_Dock_Area_Right);
			this.Controls.Add(this._FormMain_Toolbars_Dock_Area_Top);
			this.Controls.Add(this._FormMain_Toolbars_Dock_Area_Bottom);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.IsMdiContainer = true;
			this.Name = "FormMain";
			this.Text = "Главная форма";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.FormMain_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.ultraTabbedMdiManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.utm)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
