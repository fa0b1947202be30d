/*
 * Saves a batch of locally cached documents to the server one at a time and shows, for each one, a
 * grid row with its status and HTML protocols for control, saving and signing. The Load handler
 * adds a row and a SortedList entry for each cached link. It then either fetches crypto settings
 * first, when primary-document signing is on, or starts saving at once. A single BackgroundWorker
 * saves the document at m_currentDocument; its completion handler records the result, writes the
 * protocol files, updates the caller's list, advances the index and restarts the worker, so only
 * one save runs at a time. A close request during a save is held until that save finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using global::Infragistics.Win.UltraWinDataSource;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.BrateVik;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Service;
using KSCommon.Services;
using DataTable=System.Data.DataTable;
using Infragistics.Win.UltraWinGrid;
using ApplicationClass=Microsoft.Office.Interop.Word.ApplicationClass;

namespace VALSANO.Web.SmartBudget.Forms {
	public class FormTransferDocumets:BoundsStorableForm {
		#region Constants
		/// <summary>
		/// Grid column keys; LINK is hidden and is the only way rows are matched back to documents.
		/// </summary>
		private const string LINK = "LINK";
		private const string MESSAGE = "MESSAGE";
		private const string STATUS = "STATUS";
		private const string NUMBER = "NUMBER";
		private const string SIGN_STATUS = "SIGN_STATUS";

		/// <summary>
		/// Texts written into the STATUS column as a document moves from waiting to saving and then
		/// to saved or not saved.
		/// </summary>
		private const string ERROR_STATUS = "Не сохранен";
		private const string WAIT_STATUS = "Ожидание";
		private const string SAVE_STATUS = "Сохранение";
		private const string SAVED_STATUS = "Сохранен";
		#endregion

		private readonly string[] m_links;
		/// <summary>
		/// Documents to save, keyed by link; SortedList keeps them in key order, so saving follows
		/// key order rather than the order of m_links, and m_currentDocument is a position in that
		/// order. A link repeated in m_links makes Add throw.
		/// </summary>
		private readonly SortedList m_documents = new SortedList();
		/// <summary>
		/// Optional documents from the caller, keyed by link; when one is present it is used
		/// instead of building a new Document.
		/// </summary>
		private readonly Hashtable m_hashDocs;

		private readonly DocumentList m_docList;
	    private readonly IDocumentSchema m_documentSchema;
	    /// <summary>
	    /// Position in m_documents of the document being saved; it is read on the worker thread and
	    /// advanced only in the completion handler.
	    /// </summary>
	    private int m_currentDocument;
		private CryptoSettings m_cryptoSettings;
		/// <summary>
		/// Sign result of the current document; the worker sets it and the completion handler reads
		/// it and then clears it, so one document's result never carries over to the next.
		/// </summary>
		private SignDocumentResult m_signDocumentsResult;
		private bool m_useSigning;
		private CryptoApi m_signer;
		
		/// <summary>
		/// m_savedCount counts successful saves; m_updatedCount counts those that the document list
		/// also accepted.
		/// </summary>
		private int m_savedCount;
		private int m_updatedCount;
		/// <summary>
		/// Set when a close is requested during a save; the completion handler then closes the form
		/// instead of starting the next document.
		/// </summary>
		private bool m_closeAfterCurrent;
		private readonly StatusBarManager m_statusmanager;

		private System.ComponentModel.IContainer components;
		private System.ComponentModel.BackgroundWorker bwSaveDocument;
		private Infragistics.Win.UltraWinDataSource.UltraDataSource ultraDataSource;
		internal Infragistics.Win.UltraWinStatusBar.UltraStatusBar statusBar;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager ultraToolbarsManager;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormTransferDocumets_Toolbars_Dock_Area_Left;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormTransferDocumets_Toolbars_Dock_Area_Right;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormTransferDocumets_Toolbars_Dock_Area_Top;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormTransferDocumets_Toolbars_Dock_Area_Bottom;
		private Infragistics.Win.Misc.UltraButton ubClose;
		private System.Windows.Forms.SplitContainer splitContainer;
		private Infragistics.Win.UltraWinGrid.UltraGrid ultraGrid;
		private Infragistics.Win.UltraWinTabControl.UltraTabControl tabControl;
		private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage1;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl TabPage1;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl TabPage2;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl1;
		private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage2;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl2;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl3;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl4;
		private System.Windows.Forms.WebBrowser protocolBrowser;
		// Без встроенного браузера (Mono) протокол показывается текстом; путь показанного протокола
		private TextBox protocolText;
		private string m_protocolPath;

		/// <summary>
		/// Works by position: GetKey throws on an empty list or an out-of-range index, so it is
		/// read only while m_currentDocument is below m_documents.Count.
		/// </summary>
		private Document CurrentDocument {
			get { return m_documents[m_documents.GetKey(m_currentDocument)] as Document; }
		}
		
		public bool HasSavedDocuments {
			get { return m_savedCount > 0; }
		}

		public bool ListUpdated {
			// True also when nothing was saved, because both counters are then 0.
			get { return m_savedCount == m_updatedCount; }
		}

		/// <summary>
		/// The schema and links are stored only when both are non-null; otherwise both stay null
		/// and the Load handler closes the form at once.
		/// </summary>
		public FormTransferDocumets(DocumentList docList, IDocumentSchema documentSchema, string[] documentLinks) {
			if (documentSchema != null && documentLinks != null) {
				m_documentSchema = documentSchema;
				m_links = documentLinks;
			}

			m_docList = docList;
			InitializeComponent();

			// IsBusy is passed in so the status manager can ask whether a save is running.
			m_statusmanager = new StatusBarManager(statusBar, IsBusy);
			LoadBounds();
		}

		/// <summary>
		/// The chained constructor runs first, so m_hashDocs is set before Load reads it.
		/// </summary>
		public FormTransferDocumets(DocumentList docList, IDocumentSchema documentSchema, string[] documentLinks, Hashtable docs):this(docList, documentSchema, documentLinks) {
			m_hashDocs = docs;
		}

		private void FormTransferDocumets_Load(object sender, EventArgs e) {
			if (m_documentSchema == null || m_links == null) {
				Close();
				return;
			}
			// Protocol files are written under this folder; CreateDirectory does nothing if the
			// folder exists.
			Directory.CreateDirectory(Mapper.ProtocolsPath);
			protocolBrowser.Navigate(new Uri("about:blank"));
			// When protocolText is non-null, ShowProtocolFile and PrintProtocol use it instead of
			// the browser.
			protocolText = HtmlText.AttachTextView(protocolBrowser);
			// The signing tab stays hidden until a sign protocol has been written.
			tabControl.Tabs[2].Visible = false;

			// Replaces the designer-made data source with one that has exactly these five columns.
			ultraDataSource = new UltraDataSource();
			ultraDataSource.Band.Columns.Add(LINK);
			ultraDataSource.Band.Columns.Add(NUMBER);
			ultraDataSource.Band.Columns.Add(MESSAGE);
			ultraDataSource.Band.Columns.Add(STATUS);
			ultraDataSource.Band.Columns.Add(SIGN_STATUS);
			ultraGrid.DataSource = ultraDataSource;

			ultraGrid.DisplayLayout.Bands[0].Columns[LINK].Hidden = true;
			ultraGrid.DisplayLayout.Bands[0].Columns[NUMBER].Header.Caption = "№ Документа";
			ultraGrid.DisplayLayout.Bands[0].Columns[MESSAGE].Header.Caption = "Сообщение";
			ultraGrid.DisplayLayout.Bands[0].Columns[STATUS].Header.Caption = "Статус";
			ultraGrid.DisplayLayout.Bands[0].Columns[SIGN_STATUS].Header.Caption = "ЭЦП";
			ultraGrid.DisplayLayout.Bands[0].Columns[SIGN_STATUS].Hidden = true;

			// Shrinks the number column to a sixth and the status column to a quarter of its
			// default width.
			ultraGrid.DisplayLayout.Bands[0].Columns[NUMBER].Width /= 6;
			ultraGrid.DisplayLayout.Bands[0].Columns[STATUS].Width /= 4;

			Document doc;
			foreach (string l in m_links) {
				doc = null;
				if (m_hashDocs != null && m_hashDocs.ContainsKey(l)) {
					doc = m_hashDocs[l] as Document;
				}

				if (doc == null) {
					doc = new Document(m_documentSchema, l, m_docList);
				}

				// Only cached documents are loaded and queued; a link that is not cached is left
				// out of m_documents and is never saved.
				if (ObjectManager.IsCached(doc)) {
					ObjectManager.LoadCached(doc);
					
					doc.FillDocument();

					AddDocumentToTransferList(l, doc.Number, "", WAIT_STATUS );
					m_documents.Add(l, doc);
				} else {
					SetStatus(l, ERROR_STATUS);		
				}
			}
			// With nothing queued, the form only enables Close.
			if (m_documents.Count > 0) {
				// Decided once from the first document in key order; the outcome applies to the
				// whole batch.
				if (SmartClientSettings.SignPrimarySave && CurrentDocument.Schema is DocumentSchema && CurrentDocument.Schema is PrimaryDocumentSchema) {
					GetCryptoSettings();
				} else {
					StartSave();
				}
			} else {
				ubClose.Enabled = true;
			}
		}

		private void GetCryptoSettings() {
			ClientLogger.Debug("Получаем криптонастройки для подписывания первички");

			m_statusmanager.ShowProgress = true;
			// Settings are fetched off the UI thread; saving starts from
			// bwGetSettings_RunWorkerCompleted once they arrive.
			Utils.StartToWork(bwGetSettings_DoWork, bwGetSettings_RunWorkerCompleted, null);
			m_statusmanager.StartProgress("Получение крипто-настроек для подписи документа", false);
		}

		/// <summary>
		/// Static and free of form state; the ServerResult is returned even on failure so that the
		/// completion handler can report it.
		/// </summary>
		private static void bwGetSettings_DoWork(object sender, DoWorkEventArgs e) {
			ServerResult gr = CryptoSettings.GetCryptoSettings();
			if (!gr.S) {
				ClientLogger.Error("Не удалось получить крипто-настройки: алгоритм подписывания, идентификатор ключа. " + gr.L);
			}
			e.Result = gr;
		}

		private void bwGetSettings_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
			m_statusmanager.ShowProgress = false;
			if (e.Cancelled) {
				return;
			}
			ServerResult gr = e.Result as ServerResult;
			// ShowErrMsg returning true means an error was shown; the form closes without saving
			// any document.
			if (CommonUtils.ShowErrMsg(gr, "Не удалось получить крипто-настройки. ")) {
				Close();
				return;
			}

			// A successful result is taken to be a ServerQueryResult whose D holds the
			// CryptoSettings.
			m_cryptoSettings = (CryptoSettings)((ServerQueryResult)gr).D;
			m_signer = new CryptoApi();

			// Without a certificate id in the settings, the user is asked to pick one. An empty
			// choice turns signing off for the batch, but saving still goes ahead.
			if (Misc.IsStringEmpty(m_cryptoSettings.CertID)) {
				m_cryptoSettings.CertID = m_signer.SelCertificate("");
			}

			m_useSigning = true;
			if (Misc.IsStringEmpty(m_cryptoSettings.CertID)) {
				ClientLogger.Debug("Пользователь отказался от подписывания документа.");
				m_useSigning = false;
			}
			ultraGrid.DisplayLayout.Bands[0].Columns[SIGN_STATUS].Hidden = !m_useSigning;
			StartSave();
		}

		/// <summary>
		/// Needs at least one queued document. It starts at index 0 and marks that row as saving;
		/// each later document is started from bwSaveDocument_RunWorkerCompleted.
		/// </summary>
		private void StartSave() {
			m_currentDocument = 0;
			SetStatus(CurrentDocument.Link, SAVE_STATUS);

			bwSaveDocument.RunWorkerAsync();
			m_statusmanager.StartProgress("Передача документов", false);
		}

		/// <summary>
		/// Once the status bar is gone, this reports not busy whatever the worker is doing.
		/// </summary>
		private bool IsBusy() {
			if (statusBar == null || statusBar.IsDisposed) {
				return false;
			}
			return bwSaveDocument.IsBusy;
		}

		/// <summary>
		/// Closing is cancelled while the worker runs; the completion handler closes the form after
		/// the current document, and the remaining documents are not saved.
		/// </summary>
		private void FormTransferDocumets_FormClosing(object sender, FormClosingEventArgs e) {
			if (bwSaveDocument.IsBusy) {
				m_closeAfterCurrent = true;
				e.Cancel = true;
				return;
			}
			if (protocolBrowser != null && !protocolBrowser.IsDisposed) {
				protocolBrowser.Dispose();
			}
			SaveBounds();
		}

		/// <summary>
		/// Runs on the worker thread; e.Result is always a SaveDocumentResult. Signing happens only
		/// after a save that succeeded and returned a link.
		/// </summary>
		private void bwSaveDocument_DoWork(object sender, DoWorkEventArgs e) {
			m_signDocumentsResult = null;

			SaveDocumentResult res;
			string s;

			// A server document needs modify permission; when it is refused, a result carrying
			// only the error text is returned and nothing is saved.
			if (CurrentDocument.IsServerDocument && !CommonUtils.IsAllowServerModify(CurrentDocument.Schema.ObjectCode, CurrentDocument.Link, out s)) {
				res = new SaveDocumentResult { ER = String.Format("Сохранение запрещено. {0}", s) };
				e.Result = res;
				return;
			}

			// The alias "1" resolves to the header table, whose "filename" field gives the file to
			// sign; it is read before SaveToServer runs.
			const string DATA_COORDINATES = "1";
			string filePath = "";
			if (m_useSigning) {
				string headerTable = CurrentDocument.Schema.ResolveAlias(DATA_COORDINATES);
				filePath = CurrentDocument.GetText(new DataCoordinates(headerTable, "filename"));
			}

			// e.Result is set before the checks below, so the completion handler gets the result
			// on every early return.
			e.Result = CurrentDocument.SaveToServer();

			SaveDocumentResult sdr = e.Result as SaveDocumentResult;
			if (sdr == null) {
				ClientLogger.Error(String.Format("Сохранение вернуло пустой результат. [{0}, {1}]", CurrentDocument.Schema.ObjectCode, CurrentDocument.Link));
				return;
			}

			if (!sdr.S) {
				ClientLogger.Error(String.Format("Ошибка на сервисе при сохранении документа. [{0}, {1}]. ", CurrentDocument.Schema.ObjectCode, CurrentDocument.Link) + sdr.ER);
				return;
			}

			// A save with no returned link is turned into a failure, so the document stays cached
			// and is counted as not saved.
			if (String.IsNullOrEmpty(sdr.LN)) {
				ClientLogger.Error(String.Format("Документ не корректно сохранен - возвращен пустой линк."));
				sdr.S = false;
				sdr.ER = "Документ сохранен некорректно";
				return;
			}

			if (!m_useSigning) {
				return;
			}

			if (m_cryptoSettings == null) {
				ClientLogger.Error("Не заданы настройки подписывания документов");
				return;
			}

			if (Misc.IsStringEmpty(m_cryptoSettings.CertID)) {
				ClientLogger.Error("Идентификатор ключа для подписывания не задан.");
				return;
			}

			//подписываем
			ClientLogger.Debug("Подписываем первичный документ " + sdr.LN);
			// Created before signing so that each failure below has somewhere to put its error
			// text.
			m_signDocumentsResult = new SignDocumentResult();
			
			// Signing works on a copy of the file; an existing temporary file with the same name
			// is overwritten.
			string tempFilePath = Utils.GetUniqueFileName("temp.tmp");
			File.Copy(filePath, tempFilePath, true);

			string signature = m_signer.CalculateURL(String.Format("file:///{0}", tempFilePath), m_cryptoSettings.CertID);
			
			try {
				// A failure to delete the copy is only logged; signing goes on.
				System.Threading.Thread.Sleep(100);
				File.Delete(tempFilePath);
			} catch (Exception ex) {
				ClientLogger.Error("Не удалось удалить временный файл после подписания", ex);
			}

			// An empty signature is a signing error only; the save result stays successful.
			if (Misc.IsStringEmpty(signature)) {
				m_signDocumentsResult.E = "Ошибка подписания первичного документа"; 
				return;
			}

			try {
				// When the service cannot be reached, its message becomes the sign error.
				ServerGetResult sgr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
				if (!sgr.S) {
					m_signDocumentsResult.E = sgr.U;
					return;
				}

				// The service's result replaces the local one; on success its packed D bytes are
				// unpacked into a DataTable in place.
				m_signDocumentsResult = sgr.Service.SetSignatures(SmartClientSettings.ConnectionString, CurrentDocument.Schema.ObjectCode, new[] {sdr.LN}, new[] {signature});
				if (m_signDocumentsResult.S) {
					if (m_signDocumentsResult.D != null) {
						m_signDocumentsResult.D = Misc.UnPackData<DataTable>(m_signDocumentsResult.D as byte[]);
					}
				} else {
					ClientLogger.Error(String.Format("Ошибка на сервисе при подписании документа {0}", m_signDocumentsResult.E));
				}
			} catch (Exception ex) {
				// An exception while signing is written into the save result's error text, but its
				// success flag is left as it was; the sign result carries the same error.
				sdr.ER = ex.Message;
				if (m_signDocumentsResult == null) {
					m_signDocumentsResult = new SignDocumentResult();
				}
				m_signDocumentsResult.E = ex.Message;
			}
		}

		private void bwSaveDocument_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
			m_statusmanager.ShowProgress = false;
			// An exception from the worker becomes a result holding only its message, so the
			// document is treated as not saved.
			SaveDocumentResult res = e.Error == null ? (SaveDocumentResult)e.Result : new SaveDocumentResult { ER = e.Error.Message };
			if (e.Error != null) {
				ClientLogger.Error("Ошибка при сохранении документа.", e.Error);
			}
			// The grid row and protocols are updated for every document, whether it failed or not.
			UpdateTransferList(CurrentDocument.Link, res, m_signDocumentsResult);

			// Only a successful save removes the document from the cache and is counted; the list
			// update is counted separately.
			if (res != null && res.S) {
				ObjectManager.DeleteFromCache(CurrentDocument);
				m_savedCount++;

				if (m_docList.UpdateListData(CurrentDocument.Link, res, m_signDocumentsResult)) {
					m_updatedCount++;
				}
			}

			m_signDocumentsResult = null;
			// A held close happens here; the index is not advanced and the remaining documents
			// keep their waiting status.
			if (m_closeAfterCurrent) {
				Close();
				return;
			}

			// Chains to the next document. After the last one nothing restarts the worker, so
			// IsBusy turns false and Close can proceed.
			m_currentDocument++;
			if (m_currentDocument < m_documents.Count) {
				SetStatus(CurrentDocument.Link, SAVE_STATUS);
				bwSaveDocument.RunWorkerAsync();
			}
		}

		/// <summary>
		/// SIGN_STATUS is left empty here and is filled only after signing.
		/// </summary>
		private void AddDocumentToTransferList(string link, string number, string message, string status) {
			UltraDataRow ur = ultraDataSource.Rows.Add();
			ur[LINK] = link;
			ur[NUMBER] = number;
			ur[MESSAGE] = message;
			ur[STATUS] = status;

			ultraGrid.DataSource = ultraDataSource;
		}

		/// <summary>
		/// Writes the protocol files for the link, stores both results in the row Tag, sets the
		/// message and status, and then shows the protocol for the row.
		/// </summary>
		private void UpdateTransferList(string link, SaveDocumentResult result, SignDocumentResult signRes) {
			UltraGridRow ultraGridRow = GetUltraGridRowByLink(link);
			if (ultraGridRow == null) {
				ClientLogger.Error("Не удалось найти строку для документа с таким линком");
				return;
			}
			try {
				string filePath;
				if (result != null) {
					// A control protocol is written only when the result has CDR; a missing HT
					// writes an empty file.
					filePath = GetControlProtocolPath(link);
					if (result.CDR != null) {
						string controlHtml = result.CDR.HT == null ? "" :  Misc.UnPackData<string>(result.CDR.HT);
						SaveText(filePath, controlHtml);
					}

					filePath = GetSaveProtocolPath(link);
					tabControl.Tabs[1].Visible = true;

					string saveHtml = result.HT == null ? "" : Misc.UnPackData<string>(result.HT);
					SaveText(filePath, saveHtml);
				}

				if (m_useSigning && signRes != null) {
					filePath = GetCryptoProtocolPath(link);
					string signHtml = signRes.H == null ? "" : Misc.UnPackData<string>(signRes.H);

					tabControl.Tabs[2].Visible = true;
					SaveText(filePath, signHtml);
				}

				UltraDataRow ultraDataRow = (UltraDataRow)ultraGridRow.ListObject;
				// The Tag is {save result, sign result}; ShowProtocol and SaveProtocol read it,
				// and a null Tag means the row has not been processed yet.
				ultraDataRow.Tag = new object[] {result, signRes};

				// Saved is judged by a non-empty returned link, not by the S flag.
				if (result != null && !string.IsNullOrEmpty(result.LN)) {
					ultraDataRow[MESSAGE] = "Документ сохранен";
					ultraDataRow[STATUS] = SAVED_STATUS;
				} else {
					ultraDataRow[STATUS] = ERROR_STATUS;
					if (result != null && !string.IsNullOrEmpty(result.ER)) {
						ultraDataRow[MESSAGE] = result.ER;
					}
				}

				if (signRes != null) {
					// Shows "OK" when there is no sign error, otherwise the error text.
					ultraDataRow[SIGN_STATUS] = Misc.IsStringEmpty(signRes.E) ? "OK" : signRes.E;
				}

				// Activating a row that is already active raises no AfterRowActivate, so the
				// protocol is shown directly; otherwise activation shows it through
				// ultraGrid_AfterRowActivate.
				if (ultraGrid.ActiveRow != null && ultraGrid.ActiveRow.Equals(ultraGridRow)) {
					ShowProtocol(ultraGridRow);
				} else {
					ultraGrid.ActiveRow = ultraGridRow;
				}
			} catch (Exception ex) {
				ClientLogger.Error("Ошибка обработки результатов сохранения.", ex);
			}
		}

		/// <summary>
		/// Exact, case-sensitive match on LINK, unlike SetStatus, which ignores case; returns null
		/// when no row matches.
		/// </summary>
		private UltraGridRow GetUltraGridRowByLink(string link) {
			foreach (UltraGridRow ur in ultraGrid.Rows) {
				UltraDataRow udr = (UltraDataRow) ur.ListObject;
				if (udr[LINK].ToString() == link) {
					return ur;
				}
			}
			return null;
		}

		/// <summary>
		/// Changes only the first row whose link matches, ignoring case; with no match, nothing
		/// changes.
		/// </summary>
		private void SetStatus(string link, string status) {
			foreach (UltraDataRow ur in ultraDataSource.Rows) {
				if (ur[LINK].ToString().Equals(link, StringComparison.InvariantCultureIgnoreCase)) {
					ur[STATUS] = status;
					break;
				}
			}
		}

		/// <summary>
		/// Overwrites the file in Windows-1251; errors are logged and shown, never thrown.
		/// </summary>
		private static void SaveText(string path, string saveData) {
			StreamWriter sw = null;
			try {
				sw = new StreamWriter(path, false, Encoding.GetEncoding(1251));
				sw.Write(saveData);
			} catch (Exception ex) {
				ClientLogger.Error("Не удалось сохранить html протокол контроля", ex);
				MessageBox.Show(String.Format("Не удалось сохранить протокол контроля{0}{1}", Environment.NewLine, ex.Message), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
			} finally {
				if (sw != null) {
					sw.Close();
				}
			}
		}

		private void ultraGrid_AfterRowActivate(object sender, EventArgs e) {
			ShowProtocol(ultraGrid.ActiveRow);
		}

		private void tabControl_ActiveTabChanged(object sender, Infragistics.Win.UltraWinTabControl.ActiveTabChangedEventArgs e) {
			ShowProtocol(ultraGrid.ActiveRow);
		}
		
		/// <summary>
		/// For example, link "42" gives ProtocolsPath\control_protocol#42.html; the link goes into
		/// the file name as it is.
		/// </summary>
		private static string GetControlProtocolPath(string link) {
			return String.Format("{0}\\control_protocol#{1}.html", Mapper.ProtocolsPath, link);
		}

		private static string GetCryptoProtocolPath(string link) {
			return String.Format("{0}\\crypto_protocol#{1}.html", Mapper.ProtocolsPath, link);
		}

		private static string GetSaveProtocolPath(string link) {
			return  String.Format("{0}\\save_protocol#{1}.html", Mapper.ProtocolsPath, link);
		}

		/// <summary>
		/// The active tab index selects the protocol: 0 control, 1 save, 2 signing. Nothing is
		/// shown for a row without a Tag.
		/// </summary>
		private void ShowProtocol(UltraGridRow ultraGridRow) {
			if (ultraGridRow == null) {
				return;
			}
			UltraDataRow dr = ultraGridRow.ListObject as UltraDataRow;
			if (dr == null || dr.Tag == null) {
				return;
			}
			try {
				object[] tag = (object[]) dr.Tag;
				string link = ((UltraDataRow)ultraGridRow.ListObject)[LINK].ToString();

				switch (tabControl.ActiveTab.Index) {
					case 0://отчет о проверках
						{
							SaveDocumentResult res = tag[0] as SaveDocumentResult;
							if (res != null && res.CDR != null) {
								string cPath = GetControlProtocolPath(link);
								ShowProtocolFile(cPath);
							}
							break;
						}
					case 1://протокол сохранения
						{
							SaveDocumentResult res = tag[0] as SaveDocumentResult;
							if (res != null) {
								string cPath = GetSaveProtocolPath(link);
								ShowProtocolFile(cPath);
							}
							break;
						}
					case 2://отчет об подписывании
						// The signing protocol is shown only when signing is on and the Tag holds
						// a sign result.
						if (m_useSigning && tag.Length > 1) {
							//крипто ошибки
							SignDocumentResult signRes = tag.Length > 1 ? tag[1] as SignDocumentResult : null;
							if (signRes != null) {
								string cryptoPath = GetCryptoProtocolPath(link);
								ShowProtocolFile(cryptoPath);
							}
						}
						break;
				}
			} catch (Exception ex) {
				ClientLogger.Error("Ошибка инициализации protocolBrowser полученным значением", ex);
				MessageBox.Show("Ошибка просмотра протокола", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Показывает файл протокола path: новый путь открывается, уже показанный обновляется (файл
		/// мог быть только что перезаписан)
		/// </summary>
		private void ShowProtocolFile(string path) {
			// Remembered so that ProtocolFile still has a path when the browser does not show a
			// file URL, as in the text view.
			m_protocolPath = path;
			if (protocolText != null) {
				protocolText.Text = HtmlText.FileToText(path);
				return;
			}
			if (protocolBrowser.Url == null || protocolBrowser.Url.AbsoluteUri.Equals("about:blank", StringComparison.InvariantCultureIgnoreCase) || !protocolBrowser.Url.AbsoluteUri.Equals(path, StringComparison.InvariantCultureIgnoreCase)) {
				protocolBrowser.Navigate(new Uri(path));
			} else {
				protocolBrowser.Refresh();
			}
		}

		/// <summary>
		/// Файл показанного протокола; null - не показан
		/// </summary>
		private string ProtocolFile {
			// Prefers the browser's local path when it shows a file; otherwise gives the last path
			// passed to ShowProtocolFile, or null if none has been shown.
			get { return protocolBrowser.Url != null && protocolBrowser.Url.IsAbsoluteUri && protocolBrowser.Url.IsFile ? protocolBrowser.Url.LocalPath : m_protocolPath; }
		}

		private void OpenWithExcel(string fileName) {
			// The copy is named from the fileName argument, the browser's current file that the
			// caller passes.
			string excelName = Utils.GetUtcAppendedFileName(fileName);
			try {
				// Excel opens a copy under a UTC-appended name; File.Copy without overwrite fails
				// if that name already exists.
				File.Copy(fileName, excelName);
			} catch (Exception ex) {
				ClientLogger.Error("Не удалось скопировать файл протокола перед открытием в Excel", ex);
				MessageBox.Show("Ошибка открытия протокола в MS Excel", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Question);
				return;
			}

			ExcelWrapper.OpenFile(excelName);
		}

		/// <summary>
		/// Starts a visible Word instance on a copy of the file; any failure is logged and reported
		/// to the user.
		/// </summary>
		public static void OpenWithWord(string fileName) {
			string wordName = Utils.GetUtcAppendedFileName(fileName);
			try {
				File.Copy(fileName, wordName);
				ApplicationClass wordApplication;
				wordApplication = new ApplicationClass { Visible = true };
				wordApplication.Documents.Open(wordName, Type.Missing, Type.Missing, Type.Missing, 
																							 Type.Missing, Type.Missing, 
																							 Type.Missing, Type.Missing, 
																							 Type.Missing, Type.Missing, 
																							 Type.Missing, Type.Missing, 
																							 Type.Missing , Type.Missing, 
																							 Type.Missing, Type.Missing); 
			} catch (Exception ex) {
				ClientLogger.Error("Ошибка при попытке открыть протокол контроля в Word", ex);
				MessageBox.Show("Ошибка открытия протокола в MS Word", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void ubClose_Click(object sender, EventArgs e) {
			Close();
		}

		private void ultraToolbarsManager_ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e) {
			// Excel works for any tab, Word only for the control tab (index 0).
			switch (e.Tool.Key) {
				case "btSave":
					SaveProtocol();
					break;
				case "btPrint":
					PrintProtocol();
					break;
				case "btExcel":
					if (ProtocolFile != null) {
						OpenWithExcel(ProtocolFile);
					}
					break;
				case "btWord":
					if (ProtocolFile != null && tabControl.ActiveTab.Index == 0) {
						OpenWithWord(ProtocolFile);
					}
					break;
				case "btExit":
					this.Close();
					break;
			}
		}

		/// <summary>
		/// In the text view the text is printed directly; otherwise the browser's print dialog
		/// opens.
		/// </summary>
		private void PrintProtocol() {
			if (protocolText != null) {
				try {
					HtmlText.Print(protocolText.Text, Text);
				} catch (Exception ex) {
					ClientLogger.Error("Ошибка печати протокола", ex);
					MessageBox.Show("Ошибка печати.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				return;
			}
			protocolBrowser.ShowPrintDialog();
		}

		/// <summary>
		/// Writes the protocol again from the HTML unpacked out of the active row's Tag rather than
		/// copying the file; the default file name is the schema's ObjectCode, and a tab with no
		/// data saves empty text.
		/// </summary>
		private void SaveProtocol() {
			if (ultraGrid.ActiveRow == null) {
				return;
			}

			UltraDataRow dr = ultraGrid.ActiveRow.ListObject as UltraDataRow;
			if (dr == null || dr.Tag == null) {
				return;
			}

			object[] tag = (dr.Tag as object[]);
			SaveFileDialog sfDialog = new SaveFileDialog {Filter = @"HTML протокол|*.html", FileName = m_documentSchema.ObjectCode};
			if (sfDialog.ShowDialog() != DialogResult.OK) {
				return;
			}

			SaveDocumentResult res = tag[0] as SaveDocumentResult;
			SignDocumentResult signRes = tag.Length > 1 ? tag[1] as SignDocumentResult : null;

			string text = "";
			if (tabControl.ActiveTab.Index == 0) {//отчет о проверках
				if (res != null && res.CDR != null) {
					text = res.CDR.HT == null ? "" :  Misc.UnPackData<string>(res.CDR.HT);
				}
			}

			if (tabControl.ActiveTab.Index == 1) {//протокол сохранения
				if (res != null) {
					text = res.HT == null ? "" :  Misc.UnPackData<string>(res.HT);
				}
			}

			if (tabControl.ActiveTab.Index == 2) {//отчет об подписывании
				if (signRes != null) {
					text = signRes.H == null ? "" :  Misc.UnPackData<string>(signRes.H);
				}
			}
			SaveText(sfDialog.FileName, text);
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls and wires the Load, FormClosing, worker, row-activation, tab-change
		/// and toolbar handlers; the data source made here is replaced in the Load handler.
		/// </summary>
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
			Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
			Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel2 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
			Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel3 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
			Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar1 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("UltraToolbar");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btSave");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btPrint");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool3 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btExcel");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool4 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btWord");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool5 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btExit");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool6 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btExcel");
			Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool7 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btWord");
			Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool8 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btSave");
			Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool9 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btPrint");
			Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool10 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btExit");
			Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinTabControl.UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab();
			Infragistics.Win.UltraWinTabControl.UltraTab ultraTab2 = new Infragistics.Win.UltraWinTabControl.UltraTab();
			Infragistics.Win.UltraWinTabControl.UltraTab ultraTab3 = new Infragistics.Win.UltraWinTabControl.UltraTab();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormTransferDocumets));
			TabPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			TabPage2 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			ultraTabPageControl1 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			bwSaveDocument = new System.ComponentModel.BackgroundWorker();
			ultraDataSource = new Infragistics.Win.UltraWinDataSource.UltraDataSource(components);
			statusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
			ultraToolbarsManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(components);
			_FormTransferDocumets_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			_FormTransferDocumets_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			_FormTransferDocumets_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			_FormTransferDocumets_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			ubClose = new Infragistics.Win.Misc.UltraButton();
			splitContainer = new System.Windows.Forms.SplitContainer();
			ultraGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
			tabControl = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
			ultraTabSharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
			protocolBrowser = new System.Windows.Forms.WebBrowser();
			ultraTabSharedControlsPage2 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
			ultraTabPageControl2 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			ultraTabPageControl3 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			ultraTabPageControl4 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			((System.ComponentModel.ISupportInitialize)ultraDataSource).BeginInit();
			((System.ComponentModel.ISupportInitialize)ultraToolbarsManager).BeginInit();
			splitContainer.Panel1.SuspendLayout();
			splitContainer.Panel2.SuspendLayout();
			splitContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)ultraGrid).BeginInit();
			((System.ComponentModel.ISupportInitialize)tabControl).BeginInit();
			tabControl.SuspendLayout();
			SuspendLayout();
			// 
			// TabPage1
			// 
			TabPage1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			TabPage1.Location = new System.Drawing.Point(1, 23);
			TabPage1.Name = "TabPage1";
			TabPage1.Size = new System.Drawing.Size(784, 0);
			// 
			// TabPage2
			// 
			TabPage2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			TabPage2.Location = new System.Drawing.Point(-10000, -10000);
			TabPage2.Name = "TabPage2";
			TabPage2.Size = new System.Drawing.Size(784, 0);
			// 
			// ultraTabPageControl1
			// 
			ultraTabPageControl1.Location = new System.Drawing.Point(-10000, -10000);
			ultraTabPageControl1.Name = "ultraTabPageControl1";
			ultraTabPageControl1.Size = new System.Drawing.Size(784, 0);
			// 
			// bwSaveDocument
			// 
			bwSaveDocument.WorkerSupportsCancellation = true;
			bwSaveDocument.DoWork += new System.ComponentModel.DoWorkEventHandler(bwSaveDocument_DoWork);
			bwSaveDocument.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bwSaveDocument_RunWorkerCompleted);
			// 
			// statusBar
			// 
			statusBar.Location = new System.Drawing.Point(0, 580);
			statusBar.Name = "statusBar";
			ultraStatusPanel1.Key = "status";
			ultraStatusPanel1.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Automatic;
			ultraStatusPanel2.Key = "progress";
			ultraStatusPanel2.ProgressBarInfo.Maximum = 500;
			ultraStatusPanel2.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.Progress;
			ultraStatusPanel2.Width = 300;
			ultraStatusPanel3.Key = "period";
			ultraStatusPanel3.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Automatic;
			ultraStatusPanel3.ToolTipText = "Расчетный период";
			ultraStatusPanel3.WrapText = Infragistics.Win.DefaultableBoolean.False;
			statusBar.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
				ultraStatusPanel1,
				ultraStatusPanel2,
				ultraStatusPanel3});
			statusBar.Size = new System.Drawing.Size(792, 23);
			statusBar.TabIndex = 13;
			statusBar.Text = "ultraStatusBar1";
			statusBar.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.Office2007;
			// 
			// ultraToolbarsManager
			// 
			ultraToolbarsManager.DesignerFlags = 1;
			ultraToolbarsManager.DockWithinContainer = this;
			ultraToolbarsManager.DockWithinContainerBaseType = typeof(BoundsStorableForm);
			ultraToolbarsManager.LockToolbars = true;
			ultraToolbarsManager.Office2007UICompatibility = false;
			ultraToolbarsManager.ShowFullMenusDelay = 500;
			ultraToolbar1.DockedColumn = 0;
			ultraToolbar1.DockedRow = 0;
			ultraToolbar1.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
				buttonTool1,
				buttonTool2,
				buttonTool3,
				buttonTool4,
				buttonTool5});
			ultraToolbar1.Text = "UltraToolbar";
			ultraToolbarsManager.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
				ultraToolbar1});
			ultraToolbarsManager.ToolbarSettings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
			ultraToolbarsManager.ToolbarSettings.AllowDockBottom = Infragistics.Win.DefaultableBoolean.False;
			ultraToolbarsManager.ToolbarSettings.AllowDockLeft = Infragistics.Win.DefaultableBoolean.False;
			ultraToolbarsManager.ToolbarSettings.AllowDockRight = Infragistics.Win.DefaultableBoolean.False;
			ultraToolbarsManager.ToolbarSettings.AllowDockTop = Infragistics.Win.DefaultableBoolean.False;
			ultraToolbarsManager.ToolbarSettings.AllowFloating = Infragistics.Win.DefaultableBoolean.False;
			ultraToolbarsManager.ToolbarSettings.AllowHiding = Infragistics.Win.DefaultableBoolean.True;
			appearance13.Image = resources.GetObject("appearance13.Image");
			buttonTool6.SharedProps.AppearancesSmall.Appearance = appearance13;
			buttonTool6.SharedProps.Caption = "Преобразовать в MS Excel";
			buttonTool6.SharedProps.CustomizerCaption = "Преобразовать в MS Excel";
			appearance14.Image = resources.GetObject("appearance14.Image");
			buttonTool7.SharedProps.AppearancesSmall.Appearance = appearance14;
			buttonTool7.SharedProps.Caption = "Преобразовать в MS Word";
			buttonTool7.SharedProps.CustomizerCaption = "Преобразовать в MS Word";
			appearance15.Image = resources.GetObject("appearance15.Image");
			buttonTool8.SharedProps.AppearancesSmall.Appearance = appearance15;
			buttonTool8.SharedProps.Caption = "Сохранить";
			buttonTool8.SharedProps.CustomizerCaption = "Сохранить";
			appearance16.Image = resources.GetObject("appearance16.Image");
			buttonTool9.SharedProps.AppearancesSmall.Appearance = appearance16;
			buttonTool9.SharedProps.Caption = "Печать";
			appearance17.Image = resources.GetObject("appearance17.Image");
			buttonTool10.SharedProps.AppearancesSmall.Appearance = appearance17;
			buttonTool10.SharedProps.Caption = "Выход";
			buttonTool10.SharedProps.CustomizerCaption = "Выход";
			ultraToolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
				buttonTool6,
				buttonTool7,
				buttonTool8,
				buttonTool9,
				buttonTool10});
			ultraToolbarsManager.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(ultraToolbarsManager_ToolClick);
			// 
			// _FormTransferDocumets_Toolbars_Dock_Area_Left
			// 
			_FormTransferDocumets_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			_FormTransferDocumets_Toolbars_Dock_Area_Left.BackColor = System.Drawing.SystemColors.Control;
			_FormTransferDocumets_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
			_FormTransferDocumets_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
			_FormTransferDocumets_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 27);
			_FormTransferDocumets_Toolbars_Dock_Area_Left.Name = "_FormTransferDocumets_Toolbars_Dock_Area_Left";
			_FormTransferDocumets_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 553);
			_FormTransferDocumets_Toolbars_Dock_Area_Left.ToolbarsManager = ultraToolbarsManager;
			// 
			// _FormTransferDocumets_Toolbars_Dock_Area_Right
			// 
			_FormTransferDocumets_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			_FormTransferDocumets_Toolbars_Dock_Area_Right.BackColor = System.Drawing.SystemColors.Control;
			_FormTransferDocumets_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
			_FormTransferDocumets_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
			_FormTransferDocumets_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(792, 27);
			_FormTransferDocumets_Toolbars_Dock_Area_Right.Name = "_FormTransferDocumets_Toolbars_Dock_Area_Right";
			_FormTransferDocumets_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 553);
			_FormTransferDocumets_Toolbars_Dock_Area_Right.ToolbarsManager = ultraToolbarsManager;
			// 
			// _FormTransferDocumets_Toolbars_Dock_Area_Top
			// 
			_FormTransferDocumets_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			_FormTransferDocumets_Toolbars_Dock_Area_Top.BackColor = System.Drawing.SystemColors.Control;
			_FormTransferDocumets_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
			_FormTransferDocumets_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
			_FormTransferDocumets_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
			_FormTransferDocumets_Toolbars_Dock_Area_Top.Name = "_FormTransferDocumets_Toolbars_Dock_Area_Top";
			_FormTransferDocumets_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(792, 27);
			_FormTransferDocumets_Toolbars_Dock_Area_Top.ToolbarsManager = ultraToolbarsManager;
			// 
			// _FormTransferDocumets_Toolbars_Dock_Area_Bottom
			// 
			_FormTransferDocumets_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			_FormTransferDocumets_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.SystemColors.Control;
			_FormTransferDocumets_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
			_FormTransferDocumets_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
			_FormTransferDocumets_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 580);
			_FormTransferDocumets_Toolbars_Dock_Area_Bottom.Name = "_FormTransferDocumets_Toolbars_Dock_Area_Bottom";
			_FormTransferDocumets_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(792, 0);
			_FormTransferDocumets_Toolbars_Dock_Area_Bottom.ToolbarsManager = ultraToolbarsManager;
			// 
			// ubClose
			// 
			ubClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			ubClose.BackColorInternal = System.Drawing.SystemColors.Control;
			ubClose.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
			ubClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			ubClose.Location = new System.Drawing.Point(705, 551);
			ubClose.Name = "ubClose";
			ubClose.Size = new System.Drawing.Size(75, 23);
			ubClose.TabIndex = 19;
			ubClose.Text = "Закрыть";
			ubClose.Click += new System.EventHandler(ubClose_Click);
			// 
			// splitContainer
			// 
			splitContainer.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			splitContainer.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			splitContainer.Location = new System.Drawing.Point(0, 29);
			splitContainer.Name = "splitContainer";
			splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			splitContainer.Panel1.Controls.Add(ultraGrid);
			splitContainer.Panel2.Controls.Add(tabControl);
			splitContainer.Panel2.Controls.Add(protocolBrowser);
			splitContainer.Size = new System.Drawing.Size(792, 516);
			splitContainer.SplitterDistance = 142;
			splitContainer.TabIndex = 10;
			// 
			// ultraGrid
			// 
			appearance1.BackColor = System.Drawing.SystemColors.Control;
			appearance1.BackColor2 = System.Drawing.SystemColors.Control;
			appearance1.BorderColor = System.Drawing.SystemColors.InactiveCaption;
			appearance1.ForeColor = System.Drawing.SystemColors.ControlText;
			ultraGrid.DisplayLayout.Appearance = appearance1;
			ultraGrid.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
			ultraGrid.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
			ultraGrid.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
			appearance2.BackColor = System.Drawing.SystemColors.ActiveBorder;
			appearance2.BackColor2 = System.Drawing.SystemColors.ControlDark;
			appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
			appearance2.BorderColor = System.Drawing.SystemColors.Window;
			ultraGrid.DisplayLayout.GroupByBox.Appearance = appearance2;
			appearance3.ForeColor = System.Drawing.SystemColors.GrayText;
			ultraGrid.DisplayLayout.GroupByBox.BandLabelAppearance = appearance3;
			ultraGrid.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
			appearance4.BackColor = System.Drawing.SystemColors.ControlLightLight;
			appearance4.BackColor2 = System.Drawing.SystemColors.Control;
			appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.Elliptical;
			appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
			ultraGrid.DisplayLayout.GroupByBox.PromptAppearance = appearance4;
			ultraGrid.DisplayLayout.MaxColScrollRegions = 1;
			ultraGrid.DisplayLayout.MaxRowScrollRegions = 1;
			appearance5.BackColor = System.Drawing.SystemColors.Window;
			appearance5.ForeColor = System.Drawing.SystemColors.ControlText;
			ultraGrid.DisplayLayout.Override.ActiveCellAppearance = appearance5;
			appearance6.BackColor = System.Drawing.SystemColors.Highlight;
			appearance6.ForeColor = System.Drawing.SystemColors.HighlightText;
			ultraGrid.DisplayLayout.Override.ActiveRowAppearance = appearance6;
			ultraGrid.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
			ultraGrid.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
			ultraGrid.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
			ultraGrid.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
			appearance7.BackColor = System.Drawing.SystemColors.Window;
			ultraGrid.DisplayLayout.Override.CardAreaAppearance = appearance7;
			appearance8.BorderColor = System.Drawing.Color.Silver;
			appearance8.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
			ultraGrid.DisplayLayout.Override.CellAppearance = appearance8;
			ultraGrid.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
			ultraGrid.DisplayLayout.Override.CellPadding = 0;
			appearance9.BackColor = System.Drawing.SystemColors.Control;
			appearance9.BackColor2 = System.Drawing.SystemColors.ControlDark;
			appearance9.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
			appearance9.BackGradientStyle = Infragistics.Win.GradientStyle.Elliptical;
			appearance9.BorderColor = System.Drawing.SystemColors.Window;
			ultraGrid.DisplayLayout.Override.GroupByRowAppearance = appearance9;
			appearance10.TextHAlignAsString = "Left";
			ultraGrid.DisplayLayout.Override.HeaderAppearance = appearance10;
			ultraGrid.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
			ultraGrid.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
			appearance11.BorderColor = System.Drawing.Color.Silver;
			ultraGrid.DisplayLayout.Override.RowAppearance = appearance11;
			ultraGrid.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
			appearance12.BackColor = System.Drawing.SystemColors.ControlLight;
			ultraGrid.DisplayLayout.Override.TemplateAddRowAppearance = appearance12;
			ultraGrid.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
			ultraGrid.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
			ultraGrid.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
			ultraGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			ultraGrid.Location = new System.Drawing.Point(0, 0);
			ultraGrid.Name = "ultraGrid";
			ultraGrid.Size = new System.Drawing.Size(788, 138);
			ultraGrid.TabIndex = 8;
			ultraGrid.Text = "ultraGrid2";
			ultraGrid.AfterRowActivate += new System.EventHandler(ultraGrid_AfterRowActivate);
			// 
			// tabControl
			// 
			tabControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			tabControl.Controls.Add(TabPage1);
			tabControl.Controls.Add(TabPage2);
			tabControl.Controls.Add(ultraTabPageControl1);
			tabControl.Controls.Add(ultraTabSharedControlsPage1);
			tabControl.Location = new System.Drawing.Point(0, 0);
			tabControl.Name = "tabControl";
			tabControl.SharedControlsPage = ultraTabSharedControlsPage1;
			tabControl.Size = new System.Drawing.Size(788, 26);
			tabControl.TabIndex = 0;
			tabControl.TabOrientation = Infragistics.Win.UltraWinTabs.TabOrientation.TopLeft;
			ultraTab1.TabPage = TabPage1;
			ultraTab1.Text = "Контроль";
			ultraTab2.TabPage = TabPage2;
			ultraTab2.Text = "Сохранение";
			ultraTab2.Visible = false;
			ultraTab3.TabPage = ultraTabPageControl1;
			ultraTab3.Text = "ЭЦП";
			tabControl.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
				ultraTab1,
				ultraTab2,
				ultraTab3});
			tabControl.ActiveTabChanged += new Infragistics.Win.UltraWinTabControl.ActiveTabChangedEventHandler(tabControl_ActiveTabChanged);
			// 
			// ultraTabSharedControlsPage1
			// 
			ultraTabSharedControlsPage1.Location = new System.Drawing.Point(-10000, -10000);
			ultraTabSharedControlsPage1.Name = "ultraTabSharedControlsPage1";
			ultraTabSharedControlsPage1.Size = new System.Drawing.Size(784, 0);
			// 
			// protocolBrowser
			// 
			protocolBrowser.AllowWebBrowserDrop = false;
			protocolBrowser.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			protocolBrowser.IsWebBrowserContextMenuEnabled = false;
			protocolBrowser.Location = new System.Drawing.Point(3, 23);
			protocolBrowser.MinimumSize = new System.Drawing.Size(20, 20);
			protocolBrowser.Name = "protocolBrowser";
			protocolBrowser.Size = new System.Drawing.Size(782, 345);
			protocolBrowser.TabIndex = 2;
			protocolBrowser.Url = new System.Uri("about:blank", System.UriKind.Absolute);
			protocolBrowser.WebBrowserShortcutsEnabled = false;
			// 
			// ultraTabSharedControlsPage2
			// 
			ultraTabSharedControlsPage2.Location = new System.Drawing.Point(-10000, -10000);
			ultraTabSharedControlsPage2.Name = "ultraTabSharedControlsPage2";
			ultraTabSharedControlsPage2.Size = new System.Drawing.Size(784, 340);
			// 
			// ultraTabPageControl2
			// 
			ultraTabPageControl2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			ultraTabPageControl2.Location = new System.Drawing.Point(1, 23);
			ultraTabPageControl2.Name = "ultraTabPageControl2";
			ultraTabPageControl2.Size = new System.Drawing.Size(784, 340);
			// 
			// ultraTabPageControl3
			// 
			ultraTabPageControl3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			ultraTabPageControl3.Location = new System.Drawing.Point(-10000, -10000);
			ultraTabPageControl3.Name = "ultraTabPageControl3";
			ultraTabPageControl3.Size = new System.Drawing.Size(784, 340);
			// 
			// ultraTabPageControl4
			// 
			ultraTabPageControl4.Location = new System.Drawing.Point(-10000, -10000);
			ultraTabPageControl4.Name = "ultraTabPageControl4";
			ultraTabPageControl4.Size = new System.Drawing.Size(784, 340);
			// 
			// FormTransferDocumets
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = ubClose;
			ClientSize = new System.Drawing.Size(792, 603);
			Controls.Add(splitContainer);
			Controls.Add(ubClose);
			Controls.Add(_FormTransferDocumets_Toolbars_Dock_Area_Left);
			Controls.Add(_FormTransferDocumets_Toolbars_Dock_Area_Right);
			Controls.Add(_FormTransferDocumets_Toolbars_Dock_Area_Top);
			Controls.Add(_FormTransferDocumets_Toolbars_Dock_Area_Bottom);
			Controls.Add(statusBar);
			Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			KeyPreview = true;
			Name = "FormTransferDocumets";
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "Передача документов на сервер";
			Load += new System.EventHandler(FormTransferDocumets_Load);
			FormClosing += new System.Windows.Forms.FormClosingEventHandler(FormTransferDocumets_FormClosing);
			((System.ComponentModel.ISupportInitialize)ultraDataSource).EndInit();
			((System.ComponentModel.ISupportInitialize)ultraToolbarsManager).EndInit();
			splitContainer.Panel1.ResumeLayout(false);
			splitContainer.Panel2.ResumeLayout(false);
			splitContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)ultraGrid).EndInit();
			((System.ComponentModel.ISupportInitialize)tabControl).EndInit();
			tabControl.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
