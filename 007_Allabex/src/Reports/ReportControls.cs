/*
 * Builds the controls for a report's settings screen from a settings DataSet, then lays saved
 * variant or per-user values over them. The constructor decides between the new (SQUERY) and old
 * (QUERY) layout, fills the public lists for common settings, filters, groupings, tables and
 * variants, and sorts them into display order. ApplyVariant and SetUserValue find individual
 * controls by their database link. To do so they re-sort a list with ReportControlsLinkSorter, run
 * a binary search, and then restore display order with ReportControlsSorter. The XmlInclude
 * attributes let XmlSerializer write the element types stored in the untyped ArrayLists.
 */
using System;
using System.Xml.Serialization;
using System.Data;
using System.Collections;
using Allabex.Loggers;
namespace Allabex.Reports
{
	/// <summary>
	/// Настройки элемента упрвления отчета
	/// </summary>
	[XmlInclude(typeof(ReportVariant))]
	[XmlInclude(typeof(ReportOtbor))]
	[XmlInclude(typeof(ReportsGroup))]
	[XmlInclude(typeof(ReportTree))]
	[XmlInclude(typeof(ReportCommonControl))]
	public class ReportControls
	{
		#region Поля класса
		/// <summary>
		/// Наименование отчета
		/// </summary>
		private string m_title = "";
		/// <summary>
		/// ID отчета в БД
		/// </summary>
		private int m_link;
		/// <summary>
		/// Код отчета
		/// </summary>
		private string m_code;
		/// <summary>
		/// Тип отчета (true - новый, false - старый)
		/// </summary>
		private bool m_type;
		/// <summary>
		/// Использовать варианты отчета
		/// </summary>
		private bool m_useVariant;
		/// <summary>
		/// Выбранный вариант
		/// </summary>
		private string m_activeVariant = "";
		/// <summary>
		/// Пользователь
		/// </summary>
		public string m_user;
		/// <summary>
		/// Дата начала периода
		/// </summary>
		private string m_dateBegin;
		/// <summary>
		/// Дата окончания периода
		/// </summary>
		private string m_dateEnd;
		/// <summary>
		/// Расчетная дата
		/// </summary>
		private string m_dateCalc;
		/// <summary>
		/// Список элементов управления выбора простых настроек отчета
		/// </summary>
		public ArrayList m_commonControls = new ArrayList();
		/// <summary>
		/// Список элементов управления выбора отборов для отчета
		/// </summary>
		public ArrayList m_otbors = new ArrayList();
		/// <summary>
		/// Список элементов управления выбора группировок для отчета
		/// </summary>
		public ArrayList m_groups = new ArrayList();
		/// <summary>
		/// Список элементов управления выбора таблиц для отчета
		/// </summary>
		public ArrayList m_trees = new ArrayList();
		/// <summary>
		/// Список доступных вариантов
		/// </summary>
		public ArrayList m_variants = new ArrayList();
		#endregion

		#region Класс сортировки параметров настроек отчета по полю Orders
		/// <summary>
		/// Класс сортировки параметров настроек отчета по полю Orders
		/// </summary>
		public class ReportControlsSorter : System.Collections.IComparer
		{
			#region Метод, выполняющий сортировку
			//Метод, выполняющий сортировку
			int System.Collections.IComparer.Compare(object x, object y)
			{
				// The comparer picks its rule from the runtime type of x and casts y to the same
				// type, so every list it sorts must hold one element type; common controls order
				// by Code as a string, filters and tables by Orders.
				if (x.GetType() == Type.GetType("Allabex.Reports.ReportCommonControl"))
				{
					return String.Compare(((ReportCommonControl)x).Code, ((ReportCommonControl)y).Code);
				}

				if (x.GetType() == Type.GetType("Allabex.Reports.ReportOtbor"))
				{
					// Orders subtraction gives the sign of the comparison, e.g. Orders 3 against 5
					// returns -2, so the filter with 3 goes first.
					return ((ReportOtbor)x).Orders - ((ReportOtbor)y).Orders;
				}

				if (x.GetType() == Type.GetType("Allabex.Reports.ReportTree"))
				{
					return ((ReportTree)x).Orders - ((ReportTree)y).Orders;
				}

				// Any other type, such as ReportsGroup or ReportVariant, compares as equal, so
				// this comparer leaves such lists in no defined order.
				return 0;
			}
			#endregion
		}
		#endregion

