using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSPrimary;
using System.Text.RegularExpressions;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;

namespace VALSANO.Web.SmartBudget.KSBase {
	/// <summary>
	/// Дополнительный компаратор для сортировки контролов по TABORDER
	/// </summary>
	public class TabOrderComparer : IComparer<Control> {
		/// <summary>
		/// Orders controls top-to-bottom, then left-to-right, so tab stops follow reading order. A
		/// null control sorts before any non-null one.
		/// </summary>
		public int Compare(Control x, Control y) {
			if(x == y)
				return 0;
			if(x == null)
				return y == null ? 0 : -1;
			if(y == null)
				return 1;
			if(x.Top < y.Top)
				return -1;
			if(x.Top > y.Top)
				return 1;
			if(x.Left < y.Left)
				return -1;
			// Equal Top and Left gives 0, so two controls at the same spot have no fixed order
			// between them after List.Sort.
			return x.Left <= y.Left ? 0 : 1;
		}
	}


	/// <summary>
	/// Класс-помошник, содержащий статические веспомогательные функции и константы.
	/// </summary>
	public static class Utils {
		/// <summary>
		/// Загружена система NT-совместимым компьютером или нет
		/// </summary>
		public static bool IsNtFamily {
			get {
				OperatingSystem os = Environment.OSVersion;
				return os.Platform == PlatformID.Win32NT;
			}
		}

		/// <summary>
		/// Разбор строки вызова плагина на строку с именем плагина и набором аргументов вызова
		/// </summary>
		/// <param name="pluginCallStr">Строка вызова, вида AssemblyClass.Method('argument1', 'argument2')</param>
		/// <param name="pluginString">Выходной параметр - строка с зарегистрированным именем плагина и вызываемого метода</param>
		/// <returns>Массив строк с аргументами для вызова плагина</returns>
		public static string[] ExtractPluginArguments(string pluginCallStr, out string pluginString) {
			pluginString = pluginCallStr.Trim();
			if(Misc.IsStringEmpty(pluginString))
				return null;
			string[] paramsList = null;
			// An open parenthesis at index 0 is treated like no parenthesis at all: no arguments
			// are parsed, pluginString stays whole and null is returned.
			int indOfOpenParen = pluginString.IndexOf('(');
			//если нет скобок, значит рутовый метод без аргументов
			if(indOfOpenParen > 0) {
				string argsSubstring = pluginString.Substring(indOfOpenParen); //оставляем только хвост
				string parameters = argsSubstring.TrimStart('(').TrimEnd(')');
				try {
					// Each match is one argument up to a comma or the end of the string. A quoted
					// section may hold commas and backslash-escaped quotes, so 'a,b' stays a
					// single argument.
					Regex pattern = new Regex(@"(([^\',]|(\'([^\'\\]|(\\\'))*\'))*(?:\,|$))");
					Match matches = pattern.Match(parameters);
					// Once a parenthesis is found, the result is an empty array rather than null,
					// even when nothing is parsed between the parentheses.
					paramsList = new string[0];
					while(matches.Success) {
						string arg = matches.ToString();
						// The pattern can match an empty string at the end of the input. That
						// match is skipped here, so a trailing empty argument is never added.
						if(!Misc.IsStringEmpty(arg)) {
							// Only one leading quote and one trailing comma are removed. For 'x',
							// the result is x' at this point, and the closing quote is cut off
							// below.
							arg = arg.Trim().TrimStart('\'').TrimEnd(',');
							if(arg.Length > 0) {
								if(arg.LastIndexOf('\'') == arg.Length - 1)
									arg = arg.Substring(0, arg.Length - 1);
								// Escaped quotes are turned back into plain quotes only after the
								// outer quotes are removed, so an escaped quote at the edge stays
								// part of the value.
								arg = arg.Replace("\\'", "'");
							}
							Array.Resize(ref paramsList, paramsList.Length + 1);
							paramsList[paramsList.Length - 1] = arg;
						}
						matches = matches.NextMatch();
					}
				} catch(ArgumentException ex) {
					ClientLogger.Error(string.Format("Ошибка при разборе аргументов вызова регэкспом [{0}]", parameters), ex);
				}
				// The plugin name keeps only the text before the parenthesis. For Asm.Cls.Run('a')
				// the name is Asm.Cls.Run and the argument is a.
				pluginString = pluginString.Substring(0, indOfOpenParen);
			}
			return paramsList;
		}

