/*
 * Exercises the document web service end to end through the client proxy against the seeded
 * database, with every call going through the shared Service and ConnectionString. Service calls
 * return results whose S flag reports success and whose D payload is usually a packed byte array,
 * which Unpack checks and unpacks. One test builds a document from the schema's value tables,
 * saves it, reads it back, finds it in the list and deletes it. Another uploads a file in two
 * parts, binds it to a primary document, fetches it and removes it. The rest switch the user's
 * period, set and reset a sign, and ask for a document that does not exist.
 */
using System;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.KSPrimary;
using Xunit;

namespace SmartBudget.Tests
{
    /// <summary>
    /// Documents through the web service (DocumentService) with the client's proxy, as the operator, on the
    /// seeded database: a document saved, read back, listed and deleted; a primary file added by parts and
    /// fetched; an analytic sign set and reset; an unknown document. Needs `./run.sh db` and `./run.sh service`.
    /// </summary>
    public class DocumentServiceTests
    {
        /// <summary>
        /// Object codes passed to GetSchema, SaveDocument, GetDocumentValues and the sign calls;
        /// the first names the budget schedule, the second the primary document type.
        /// </summary>
        private const string DOCUMENT_CODE = "DOCUMENTS_7700022";
        private const string PRIMARY_CODE = "DOCUMENTS_PRIMARY";
        // the navigator node of the seeded budget schedules
        private const string DOCUMENTS_GATE = "2";

        /// <summary>
        /// Built once from SMARTBUDGET_SQL_PORT, with 14330 when the variable is unset; the same
        /// string goes to every service call, so the service itself connects as this login.
        /// </summary>
        private static readonly string ConnectionString =
            "Data Source=127.0.0.1," + (Environment.GetEnvironmentVariable("SMARTBUDGET_SQL_PORT") ?? "14330") +
            ";Initial Catalog=smartbudget;User ID=operator;Password=operator;Connect Timeout=30";