		#region Класс сортировки по полю Link
		/// <summary>
		/// Класс сортировки по полю Link
		/// </summary>
		public class ReportControlsLinkSorter : System.Collections.IComparer
		{
			#region Метод, выполняющий сортировку
			//Метод, выполняющий сортировку
			int System.Collections.IComparer.Compare(object x, object y)
			{
				// Orders controls by database Link so that ArrayList.BinarySearch can find a
				// control by its link; a list must be sorted with this same comparer before each
				// search.
				if (x.GetType() == Type.GetType("Allabex.Reports.ReportCommonControl"))
				{
					return ((ReportCommonControl)x).Link - ((ReportCommonControl)y).Link;
				}

				if (x.GetType() == Type.GetType("Allabex.Reports.ReportOtbor"))
				{
					return ((ReportOtbor)x).Link - ((ReportOtbor)y).Link;
				}

				if (x.GetType() == Type.GetType("Allabex.Reports.ReportTree"))
				{
					return ((ReportTree)x).Link - ((ReportTree)y).Link;
				}

				// Types not listed compare as equal, so only common controls, filters and tables
				// can be searched by link.
				return 0;
			}
			#endregion
		}
		#endregion

		/// <summary>
		/// XmlSerializer needs a public parameterless constructor to rebuild this object; it leaves
		/// all lists empty.
		/// </summary>
		public ReportControls() {}

		#region Конструктор
		/// <summary>
		/// Parses table 0 (settings objects), table 1 (their properties), the optional "variants"
		/// table, a "DictParam" table and per-control tables named by link; the period dates are
		/// stored first because the control builders receive them.
		/// </summary>
		public ReportControls(DataSet reportSettings, string user, string dateBegin, string dateEnd, string dateCalc)
		{
			Logger.Debug("Начало разбора настроек отчета");
			this.m_user = user;
			this.m_dateBegin = dateBegin;
			this.m_dateEnd = dateEnd;
			this.m_dateCalc = dateCalc;
			// With no tables, or an empty table 0, the object keeps only user and dates, with
			// empty lists and m_type false.
			if (reportSettings != null && reportSettings.Tables.Count > 0)
			{
				if (reportSettings.Tables[0] != null && reportSettings.Tables[0].Rows.Count > 0)
				{
					 // A report counts as new-type when any row in table 0 has class_code
					 // SQUERY_CLASS; otherwise the old QUERY layout is parsed.
					 m_type = reportSettings.Tables[0].Select("class_code = 'SQUERY_CLASS'").Length > 0;

					if (m_type)
					{
						SetSqueryControls(reportSettings);
					}
					else
					{
						SetQueryControls(reportSettings);
					}

					// The DataSet table indexer returns null for an unknown name, so reports
					// without saved variants simply get an empty variant list.
					if (reportSettings.Tables["variants"] != null )
					{
						foreach (DataRow row in reportSettings.Tables["variants"].Rows) 
						{
							// Each variant row supplies its link, VAR_NAME and USER_NAME, all read
							// as strings.
							m_variants.Add(new ReportVariant(row["link"].ToString(), row["VAR_NAME"].ToString(), row["USER_NAME"].ToString()));
						}
					}
					// Sorting happens after both the builders and the variant load, so the lists
					// leave the constructor in display order.
					Sort();
					Logger.Debug("Завершение разбора настроек отчета");
				}
			}
		}
		#endregion

		#region Сортировка
		/// <summary>
		/// Сортировка параметров запроса
		/// </summary>
		public void Sort()
		{
			Logger.Debug("Сортируем настройки отчета");
			m_commonControls.Sort(new ReportControlsSorter());
			m_otbors.Sort(new ReportControlsSorter());
			m_trees.Sort(new ReportControlsSorter());
			Logger.Debug("Завершение сортировки настроек отчета");
		}
		#endregion