		/// <summary>
		/// Добавляет к имени файла время в 100ns с момента полуночи 1 января 1601 года.
		/// Возвращает имя с временем, добавленным перед расширением файла.
		/// Требуется для получения уникального имени доумента.
		/// </summary>
		/// <param name="fileName">Имя файла, без расширения</param>
		/// <returns>Имя документа с маркером UTC</returns>
		public static string GetUtcAppendedFileName(string fileName) {
			// Null and empty are both rejected with ArgumentNullException.
			if(string.IsNullOrEmpty(fileName)) {
				throw new ArgumentNullException("fileName", "Строка с именем файла не инициализирована");
			}
			// Only the last dot counts. "a.b.xlsx" becomes "a.b_<ticks>.xlsx", while "report"
			// becomes "report_<ticks>" with no extension.
			int indexOfDot = fileName.LastIndexOf('.');
			if(indexOfDot == -1) {
				return string.Format("{0}_{1}", fileName, DateTime.Now.ToFileTimeUtc());
			}
			string prefix = fileName.Substring(0, indexOfDot);
			// indexOfDot is always less than Length here, so a name ending in a dot gets an empty
			// postfix and keeps its trailing dot.
			string postfix = indexOfDot < fileName.Length ? fileName.Substring(indexOfDot + 1) : string.Empty;
			return string.Format("{0}_{1}.{2}", prefix, DateTime.Now.ToFileTimeUtc(), postfix);
		}

		/// <summary>
		/// Возвращает массив ссылок из которого удалены отрицательные ссылки и сам набор
		/// </summary>
		/// <param name="links">Позитивные ссылки</param>
		/// <returns></returns>
		public static string[] FilterNegativeLinks(string[] links) {
			if(links == null) {
				return null;
			}
			var positiveLinks = new List<string>();
			// Empty entries are dropped, not kept, so the result can be shorter than the input
			// even when nothing is negative.
			foreach(string link in links) {
				if(Misc.IsStringEmpty(link)) {
					continue;
				}
				if(!link.StartsWith("-")) {
					positiveLinks.Add(link);
				}
			}
			return positiveLinks.ToArray();
		}