        /// <summary>
        /// One proxy shared by all tests; the port falls back to 8080 when SMARTBUDGET_SERVICE_PORT
        /// is unset.
        /// </summary>
        private static readonly KSSmartService Service = new KSSmartService(
            "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("SMARTBUDGET_SERVICE_PORT") ?? "8080") + "/KSSmartService.asmx");

        private static T Unpack<T>(VALSANO.Web.SmartBudget.KSPrimary.ServerQueryResult result)
        {
            // Fails with the result's L text when S is false, so a service error shows its message
            // rather than a cast or null failure on D.
            Assert.True(result.S, result.L);
            return Misc.UnPackData<T>(result.D as byte[]);
        }

        private static string[] ListLinks()
        {
            // Links of every document under the navigator node DOCUMENTS_GATE, read as strings so
            // they compare directly with SaveDocument's LN.
            return Unpack<DataTable>(Service.GetDocumentsList(ConnectionString, DOCUMENTS_GATE)).Rows.Cast<DataRow>()
                .Select(r => r["link"].ToString()).ToArray();
        }

        [Fact]
        public void SavedDocumentReadsBackIsListedAndDeleted()
        {
            // The schema supplies both the object's properties (row 0 of table 0, used later for
            // deletion) and a DataSet shaped like the document's values.
            SchemaTransferObject schema = Unpack<SchemaTransferObject>(Service.GetSchema(ConnectionString, DOCUMENT_CODE));
            DataRow properties = schema.ObjectProperties.Tables[0].Rows[0];
            // A copy is edited so the schema object's own set stays untouched; its first table is
            // dropped before saving, and hdr and lines each get one row.
            DataSet values = schema.DocumentValues.Copy();
            values.Tables.RemoveAt(0);
            values.Tables["hdr"].Rows.Add(values.Tables["hdr"].NewRow());
            values.Tables["hdr"].Rows[0]["num"] = "Т-1";
            values.Tables["hdr"].Rows[0]["date"] = new DateTime(2026, 5, 4);
            values.Tables["hdr"].Rows[0]["caccount"] = "03301000010";
            values.Tables["hdr"].Rows[0]["note"] = "Проверка сохранения";
            values.Tables["lines"].Rows.Add(values.Tables["lines"].NewRow());
            values.Tables["lines"].Rows[0]["dep"] = 801;
            values.Tables["lines"].Rows[0]["summa"] = 100m;
            // The four kv columns split summa evenly: 4 × 25 = 100.
            foreach (string kv in new[] { "kv_1", "kv_2", "kv_3", "kv_4" })
                values.Tables["lines"].Rows[0][kv] = 25m;

            // The read-back below expects link_class to be 5001, so the last argument is what
            // lands in the saved header.
            SaveDocumentResult saved = Service.SaveDocument(ConnectionString, "-1", DOCUMENT_CODE, Misc.SerializeAndCompress(values), true, true, "5001");
            // S covers the save and CDR.S a second result that must also succeed; D carries the
            // saved header table and LN the new document's link.
            Assert.True(saved.S, saved.ER);
            Assert.True(saved.CDR.S);
            Assert.Equal("Т-1", Misc.UnPackData<DataTable>(saved.D as byte[]).Rows[0]["num"]);

            // LN is the key for reading back; note, link_class and summa must all come back as
            // written, and the link must appear in the list.
            DataSet read = Unpack<DataSet>(Service.GetDocumentValues(ConnectionString, DOCUMENT_CODE, saved.LN, false, null));
            Assert.Equal("Проверка сохранения", read.Tables["hdr"].Rows[0]["note"]);
            Assert.Equal("5001", read.Tables["hdr"].Rows[0]["link_class"].ToString());
            Assert.Equal(100m, Convert.ToDecimal(read.Tables["lines"].Rows[0]["summa"]));
            Assert.Contains(saved.LN, ListLinks());

            // Deletion takes the object LINK and its REMOVE_OBJECT_METHOD_SQL from the schema
            // properties and returns a protocol text that must report the removal.
            string protocol = Unpack<string>(Service.DeleteDocuments(ConnectionString, properties["LINK"].ToString(), new[] { saved.LN },
                properties["REMOVE_OBJECT_METHOD_SQL"].ToString()));
            Assert.Contains("Документ удален", protocol);
            Assert.DoesNotContain(saved.LN, ListLinks());
        }

        [Fact]
        public void PrimaryFileAddedByPartsIsFetched()
        {
            byte[] file = Encoding.UTF8.GetBytes("Счет на оплату № 15 от 04.05.2026");
            byte[] hash;
            // The hash is computed over the whole file before it is split and is sent only with
            // the final part.
            using (HashAlgorithm algorithm = HashAlgorithm.Create())
                hash = algorithm.ComputeHash(file);
            // The test relies on the service allowing upload by parts.
            Assert.True((bool)Service.CanAddPrimaryByPart().D);

            // The first call sends the first 10 bytes uncompressed with the file name; its D is an
            // identifier the second call passes in place of the name.
            var first = Service.AddPrimaryDocumentByPart(ConnectionString, file.Take(10).ToArray(), "schet.txt", false, true, false, null);
            Assert.True(first.S, first.L);
            // The remaining bytes go compressed with KSZipHandler and the hash; this call's D is
            // the path stored in the document and used for fetching.
            var last = Service.AddPrimaryDocumentByPart(ConnectionString, KSZipHandler.Compress(file.Skip(10).ToArray()), (string)first.D, true, false, true, hash);
            Assert.True(last.S, last.L);

            // A bare hdr table with only filename and path is enough to bind the uploaded file to
            // a primary document saved under link class 5002.
            DataSet values = new DataSet();
            DataTable hdr = values.Tables.Add("hdr");
            hdr.Columns.Add("filename");
            hdr.Columns.Add("path");
            hdr.Rows.Add("schet.txt", (string)last.D);
            SaveDocumentResult saved = Service.SaveDocument(ConnectionString, "0", PRIMARY_CODE, Misc.SerializeAndCompress(values), false, true, "5002");
            Assert.True(saved.S, saved.ER);

            var fetched = Service.GetPrimaryDocument(ConnectionString, (string)last.D, true);
            Assert.True(fetched.S, fetched.L);
            // The fetched bytes must decompress to exactly the original file, which shows both
            // parts were joined in order.
            Assert.Equal(file, KSZipHandler.Decompress((byte[])fetched.D));
            DataTable list = Unpack<DataTable>(Service.GetPrimaryDocumentsList(ConnectionString, new[] { "5002" }));
            Assert.Contains(saved.LN, list.Rows.Cast<DataRow>().Select(r => r["link"].ToString()));

            // Removal needs the object LINK from the primary schema; afterwards fetching the same
            // path must fail.
            string objectLink = Unpack<SchemaTransferObject>(Service.GetSchema(ConnectionString, PRIMARY_CODE)).ObjectProperties.Tables[0].Rows[0]["LINK"].ToString();
            Assert.Contains("Первичный документ удален", Unpack<string>(Service.RemovePrimaryDocuments(ConnectionString, objectLink, saved.LN)));
            Assert.False(Service.GetPrimaryDocument(ConnectionString, (string)last.D, false).S);
        }

        [Fact]
        public void ListHoldsTheDocumentsOfTheUsersPeriod()
        {
            // The current period is read first (compressed UTF-16 text) so the finally block
            // restores it even when an assertion fails.
            string before = Encoding.Unicode.GetString(KSZipHandler.Decompress((byte[])Service.GetDateTime(ConnectionString).D));
            // The period string joins a begin_ and an end_ part with $; the assertions expect only
            // documents dated inside it to be listed.
            Assert.True(Service.SetDateTime(ConnectionString, "begin_20260301$end_20260331").S);
            try
            {
                // 5002 is of 10.03.2026, 5001 of 15.01.2026
                Assert.Contains("5002", ListLinks());
                Assert.DoesNotContain("5001", ListLinks());
            }
            finally
            {
                Service.SetDateTime(ConnectionString, before);
            }
        }

        [Fact]
        public void SignIsSetAndReset()
        {
            // Each sign is a code/value pair; CHECKED set to 1 must show as checked = "1" in the
            // signs table.
            var set = Service.SetDocsSigns(ConnectionString, DOCUMENT_CODE, new[] { "5002" }, new[] { new[] { "CHECKED", "1" } });
            Assert.True(set.S, set.L);
            DataSet signs = Unpack<DataSet>(Service.GetDocsSigns(ConnectionString, DOCUMENT_CODE, new[] { "5002" }));
            Assert.Equal("1", signs.Tables["signs"].Select("code = 'CHECKED'")[0]["checked"]);

            // The reset takes no object code; after it the check moves to doc_signs, which must
            // hold no rows.
            Assert.True(Service.ResetDocsSigns(ConnectionString, new[] { "5002" }).S);
            signs = Unpack<DataSet>(Service.GetDocsSigns(ConnectionString, DOCUMENT_CODE, new[] { "5002" }));
            Assert.Empty(signs.Tables["doc_signs"].Rows);
        }

        [Fact]
        public void UnknownDocumentIsAnErrorResult()
        {
            // A missing link gives S false with the user message in U, not an exception.
            var values = Service.GetDocumentValues(ConnectionString, DOCUMENT_CODE, "999999", false, null);
            Assert.False(values.S);
            Assert.Equal("Документ 999999 не найден", values.U);
        }
    }
}