		#region Построение элементов управления для старой версии отчета
		/// <summary>
		/// Построение элементов управления для старой версии отчета
		/// </summary>
		/// <param name="reportSettings">Параметры отчета</param>
		private void SetQueryControls(DataSet reportSettings)
		{
			Logger.Debug("Начало построения настроек отчета старого типа");
			// Only the first QUERY_FILTER row matters: further down, a filter is taken only if its
			// link_self points at that row's link.
			DataRow[] rows = reportSettings.Tables[0].Select("obj_code='QUERY_FILTER'"); //Обработка отборов
			// The checks below are independent, so one row can set the header and also add a
			// control.
			foreach (DataRow row in reportSettings.Tables[0].Rows)
			{
				if (row["class_code"].ToString().Trim().ToUpper() == "QUERY_CLASS")
				{
					m_title = row["name"].ToString().Trim();
					// The link must be an integer string; Convert.ToInt32 throws otherwise.
					m_link = Convert.ToInt32(row["link"].ToString().Trim());
					m_code = row["obj_code"].ToString().Trim();
				}

				if (row["obj_code"].ToString().Trim().ToUpper().StartsWith("NASTR_QUERY_"))
				{
					// A control's properties are the table 1 rows whose link_up equals its link;
					// the link is inserted unquoted, so the comparison is numeric.
					DataRow[] tmpRows = reportSettings.Tables[1].Select(string.Format("link_up={0}", row["link"]));
					m_commonControls.Add(new ReportCommonControl(row, tmpRows, false, m_dateBegin, m_dateEnd, m_dateCalc));
				}
					
				if (rows.Length > 0 && row["obj_code"].ToString().Trim().ToUpper().StartsWith("OTBOR_QUERY_") && row["link_self"].ToString() == rows[0]["link"].ToString())
				{
					DataRow[] tmpRows = reportSettings.Tables[1].Select(string.Format("link_up={0}", row["link"]));
					// DictParam is matched by link as a quoted string, and the code expects at
					// least one match because it reads valueRows[0].
					DataRow[] valueRows = reportSettings.Tables["DictParam"].Select(string.Format("link='{0}'", row["link"]));
					// A filter's value table is named "O" plus its link, e.g. link 42 reads table
					// "O42"; it is null when the DataSet has no such table.
					m_otbors.Add(new ReportOtbor(row, tmpRows, false, reportSettings.Tables["O" + row["link"]], valueRows[0]));
				}
			}
			Logger.Debug("Завершение построения настроек отчета старого типа");
		}
		#endregion

