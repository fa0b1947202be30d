/*
 * Drives electronic reception end to end. Each test writes an exchange file into its own temporary
 * folder and opens the seeded list under an operator session. It then either runs the file through
 * FormEDE via ReceiveIntoTheList or sends a parser's scripts to the service directly. Received
 * pulls each accepted document's link from the reception protocol into m_received, and Dispose
 * deletes those documents from the database along with the folder. xUnit makes a new instance for
 * each test, so each test gets its own folder, number and list of links.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using Xunit;
using ServerQueryResult = KSCommon.Services.ServerQueryResult;

namespace SmartBudget.Tests
{
    /// <summary>
    /// Electronic reception into the seeded budget schedule's list: exchange files read by the program's parsers,
    /// previewed and saved through FormEDE (or, for PaymentOrderParser, which FormEDE does not pick, its scripts
    /// sent as FormEDE sends them). Needs the database, the web service and a display; the documents a test
    /// receives are removed afterwards.
    /// </summary>
    [Collection("Client")]
    public class EDETests : IDisposable
    {
        /// <summary>
        /// A temporary folder per instance for the exchange files. The Guid keeps repeated runs
        /// apart, and Dispose removes the folder with all its contents.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "ede-tests-" + Guid.NewGuid().ToString("N"));
        // a number no other run has used, so the documents of a file are new to the database
        private readonly string m_num = "T" + (DateTime.Now.Ticks / 10000 % 100000000);
        /// <summary>
        /// Links of the documents the protocols report as accepted. Received adds them here before
        /// it checks their count, so they are cleaned up even when that assertion fails.
        /// </summary>
        private readonly List<string> m_received = new List<string>();

        public EDETests()
        {
            // Write puts every exchange file of the test here.
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            // Skipped when nothing was accepted, because the delete below would otherwise carry an
            // empty in () list, which SQL Server rejects.
            if (m_received.Count > 0)
            {
                // The links are digit strings captured by Received's regex, joined into the
                // in-list as, e.g., 1041,1042.
                string links = string.Join(",", m_received);
                // One compressed batch sent through ExecNonQuery: the doc_br rows with these links
                // are deleted before the doc_head rows. It uses the connection string the static
                // client settings still hold after the session has ended.
                ServiceWrapper.GetService(SmartClientSettings.ConnectionString, false).Service.ExecNonQuery(SmartClientSettings.ConnectionString,
                    Misc.SerializeAndCompress("delete doc_br where link in (" + links + ") delete doc_head where link in (" + links + ")"));
            }
            // The recursive delete also removes the exchange files written by Write.
            Directory.Delete(m_dir, true);
        }

        [Fact]
        public void StandardExchangeFileIsPreviewedAndSavedIntoTheList()
        {
            // A header record, then two PP orders, each followed by its PPST lines. The first
            // order, 1500.00 on account 03301000010, splits into 1000.00 and 500.00. The second,
            // 700.00, names an account the service reports as not found.
            string file = Write("ede.PP", "FK|2007.07|Smart-Бюджет|1.0.0||\r\n"
                + Order(m_num + "-1", "1500.00", "03301000010") + "\r\n"
                + "PPST|801|0113|9900001|244|226||||||||1000.00||\r\n"
                + "PPST|801|0113|9900001|244|310||||||||500.00||\r\n"
                + Order(m_num + "-2", "700.00", "03999999999") + "\r\n"
                + "PPST|801|0113|9900001|244|226||||||||700.00||\r\n");

            // Both orders show in the preview, but only the first is accepted, which matches the
            // single accepted document ReceiveIntoTheList expects.
            ReceiveIntoTheList(file, 2, grid =>
            {
                Assert.Equal(m_num + "-1", grid.Rows[0].Cells["Номер"].Value);
                Assert.Equal(1500m, Convert.ToDecimal(grid.Rows[0].Cells["Сумма"].Value));
                // the seeded format's replacement of forbidden characters («» become ")
                Assert.Equal("МКУ \"Центр бюджетного учета\"", grid.Rows[0].Cells["Плательщик"].Value);
                // The refused order's remarks name the missing account, and the protocol lists it
                // as refused. That refusal line is not counted by Received, whose regex needs the
                // capitalised "Принят, документ".
                Assert.Contains("03999999999", grid.Rows[1].Cells["Замечания"].Value.ToString());
            }, protocol => Assert.Contains("Не принят: Не найден лицевой счет: 03999999999", protocol));
        }

        [Fact]
        public void BudgetScheduleFileIsReceivedAndABrokenLineGivesTheParsersError()
        {
            // One BR document of 300.00 with a single BRST line carrying the same sum.
            string file = Write("ede.BR", "FK|2007.07|Smart-Бюджет|1.0.0||\r\n"
                + "BR|" + m_num + "-3|22.02.2026|03301000010|Роспись по файлу|300.00|\r\n"
                + "BRST|801|0113|9900001|244|226|300.00|\r\n");
            // Nothing is checked in the protocol beyond what ReceiveIntoTheList checks itself.
            ReceiveIntoTheList(file, 1, grid => Assert.Equal(300m, Convert.ToDecimal(grid.Rows[0].Cells["Сумма"].Value)), protocol => { });

            string broken = Write("broken.BR", "BR|" + m_num + "-4|22.02.2026|03301000010|Роспись|300.00|\r\n"
                + "BRST|801|0113|9900001|\r\n244|226|300.00|\r\n");
            using (new ClientSession("operator", "operator"))
            using (FormDocList list = DocumentUi.OpenList(DocumentListTests.CODE, "2"))
            using (Dialogs dialogs = new Dialogs())
            using (FormEDE form = new FormEDE(broken, DocumentUi.List(list), true))
            {
                // The form reports the error in a dialog that Dialogs captures, then closes or
                // hides; the wait below watches for that.
                form.Show();
                DocumentUi.WaitFor(() => form.IsDisposed || !form.Visible);
                Assert.Equal("Произошла ошибка при приеме документов. Ошибка в строке 2 файла broken.BR: в записи BRST полей: 3 вместо 6.", dialogs.Texts.Single());
            }
        }

        [Fact]
        public void ScannerReadsAPaymentOrderOfItsLibrary()
        {
            using (new ClientSession("operator", "operator"))
            using (FormDocList list = DocumentUi.OpenList(DocumentListTests.CODE, "2"))
            using (FormScannerInput form = new FormScannerInput(DocumentUi.List(list)))
            {
                form.Show();
                // inputButton and outputText are private controls of the scanner form, reached
                // through Field.
                Infragistics.Win.Misc.UltraButton input = (Infragistics.Win.Misc.UltraButton)Field(form, "inputButton");
                // The test waits for the button to become enabled before clicking it.
                DocumentUi.WaitFor(() => input.Enabled);
                input.PerformClick();
                Assert.Contains("считаны.", ((Control)Field(form, "outputText")).Text);
            }
        }

        [Fact]
        public void PaymentOrderFileParsesIntoTheScriptsTheServiceRuns()
        {
            // the payment scanner's file (209н: amounts in kopecks), on one line
            string[] fields = new string[42];
            // Laid out like Order's 42 fields; the unset ones come out empty between separators
            // because string.Join writes null as empty.
            fields[0] = m_num + "-5";
            fields[1] = "23.02.2026";
            // 150000.00 kopecks, which the preview shows as 1500.
            fields[3] = "150000.00";
            fields[8] = "МКУ «Центр бюджетного учета»";
            fields[9] = "03301000010";
            // Field 31 carries a parenthesised code group and the account instead of Order's plain
            // text.
            fields[31] = "(801.0113.9900001.244.226.0) л/с 03301000010";
            // The header, the PP record and its two PPST records (100000.00 and 50000.00 kopecks)
            // are joined by separators with no line break anywhere in the file.
            string file = Write("scan.PP", "FK|2007.07|Smart-Бюджет|1.0.0||PP|" + string.Join("|", fields) + "|"
                + "PPST|801|0113|9900001|244|226||||||||100000.00||PPST|801|0113|9900001|244|310||||||||50000.00||");

            using (new ClientSession("operator", "operator"))
            using (FormDocList form = DocumentUi.OpenList(DocumentListTests.CODE, "2"))
            {
                DocumentList list = DocumentUi.List(form);
                // as ParserBuilder readies a parser
                PaymentOrderParser parser = new PaymentOrderParser(file);
                // Forbidden symbols are replaced before line ends are restored. This replacement
                // is what turns the payer's «» into the straight quotes checked below.
                parser.ReplaceForbiddenSymbols();
                parser.RestoreLineEnds();
                // the script FormEDE makes of a parser's scripts
                string script = string.Format("{0}{3}{1}{3}{2}", list.Schema.TableSchemas.SqlScriptCreate,
                    parser.SqlScriptCreate + "\r\n create table #eod_filename ([filename] varchar(100))",
                    parser.SqlScriptInsert + "\r\n insert #eod_filename ([filename]) values ('scan.PP')", Environment.NewLine);
                // The script above joins three parts with Environment.NewLine (placeholder {3}):
                // the list schema's create script, the parser's create script plus a #eod_filename
                // table, and the parser's insert script plus the file-name row. Every table is
                // therefore created before anything is inserted.
                KSSmartService service = ServiceWrapper.GetService(SmartClientSettings.ConnectionString).Service;

                // The preview call returns success in S, a message in L and, in D, a packed
                // DataSet whose first table must hold exactly this one document.
                ServerQueryResult result = service.EDEGetDocumentList(SmartClientSettings.ConnectionString, Misc.SerializeAndCompress(script), DocumentListTests.CODE);
                Assert.True(result.S, result.L);
                DataRow preview = Misc.UnPackData<DataSet>(result.D as byte[]).Tables[0].Rows.Cast<DataRow>().Single();
                Assert.Equal(m_num + "-5", preview["Номер"]);
                Assert.Equal(1500m, Convert.ToDecimal(preview["Сумма"]));
                // Строк counts the two PPST records, and their 100000.00 + 50000.00 kopecks give
                // the 1500 of Сумма.
                Assert.Equal(2, Convert.ToInt32(preview["Строк"]));
                Assert.Equal("МКУ \"Центр бюджетного учета\"", preview["Плательщик"]);

                // Saving sends the same script plus a #smartedelinks table holding one row with
                // the value 1. D then unpacks to the protocol text.
                result = service.EDESaveDocuments(SmartClientSettings.ConnectionString,
                    Misc.SerializeAndCompress(script + "\r\ncreate table #smartedelinks (link int)\r\ninsert #smartedelinks select 1\r\n"), DocumentListTests.CODE);
                Assert.True(result.S, result.L);
                // The one accepted link goes into m_received so that Dispose deletes the document.
                Received(Misc.UnPackData<string>(result.D as byte[]), 1);
                list.RefreshAsync(true);
                // The list refreshes asynchronously, so the test waits for a row with the new link
                // before reading its summa.
                DocumentUi.WaitFor(() => DocumentUi.RowOf(list, m_received[0]) >= 0);
                Assert.Equal(1500m, decimal.Parse(list.GetText("summa", DocumentUi.RowOf(list, m_received[0]))));
            }
        }

        /// <summary>
        /// The file through FormEDE, as the list's "Электронный прием" opens it: the preview's rows (all checked),
        /// OK, the protocol; the received documents then appear in the list
        /// </summary>
        private void ReceiveIntoTheList(string file, int documents, Action<UltraGrid> checkPreview, Action<string> checkProtocol)
        {
            // One operator session and one list (code and "2", as in the other tests) back both
            // the form and the refresh afterwards.
            using (new ClientSession("operator", "operator"))
            using (FormDocList list = DocumentUi.OpenList(DocumentListTests.CODE, "2"))
            using (FormEDE form = new FormEDE(file, DocumentUi.List(list), true))
            {
                form.Show();
                // ubOK and ultraGrid are private controls of FormEDE read by reflection. OK
                // becoming enabled is taken as the sign that the preview has loaded.
                Button ok = (Button)Field(form, "ubOK");
                UltraGrid grid = (UltraGrid)Field(form, "ultraGrid");
                DocumentUi.WaitFor(() => ok.Enabled);
                Assert.Equal(documents, grid.Rows.Count);
                // Every preview row must arrive checked, so OK submits all of them; a refused row
                // is turned away only during saving.
                Assert.True(grid.Rows.All(r => r.Cells["checked"].Text == "True"));
                checkPreview(grid);

                ok.PerformClick();
                // Success marks a finished reception. Only after it is set is the protocol read
                // from the private m_protocol field.
                DocumentUi.WaitFor(() => form.Success);
                string protocol = (string)Field(form, "m_protocol");
                // The protocol names the file, and exactly one document must be reported accepted
                // in it, whatever the file held.
                Assert.Contains(Path.GetFileName(file), protocol);
                checkProtocol(protocol);
                Received(protocol, 1);

                // as EDELoadDocument does after a successful reception
                DocumentUi.List(list).RefreshAsync(true);
                // The test waits for the latest link, the one Received has just added.
                DocumentUi.WaitFor(() => DocumentUi.RowOf(DocumentUi.List(list), m_received.Last()) >= 0);
            }
        }

        private void Received(string protocol, int count)
        {
            // Each "Принят, документ N" yields N. The match is case-sensitive, so "Не принят"
            // lines are skipped.
            string[] links = Regex.Matches(protocol, @"Принят, документ (\d+)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            m_received.AddRange(links);
            // The links are stored before the count check, so a failing assertion still leaves
            // them for Dispose.
            Assert.Equal(count, links.Length);
        }

        private string Write(string name, string text)
        {
            string file = Path.Combine(m_dir, name);
            // The file is written in the single-byte Cyrillic code page windows-1251 rather than
            // UTF-8.
            File.WriteAllText(file, text, Encoding.GetEncoding("windows-1251"));
            return file;
        }

        private static string Order(string num, string sum, string account)
        {
            // An order record is "PP|", then 42 fields joined with '|', then a closing '|', giving
            // 43 separators in all. Unset fields are null and come out empty.
            string[] fields = new string[42];
            fields[0] = num;
            fields[1] = "20.02.2026";
            fields[3] = sum;
            fields[8] = "МКУ «Центр бюджетного учета»";
            fields[9] = account;
            fields[31] = "Оплата по договору";
            return "PP|" + string.Join("|", fields) + "|";
        }

        private static object Field(object obj, string name)
        {
            // Looks up a private instance field on the object's runtime type only. A private field
            // declared on a base class is not found, and GetField then returns null.
            return obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(obj);
        }
    }
}
