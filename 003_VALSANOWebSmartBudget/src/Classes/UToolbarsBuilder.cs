/*
 * Builds Infragistics toolbar content: tools are created by type with a key, caption and image,
 * toolbars are created from parameters or from a data row, and existing tools are then placed, by
 * key, into toolbars, popup menus and option sets. The fill methods look tools up by key in the
 * manager, so tools must be registered in `utm.Tools` before `FillToolbar`, `FillPopup` or
 * `AddOptionGroup` refer to them. `BuildAllOld` shows this order when it builds a menu from a
 * table. Bad input is mostly logged through `ClientLogger` and answered with null or -1 rather
 * than an exception.
 */
using VALSANO.Web.SmartBudget.KSPrimary;
using System.Drawing;
using System.Data;
using Infragistics.Win.UltraWinToolbars;
using System;
using VALSANO.Web.SmartBudget.KSBase;


namespace VALSANO.Web.SmartBudget.Classes {
	/// <summary>
	/// Stateless helpers, so the methods can be called in any order as long as the tools they add
	/// by key already exist in the manager.
	/// </summary>
	public static class UToolbarsBuilder {
		/// <summary>
		/// метод создания базового объекта для добавления в toolbarManager (ToolsBasecollection)
		/// </summary>
		public static ToolBase CreateToolBase(UToolsType type, string key, string caption, Bitmap image = null) {
			// Key and caption are both required; if either is empty, null comes back without any
			// tool being created, so callers must check the result before adding it to a manager.
			if(Misc.IsStringEmpty(key) || Misc.IsStringEmpty(caption)) {
				ClientLogger.Error("Параметр Key метода UCreateToolBase задан неверно");
				return null;
			}
			ToolBase tool;
			// Each type gets its own display style and merge type. A `UToolsType` value not listed
			// here returns null before the shared image and caption setup below.
			switch(type) {
				// A state button shows only its image on toolbars and is added, not merged, when
				// menus merge.
				case UToolsType.StateButton:
					tool = new StateButtonTool(key.Trim());
					tool.SharedProps.DisplayStyle = ToolDisplayStyle.ImageOnlyOnToolbars;
					tool.SharedProps.MergeType = MenuMergeType.Add;
					((StateButtonTool)tool).MenuDisplayStyle = StateButtonMenuDisplayStyle.DisplayToolImage;
					break;
				// The MDI window list shows image and text, merges with matching items, checks the
				// active window and lists at most five windows before the "..." entry.
				case UToolsType.MDIWindowList:
					//исключение: p key в	случае создания тулза для toolsbase указать в конструкторе
					MdiWindowListTool windowList;
					windowList = new MdiWindowListTool(key.Trim());
					tool = windowList;
					tool.SharedProps.DisplayStyle = ToolDisplayStyle.ImageAndText;
					tool.SharedProps.MergeType = MenuMergeType.Merge;
					//галка "Обозревателя"
					windowList.DisplayCheckmark = true;
					//Максимальное количество отображаемых окон - 5
					windowList.MaxItemsToDisplay = 5;
					//Строка отображаемая в случае если окон больше максимального числа
					windowList.MoreItemsText = "...";
					//Доп настройки
					windowList.MoreItemsText = "...";
					break;
				// A plain button shows only its image on toolbars and takes part in merging only
				// when a match exists.
				case UToolsType.Button:
					tool = new ButtonTool(key.Trim());
					tool.SharedProps.DisplayStyle = ToolDisplayStyle.ImageOnlyOnToolbars;
					tool.SharedProps.MergeType = MenuMergeType.MergeOnly;
					break;
				// `MenuPopup` and `ToolbarPopup` both create a `PopupMenuTool`. The menu variant
				// shows image and text with a standard arrow; the toolbar variant shows only the
				// image with a segmented arrow.
				case UToolsType.MenuPopup:
					tool = new PopupMenuTool(key.Trim());
					tool.SharedProps.DisplayStyle = ToolDisplayStyle.ImageAndText;
					tool.SharedProps.MergeType = MenuMergeType.MergeOnly;
					//Нужно для дополнительных настроек отображения
					((PopupMenuTool)tool).DropDownArrowStyle = DropDownArrowStyle.Standard;
					break;
				case UToolsType.ToolbarPopup:
					tool = new PopupMenuTool(key.Trim());
					tool.SharedProps.DisplayStyle = ToolDisplayStyle.ImageOnlyOnToolbars;
					tool.SharedProps.MergeType = MenuMergeType.MergeOnly;
					((PopupMenuTool)tool).DropDownArrowStyle = DropDownArrowStyle.Segmented;
					break;
				default:
					return null;
			}
			// The same image, which may be null, is set for large and small icons on both toolbars
			// and menus, so it shows wherever the tool ends up and at either icon size.
			tool.SharedProps.AppearancesLarge.AppearanceOnToolbar.Image = image;
			tool.SharedProps.AppearancesSmall.AppearanceOnToolbar.Image = image;
			tool.SharedProps.AppearancesLarge.AppearanceOnMenu.Image = image;
			tool.SharedProps.AppearancesSmall.AppearanceOnMenu.Image = image;

			tool.SharedProps.Caption = caption.Trim();
			// Multiple instances let one tool key be placed in several toolbars or popups through
			// the fill methods. Every created tool gets merge order 1.
			tool.SharedProps.AllowMultipleInstances = true;
			tool.SharedProps.MergeOrder = 1;
			return tool;
		}