		#region Построение элементов управления для новой версии отчета
		/// <summary>
		/// Построение элементов управления для новой версии отчета
		/// </summary>
		/// <param name="reportSettings">Параметры отчета</param>
		private void SetSqueryControls(DataSet reportSettings)
		{
			Logger.Debug("Начало построения настроек отчета нового типа");
			// Variant flags are report-level properties in table 1; only the first matching row of
			// each is read.
			DataRow[] rowsSettings = reportSettings.Tables[1].Select("prop_code='SQUERY_USE_VARIANT'");
			DataRow[] rowsActiveVariant = reportSettings.Tables[1].Select("prop_code='SQUERY_USER_VARIANT'");
			if (rowsSettings.Length > 0)
			{
				// Variants are enabled only when the value is exactly "1" after trimming; any
				// other value, or no row, leaves them off.
				m_useVariant = rowsSettings[0]["value"].ToString().Trim() == "1";
			}
			if (rowsActiveVariant.Length > 0)
			{
				m_activeVariant = rowsActiveVariant[0]["value"].ToString().Trim();
			}

			// Each row is tested against every category below, and one row can fill the header
			// fields and also add a control.
			foreach (DataRow row in reportSettings.Tables[0].Rows)
			{
				//Базовые настройки
				if (row["class_code"].ToString().Trim().ToUpper() == "SQUERY_CLASS") 
				{
					m_title = row["name"].ToString().Trim();
					m_code = row["obj_code"].ToString().Trim();
					m_link = Convert.ToInt32(row["link"].ToString().Trim());
				}

				//Параметры
				if (row["obj_code"].ToString().Trim().ToUpper() == "SQUERY_NASTR" || row["obj_code"].ToString().Trim().ToUpper() == "SQUERY_LINK_NASTR")
				{
					// Both SQUERY_NASTR and SQUERY_LINK_NASTR rows become common controls built in
					// new mode (true), with their link_up property rows and the period dates.
					DataRow[] tmpRows = reportSettings.Tables[1].Select(string.Format("link_up={0}", row["link"]));
					m_commonControls.Add(new ReportCommonControl(row, tmpRows, true, m_dateBegin, m_dateEnd, m_dateCalc));
				}

				//Отборы
				if (row["obj_code"].ToString().Trim().ToUpper() == "SQUERY_OTBOR")
				{
					// Property rows for the filter are found through link_up; the DictParam row
					// read below must exist.
					DataRow[] tmpRows = reportSettings.Tables[1].Select(string.Format("link_up={0}", row["link"]));
					DataRow[] valueRows = reportSettings.Tables["DictParam"].Select(string.Format("link='{0}'",row["link"]));
					m_otbors.Add(new ReportOtbor(row, tmpRows, true, reportSettings.Tables["O" + row["link"]], valueRows[0]));
				}

				//Группировки
				if (row["obj_code"].ToString().Trim().ToUpper() == "SQUERY_GROUP")
				{
					// Groupings are built from their base row alone, without property rows.
					m_groups.Add(new ReportsGroup(row));
				}

				//Таблицы
				if (row["obj_code"].ToString().Trim().ToUpper() == "SQUERY_LINK_TREE")
				{
					// A table control gets its property rows and the data table named "T" plus its
					// link, e.g. "T15".
					DataRow[] tmpRows = reportSettings.Tables[1].Select(string.Format("link_up={0}", row["link"]));
					// Trees use the "T" prefix where filters use "O".
					m_trees.Add(new ReportTree(row, tmpRows, reportSettings.Tables["T" + row["link"]]));
				}
			}
			Logger.Debug("Завершение построения настроек отчета нового типа");
		}
		#endregion

		#region Применение варианта
		/// <summary>
		/// Применение варианта отчета
		/// </summary>
		/// <param name="variantSettings">Настройки варианта</param>
		/// <param name="user">Имя пользователя</param>
		public void ApplyVariant(DataSet variantSettings, string user)
		{
			Logger.Debug("Применение варианта настроек и отборов отчета");
			// Old-type reports have no variants, so the call does nothing for them.
			if (!m_type) return;
			DataRow[] variants = variantSettings.Tables[0].Select("obj_code='SQUERY_USER_VARIANT'");
			// The variant's owner comes from the users column of the first SQUERY_USER_VARIANT
			// row, so such a row must be present.
			string owner = variants[0]["users"].ToString();
			// Owner values are applied first and enable the controls they touch; for any other
			// user, setUserValues then locks parts of that state and overlays the user's own
			// filters, so swapping the two calls would change the result.
			setOwnerValues(variantSettings, owner); //Установка значений хозяина варианта

			if (owner != user)
			{
				Logger.Debug("Пользователь - не хозяин варианта");
				// The user's pass runs only when the current user is not the variant's owner.
				setUserValues(variantSettings, user); //Установка значений пользователя
			}
			Logger.Debug("Завершение применения варианта настроек и отборов отчета");
		}
		#endregion

