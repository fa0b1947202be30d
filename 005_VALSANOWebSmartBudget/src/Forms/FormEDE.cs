/*
 * Takes a declaration file into a document list in two background passes, both driven through
 * m_script and m_currentWorker. On load, the file's parser produces SQL create and insert scripts;
 * these are joined with the list schema's create script and an extra #eod_filename table,
 * compressed and sent to the service, and the returned DataSet fills the grid with an added
 * checkbox column. On OK, the link values of the checked rows are appended to the same m_script as
 * inserts into #smartedelinks, and the whole script is sent again to save. The returned string is
 * shown as an HTML protocol in the second tab, and the toolbar can then save, print or open it in
 * Excel or Word. Closing cancels a running worker and refreshes the document list when the save
 * pass ran.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;
using Infragistics.Win.UltraWinToolbars;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.Forms.Properties;
using Resources = VALSANO.Web.SmartBudget.Forms.Properties.Resources;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Service;
using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.Forms
{
	/// <summary>
	/// Форма электронного приема
	/// </summary>
	public partial class FormEDE : BaseMDIChildForm
	{
		/// <summary>
		/// Путь к файлу, декларация которого принимается
		/// </summary>
		private readonly string m_fileName;

		/// <summary>
		/// Фоновый процесс чтения - сохранения документов
		/// </summary>
		private BackgroundWorker m_currentWorker;

		/// <summary>
		/// скрипт с создаваемой структурой и заполнением данными из файла
		/// (соответствует одному документу в tbl_parser_data
		/// </summary>
		private string m_script;

		/// <summary>
		/// управляет прогрессом / статусной строкой
		/// </summary>
		private readonly StatusBarManager m_statusmanager;

		/// <summary>
		/// Документ, для которого проводится ЭП
		/// </summary>
		private readonly DocumentList m_docList;

		/// <summary>
		/// Были загружены документы из файла
		/// </summary>
		private bool m_hasSaved;

		/// <summary>
		/// Прием документов закончен успешно.
		/// </summary>
        public bool Success
        {
			// Stays false until the save pass completes with a non-empty protocol string.
			get { return m_success; }
        }

		/// <summary>
		/// Процедура приема сохранилась успешно фоновая
		/// </summary>
		private bool m_success;

		/// <summary>
		/// Html-протокол приема
		/// </summary>
		private string m_protocol = "";

        /// <summary>
		/// Создает новый экземпляр классаю
		/// </summary>
		/// <param name="fileName">Путь к принимаемому файлу</param>
		/// <param name="docList">Документ, в котором проводится ЭП</param>
		/// <param name="isDialogForm">Диалоговый режим модального типа</param>
		public FormEDE(string fileName, DocumentList docList, bool isDialogForm) : base(isDialogForm)
		{
			// Controls are created first because the StatusBarManager below is built on statusBar.
			InitializeComponent();

            // docList is checked before the log line, which reads m_docList.Schema.ObjectCode.
            if (docList == null)
            {
                throw new ArgumentNullException("docList", "Не инициализирован параметр списка документов");
            }
            m_docList = docList;

		    if (string.IsNullOrEmpty(fileName))
			{
				throw new ArgumentNullException("fileName", "Не задано имя файля для электронного приема");
			}

		    ClientLogger.Debug(string.Format("Прием файла: {0}, код документа: {1}", fileName, m_docList.Schema.ObjectCode));

			m_fileName = fileName;
			m_statusmanager = new StatusBarManager(statusBar, null);

			// Paired with SaveBounds in FormEDE_FormClosing.
			LoadBounds();
		}

		/// <summary>
		/// Начало загрузки формы электронного приема - показывает прогрес процесса разбора файла с декларацией, стартует процедуру
		/// </summary>
		private void FormEDE_Load(object sender, EventArgs e)
		{
			// The toolbar stays hidden until the save pass has produced a protocol, and OK stays
			// disabled until the grid has been filled.
			toolbarsManager.Visible = false;
			ubOK.Enabled = false;
			Text = string.Format("Электронный прием: {0}", m_docList.Schema.ObjectName);
			m_statusmanager.ShowProgress = true;
			m_currentWorker = Utils.StartToWork(bwEDEGetDocumentList_DoWork, bwEDEGetDocumentList_RunWorkerCompleted, null);
			m_statusmanager.StartProgress(Resources.ProgressEDEAnalyze, false);
		}

		/// <summary>
		/// Кнопка <c>OK</c> нажата, отобранные документы отправляются на сохранение
		/// </summary>
		private void ubOK_Click(object sender, EventArgs e)
		{
			// Without the link column no document key can be read, so nothing is sent and the form
			// stays open.
			if(ultraGrid.DisplayLayout.Bands[0].Columns.IndexOf("link") == -1)
			{
				ClientLogger.Error("Грид не содержит колонки link, не возможно получить список отобранных документов");
				return;
			}
			var chosen = new StringCollection();
			foreach (UltraGridRow row in ultraGrid.Rows)
			{
				// The checkbox state is read through the cell's text and compared with "True"
				// ignoring case.
				if (row.Cells["checked"].Text.Equals("True", StringComparison.InvariantCultureIgnoreCase))
				{
					long link;
					// Rows whose link does not parse as a number are skipped. Re-formatting with
					// the invariant culture means only the parsed number reaches the script, e.g.
					// 42 becomes "insert #smartedelinks select 42".
					if (long.TryParse(Convert.ToString(row.Cells["link"].Value), out link))
					{
						chosen.Add(link.ToString(System.Globalization.CultureInfo.InvariantCulture));
					}
				}
			}

			// If no row is checked, the form closes without contacting the service.
			if(chosen.Count < 1)
			{
				ClientLogger.Debug("Не выбрали ни одного документа для приема, закроем форму.");
				Close();
				return;
			}

			ClientLogger.Debug(string.Format("Отобрано {0} документов для электронного приема", chosen.Count));
			{
				var sb = new System.Text.StringBuilder();
				sb.AppendLine("create table #smartedelinks (link int)");
				foreach (string strLink in chosen)
				{
					sb.AppendFormat("insert #smartedelinks select {0}{1}", strLink, Environment.NewLine);
				}
				// The link block is appended to the script from the first pass, so the save
				// request recreates the schema tables, the parsed declaration and #eod_filename
				// before the selection. With links 5 and 7 the script ends with the create table
				// line, then "insert #smartedelinks select 5" and "insert #smartedelinks select
				// 7".
				m_script = string.Format("{0}{1}{2}", m_script, Environment.NewLine, sb);

				// Disabled so a second click cannot append another link block while the save runs.
				ubOK.Enabled = false;

				m_statusmanager.ShowProgress = true;
				m_currentWorker = Utils.StartToWork(bwEDESaveDocuments_DoWork, bwEDESaveDocuments_RunWorkerCompleted, null);
				m_statusmanager.StartProgress(Resources.ProgressEDEApply, false);
			}
		}

		/// <summary>
		/// Получает список документов (предварительно анализируя прашиваемый файл) - DoWork
		/// </summary>
		private void bwEDEGetDocumentList_DoWork(object sender, DoWorkEventArgs e)
		{
			// Runs on the worker thread. Each path stores its outcome in e.Result, which the
			// completed handler casts to ServerResult.
			try
			{
				IParser parser = ParserBuilder.GetParser(m_fileName);

				string declarationHeader = parser.SqlScriptCreate;
				//добавил свое создание таблицы
				declarationHeader += "\r\n create table #eod_filename ([filename] varchar(100))";
				// Only the file name without its directory is inserted, with single quotes doubled
				// for the SQL literal, e.g. a'b.xml becomes 'a''b.xml'.
				string declarationText = parser.SqlScriptInsert;
				// добавил инициализацию таблицы
				declarationText += string.Format("\r\n insert #eod_filename ([filename]) values ('{0}')", Path.GetFileName(m_fileName).Replace("'", "''"));

				// The order is the schema create script, then the declaration's create script,
				// then its inserts, joined by newlines, so each table exists before rows go into
				// it.
				m_script = string.Format("{0}{3}{1}{3}{2}",
										m_docList.Schema.TableSchemas.SqlScriptCreate,
										declarationHeader,
										declarationText,
										Environment.NewLine);

				var service = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
				if (!service.S)
				{
					e.Result = service;
					return;
				}
				// The whole script travels as serialized, compressed bytes together with the
				// connection string and the schema's object code.
				byte[] script = Misc.SerializeAndCompress(m_script);
				ServerQueryResult result = service.Service.EDEGetDocumentList(SmartClientSettings.ConnectionString, script, m_docList.Schema.ObjectCode);
				e.Result = result;
				if (!result.S)
				{
					ClientLogger.Error(string.Format("Ошибка на сервисе при электронном приеме. {0}", result.L));
					return;
				}

				// On success the byte payload in D is replaced in place by the unpacked DataSet,
				// which the completed handler binds to the grid.
				result.D = Misc.UnPackData<System.Data.DataSet>(result.D as byte[]);
			}
			catch (SmartException sex)
			{
				ClientLogger.Error("Ошибка при электронном приеме документов", sex);
				// The SmartException's UserMessage becomes the text shown to the user, with its
				// Message passed alongside.
				e.Result = ServiceWrapper.GetResultObject(null, false, sex.UserMessage, sex.Message);
			}
			catch (Exception ex)
			{
				ClientLogger.Error("Ошибка при электронном приеме документов", ex);
				e.Result = ServiceWrapper.GetResultObject(null, ex);
			}
		}

		/// <summary>
		/// Получает список документов (предварительно анализируя прашиваемый файл) - Compleate
		/// Формирует поле для проведения отбора веденых документов
		/// </summary>
		private void bwEDEGetDocumentList_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Closing disposes the browser, so a worker that finishes after the form closes
			// touches no controls.
			if (IsDisposed || webBrowser.IsDisposed)
			{
				m_currentWorker = null;
				return;
			}
			m_statusmanager.ShowProgress = false;
			m_currentWorker = null;
			if (e.Cancelled)
			{
				return;
			}
			var result = (ServerResult)e.Result;
			// When ShowErrMsg returns true, the form closes and the grid is never filled.
			if(CommonUtils.ShowErrMsg(result, "Произошла ошибка при приеме документов. "))
			{
				Close();
				return;
			}

			ultraGrid.DataSource = ((ServerQueryResult) result).D;
			// The column is inserted after DataSource is set, because it belongs to the band that
			// the binding creates. It goes at position 0 so the checkbox is the first column.
			var checkedColumn = ultraGrid.DisplayLayout.Bands[0].Columns.Insert(0, "checked");
			checkedColumn.Header.Caption = @"M";
			checkedColumn.Style = ColumnStyle.CheckBox;
			// The designer sets AllowUpdate false grid-wide, so this override makes only the
			// checkbox column editable.
			checkedColumn.Layout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.True;
			if (ultraGrid.DisplayLayout.Bands[0].Columns.IndexOf("link") != -1)
			{
				// link is hidden but kept, because ubOK_Click reads it from each row.
				ultraGrid.DisplayLayout.Bands[0].Columns["link"].Hidden = true;
			}
			foreach (UltraGridRow row in ultraGrid.Rows)
			{
                // Every row starts checked, so pressing OK without changes accepts all documents.
                row.Cells["checked"].Value = true;
			}
			ubOK.Enabled = true;
		}

		/// <summary>
		/// Save pass on the worker thread. If the service is unavailable or an exception is caught,
		/// e.Result stays null, and the completed handler then gets an empty message.
		/// </summary>
		private void bwEDESaveDocuments_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				var service = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
				if (!service.S)
				{
					return;
				}
				ServerResult result = service.Service.EDESaveDocuments(SmartClientSettings.ConnectionString,
																Misc.SerializeAndCompress(m_script), m_docList.Schema.ObjectCode);
				var res = result as ServerQueryResult;
				// D is unpacked to a string on both branches, so a protocol returned with an error
				// can still be displayed.
				if (result.S)
				{
					if (res != null && res.D != null)
					{
						res.D = Misc.UnPackData<string>(res.D as byte[]);
					}
				}
				else
				{
					ClientLogger.Error(string.Format("Ошибка на сервисе при приеме. {0}", result.L));
					if(res != null && res.D != null)
					{
						res.D = Misc.UnPackData<string>(res.D as byte[]);
					}
				}
				// FormClosing reads this flag to decide whether to refresh the document list.
				m_hasSaved = result.S;
				e.Result = result;
			}
			catch (WebException webEx)
			{
				ClientLogger.Error(string.Format("WebException при электронном приеме документов [{0}]", SmartClientSettings.ConnectionString), webEx);
			}
			catch (Exception ex)
			{
				ClientLogger.Error(string.Format("Ошибка при электронном приеме документов, сохранение."), ex);
			}
		}

		private void bwEDESaveDocuments_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			m_currentWorker = null;
			if (IsDisposed || webBrowser.IsDisposed)
			{
				return;
			}
			m_statusmanager.ShowProgress = false;
			if (e.Cancelled) 
			{
				return;
			}
			var res = e.Result as ServerQueryResult;
			var msg = res != null ? res.D as string : "";
			// Success depends only on a non-empty protocol string. A null result gives msg "" and
			// therefore false.
			m_success = !Misc.IsStringEmpty(msg);
			if(!m_success)
			{
				ClientLogger.Error("Строка с html-протоколом не инициализирована");
                CommonUtils.ShowErrMsg(res, "Произошла ошибка при приеме документов");
			}
			// The protocol tab and toolbar are shown even on failure, possibly with an empty page.
			toolbarsManager.Visible = true;
			m_protocol = msg;
			webBrowser.DocumentText = msg;
			ultraTabControl.SelectedTab = ultraTabControl.Tabs[1];
		}

		private void FormEDE_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Cancellation is only requested; the completed handlers return early once the browser
			// below has been disposed.
			if(m_currentWorker != null && m_currentWorker.IsBusy)
			{
				m_currentWorker.CancelAsync();
			}
			// The refresh runs only after a save pass has set m_hasSaved and the client setting
			// allows it.
			if (m_hasSaved && SmartClientSettings.RefreshDocumentList)
			{
				if (m_docList == null)
				{
					ClientLogger.Error("Невозможно обновить список документов m_docListForm == null");
				}
				else
				{
                    m_docList.RefreshAsync(true);
				}
			}
			if(!webBrowser.IsDisposed)
			{
				// This disposal is what the IsDisposed checks in both completed handlers detect.
				webBrowser.Dispose();
			}
			SaveBounds();
		}

		/// <summary>
		/// Всем документам, выбранным для ЭП ставим в грид признак "метка" - отмечает галкой
		/// </summary>
		private void ubCheckAll_Click(object sender, EventArgs e)
		{
            SetCheckStates(true);
        }

		/// <summary>
		/// Всем документам, выбранным для ЭП ставим в грид признак "метка" - снимает галку
		/// </summary>
		private void ubUncheckAll_Click(object sender, EventArgs e)
		{
		    SetCheckStates(false);
		}

		/// <summary>
		/// Установить состояние чекбокса (значение true\false)
		/// </summary>
		private void SetCheckStates(bool checkState)
		{
			// The buttons do nothing unless the grid has a link column, the same condition
			// ubOK_Click requires.
			if (ultraGrid.DisplayLayout.Bands[0].Columns.IndexOf("link") == -1)
			{
				return;
			}
			foreach (UltraGridRow row in ultraGrid.Rows)
			{
				row.Cells["checked"].Value = checkState;
			}
		}

		/// <summary>
		/// Инвертирует состояние поля "метка" (отметка галкой)
		/// </summary>
		private void ubInvertSelection_Click(object sender, EventArgs e)
		{
            if (ultraGrid.DisplayLayout.Bands[0].Columns.IndexOf("link") < 0)
            {
                return;
            }
            foreach (var row in ultraGrid.Rows)
            {
                // A cell showing "True" becomes false, and any other text, including empty,
                // becomes true.
                row.Cells["checked"].Value = !row.Cells["checked"].Text.Equals("true", StringComparison.InvariantCultureIgnoreCase);
            }		    
		}

		/// <summary>
		/// Кнопка <c>Закрыть</c> нажата
		/// </summary>
		private void ubClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Click на кнопках тулбара
		/// </summary>
		private void toolbarsManager_ToolClick(object sender, ToolClickEventArgs e)
		{
			// The keys match the ButtonTool keys created in the designer.
			switch (e.Tool.Key)
			{
				case "btSave":
					SaveProtocol(true);
					break;
				case "btExcel":
					{
						// Export saves without a dialog into Mapper.ProtocolsPath. An empty return
						// means the save failed or was cancelled, so nothing is opened.
						string fn = SaveProtocol(false);
						if (Misc.IsStringEmpty(fn))
						{
							break;
						}
						// Excel receives the name produced by Utils.GetUtcAppendedFileName, while
						// Word receives fn unchanged.
						string htmlFileName = Utils.GetUtcAppendedFileName(fn);
						ExcelWrapper.OpenFile(htmlFileName);
						break;
					}
				case "btWord":
					{
						string fn = SaveProtocol(false);
						if (Misc.IsStringEmpty(fn))
						{
							break;
						}
						FormTransferDocumets.OpenWithWord(fn);
					    break;
					}
				case "btPrint":
					webBrowser.ShowPrintDialog();
					break;
				case "btExit":
					Close();
					break;
			}
		}

		/// <summary>
		/// Сохраняет протокол
		/// </summary>
		private string SaveProtocol(bool showSaveDialog)
		{
			var fileName = "";
			System.IO.StreamWriter writer = null;
			try
			{
				fileName = Path.GetFileName(m_fileName);
				// The default name comes from the source file name with dots replaced, e.g.
				// decl.xml becomes ede_save_protocol_decl_xml.html.
				fileName = string.Format("ede_save_protocol_{0}.html", fileName.Replace('.', '_'));
				if (showSaveDialog)
				{
					saveDialog.FileName = fileName;
					// A cancelled dialog or an empty name returns "", which callers treat as
					// nothing saved.
					if (saveDialog.ShowDialog() != DialogResult.OK || string.IsNullOrEmpty(saveDialog.FileName))
					{
						return "";
					}
					fileName = saveDialog.FileName;
				}
				else
				{
					fileName = string.Format("{0}{1}{2}", Mapper.ProtocolsPath, Path.DirectorySeparatorChar,
											 fileName);
				}								
				// Any existing file is overwritten, and the protocol is written in the
				// windows-1251 encoding.
				writer = new StreamWriter(fileName, false, System.Text.Encoding.GetEncoding("windows-1251"));
				writer.Write(m_protocol);
				return fileName;
			}
			catch (Exception ex)
			{
				ClientLogger.Error(string.Format("Ошибка сохранения протокола {0}", fileName), ex);
				MessageBox.Show(string.Format("Ошибка сохранения протокола. {0}", ex.Message), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				// The writer is closed on both the success and error paths. On error, a message
				// box is shown and "" is returned.
				if (writer != null)
				{
					writer.Close();
				}
			}
			return "";
		}
	}
}
