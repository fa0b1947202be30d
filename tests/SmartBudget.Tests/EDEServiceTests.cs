/*
 * Drives the web service's electronic-reception calls directly, with no client forms. Each test
 * builds the SQL script that fills temporary tables from an exchange file, asks the service for a
 * preview or a save, and checks the protocol text and the stored rows. Script turns the file's
 * lines into inserts, using the table definitions the database returns for the file's header.
 * Chosen then appends the records to save. Save checks the outcome and records every accepted
 * document link in m_received, which Dispose uses to delete those documents after the test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.KSPrimary;
using Xunit;
using ServerQueryResult = KSCommon.Services.ServerQueryResult;

namespace SmartBudget.Tests
{
    /// <summary>
    /// Electronic reception and exchange files through the web service (EDEService: EDGDcLs, EDSvDcs, GEdFlTx,
    /// GPS, GRlSt) with the client's proxy, on the seeded database and its exchange format PROTOCOLS_EOD_0401002.
    /// The scripts are made as FormEDE and StandardEdeParser make them. Needs `./run.sh db` and
    /// `./run.sh service`; the documents a test receives are removed afterwards.
    /// </summary>
    public class EDEServiceTests : IDisposable
    {
        /// <summary>
        /// Type code passed to every preview and save and to the list query, so accepted records
        /// become documents of this type.
        /// </summary>
        private const string DocCode = "DOCUMENTS_7700022";

        private readonly KSSmartService m_service;
        private readonly string m_cs;
        /// <summary>
        /// Links of documents the service accepted, filled by Save from each protocol; Dispose
        /// deletes exactly these.
        /// </summary>
        private readonly List<string> m_received = new List<string>();
        // a number no other run has used, so the documents of the file are new to the database
        private readonly string m_num = "E" + (DateTime.Now.Ticks / 10000 % 100000000);

        /// <summary>
        /// Ports come from environment variables, falling back to 8080 for the service and 14330
        /// for SQL Server; the connection string is sent along with every call rather than held by
        /// the service object.
        /// </summary>
        public EDEServiceTests()
        {
            string port = Environment.GetEnvironmentVariable("SMARTBUDGET_SERVICE_PORT") ?? "8080";
            string sqlPort = Environment.GetEnvironmentVariable("SMARTBUDGET_SQL_PORT") ?? "14330";
            m_service = new KSSmartService("http://127.0.0.1:" + port + "/KSSmartService.asmx");
            m_cs = "Data Source=127.0.0.1," + sqlPort + ";Initial Catalog=smartbudget;User ID=operator;Password=operator;Connect Timeout=30";
        }

        /// <summary>
        /// xUnit makes a new instance for each test and disposes it afterwards; when nothing was
        /// received, no query is sent.
        /// </summary>
        public void Dispose()
        {
            if (m_received.Count > 0)
            {
                // The links are digit strings captured by Save's regex, so joining them gives a
                // plain numeric IN list; doc_br rows and doc_head rows with those links are
                // deleted in one batch, doc_br first.
                string links = string.Join(",", m_received);
                m_service.ExecNonQuery(m_cs, Misc.SerializeAndCompress("delete doc_br where link in (" + links + ") delete doc_head where link in (" + links + ")"));
            }
        }

        /// <summary>
        /// A file of the seeded format: the first order has two lines; the second names an account the
        /// database does not know.
        /// </summary>
        private string ExchangeFile()
        {
            // Order numbers are m_num with -1 and -2 appended. m_num is the millisecond count
            // (Ticks / 10000) modulo 100000000, so it repeats only after about 27.8 hours. Every
            // line ends with "|", which Script strips, and lines are joined with CR LF, the
            // separator Script splits on.
            return "FK|2007.07|Smart-Бюджет|1.0.0||\r\n"
                + Order(m_num + "-1", "1500.00", "03301000010") + "\r\n"
                + "PPST|801|0113|9900001|244|226||||||||1000.00||\r\n"
                + "PPST|801|0113|9900001|244|310||||||||500.00||\r\n"
                + Order(m_num + "-2", "700.00", "03999999999") + "\r\n"
                + "PPST|801|0113|9900001|244|226||||||||700.00||\r\n";
        }

        /// <summary>
        /// Unset array entries are null and string.Join writes them as empty, so the record is
        /// "PP|" followed by 42 fields, an empty field between date and sum, and a trailing "|".
        /// The saved-document export test expects that same start back from the service.
        /// </summary>
        private static string Order(string num, string sum, string account)
        {
            var fields = new string[42];
            fields[0] = num;
            fields[1] = "20.02.2026";
            fields[3] = sum;
            fields[8] = "МКУ «Центр бюджетного учета»";
            fields[9] = account;
            fields[31] = "Оплата по договору";
            return "PP|" + string.Join("|", fields) + "|";
        }

        /// <summary>
        /// Fails the test with the service's L text as the message when S is false; otherwise
        /// passes the result through, so a call can be chained straight into unpacking D.
        /// </summary>
        private ServerQueryResult Ok(ServerQueryResult result)
        {
            Assert.True(result.S, result.L);
            return result;
        }

        /// <summary>
        /// The script FormEDE sends: the schema's tables, the format's tables (SIMPLEEOD_GETTABLES) and
        /// #eod_filename, then an insert per record as StandardEdeParser writes it (record index, parent index).
        /// </summary>
        private string Script(string fileName, string text)
        {
            // Empty entries are dropped, so a trailing CR LF adds no line; lines[0] must be the
            // header, which goes with the file name into the SIMPLEEOD_GETTABLES call.
            string[] lines = text.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            DataSet format = Misc.UnPackData<DataSet>(Ok(m_service.ExecutePackedDataSet(m_cs, Misc.SerializeAndCompress(
                string.Format("exec dbo.[SIMPLEEOD_GETTABLES] @FileName='{0}', @HeaderLine='{1}'", fileName, lines[0])))).D as byte[]);
            var create = new StringBuilder();
            var inserts = new Dictionary<string, string>();
            var parents = new Dictionary<string, string>();
            var index = new Dictionary<string, int>();
            // Every row adds its create text, but only the first row for each non-empty marker
            // supplies that marker's insert prefix and parent marker, and sets its counter to 0.
            foreach (DataRow row in format.Tables[0].Rows)
            {
                create.Append(row["create"]);
                string marker = row["marker"].ToString();
                if (marker == "" || inserts.ContainsKey(marker)) continue;
                inserts[marker] = row["insert"].ToString();
                parents[marker] = row["prevmarker"].ToString();
                index[marker] = 0;
            }
            var insert = new StringBuilder();
            foreach (string line in lines.Skip(1))
            {
                // Drops the trailing "|" before splitting, so columns[0] is the marker and the
                // rest are values; a marker the format does not list throws KeyNotFoundException.
                string[] columns = line.Substring(0, line.Length - 1).Split('|');
                string marker = columns[0];
                // Each record gets a 1-based number within its marker, and a child's parent number
                // is the parent marker's current count, that is the latest parent read. For
                // ExchangeFile: PP 1, PPST 1 and 2 with parent 1, PP 2, PPST 3 with parent 2.
                index[marker]++;
                insert.AppendFormat("{0} select {1}", inserts[marker], index[marker]);
                if (parents[marker] != "") insert.AppendFormat(", {0}", index[parents[marker]]);
                foreach (string column in columns.Skip(1))
                    insert.AppendFormat(", {0}", column.Trim() == "" ? "null" : "'" + column.Trim().Replace("'", "''") + "'");
                insert.Append("\r\n");
            }
            // Order of the script: #doc_br, the format's tables and #eod_filename, the record
            // inserts, and last the file-name row whose name the save protocol repeats.
            return "CREATE TABLE #doc_br ([link] Int,[num] VarChar(50),[date] DateTime,[summa] Decimal(19,2))\r\n"
                + "\r\n" + create + "\r\n create table #eod_filename ([filename] varchar(100))"
                + "\r\n" + insert + "\r\n insert #eod_filename ([filename]) values ('" + fileName + "')";
        }

        /// <summary>
        /// Adds #smartedelinks holding the preview links to save; for example, Chosen(script, 1, 2)
        /// chooses both orders of ExchangeFile.
        /// </summary>
        private static string Chosen(string script, params int[] links)
        {
            return script + "\r\ncreate table #smartedelinks (link int)\r\n"
                + string.Concat(links.Select(l => "insert #smartedelinks select " + l + "\r\n"));
        }

        private string Save(string script, bool expected)
        {
            ServerQueryResult result = m_service.EDESaveDocuments(m_cs, Misc.SerializeAndCompress(script), DocCode);
            // S must equal expected; a refused save still carries the protocol in D, which is
            // unpacked either way.
            Assert.True(result.S == expected, result.L);
            string protocol = Misc.UnPackData<string>(result.D as byte[]);
            // Every "Принят, документ N" in the protocol adds N to m_received at once, so the
            // documents are deleted in Dispose even if a later assertion fails.
            m_received.AddRange(Regex.Matches(protocol, @"Принят, документ (\d+)").Cast<Match>().Select(m => m.Groups[1].Value));
            return protocol;
        }

        [Fact]
        public void PreviewListsTheDocumentsOfTheFileAndSavingMakesTheChosenOnesDocumentsOfTheType()
        {
            string script = Script("ede_test.PP", ExchangeFile());

            // Preview of the whole file has one row per PP record: links 1 and 2 in file order,
            // the order's sum, and the count of its PPST lines. Замечания is null unless a problem
            // such as the unknown account is found.
            DataTable preview = Misc.UnPackData<DataSet>(Ok(m_service.EDEGetDocumentList(m_cs, Misc.SerializeAndCompress(script), DocCode)).D as byte[]).Tables[0];
            Assert.Equal(new[] { 1, 2 }, preview.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["link"])));
            Assert.Equal(m_num + "-1", preview.Rows[0]["Номер"]);
            Assert.Equal(1500m, Convert.ToDecimal(preview.Rows[0]["Сумма"]));
            Assert.Equal(2, Convert.ToInt32(preview.Rows[0]["Строк"]));
            Assert.Equal(DBNull.Value, preview.Rows[0]["Замечания"]);
            Assert.Contains("03999999999", preview.Rows[1]["Замечания"].ToString());

            // Both records are chosen but only the first is accepted, so the protocol names the
            // file and the second record's refusal, and one link is recorded.
            string protocol = Save(Chosen(script, 1, 2), true);
            Assert.Contains("ede_test.PP", protocol);
            Assert.Contains("Не принят: Не найден лицевой счет: 03999999999", protocol);
            Assert.Single(m_received);

            // the type's list (its SELECT_RECORDS_METHOD_SQL, documents.sql)
            DataTable list = Misc.UnPackData<DataSet>(Ok(m_service.ExecutePackedDataSet(m_cs, Misc.SerializeAndCompress(
                "exec dbo.web_get_doc_list @cObjCode = '" + DocCode + "'"))).D as byte[]).Tables[0];
            // Single throws unless the type's list holds exactly one row with the received link;
            // the note carries the file name of the reception.
            DataRow received = list.Rows.Cast<DataRow>().Single(r => r["link"].ToString() == m_received[0]);
            Assert.Equal(m_num + "-1", received["num"]);
            Assert.Equal("03301000010", received["caccount"]);
            Assert.Equal(1500m, Convert.ToDecimal(received["summa"]));
            Assert.Equal("Электронный прием: ede_test.PP", received["note"]);

            // the same document again is refused, and the protocol still comes back
            protocol = Save(Chosen(script, 1), false);
            // Saving record 1 again returns S false because its number and date already exist;
            // Save still parses the protocol, which holds no accepted link.
            Assert.Contains("Документ с таким номером и датой уже есть", protocol);
        }

        [Fact]
        public void PaymentOrderParserScriptIsReceivedToo()
        {
            // PaymentOrderParser's own tables (209н: amounts in kopecks, divided after the inserts)
            string script = "create table #PP (link int, NUM_PP varchar(100), DATE_PP varchar(100), SUM_PP decimal(17, 2), NAME_PAY varchar(260), NUM_LS_PAY varchar(110))\r\n"
                + "create table #PPST (link int, link_up int, GLAVA varchar(30), RAZDEL varchar(40), STATIA varchar(70), VID varchar(30), E_KLASS varchar(30), SUM_STR decimal(17, 2))\r\n"
                + " create table #eod_filename ([filename] varchar(100))\r\n"
                + "insert #PP (link, NUM_PP, DATE_PP, SUM_PP, NAME_PAY, NUM_LS_PAY) select 1, '" + m_num + "-3', '21.02.2026', '25000', null, '03301000010'\r\n"
                + " insert #PPST (link, link_up, GLAVA, RAZDEL, STATIA, VID, E_KLASS, SUM_STR) select 1, 1, '801', '0113', '9900001', '244', '226', '25000'\r\n"
                + "update #PP set SUM_PP = SUM_PP / 100 update #PPST set SUM_STR = SUM_STR / 100\r\n"
                + " insert #eod_filename ([filename]) values ('scan.PP')";

            // The hand-written script creates no #doc_br, unlike Script's. Its updates divide the
            // kopeck amounts by 100, so 25000 is stored as 250.00.
            string protocol = Save(Chosen(script, 1), true);

            Assert.Contains("Принят, документ", protocol);
            Assert.Single(m_received);
        }

        [Fact]
        public void BrokenScriptAnswersWithTheDatabaseError()
        {
            // The script creates only #eod_filename, so the service's query fails on the missing
            // #PP; S is false and U carries the database message naming that table.
            ServerQueryResult result = m_service.EDEGetDocumentList(m_cs, Misc.SerializeAndCompress("create table #eod_filename ([filename] varchar(100))"), DocCode);

            Assert.False(result.S);
            Assert.Contains("#PP", result.U);
        }

        [Fact]
        public void ExchangeFileOfASavedDocumentComesBackInTheFormat()
        {
            // Only record 1 of ExchangeFile is saved, so m_received[0] is its link.
            Save(Chosen(Script("ede_test.PP", ExchangeFile()), 1), true);

            // The answer is a packed table with one row per file, holding the file name and text
            // for the given document.
            DataTable files = Misc.UnPackData<DataTable>(Ok(m_service.GetEdeFileText(m_cs, DocCode, m_received[0])).D as byte[]);

            // The name is the type code, an underscore, the link and the .PP extension.
            Assert.Equal(DocCode + "_" + m_received[0] + ".PP", files.Rows[0]["FILENAME"]);
            // (the packed table's XML brings the lines' CR LF back as LF)
            string[] lines = files.Rows[0]["text"].ToString().Replace("\r", "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.StartsWith("FK|", lines[0]);
            Assert.StartsWith("PP|" + m_num + "-1|20.02.2026||1500.00|", lines[1]);
            // Only the two PPST lines of order 1 follow, in the same text as sent.
            Assert.Equal(new[] { "PPST|801|0113|9900001|244|226||||||||1000.00||", "PPST|801|0113|9900001|244|310||||||||500.00||" }, lines.Skip(2));
            // read back, the file gives the same document, which is already there
            DataTable preview = Misc.UnPackData<DataSet>(Ok(m_service.EDEGetDocumentList(m_cs,
                Misc.SerializeAndCompress(Script("back.PP", string.Join("\r\n", lines))), DocCode)).D as byte[]).Tables[0];
            // The exported lines go back through Script as a new file; since the document is
            // already saved, the preview's first row reports a duplicate instead of a new
            // document.
            Assert.Equal("Документ с таким номером и датой уже есть", preview.Rows[0]["Замечания"]);
        }

        [Fact]
        public void ParseAndReplaceSettingsAreTheSeededOnes()
        {
            // D is a string array holding the two seeded values.
            Assert.Equal(new[] { "True", "1023" }, (string[])Ok(m_service.GetParseSettings(m_cs)).D);
            Assert.Equal("«\"»\"–-—-", Ok(m_service.GetReplaceSetting(m_cs, "PROTOCOLS_EOD_0401002")).D);
            // A format code with no seeded replacement answers with S false.
            Assert.False(m_service.GetReplaceSetting(m_cs, "PROTOCOLS_EOD_NONE").S);
        }
    }
}