		#region Установка пользовательских значений настроек и отборов
		/// <summary>
		/// Установка пользовательских значений настроек и отборов
		/// </summary>
		/// <param name="variantSettings">Настройки варианта</param>
		/// <param name="user">Имя пользователя</param>
		private void setUserValues(DataSet variantSettings, string user)
		{
			Logger.Debug("Установка пользовательских значений настроек и отборов отчета для варианта");
			foreach (ReportCommonControl rcc in this.m_commonControls)
			{
				// For a non-owner, common controls with Save set become read-only and all others
				// stay editable.
				rcc.Enabled = rcc.Save ? false : true;
			}

			foreach (ReportsGroup rg in this.m_groups)
            {
                // A non-owner cannot change the groupings or tables of someone else's variant.
                rg.Enabled = false;
            }

            foreach (ReportTree rt in this.m_trees)
            {
                rt.Enabled = false;
            }

			foreach (ReportOtbor ro in this.m_otbors)
			{
				// A filter that already has a selection is locked, while an empty filter stays
				// open for the user to fill.
				ro.Enabled = ro.SelectedLinks != "" ? false : true;
			}

			foreach (DataRow rowBase in variantSettings.Tables[0].Rows)
			{
				if (rowBase["obj_code"].ToString().Trim().ToUpper() == "SQUERY_USER_OTBOR" && rowBase["users"].ToString().Trim() == user) //Если отбор настроен пользователем
				{
					// The list is put in link order before the binary search, because BinarySearch
					// needs the same comparer order; the probe filter carries the link from
					// link_state.
					m_otbors.Sort(new ReportControlsLinkSorter());
					int index = m_otbors.BinarySearch(new ReportOtbor(Convert.ToInt32(rowBase["link_state"])), new ReportControlsLinkSorter());
					DataRow[] rowProps = variantSettings.Tables[1].Select(string.Format("link_up={0}", rowBase["link"]));
  					// The user's filter values are applied only when property rows exist and the
  					// "O" table for that link is present.
  					if (rowProps.Length > 0 && variantSettings.Tables["O" + rowBase["link"]] != null) 
					{
						((ReportOtbor)m_otbors[index]).SetSqueryProperty(rowBase, rowProps, variantSettings.Tables["O" + rowBase["link"]]);
					}
					// Display order by Orders is restored after every lookup, since other code
					// reads the list in that order.
					m_otbors.Sort(new ReportControlsSorter());
				}
			}
			Logger.Debug("Завершение установки пользовательских значений настроек и отборов отчета для варианта");
		}
		#endregion

		#region Установка настроек и отборов для пользователя - хозяина варианта
		/// <summary>
		/// Установка настроек и отборов для пользователя - хозяина варианта
		/// </summary>
		/// <param name="variantSettings">Настройки варианта</param>
		/// <param name="user">Имя пользователя</param>
		private void setOwnerValues(DataSet variantSettings, string user)
		{
			Logger.Debug("Установка значений хозяина варианта");
			foreach (DataRow rowBase in variantSettings.Tables[0].Rows)
			{
				if (rowBase["obj_code"].ToString().Trim().ToUpper() == "SQUERY_USER_NASTR" && rowBase["users"].ToString().Trim() == user) //Если настроена пользовательская настройка
				{
					// Same lookup pattern as for filters: sort by link, search for link_state,
					// apply the properties, then restore display order.
					m_commonControls.Sort(new ReportControlsLinkSorter());
					int index = m_commonControls.BinarySearch(new ReportCommonControl(Convert.ToInt32(rowBase["link_state"])), new ReportControlsLinkSorter());
					// Common-control properties are all table 1 rows under the variant row, with
					// no filter on user.
					DataRow[] rowProps = variantSettings.Tables[1].Select(string.Format("link_up={0}", rowBase["link"]));
					((ReportCommonControl)m_commonControls[index]).SetSqueryProperty(rowProps, true);
					((ReportCommonControl)m_commonControls[index]).Enabled = true;
					m_commonControls.Sort(new ReportControlsSorter());
				}

				if (rowBase["obj_code"].ToString().Trim().ToUpper() == "SQUERY_USER_OTBOR" && rowBase["users"].ToString().Trim() == user) //Если отбор настроен пользователем
				{
					m_otbors.Sort(new ReportControlsLinkSorter());
					int index = m_otbors.BinarySearch(new ReportOtbor(Convert.ToInt32(rowBase["link_state"])), new ReportControlsLinkSorter());
					// The user name is placed into the filter expression without quotes; if
					// nothing matches, the next step falls back to every property row for that
					// link.
					DataRow[] rowProps = variantSettings.Tables[1].Select(string.Format("link_up={0} and users={1}", rowBase["link"], user));
					if (rowProps.Length == 0) 
					{
						rowProps = variantSettings.Tables[1].Select(string.Format("link_up={0}", rowBase["link"]));
					}
					((ReportOtbor)m_otbors[index]).SetSqueryProperty(rowBase, rowProps, variantSettings.Tables["O" + rowBase["link"]]);
					((ReportOtbor)m_otbors[index]).Enabled = true;
					m_otbors.Sort(new ReportControlsSorter());
				}

				if (rowBase["obj_code"].ToString().Trim().ToUpper() == "SQUERY_LINK_USER_GROUP" && rowBase["users"].ToString().Trim() == user) //Если группировка настроена пользователем
				{
					// Only SQUERY_TREE_LINK properties are passed, and they are applied to the
					// first grouping in the list, which must exist.
					DataRow[] rowProps = variantSettings.Tables[1].Select(string.Format("link_up={0} and prop_code='SQUERY_TREE_LINK'", rowBase["link"]));
					((ReportsGroup)m_groups[0]).SetSqueryProperty(rowBase, rowProps);
					((ReportsGroup)m_groups[0]).Enabled = true;
				}

				if (rowBase["obj_code"].ToString().Trim().ToUpper() == "SQUERY_USER_TREE_LINK" && rowBase["users"].ToString().Trim() == user) //Если таблица настроена пользователем
				{
					// Only the first property row is handed to the tree, so at least one row is
					// expected.
					DataRow[] rowProps = variantSettings.Tables[1].Select(string.Format("link_up={0}", rowBase["link"]));
					m_trees.Sort(new ReportControlsLinkSorter());
					int index = m_trees.BinarySearch(new ReportTree(Convert.ToInt32(rowBase["link_state"])), new ReportControlsLinkSorter());
					((ReportTree)m_trees[index]).SetSqueryProperty(rowProps[0]);
					((ReportTree)m_trees[index]).Enabled = true;
					// Each branch restores display order before the next row is processed.
					m_trees.Sort(new ReportControlsSorter());
				}
			}
			Logger.Debug("Завершение установки значений хозяина варианта");
		}
		#endregion