		/// <summary>
		/// Возвращает true, если в массиве ссылок есть хотя бы одна становящаяся таковой при удалении знака минуса
		/// иначе возвращает false.
		/// </summary>
		/// <param name="links">Позитивные ссылки</param>
		/// <returns></returns>
		public static bool HasNegativeLinks(string[] links) {
			// Unlike FilterNegativeLinks, a null array is not checked here, so the caller must
			// pass a non-null array.
			foreach(string link in links) {
				if(Misc.IsStringEmpty(link)) {
					continue;
				}
				if(link.StartsWith("-")) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// базовый метод запуска фоновой задачи через BackgroundWorker с поддержкой отмены.
		/// </summary>
		/// <param name="workHandler"></param>
		/// <param name="completeHandler"></param>
		/// <param name="passValue"></param>
		public static BackgroundWorker StartToWork(DoWorkEventHandler workHandler, RunWorkerCompletedEventHandler completeHandler, object passValue) {
			return StartToWork(workHandler, null, completeHandler, passValue);
		}

		/// <summary>
		/// Handlers are attached before RunWorkerAsync so no event can fire without its handler.
		/// Progress reporting is switched on only when a progress handler is given.
		/// </summary>
		public static BackgroundWorker StartToWork(System.ComponentModel.DoWorkEventHandler workHandler, System.ComponentModel.ProgressChangedEventHandler progressHandler, System.ComponentModel.RunWorkerCompletedEventHandler completeHandler, object passValue) {
			BackgroundWorker bw = new BackgroundWorker();
			bw.WorkerSupportsCancellation = true;

			bw.DoWork += workHandler;
			if(progressHandler != null) {
				bw.ProgressChanged += progressHandler;
				bw.WorkerReportsProgress = true;
			}
			bw.RunWorkerCompleted += completeHandler;
			// The worker is returned so the caller can request cancellation.
			bw.RunWorkerAsync(passValue);
			return bw;
		}

		/// <summary>
		/// Общая функция открытия документов в системе.
		/// Используются где необходимо открыть документы IE в отдельной вкладке.
		/// </summary>
		/// <param name="errorMessage">Сообщение об ошибке на фронтэнде.</param>
		/// <param name="path">Путь к документу.</param>
		public static void ShowDocument(string errorMessage, string path) {
			try {
				// The path is always opened in Internet Explorer, whatever the file type. OpenFile
				// uses the shell association instead.
				Process.Start("iexplore.exe", path);
			} catch(Exception ex) {
				ClientLogger.Error(errorMessage, ex);
				MessageBox.Show(
					string.Format("{0} {1}", errorMessage, ex.Message),
					"Ошибка",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		/// <summary>
		/// Общая функция открытия документов в системе.
		/// </summary>
		/// <param name="errorMessage">Сообщение об ошибке на фронтэнде.</param>
		/// <param name="path">Путь к документу.</param>
		public static void OpenFile(string errorMessage, string path) {
			try {
				Process.Start(path);
			} catch(Exception ex) {
				ClientLogger.Error(errorMessage, ex);
				MessageBox.Show(
					string.Format("{0} {1}", errorMessage, ex.Message),
					"Ошибка",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
		}

		/// <summary>
		/// Генерирует временое имя с расширением, присвоенным параметру baseName
		/// </summary>
		/// <param name="baseName"></param>
		public static string GetUniqueFileName(string baseName) {
			string path;
			do {
				// GetTempFileName creates an empty file. It is deleted here so that only the name
				// with the new extension is used.
				path = Path.GetTempFileName();
				File.Delete(path);
				path = Path.ChangeExtension(path, Path.GetExtension(baseName));
			} while(File.Exists(path));
			return path;
		}

		/// <summary>
		/// рекурсивное заполнение списка всех контролов которые умеют выбираться. для использования из BuildTabOrder
		/// </summary>
		/// <param name="control"></param>
		/// <param name="allControls"></param>
		private static void GetAllTabableControls(Control control, ICollection<Control> allControls) {
			if(!control.HasChildren) {
				return;
			}
			foreach(Control ctrl in control.Controls) {
				// A control that fails these checks is skipped, but its children are still examined.
				if(ctrl.CanSelect && ctrl.Visible && ctrl.Width != 0 && ctrl.Height != 0) {
					allControls.Add(ctrl);
				}
				GetAllTabableControls(ctrl, allControls);
			}
		}

		/// <summary>
		/// функция, сортирует и заполняет табордер для всех контролов которые умеют выбираться
		/// </summary>
		/// <param name="form"></param>
		public static void BuildTabOrder(Control form) {
			TabOrderComparer cmp = new TabOrderComparer();
			List<Control> allControls = new List<Control>();
			GetAllTabableControls(form, allControls);
			allControls.Sort(cmp);
			// TabIndex values run from 0 in sorted order, across all nesting levels of the form.
			for(int i = 0; i < allControls.Count; i++) {
				allControls[i].TabIndex = i;
			}
		}

		#region методы исполнения функций

		/// <summary>
		/// The plugin class's CallParametersAttribute, whatever other attributes the class carries;
		/// null when it has none
		/// </summary>
		public static CallParametersAttribute GetCallParameters(object plugin) {
			object[] attributes = plugin.GetType().GetCustomAttributes(typeof(CallParametersAttribute), false);
			return attributes.Length > 0 ? (CallParametersAttribute)attributes[0] : null;
		}

		/// <summary>
		/// метод вызова плагина по строке вызова
		/// </summary>
		/// <param name="pluginCallStr">строка вызова плагина нпример, KSProject.TestPlugin</param>
		/// <param name="pressedToolKey">ключ нажатого тула (или контрола с Tag)</param>
		/// <param name="argResolver">указатель на метод преобразования параметров передаваемых в плагин</param>
		/// <returns>результат выполнения плагина</returns>
		public static object ExecutePlugin(string pluginCallStr, string pressedToolKey, ArgumentResolverHandler argResolver) {
			if(argResolver == null) {
				throw new ArgumentNullException("argResolver", "Невозможно вызвать плагин без преобразователя аргументов");
			}
			object result = null;
			// Several plugin calls can be listed one per line and run in order. Only the last
			// result is returned.
			string[] plugins = pluginCallStr.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
			foreach(string s in plugins) {
				string[] pluginArgs = ExtractPluginArguments(s, out string plugin);
				IPluginInterface pluginObj = AssemblyHandler.GetPluginInterface(plugin);
				ClientLogger.Debug(string.Format("Получение интерфейса плагина [{0}].", plugin));
				if(pluginObj == null) {
					ClientLogger.Error(string.Format("Интерфейс не найден [{0}].", plugin));
					// A missing plugin ends the whole chain and returns null, even if earlier
					// calls already ran.
					return null;
				}
				try {
					CallParametersAttribute attr = GetCallParameters(pluginObj);

					if(attr == null) {
						MessageBox.Show("Ошибка получения параметров модуля.", "", MessageBoxButtons.OK, MessageBoxIcon.Error);
						ClientLogger.Error(string.Format("Ошибка получения параметров модуля (CallParametersAttribute == null) [{0}].", plugin));
						return null;
					}
					string[] methodParams = attr.MethodParams.Split(',');

					object[] arguments = new object[methodParams.Length];
					for(int i = 0; i < methodParams.Length; i++) {
						// Each name in MethodParams is resolved into one Execute argument, in the
						// same order, using the arguments from the call string.
						arguments[i] = argResolver(methodParams[i].Trim(), pressedToolKey, pluginArgs);
					}
					ClientLogger.Debug(string.Format("Вызов плагина [{0}]", plugin));
					result = pluginObj.Execute(arguments);
				} catch(Exception ex) {
					MessageBox.Show("Ошибка вызова модуля.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
					ClientLogger.Error(string.Format("Ошибка вызова модуля [{0}].", s), ex);
					// A failing call stops the remaining calls but keeps the result of earlier
					// ones.
					break;
				}
			}
			return result;
		}

		#region методы преобразования структуры схемы
		/// <summary>
		/// конвертация пересылаемого объекта в объект системы,
		/// нужная функция для работы плагинов интерфейса SchemaTransferObject
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static ObjectSchema ConvertSchemaObject(SchemaTransferObject obj) {
			if(obj == null) {
				return null;
			}
			ObjectSchema schema = new ObjectSchema();
			if(obj.ObjectProperties != null) {
				schema.ObjectProperties = obj.ObjectProperties.Copy();
			}
			if(obj.ObjectFields != null) {
				schema.ObjectFields = obj.ObjectFields.Copy();
			}
			if(obj.DocumentValues != null) {
				schema.DocumentValues = obj.DocumentValues.Copy();
				schema.ObjectAliases = new DataSet();
				if(schema.DocumentValues.Tables.Count > 0) {
					// The first DocumentValues table moves into ObjectAliases. DocumentValues
					// keeps only the tables after it.
					schema.ObjectAliases.Tables.Add(schema.DocumentValues.Tables[0].Copy());
					schema.ObjectAliases.AcceptChanges();
					schema.DocumentValues.Tables.RemoveAt(0);
					schema.DocumentValues.AcceptChanges();
				}
			}
			if(obj.SchemaTables != null) {
				schema.SchemaTables = obj.SchemaTables.Copy();
				if(schema.SchemaTables.Tables.Count > 0) {
					// The first table of SchemaTables is removed and not kept anywhere.
					schema.SchemaTables.Tables.RemoveAt(0);
					schema.SchemaTables.AcceptChanges();
				}
			}
			return schema;
		}
		#endregion

		#region вспомогательные функции для вызова плагинов - дополнение метода BuildAll для старого варианта создания меню

		/// <summary>
		/// Преобразует индекс строки в гриде в индекс элемент в источнике данных грида (если требуется)[подробности - хелп компонента Infragistics.Win.UltraWinGrid.UltraGrid]
		/// </summary>
		/// <param name="grid"></param>
		/// <param name="listIndex"></param>
		/// <returns>Индекс физический отображения строки в гриде</returns>
		public static int GetRowIndexByListIndex(Infragistics.Win.UltraWinGrid.UltraGridBase grid, int listIndex) {
			if(grid == null) {
				throw new ArgumentNullException("grid", "Не указан грид.");
			}
			Infragistics.Win.UltraWinGrid.UltraGridRow row = grid.Rows.GetRowWithListIndex(listIndex);
			// Returns -1 when no row is bound to that list index, for example when it is outside
			// the data source.
			return row == null ? -1 : row.Index;
		}

		/// <summary>
		/// метод вызова плагина из тула
		/// </summary>
		/// <param name="ultraToolbarsManager">панель тулов</param>
		/// <param name="toolKey">ключ тула</param>
		/// <param name="argResolver">указатель на делегат для восстановления аргументов при вызове плагина</param>
		/// <returns>результат выполнения плагина</returns>
		public static object ExecutePlugin(Infragistics.Win.UltraWinToolbars.UltraToolbarsManager ultraToolbarsManager, string toolKey, ArgumentResolverHandler argResolver) {
			if(ultraToolbarsManager == null) {
				ClientLogger.Error("Ошибка вызова модуля. Не задан toolbar");
				MessageBox.Show("Ошибка вызова модуля.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return null;
			}
			if(ultraToolbarsManager.Tools.IndexOf(toolKey) < 0) {
				ClientLogger.Error(string.Format("Ошибка вызова модуля. Не найдена кнопка {0}", toolKey));
				MessageBox.Show("Ошибка вызова модуля.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return null;
			}
			Infragistics.Win.UltraWinToolbars.ToolBase toolBase = ultraToolbarsManager.Tools[toolKey];
			// A disabled tool is logged at Debug level only, without a message to the user.
			if(!toolBase.EnabledResolved) {
				ClientLogger.Debug(string.Format("Плагин выполнить невозможно - кнопка {0} заблокирована.", toolBase.Key));
				return null;
			}
			if(Misc.IsStringEmpty(toolBase.Tag)) {
				ClientLogger.Error("Ошибка вызова модуля.Не определен вызываемый плагин");
				MessageBox.Show("Ошибка вызова модуля.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return null;
			}
			// The Tag holds the call string, one or more lines in the AssemblyClass.Method('arg')
			// form.
			return ExecutePlugin(toolBase.Tag.ToString(), toolKey, argResolver); // при вызове с использованием toolBase.ExecuteSubroutine - результат не возвращается.
		}
		#endregion
		#endregion
	}
}