		/// <summary>
		/// метод создания базового объекта ToolBase по строке данных; всегда возвращает null
		/// </summary>
		public static ToolBase CreateToolBase(DataRow dr) {
			// This overload ignores the row and always returns null.
			return null;
		}

		/// <summary>
		/// метод автоматического заполнения popup-меню
		/// </summary>
		/// <param name="utm">панель тулов</param>
		/// <param name="popupKey">ключ тула Popup-типа</param>
		/// <param name="items">тулы которые будут добавлены в указанное popup-меню</param>
		public static void FillPopup(UltraToolbarsManager utm, string popupKey, params string[] items) {
			// A missing manager, popup key or item list ends the call after one logged error, and
			// nothing is added.
			if(utm == null || Misc.IsStringEmpty(popupKey) || items == null || items.Length == 0) {
				ClientLogger.Error("Неудалось заполнить popup, проверьте параметры");
				return;
			}
			// Items are added one at a time. A key missing from `utm.Tools`, or a popup key that
			// is absent or not a `PopupMenuTool`, logs that item and moves on to the next one.
			foreach(string s in items) {
				try {
					((PopupMenuTool)utm.Tools[popupKey.Trim()]).Tools.AddTool(s.Trim());
				} catch {
					ClientLogger.Error("Неудалось добавить элемент " + s);
				}
			}
		}

		/// <summary>
		/// метод автоматического заполнения toolbar
		/// </summary>
		/// <param name="utm">панель тулов</param>
		/// <param name="toolbar">ключ тулбара</param>
		/// <param name="items">тулы которые будут добавлены в указанный toolbar</param>
		public static void FillToolbar(UltraToolbarsManager utm, string toolbar, params string[] items) {
			// The toolbar key must already exist in `utm.Toolbars`; the lookup happens again for
			// each item.
			if(Misc.IsStringEmpty(toolbar) || items == null || items.Length == 0) {
				ClientLogger.Error("Неудалось заполнить toolbar, проверте параметры");
				return;
			}
			foreach(string s in items) {
				try {
					utm.Toolbars[toolbar.Trim()].Tools.AddTool(s.Trim());
				} catch(Exception ex) {
					// A failing item is logged together with its exception, and the loop continues
					// with the remaining items.
					ClientLogger.Error("Неудалось добавить элемент " + s, ex);
				}
			}
		}

		/// <summary>
		/// метод создания объекта UltraToolbar, стандартная мееню или контекстное
		/// </summary>
		public static UltraToolbar CreateToolbarObject(UltraToolbarsManager utm, UToolbarType type, string key, string caption) {
			// Invalid input returns null here without being logged.
			if(utm == null || Misc.IsStringEmpty(key) || Misc.IsStringEmpty(caption)) {
				return null;
			}
			UltraToolbar toolbar = new UltraToolbar(key.Trim());
			// The main menu is fixed at row 0, column 0: it fills its row and cannot float, hide
			// or be customised. Any other type docks at row 1, column 1 and may float.
			if(type == UToolbarType.MainMenu) {
				toolbar.IsMainMenuBar = true;
				toolbar.DockedColumn = 0;
				toolbar.DockedRow = 0;
				toolbar.Visible = true;
				toolbar.ShowInToolbarList = false;
				toolbar.Settings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
				toolbar.Settings.AllowFloating = Infragistics.Win.DefaultableBoolean.False;
				toolbar.Settings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
				toolbar.Settings.FillEntireRow = Infragistics.Win.DefaultableBoolean.True;
			} else {
				toolbar.IsMainMenuBar = false;
				toolbar.DockedColumn = 1;
				toolbar.DockedRow = 1;
				toolbar.Visible = true;
				toolbar.ShowInToolbarList = false;
				toolbar.Settings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
				toolbar.Settings.AllowFloating = Infragistics.Win.DefaultableBoolean.True;
				toolbar.Settings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
				toolbar.Settings.FillEntireRow = Infragistics.Win.DefaultableBoolean.False;
			}
			toolbar.Text = caption.Trim();
			return toolbar;
		}