		#region Установка значений пользователя
		/// <summary>
		/// Установка значений пользователя
		/// </summary>
		/// <param name="reportSettings">Настройки отчета</param>
		public void SetUserValue(DataSet reportSettings)
		{
			Logger.Debug("Установка значений пользователя");
			// Each branch below repeats the lookup pattern of setOwnerValues, but matches rows by
			// the stored m_user.
			if (!m_type) return; //У старой версии отчетов нет функциии сохранения настроек пользователей
			foreach (DataRow rowBase in reportSettings.Tables[0].Rows)
			{
				// Common controls match on obj_code alone; no users column is checked on this row.
				if (rowBase["obj_code"].ToString().Trim().ToUpper() == "SQUERY_LINK_NASTR") //Если настроена пользовательская настройка
				{
					m_commonControls.Sort(new ReportControlsLinkSorter());
					// Unlike the other branches, the search key here is the row's own link rather
					// than link_state.
					int index = m_commonControls.BinarySearch(new ReportCommonControl(Convert.ToInt32(rowBase["link"])), new ReportControlsLinkSorter());
					// The user filter sits in the property query, so only rows saved for m_user
					// are applied.
					DataRow[] rowProps = reportSettings.Tables[1].Select(string.Format("link_up={0} and users={1}", rowBase["link"], m_user));
					((ReportCommonControl)m_commonControls[index]).SetSqueryProperty(rowProps, true);
					m_commonControls.Sort(new ReportControlsSorter());
				}

				if (rowBase["obj_code"].ToString().Trim().ToUpper() == "SQUERY_USER_OTBOR" && rowBase["users"].ToString().Trim() == m_user) //Если настроен пользовательский отбор
				{
					m_otbors.Sort(new ReportControlsLinkSorter());
					int index = m_otbors.BinarySearch(new ReportOtbor(Convert.ToInt32(rowBase["link_state"])), new ReportControlsLinkSorter());
					// Filter properties are all rows under the user's filter row, regardless of
					// user.
					DataRow[] rowProps = reportSettings.Tables[1].Select(string.Format("link_up={0}", rowBase["link"]));
					((ReportOtbor)m_otbors[index]).SetSqueryProperty(rowBase, rowProps, reportSettings.Tables["O" + rowBase["link"]]);
					m_otbors.Sort(new ReportControlsSorter());
				}

				if (rowBase["obj_code"].ToString().Trim().ToUpper() == "SQUERY_LINK_USER_GROUP" && rowBase["users"].ToString().Trim() == m_user) //Если настроена пользовательская группировка
				{
					// As for the variant owner, the grouping values go into the first grouping in
					// the list.
					DataRow[] rowProps = reportSettings.Tables[1].Select(string.Format("link_up={0} and prop_code='SQUERY_TREE_LINK'", rowBase["link"]));
					((ReportsGroup)m_groups[0]).SetSqueryProperty(rowBase, rowProps);
				}

				if (rowBase["obj_code"].ToString().Trim().ToUpper()  == "SQUERY_USER_TREE_LINK" && rowBase["users"].ToString().Trim() == m_user) //Если настроено пользовательская таблица
				{
					m_trees.Sort(new ReportControlsLinkSorter());
					int index = m_trees.BinarySearch(new ReportTree(Convert.ToInt32(rowBase["link_state"])), new ReportControlsLinkSorter());
					((ReportTree)m_trees[index]).SetSqueryProperty(rowBase);
					m_trees.Sort(new ReportControlsSorter());
				}
			}
			Logger.Debug("Завершение установки значений пользователя");
		}
		#endregion

