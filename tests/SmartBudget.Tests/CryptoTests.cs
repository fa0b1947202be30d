/*
 * Checks digital signing end to end against the running service and the desktop list. One test
 * signs the sign string that the service returns for a seeded document with the configured
 * certificate and stores the signature through SetSignatures. It then reads the signature back and
 * deletes it in a finally block. The other tests drive the autonomous document's list:
 * WithOfflineFile saves the document's settings rows, points the document at a fresh temporary
 * file, and afterwards puts back the rows, removes the new signatures and deletes the directory.
 * Inside, Tick, the toolbar clicks and Protocol check what signing and verification did. The
 * Client collection keeps these classes from running in parallel with each other.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Plugins;
using Xunit;

namespace SmartBudget.Tests
{
    /// <summary>
    /// Digital signatures with the test certificate (stubs/KSCrypto/make-test-cert.sh) that the seeded
    /// setting NASTR_EDS_KEYID names: documents signed through the service (GCrSts, GSgs, StSgs, DSgs);
    /// the file of the seeded autonomous document signed and checked with the list's tools. Needs
    /// `./run.sh db`, `./run.sh service` and a display.
    /// </summary>
    [Collection("Client")]
    public class CryptoTests
    {
        private const string DOC_CODE = "DOCUMENTS_7700022";
        private const string DOC_LINK = "5002";
        private const string AUTONOM_CODE = "DOCUMENTS_AUTONOM";
        private const string AUTONOM_LINK = "5201";

        private static DataSet GetSignInfo(KSSmartService service)
        {
            // The service answers with a packed DataSet in D; S is the success flag and L the
            // message that the assertion shows on failure.
            KSCommon.Services.ServerQueryResult result = service.GetSignatures(SmartClientSettings.ConnectionString, DOC_CODE, new[] { DOC_LINK });
            Assert.True(result.S, result.L);
            return Misc.UnPackData<DataSet>(result.D as byte[]);
        }

        [Fact]
        public void SignatureSetThroughTheServiceReadsBackWithItsCertificate()
        {
            using (new ClientSession("operator", "operator"))
            {
                SmartClientSettings.Authorized = true;
                KSSmartService service = ServiceWrapper.GetService(SmartClientSettings.ConnectionString).Service;
                KSCommon.Services.ServerResult settingsResult = CryptoSettings.GetCryptoSettings();
                Assert.True(settingsResult.S, settingsResult.L);
                CryptoSettings settings = (CryptoSettings)settingsResult.D;

                DataSet signInfo = GetSignInfo(service);
                string text = signInfo.Tables["SignStrings"].Rows[0]["text"].ToString();
                // Signs the first sign string with the certificate and provider named in the
                // crypto settings, so the stored certificate can later be compared with
                // settings.CertID.
                string signature = new CryptoApi().GetSignature(text, settings.CertID, settings.Provider);
                Assert.False(string.IsNullOrEmpty(signature));
                // The signature is removed in finally, so a failed assertion does not leave the
                // seeded document signed for the following tests.
                try
                {
                    SignDocumentResult result = service.SetSignatures(SmartClientSettings.ConnectionString, DOC_CODE, new[] { DOC_LINK }, new[] { signature });
                    Assert.True(result.S, result.E);

                    // Only rows with a sign number count as signatures; sorting by number
                    // descending puts the highest number first, which the certificate check reads.
                    DataRow[] signs = GetSignInfo(service).Tables["Signs"].Select("sign_number is not null", "sign_number desc");
                    Assert.NotEmpty(signs);
                    Assert.Equal(settings.CertID, signs[0]["certificate"].ToString());
                }
                finally
                {
                    service.DeleteSignatures(SmartClientSettings.ConnectionString, new[] { DOC_LINK }, DOC_CODE);
                }
                // After DeleteSignatures no numbered signature may remain, so the seeded document
                // is back to unsigned.
                Assert.Empty(GetSignInfo(service).Tables["Signs"].Select("sign_number is not null"));
            }
        }

        [Fact]
        public void OfflineFileSignedByThePluginVerifiesAndNoMoreOnceChanged()
        {
            WithOfflineFile("operator", (form, list, dialogs, file) =>
            {
                Tick(form);
                DocumentUi.Click(form, "Подписать");
                // Signing replaces the plain file with file.p7s: the signed copy exists and the
                // original is gone.
                Assert.True(File.Exists(file + ".p7s"));
                Assert.False(File.Exists(file));

                DocumentUi.Click(form, "Обновить");
                // The list only shows the new signature count after a refresh, and the refresh
                // completes asynchronously, hence the wait.
                DocumentUi.WaitFor(() => list.GetText("sig_count", DocumentUi.RowOf(list, AUTONOM_LINK)) == "1");
                Tick(form);
                DocumentUi.Click(form, "Проверить подпись");
                Assert.Contains("Все наложенные подписи верны.", Protocol());

                // Tampering: the search for the date's bytes assumes that the .p7s keeps the
                // signed content in readable form; First throws if the bytes are not found.
                byte[] signed = File.ReadAllBytes(file + ".p7s");
                byte[] date = Encoding.ASCII.GetBytes("2026-12-01");
                int at = Enumerable.Range(0, signed.Length - date.Length).First(i => signed.Skip(i).Take(date.Length).SequenceEqual(date));
                // Overwrites the last character of the date with '2', so the content no longer
                // matches its signature and level 1 verification must fail.
                signed[at + date.Length - 1] = (byte)'2';
                File.WriteAllBytes(file + ".p7s", signed);
                Tick(form);
                DocumentUi.Click(form, "Проверить подпись");
                Assert.Contains("При проверке подписи уровня 1 произошла ошибка.", Protocol());
                Assert.Empty(dialogs.Texts);
            });
        }

        [Fact]
        public void OfflineFileWithBothSignaturesVerifies()
        {
            // the administrator may put both signatures that the file's report asks for
            WithOfflineFile("admin", (form, list, dialogs, file) =>
            {
                // Each pass adds one signature and waits for the list's count to reach it: "1"
                // after the first pass, "2" after the second.
                foreach (string count in new[] { "1", "2" })
                {
                    Tick(form);
                    DocumentUi.Click(form, "Подписать");
                    DocumentUi.Click(form, "Обновить");
                    DocumentUi.WaitFor(() => list.GetText("sig_count", DocumentUi.RowOf(list, AUTONOM_LINK)) == count);
                }
                // The second signature wraps the already signed file again, giving the double .p7s
                // suffix.
                Assert.True(File.Exists(file + ".p7s.p7s"));
                Tick(form);
                DocumentUi.Click(form, "Проверить подпись");
                Assert.Contains("Все наложенные подписи верны.", Protocol());
                // Verification leaves the doubly signed file in place.
                Assert.True(File.Exists(file + ".p7s.p7s"));
                Assert.Empty(dialogs.Texts);
            });
        }

        /// <summary>
        /// The seeded autonomous document pointed at a new unsigned file, its list open for the user;
        /// the document's file and signatures are put back afterwards
        /// </summary>
        private static void WithOfflineFile(string user, Action<FormDocList, DocumentList, Dialogs, string> check)
        {
            using (new ClientSession(user, user))
            {
                SmartClientSettings.Authorized = true;
                // The document's current settings rows are kept here, so the finally block can
                // write back every value and order the test changes.
                DataRow[] saved = Query("select object, value, orders from rem1_app where link_up = " + AUTONOM_LINK).Tables[0].Select();
                // A fresh GUID-named directory per call keeps runs from sharing or finding each
                // other's files.
                string dir = Path.Combine(Path.GetTempPath(), "sb-offline-" + Guid.NewGuid().ToString("N"));
                string file = Path.Combine(dir, "accounts.xml");
                Directory.CreateDirectory(dir);
                File.WriteAllText(file, "<accounts date=\"2026-12-01\" />");
                // The document's output file setting now points at the new unsigned file.
                Query("update rem1_app set value = '" + file + "' where link_up = " + AUTONOM_LINK + " and object = dbo.obj_id('REFERENCE_OUT_FILE_NAME')");
                // Clears the stored signature setting and its order, so the document starts as
                // unsigned.
                Query("update rem1_app set value = '', orders = 0 where link_up = " + AUTONOM_LINK + " and object = dbo.obj_id('DIGITAL_SIGNATURE')");
                try
                {
                    string node = Query("select link from gate where object = dbo.obj_id('" + AUTONOM_CODE + "')").Tables[0].Rows[0][0].ToString();
                    using (FormDocList form = DocumentUi.OpenList(AUTONOM_CODE, node))
                    using (Dialogs dialogs = new Dialogs())
                    {
                        // Any print preview the commands open is closed on the next timer tick, so
                        // it cannot block the test.
                        dialogs.CloseWhen<FormPrint>(f => true);
                        DocumentList list = DocumentUi.List(form);
                        check(form, list, dialogs, file);
                    }
                }
                finally
                {
                    foreach (DataRow row in saved)
                    {
                        // Writes each saved row back by its object id; values are put between
                        // quotes and orders are put as they are.
                        Query(string.Format("update rem1_app set value = '{0}', orders = {1} where link_up = {2} and object = {3}", row["value"], row["orders"], AUTONOM_LINK, row["object"]));
                    }
                    // Removes signature records that are in the ready_for_sending status for this
                    // document, which the test's signing may have added.
                    Query("delete from rem1_sign where link_up = " + AUTONOM_LINK + " and stat in (select link from s_note where code = 'ready_for_sending')");
                    // Recursive delete also removes the .p7s files that signing left behind.
                    Directory.Delete(dir, true);
                }
            }
        }

        private static DataSet Query(string sql)
        {
            // Runs the SQL through the client's CommonUtils and fails the test with the service's
            // message if it does not succeed.
            KSCommon.Services.ServerResult result = CommonUtils.GetDataSet(sql);
            Assert.True(result.S, result.L);
            return (DataSet)result.D;
        }

        /// <summary>
        /// The autonomous document's row ticked (alone)
        /// </summary>
        private static void Tick(FormDocList form)
        {
            // Clicks only when the document is not already the sole active link, since a click on
            // a ticked check box would untick it.
            if (DocumentUi.Resolve(form, "ACTIVE_LINKS") as string != AUTONOM_LINK)
                DocumentUi.TickRow(form, AUTONOM_LINK);
            // Requires the autonomous document to be the only ticked row, because the signing
            // commands act on all active links.
            Assert.Equal(AUTONOM_LINK, DocumentUi.Resolve(form, "ACTIVE_LINKS"));
        }

        /// <summary>
        /// The last protocol of the offline-file commands (what LastOfflineDocSign shows)
        /// </summary>
        private static string Protocol()
        {
            // The field is private and static, so it is read through reflection with a null
            // target.
            return (string)typeof(OfflineDocPlugins).GetField("m_autonomProtocol", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        }
    }
}