		/// <summary>
		/// метод отправляет строку из БД в метод
		/// </summary>
		public static UltraToolbar CreateToolbarObject(UltraToolbarsManager utm, DataRow dr) {
			if(utm == null || dr == null) {
				return null;
			}
			string key;
			string text;
			bool isMainMenu;
			int column;
			int row;
			bool canFloat;
			bool canHide;
			bool canCustom;
			bool fillRow;
			bool showInList;
			bool visible;
			// The columns are read by position: 0 is the key, 1 the text, 2 the main-menu flag, 3
			// the column, 4 the row, and 5 to 10 are float, hide, customise, fill row, show in
			// list and visible. A flag is true for any positive int, so 0 gives false and 2 gives
			// true. A cell that is not exactly a string or int (for example DBNull) fails the cast
			// and is logged as null.
			try {
				key = (string)dr[0];
				text = (string)dr[1];
				isMainMenu = (int)dr[2] > 0;
				column = (int)dr[3];
				row = (int)dr[4];
				canFloat = (int)dr[5] > 0;
				canHide = (int)dr[6] > 0;
				canCustom = (int)dr[7] > 0;
				fillRow = (int)dr[8] > 0;
				showInList = (int)dr[9] > 0;
				visible = (int)dr[10] > 0;
			} catch(Exception ex) {
				ClientLogger.Error("Не удалось распознать параметры заданные в строке DataRow " + ex.Message);
				return null;
			}
			// Only an `ArgumentException` raised while building the toolbar is caught here; any
			// other exception reaches the caller.
			try {
				UltraToolbar toolbar = new UltraToolbar(key.Trim());
				toolbar.IsMainMenuBar = isMainMenu;
				toolbar.DockedColumn = column;
				toolbar.DockedRow = row;
				toolbar.Visible = visible;
				toolbar.ShowInToolbarList = showInList;
				toolbar.Settings.AllowCustomize = (canCustom) ? Infragistics.Win.DefaultableBoolean.True : Infragistics.Win.DefaultableBoolean.False;
				toolbar.Settings.AllowFloating = (canFloat) ? Infragistics.Win.DefaultableBoolean.True : Infragistics.Win.DefaultableBoolean.False;
				toolbar.Settings.AllowHiding = (canHide) ? Infragistics.Win.DefaultableBoolean.True : Infragistics.Win.DefaultableBoolean.False;
				toolbar.Settings.FillEntireRow = (fillRow) ? Infragistics.Win.DefaultableBoolean.True : Infragistics.Win.DefaultableBoolean.False;
				toolbar.Text = text.Trim();
				return toolbar;
			} catch(ArgumentException ex) {
				ClientLogger.Error("Некорректный параметр KEY при создании UltraToolBar " + ex.Message);
				return null;
			}
		}

		/// <summary>
		/// метод создания опционаальной группы кнопок
		/// </summary>
		public static int AddOptionGroup(UltraToolbarsManager utm, string group, bool allowAllUp, params string[] items) {
			// A missing manager throws, while bad group or item arguments are only logged and
			// return -1.
			if(utm == null) {
				throw new ArgumentException(@"Не инициализирован тулбар.", "utm");
			}
			if(group == null || group.Trim().Length == 0 || items == null || items.Length == 0) {
				ClientLogger.Error("Параметры для создания опциональной группы некорректны");
				return -1;
			}
			int i;
			try {
				// `Add` returns the index of the new option set. That index is used to fill the
				// set and is returned to the caller, with -1 meaning failure.
				i = utm.OptionSets.Add(allowAllUp, group.Trim());
			} catch(Exception ex) {
				ClientLogger.Error("Неудалось Создать опциональную группу " + ex.Message);
				return -1;
			}
			foreach(string s in items) {
				try {
					// Each tool must already be registered in `utm.Tools`; a failing one is logged
					// and skipped.
					utm.OptionSets[i].Tools.AddTool(s.Trim());
				} catch {
					ClientLogger.Error("Неудалось добавить элемент " + s + " в функциональную группу");
				}
			}
			return i;
		}