		#region Методы управления полями
		public string Title
		{
			get { return m_title; }
			set { m_title = value; }
		} 

		public int Link
		{
			get { return m_link; }
			set { m_link = value; }
		}


		/// <summary>
		/// True for the new SQUERY report type and false for the old QUERY type; it decides whether
		/// variants and user values are applied.
		/// </summary>
		public bool ReportType
		{
			get { return m_type; }
			set { m_type = value; }
		}

		public bool UseVariant
		{
			get { return m_useVariant; }
			set { m_useVariant = value; }
		}

		/// <summary>
		/// Reads the active variant; setActiveVariant below writes the same field.
		/// </summary>
		public string getActiveVariant
		{
			get { return m_activeVariant; }
			set { m_activeVariant = value; }
		}

		public void setActiveVariant(string val)
		{
			m_activeVariant = val;
		}

		public string Code
		{
			get { return m_code; }
			set { m_code = value; }
		}

		/// <summary>
		/// Returns the list as an array typed by class name when it has items; an empty list gives
		/// a zero-length Array[] instead.
		/// </summary>
		public Array CommonControls()
		{
			if (m_commonControls.Count > 0)
			{ 
				return m_commonControls.ToArray(Type.GetType("Allabex.Reports.ReportCommonControl"));
			}
			return new Array[0];
		}

		/// <summary>
		/// Follows the same pattern as CommonControls, for groupings.
		/// </summary>
		public Array Groups()
		{
			if (m_groups.Count > 0)
			{
				return m_groups.ToArray(Type.GetType("Allabex.Reports.ReportsGroup"));
			}
			return new Array[0]; 
		}

		/// <summary>
		/// Filters are returned in whatever order the list currently holds, which is display order
		/// after any of the methods above.
		/// </summary>
		public Array Otbors()
		{
			if (m_otbors.Count > 0)
			{ 
				return m_otbors.ToArray(Type.GetType("Allabex.Reports.ReportOtbor"));
			}
			return new Array[0]; 
		}

		/// <summary>
		/// Tables, typed as ReportTree when the list has items.
		/// </summary>
		public Array Trees()
		{
			if (m_trees.Count > 0)
			{ 
				return m_trees.ToArray(Type.GetType("Allabex.Reports.ReportTree"));
			}
			return new Array[0]; 
		}

		/// <summary>
		/// Variants keep the order of the "variants" table rows, since Sort does not touch this
		/// list.
		/// </summary>
		public Array Variants()
		{
			if (m_variants.Count > 0)
			{ 
				return m_variants.ToArray(Type.GetType("Allabex.Reports.ReportVariant"));
			}
			return new Array[0]; 
		}

		#endregion
	}
}
