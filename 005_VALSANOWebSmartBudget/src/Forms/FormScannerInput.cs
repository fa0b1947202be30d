/*
 * Loads the scanner library on a background worker, reads payment documents from the reader one at
 * a time as XML, parses each into an EdeData and queues it. Apply serializes the whole queue to a
 * temporary exchange file and opens it in a modal FormEDE. The form shares three pieces of state:
 * the running worker, the scanned buffer and the last applied string. The Version and Scan buttons
 * become enabled only when the init worker finishes without cancellation, whatever its result
 * code. Apply is enabled only while the buffer holds documents.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Forms
{
    public partial class FormScannerInput : BoundsStorableForm
    {
        #region Поля

        /// <summary>
        /// Holds the library-init worker only while it runs. The completion handler resets it to
        /// null, so FormClosing cancels only a worker that is still running.
        /// </summary>
        private BackgroundWorker m_currentWorker;
        /// <summary>
        /// The serialized batch last handed to FormEDE, used to warn when the same batch is applied
        /// twice. It starts empty, so the first apply never warns.
        /// </summary>
        private string m_lastScannedData = "";
        /// <summary>
        /// Accumulates parsed documents across scans. It is cleared only after FormEDE returns and
        /// the temp file is deleted, so a failed apply keeps the documents for another try.
        /// </summary>
        private readonly List<EdeData> m_scannedBuffer = new List<EdeData>();

        private readonly StatusBarManager m_statusmanager;
        private readonly DocumentList m_docList;

        #endregion


        #region Конструкторы

        public FormScannerInput(DocumentList list)
        {
            InitializeComponent();
            m_docList = list;
            // Built after InitializeComponent because it needs the status bar control to exist.
            m_statusmanager = new StatusBarManager(statusBar, null);
        }

        #endregion


        #region Отработка событий формы

        private void FormScannerInput_Load(object sender, EventArgs e)
        {
            LoadBounds();
            // Shows "К приему: 0" in the first status panel and disables Apply before any scan.
            SetApplyCount(0);
            m_statusmanager.StartProgress("Инициализация", true, false);
            m_statusmanager.ShowProgress = true;
            // The returned worker is stored so that closing the form while initialization runs can
            // request cancellation.
            m_currentWorker = Utils.StartToWork(bwInitAps_DoWork, bwInitAps_RunWorkerCompleted, null);
        }

        /// <summary>
        /// Runs off the UI thread and touches no controls. It always sets a result: the library's
        /// own code, -2 when the DLL file is missing, or -1 for any other exception. The literals
        /// are long because the completion handler unboxes the result as long.
        /// </summary>
        private static void bwInitAps_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                e.Result = PaymentScanner.LoadScannerLibrary(KSCommon.SmartClientSettings.ReaderDllPath);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка инициализации АПС", ex);
                e.Result = ex is System.IO.FileNotFoundException ? -2L : -1L;
            }
        }

        /// <summary>
        /// Runs back on the UI thread. It clears the worker reference and hides progress before
        /// anything else, so these steps also happen on cancellation.
        /// </summary>
        private void bwInitAps_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            m_currentWorker = null;
            m_statusmanager.ShowProgress = false;

            // On cancellation the Version and Scan buttons stay disabled and nothing is logged.
            if (e.Cancelled)
            {
                return;
            }
            versionButton.Enabled = true;
            inputButton.Enabled = true;
            
            // Zero means success; any other code is shown through GetErrorMessage. For example, -2
            // logs "Ошибка инициализации:" followed by the library's text for -2.
            var result = (long)e.Result;
            var mes = result == 0 ? "Инициализация" : "Ошибка инициализации";
            outputText.Text += $"{mes}: {PaymentScanner.GetErrorMessage((int) result)}\r\n";
        }
        
        private void versionButton_Click(object sender, EventArgs e)
        {
            var libVersion = "";
            // The library fills libVersion by reference. A return value of 0 means the string is
            // valid; otherwise the error text replaces it.
            var result = PaymentScanner.GetLibVersion(ref libVersion);
            libVersion = result == 0 ? $"Версия: {libVersion}" : $"Ошибка получения версии: {PaymentScanner.GetErrorMessage(result)}";
            outputText.Text += $"{libVersion}\r\n";
        }

        private void exitButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Order matters here. Cancellation is only requested, the library is then closed, and the
        /// window bounds are saved last.
        /// </summary>
        private void FormScannerInput_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_currentWorker != null) 
            {
                m_currentWorker.CancelAsync();
            }

            PaymentScanner.CloseLibrary();
            SaveBounds();
        }

        /// <summary>
        /// Works in two guarded phases: reading from the scanner, then parsing. A nonzero result,
        /// empty XML or any exception ends the scan with a log line, and nothing is buffered.
        /// </summary>
        private void inputButton_Click(object sender, EventArgs e)
        {
            var edeXml = "";
            try
            {
                var result = PaymentScanner.GetPaymentXMLData(ref edeXml);
                if (result != 0)
                {
                    outputText.Text += $"Ошибка распознования текста: {PaymentScanner.GetErrorMessage(result)}\r\n";
                    return;
                }
                if (Misc.IsStringEmpty(edeXml))
                {
                    ClientLogger.Warn("Отсутствуют данные для считывания");
                    outputText.Text += "Не удалось прочитать документ. Отсутствуют данные для считывания.\r\n";
                    return;
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка ввода документа", ex);
                outputText.Text += $"Ошибка ввода документа. {ex.Message}\r\n";
                return;
            }

            try
            {
                var data = CreateFromXml(edeXml);

                if (data == null)
                {
                    ClientLogger.Error($"Ошибка разбора данных документа [[ {data} ]]");
                    return;
                }
                var mesText = $"Данные документа №{data.Number} от {data.Date} считаны.";
                ClientLogger.Debug(mesText);
                outputText.Text += $"{mesText}\r\n";
                // Only a successfully parsed document reaches the buffer. The new count updates
                // the status panel and enables Apply.
                m_scannedBuffer.Add(data);
                SetApplyCount(m_scannedBuffer.Count);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка создания документа", ex);
                outputText.Text += $"Ошибка создания документа. {ex.Message}\r\n";
            }
        }

        /// <summary>
        /// Each child element whose name starts with "f" is a numbered field. For example, "f5"
        /// gives number 5 and goes to Summa. Other children are skipped. A field carrying an ErrStr
        /// attribute rejects the whole document, with its Desc in the message. A name like "fx"
        /// makes int.Parse throw, and the caller reports that like any other error.
        /// </summary>
        private static EdeData ParseDocument(XmlNode rootNode)
        {
            var data = new EdeData();
            foreach (XmlNode node in rootNode.ChildNodes)
            {
                if (node.Name.StartsWith("f")) //обычные поля
                {
                    if (node.Attributes["ErrStr"] != null)
                    {
                        throw new ArgumentException($"Ошибка в поле [{node.Attributes["Desc"].Value}], {node.Attributes["ErrStr"].Value}");
                    }
                    var fieldNum = node.Name.Substring(1);
                    SetByFieldNum(data, int.Parse(fieldNum), node.InnerText);
                }
            }
            return data;
        }

        /// <summary>
        /// Rejects empty input. It then requires the document's last child to be an element named
        /// Doc (case-insensitive) with a DocId attribute that parses to 1; anything else throws
        /// ArgumentException. Taking LastChild lets an XML declaration precede the root element.
        /// </summary>
        private static EdeData CreateFromXml(string xmlData)
        {
            if (Misc.IsStringEmpty(xmlData))
            {
                throw new ArgumentNullException(nameof(xmlData));
            }
            var xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(xmlData);
            
            if (xmlDocument.LastChild == null 
                || !xmlDocument.LastChild.Name.Equals("Doc", StringComparison.InvariantCultureIgnoreCase)
                || xmlDocument.LastChild.Attributes["DocId"] == null)
            {
                throw new ArgumentException("Неверная структура документа");
            }

            var docId = 0;
            if (!int.TryParse(xmlDocument.LastChild.Attributes["DocId"].Value, out docId) 
                || docId != 1) // 1 == pp
            {
                throw new ArgumentException("Документы данного типа не поддерживаются");
            }

            return ParseDocument(xmlDocument.LastChild);
        }

        /// <summary>
        /// Maps field numbers 1–35 onto EdeData properties. Unlisted numbers are silently ignored,
        /// and a repeated field overwrites the earlier value.
        /// </summary>
        private static void SetByFieldNum(EdeData data, int fieldNum, string value)
        {
            switch (fieldNum)
            {
                case 1:
                    data.Number = value;
                    break;
                case 2:
                    data.Date = value;
                    break;
                case 3:
                    // The word is lowercased and trimmed before matching, so "  Почтой" gives "1".
                    // Unrecognized words and "пусто" both give "0".
                    switch (value.ToLower().Trim())
                    {
                        case "пусто":
                            data.CpayType = "0";
                            break;
                        case "почтой":
                            data.CpayType = "1";
                            break;
                        case "телеграфом":
                            data.CpayType = "2";
                            break;
                        case "электронно":
                            data.CpayType = "3";
                            break;
                        case "срочно":
                            data.CpayType = "4";
                            break;
                        default:
                            data.CpayType = "0";
                            break;
                    }
                    break;
                case 4:
                    data.Okud = value;
                    break;
                // Normalizes the amount to two decimals and appends two extra digits, shifting the
                // dot right by two places. Trace for "123,5": after the comma becomes a dot it is
                // "123.5"; padding gives "123.50"; adding "00" gives "123.5000"; removing the dot
                // gives "1235000"; inserting the dot at index 5 gives "12350.00". Without a dot,
                // "100" becomes "10000.00". An empty value becomes "00.00". With three decimals,
                // "123.456" yields "12345.600".
                case 5:
                {
                    data.Summa = value;
                    data.Summa = data.Summa.Replace(',', '.').Trim();
                    var dotPosition = data.Summa.IndexOf('.');

                    if (dotPosition >= 0)
                    {
                        if (data.Summa.Length - dotPosition < 3)
                        {
                            data.Summa += new string('0', 3 - (data.Summa.Length - dotPosition));
                        }
                        data.Summa += "00";

                        data.Summa = data.Summa.Remove(dotPosition, 1);
                        data.Summa = data.Summa.Insert(dotPosition + 2, ".");
                    }
                    else
                    {
                        data.Summa += "00.00";
                    }
                    break;
                }
                case 6:
                    data.SummaStr = value;
                    break;
                case 7:
                    data.InnPayer = value;
                    break;
                case 8:
                    data.KppPayer = value;
                    break;
                case 9:
                    data.PayerName = value;
                    break;
                case 10:
                    data.AccountPayerRS = value;
                    break;
                case 11:
                    data.BankNamePayer = value;
                    break;
                case 12:
                    data.BankBicPayer = value;
                    break;
                case 13:
                    data.BankAccPayer = value;
                    break;
                case 14:
                    data.InnReciever = value;
                    break;
                case 15:
                    data.KppReciever = value;
                    break;
                case 16:
                    data.RecieverName = value;
                    break;
                case 17:
                    data.AccountReciever = value;
                    break;
                case 18:
                    data.BankNameReciever = value;
                    break;
                case 19:
                    data.BankBicReciever = value;
                    break;
                case 20:
                    data.BankAccReciever = value;
                    break;
                case 21:
                    data.OpTypeCode = value;
                    break;
                case 22:
                    data.PaymentDestinationCode = value;
                    break;
                case 23:
                    data.Code = value;
                    break;
                case 24:
                    data.PaymentDeadline = value;
                    break;
                case 25:
                    data.PaymentOrder = value;
                    break;
                case 26: 
                    data.ReservedField = value;
                    break;
                case 27:
                    data.PaymentDestination = value;
                    break;
                case 28:
                    data.Status = value;
                    break;
                case 29:
                    data.Kbk = value;
                    break;
                case 30:
                    data.OkatoCode = value;
                    break;
                case 31:
                    data.IndexPaymentBasis = value;
                    break;
                case 32:
                    data.IndexTax = value;
                    break;
                case 33:
                    data.IndexNumber = value;
                    break;
                case 34:
                    data.IndexDate = value;
                    break;
                case 35:
                    data.IndexPaymentType = value;
                    break;
            }
        }

        #endregion

        private void clearButton_Click(object sender, EventArgs e)
        {
            // Clearing fires TextChanged, which then disables this button.
            outputText.Clear();
        }

        private void outputText_TextChanged(object sender, EventArgs e)
        {
            // The button is enabled only when the log holds more than one character.
            clearButton.Enabled = outputText.Text.Length > 1;
        }

        /// <summary>
        /// An empty buffer only logs a message. Otherwise the batch is serialized once and compared
        /// with the last applied string. If they are identical, the user must confirm. The string
        /// is recorded before the file is written, so even a failed write counts as applied.
        /// </summary>
        private void applyButton_Click(object sender, EventArgs e)
        {
            if (m_scannedBuffer.Count == 0)
            {
                outputText.Text += "Нет документов для приема. \r\n";
                return;
            }
            var edeStr = EdeData.GetEdeStr(m_scannedBuffer.ToArray());
            if (!Misc.IsStringEmpty(m_lastScannedData) && m_lastScannedData == edeStr)
            {
                var result = MessageBox.Show("Этот документ уже был отсканирован.\r\n Вы действительно хотите продолжить?",
                    "Внимание", 
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.No)
                {
                    return;
                }
            }
            m_lastScannedData = edeStr;

            var filename = Path.GetTempFileName();
            // Only the path's extension changes. The data is then written to this .PPA path.
            filename = Path.ChangeExtension(filename, "PPA");
            Stream file = null;

            try
            {
                file = File.OpenWrite(filename);
                // windows-1251, as the parsers read exchange files (the system ANSI code page of a
                // Russian Windows; under Mono Encoding.Default is UTF-8).
                var bytes = Encoding.GetEncoding("windows-1251").GetBytes(edeStr);
                file.Write(bytes, 0, bytes.Length);
                // The file must be closed before FormEDE reads it. The second Close in the finally
                // block is harmless because Stream.Close may be called repeatedly.
                file.Close();

                // Shown modally, so the temp file is deleted and the buffer cleared only after the
                // dialog closes. An exception before that point leaves the buffer intact.
                var edeForm = new FormEDE(filename, m_docList, true);
                edeForm.ShowDialog();
                File.Delete(filename);
                m_scannedBuffer.Clear();
                SetApplyCount(0);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка создания документа", ex);
                outputText.Text += $"Ошибка создания документа. {ex.Message}\r\n";
            }
            finally
            {
                if (file != null)
                {
                    file.Close();
                }
            }
        }

        /// <summary>
        /// Panel 0 is the status panel. Apply is enabled exactly when the count is positive.
        /// </summary>
        private void SetApplyCount(int count)
        {
            statusBar.Panels[0].Text = $"К приему: {count}";
            applyButton.Enabled = count > 0;
        }
    }
}