		#region Старое

		/// <summary>
		/// метод создания базового объекта ToolBase
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Метод генерации сложного объекта. Пока без изменений")]
		private static ToolBase CreateToolBaseOld(DataRow dr) {
			if(dr == null) {
				ClientLogger.Error("Строка для создания UCreateToolBase IS NULL");
				return null;
			}
			string objCode;
			string title;
			try {
				// Columns are read by name here, and `ToString` turns DBNull into an empty string.
				objCode = dr["obj_code"].ToString();
				title = dr["title"].ToString();
			} catch(Exception ex) {
				ClientLogger.Error("Не удалось распознать элемент меню! MESSAGE: " + ex.Message);
				return null;
			}
			// The first eight characters of `obj_code` choose the kind: MENU_BAR gives a button,
			// MENU_POP gives a popup menu, and MENU_SER gives null without logging. Any other
			// prefix is logged. The full code, not the prefix, becomes the tool key.
			switch(objCode.Substring(0, 8)) {
				case "MENU_BAR":
					return CreateToolBase(UToolsType.Button, objCode, title, null);
				case "MENU_POP":
					return CreateToolBase(UToolsType.MenuPopup, objCode, title, null);
				case "MENU_SER":
					return null;
			}
			ClientLogger.Error(string.Format("Тип элемента меню {0} не опознан!", dr["obj_code"]));
			return null;
		}

		/// <summary>
		/// метод создания объекта UltraToolbar
		/// </summary>
		private static UltraToolbar CreateToolbarObjectOld(UltraToolbarsManager utm, DataRow dr) {
			if(dr == null) {
				ClientLogger.Error("Строка для создания UCreateToolbar IS NULL");
				return null;
			}
			string objCode;
			// This default caption is kept when the row's title is empty.
			string title = "Главное меню";
			try {
				objCode = dr["obj_code"].ToString();
				title = (dr["title"].ToString().Length > 0) ? dr["title"].ToString() : title;
			} catch(Exception ex) {
				ClientLogger.Error("Не удалось распознать панель меню! MESSAGE: " + ex.Message);
				return null;
			}
			// The row always produces the main menu bar, whatever its code.
			return CreateToolbarObject(utm, UToolbarType.MainMenu, objCode, title);
		}

		/// <summary>
		/// метод строит все тулзы после создания панельки
		/// </summary>
		public static void BuildAllOld(UltraToolbarsManager utm, DataTable dt) {
			if(utm == null) {
				throw new ArgumentException(@"Не инициализирован тулбар.", "utm");
			}
			if(dt == null) {
				ClientLogger.Error("Строка для создания меню IS NULL");
				return;
			}
			//создаем тулбар
			DataRow[] rows;
			// Order matters: the main toolbar is added first, then every tool goes into
			// `utm.Tools`, and only then are the toolbar and popups filled, because the fill steps
			// resolve tools by key.
			rows = dt.Select("OBJ_CODE = 'MAIN_MENU'");
			utm.Toolbars.Add(CreateToolbarObjectOld(utm, rows[0]));
			//создаем тулы
			rows = dt.Select("link_self is not NULL");
			foreach(DataRow rw in rows) {
				ToolBase tb;
				tb = CreateToolBaseOld(rw);
				if(tb != null) {
					utm.Tools.Add(CreateToolBaseOld(rw));
				}
			}
			//заполяем бары
			rows=dt.Select("OBJ_PARENT_CODE = 'MAIN_MENU'");
			foreach(DataRow rw in rows) {
				FillToolbar(utm, "MAIN_MENU", new string[] { rw["obj_code"].ToString() });
			}
			// Every other linked row goes into the popup named by its `OBJ_PARENT_CODE`, which
			// must have been created as a popup tool in the loop above.
			rows = dt.Select("link_self is not NULL and not OBJ_PARENT_CODE = 'MAIN_MENU'");
			foreach(DataRow rw in rows) {
				FillPopup(utm, rw["OBJ_PARENT_CODE"].ToString(), new string[] { rw["obj_CODE"].ToString() });
			}
		}

		#endregion
	}
}
