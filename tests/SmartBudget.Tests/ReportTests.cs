/*
 * Runs the seeded accounts report through the client, the service and the generator. A
 * FormNewReport drives ReportClass, which loads the report's settings and variants, builds request
 * parameters, and fetches data through ReportManager. Repmaker fills the ACCOUNTS_LIST and
 * BR_PRINT templates from the service's NEW_REP folder into HTML and Excel. The generation worker
 * is expected to replace a template archive whose hash differs from the server's. ReportClass
 * keeps rc, param, reportData and result in private fields, so the tests reach them by reflection,
 * filling controls, then params, then data before running the worker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Allabex.CellConvert;
using Allabex.Reports;
using Allabex.Repmaker;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Service;
using Xunit;

namespace SmartBudget.Tests
{
    /// <summary>
    /// The seeded report "Лицевые счета организации" (navigator node 7) the way FormNewReport's controller
    /// ReportClass runs it against the running web service with the seeded operator: its settings and
    /// variant, its data (GRpD), its template (ACCOUNTS_LIST in the service's NEW_REP) filled by the report
    /// generator. Forms need a display (xvfb-run).
    /// </summary>
    [Collection("Client")]
    public class ReportTests
    {
        /// <summary>
        /// Used for ReportClass and FormNewReport private members. If a member is renamed, GetField
        /// or GetMethod returns null and the test throws.
        /// </summary>
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// Climbs five directories from the test binaries to the service's NEW_REP folder, so the
        /// template tests depend on the repository layout around the build output.
        /// </summary>
        private static readonly string NewRep = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            "..", "..", "..", "..", "..", "001_VALSANOWebSmartBudgetServices", "web", "NEW_REP");

        /// <summary>
        /// Gives the Allabex logger a log4net log before these tests run.
        /// </summary>
        static ReportTests()
        {
            log4net.Config.BasicConfigurator.Configure();
            Allabex.Loggers.Logger.Current.Log = log4net.LogManager.GetLogger("tests");
        }

        [Fact]
        public void SettingsLoadIntoReportControlsAndTheChosenAccountComesBackAsData()
        {
            using (new ClientSession("operator", "operator"))
            using (FormNewReport form = new FormNewReport())
            {
                SmartClientSettings.Authorized = true;
                ReportClass report = new ReportClass(form, "null", "7", "SQUERY_ACCOUNTS", "excel");
                report.getReportControls();
                ReportControls rc = (ReportControls)typeof(ReportClass).GetField("rc", Private).GetValue(report);

                Assert.Equal("Лицевые счета организации", rc.Title);
                Assert.Equal("SQUERY_ACCOUNTS", rc.Code);
                Assert.True(rc.UseVariant);
                // OrderBy makes the check independent of the order in which the service returns
                // the variants.
                Assert.Equal(new[] { "Вариант оператора", "Общий вариант" },
                             rc.Variants().Cast<ReportVariant>().Select(v => v.Name).OrderBy(n => n));
                Assert.Equal("3011", rc.getActiveVariant);
                ReportOtbor accounts = rc.Otbors().Cast<ReportOtbor>().Single();
                Assert.Equal("DICTIONARY_PERSONAL_ACCOUNT", accounts.DictCode);
                Assert.Equal("REP_DATE", rc.CommonControls().Cast<ReportCommonControl>().Single().Code);
                Assert.Equal("Порядок строк", rc.Groups().Cast<ReportsGroup>().Single().Name);

                // What the form keeps from its controls: a date and one chosen account; the sum is
                // of the schedules up to that date (5001 of 15.01.2026, not 5002 of 10.03.2026)
                string account = AccountLink("03301000010");
                // The date is written as text in the current culture's short date form, since
                // Value is assigned a string here.
                rc.CommonControls().Cast<ReportCommonControl>().Single().Value = new DateTime(2026, 2, 1).ToShortDateString();
                // SelectedLinks takes the link from s_account, not the account number itself.
                accounts.SelectedLinks = account;
                form.rc = rc;
                // The returned ArrayList holds the manager key first and the string argument array
                // second, as GetReportManager's call below uses them.
                ArrayList param = (ArrayList)typeof(ReportClass).GetMethod("createParams", Private).Invoke(report, new object[] { rc });
                ReportManager manager = ReportManager.GetReportManager((string)param[0], (string[])param[1], rc);
                DataSet data = (DataSet)ObjectManager.PrepareManager(manager).Load();

                Assert.True(manager.LoadResult.S, manager.LoadResult.L);
                Assert.Equal(new[] { "03301000010" }, data.Tables["data"].Rows.Cast<DataRow>().Select(r => r["caccount"].ToString()));
                // summa is compared as a boxed decimal, so the literal needs the m suffix for
                // Equal to match.
                Assert.Equal(180000m, data.Tables["data"].Rows[0]["summa"]);
                // c_nastr is the name/value settings table; its templName row names the template,
                // ACCOUNTS_LIST.
                Assert.Contains(data.Tables["c_nastr"].Rows.Cast<DataRow>(),
                                r => r["nastr"].ToString() == "templName" && r["value"].ToString() == "ACCOUNTS_LIST");

                // The choice is kept in the operator's variant: the report opens with it next time
                ReportClass reopened = new ReportClass(form, "null", "7", "SQUERY_ACCOUNTS", "excel");
                reopened.getReportControls();
                ReportControls again = (ReportControls)typeof(ReportClass).GetField("rc", Private).GetValue(reopened);
                Assert.Equal(account, again.Otbors().Cast<ReportOtbor>().Single().SelectedLinks);
            }
        }

        /// <summary>
        /// Needs no service: CellConvert turns the xls template into a DataSet, and the data and
        /// parameters are built by hand.
        /// </summary>
        [Fact]
        public void GeneratorFillsTheTemplateWithTheRowsInTheGroupingOrder()
        {
            DataSet template = new CellConvert().ConvertToDataSet(Path.Combine(NewRep, "ACCOUNTS_LIST.xls"));
            DataSet data = new DataSet();
            DataTable rows = data.Tables.Add("data");
            rows.Columns.Add("caccount");
            rows.Columns.Add("name");
            rows.Columns.Add("corr_name");
            rows.Columns.Add("inn");
            rows.Columns.Add("summa", typeof(decimal));
            rows.Rows.Add("03301000010", "Получатель", "МКУ", "7701234567", 660000m);
            rows.Rows.Add("05301000010", "Временное распоряжение", "МКУ", "7701234567", 1500.5m);
            // The user's grouping (FormGroup): rows by sum
            DataTable grouping = data.Tables.Add("data1");
            grouping.Columns.Add("FIELD");
            grouping.Columns.Add("orders", typeof(int));
            grouping.Columns.Add("name");
            grouping.Columns.Add("checked", typeof(int));
            grouping.Rows.Add("caccount", 2, "Лицевой счет", 0);
            grouping.Rows.Add("summa", 1, "Сумма по росписи", 1);
            // Value is typed object so REP_DATE can be passed as a DateTime and formatted by the
            // generator.
            DataTable par = new DataTable("c_nastr");
            par.Columns.Add("Nastr");
            par.Columns.Add("Value", typeof(object));
            par.Rows.Add("User_Name", "МКУ «Центр бюджетного учета»");
            par.Rows.Add("REP_DATE", new DateTime(2026, 12, 1));
            // A fresh folder per run, used for both of ReportGenerate's folder arguments.
            string folder = Path.Combine(Path.GetTempPath(), "smartbudget-repgen-" + Guid.NewGuid().ToString("N"));

            // Two separate Repmaker instances, one per reportType, fed the same template, data and
            // parameters.
            Repmaker html = new Repmaker();
            html.reportType = ExportTo.create_html;
            List<string> htmlFiles = html.ReportGenerate(template, data, par, folder, folder, "ACCOUNTS_LIST");
            Repmaker excel = new Repmaker();
            excel.reportType = ExportTo.create_excel;
            List<string> excelFiles = excel.ReportGenerate(template, data, par, folder, folder, "ACCOUNTS_LIST");

            string page = File.ReadAllText(htmlFiles.Single());
            Assert.Contains("МКУ «Центр бюджетного учета», ИНН", page);
            Assert.Contains("Отчет на 01.12.2026", page);
            // Ordering by sum puts 05301000010 (1500.5) before 03301000010 (660000).
            Assert.True(page.IndexOf("05301000010") < page.IndexOf("03301000010"));
            // 660000 + 1500.5 = 661500.5, printed with group separators. Non-breaking spaces are
            // replaced so the plain-space literal matches.
            Assert.Contains("661 500,50", page.Replace('\u00a0', ' '));
            // The spreadsheet holds the same cells, the sums as numbers
            DataTable cells = new CellConvert().ConvertToDataSet(excelFiles.Single()).Tables[0];
            // Looks a cell up by row and column in the converted sheet. SingleOrDefault gives null
            // for an empty cell and throws if two rows match.
            Func<int, int, string> cell = (row, col) => cells.Select(string.Format("row={0} and col={1}", row, col))
                                                                  .Select(r => r["value"].ToString()).SingleOrDefault();
            // Rows 5 and 6 hold the accounts in sorted order, and row 7, column 4 holds the total.
            // The sums read back as plain numbers without separators.
            Assert.Equal("05301000010", cell(5, 0));
            Assert.Equal("1500.5", cell(5, 4));
            Assert.Equal("03301000010", cell(6, 0));
            Assert.Equal("661500.5", cell(7, 4));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void PrintedDocumentsComeEachUnderItsOwnNumberAndDate()
        {
            using (new ClientSession("operator", "operator"))
            {
                SmartClientSettings.Authorized = true;
                // The data FormReport asks for when "Печать" prints the checked documents
                ReportManager manager = ReportManager.GetReportManager("report_data_DOCUMENTS_7700022", new[] { SmartClientSettings.UserName,
                    SmartClientSettings.ConnectionString, "DOCUMENTS_7700022", "5001,5002", Mapper.ReportsPath, "", "", "", "", null, null, null, "", "null" });
                DataSet data = (DataSet)ObjectManager.PrepareManager(manager).Load();
                Assert.True(manager.LoadResult.S, manager.LoadResult.L);
                string folder = Path.Combine(Path.GetTempPath(), "smartbudget-print-" + Guid.NewGuid().ToString("N"));
                Repmaker html = new Repmaker();
                html.reportType = ExportTo.create_html;
                // BR_PRINT is filled with the returned data, and the data's own c_nastr table
                // serves as the parameters.
                string page = File.ReadAllText(html.ReportGenerate(new CellConvert().ConvertToDataSet(Path.Combine(NewRep, "BR_PRINT.xls")),
                                                                   data, data.Tables["c_nastr"], folder, folder, "BR_PRINT").Single()).Replace('\u00a0', ' ');
                Directory.Delete(folder, true);

                // 5001: lines of 120 000 and 60 000; 5002: a line of 480 000
                int first = page.IndexOf("№ 1 от 15.01.2026"), second = page.IndexOf("№ 2 от 10.03.2026");
                // A missing text gives IndexOf -1, which fails these comparisons; first is checked
                // for >= 0 explicitly. The page is the failure message, so the HTML is shown on
                // failure.
                Assert.True(first >= 0 && first < page.IndexOf("120 000,00") && page.IndexOf("60 000,00") < second, page);
                Assert.True(second < page.IndexOf("480 000,00"), page);
            }
        }

        [Fact]
        public void TemplateWhoseHashDiffersFromTheServersIsDownloadedAgain()
        {
            using (new ClientSession("operator", "operator"))
            using (FormNewReport form = new FormNewReport())
            {
                SmartClientSettings.Authorized = true;
                ReportClass report = new ReportClass(form, "null", "7", "SQUERY_ACCOUNTS", "excel");
                report.getReportControls();
                ReportControls rc = (ReportControls)typeof(ReportClass).GetField("rc", Private).GetValue(report);
                // An empty SelectedLinks means no account is chosen.
                rc.CommonControls().Cast<ReportCommonControl>().Single().Value = new DateTime(2026, 12, 1).ToShortDateString();
                rc.Otbors().Cast<ReportOtbor>().Single().SelectedLinks = "";
                form.rc = rc;
                ArrayList param = (ArrayList)typeof(ReportClass).GetMethod("createParams", Private).Invoke(report, new object[] { rc });
                // param and reportData are stored in ReportClass's private fields before the
                // worker is run.
                typeof(ReportClass).GetField("param", Private).SetValue(report, param);
                ReportManager manager = ReportManager.GetReportManager((string)param[0], (string[])param[1], rc);
                typeof(ReportClass).GetField("reportData", Private).SetValue(report, ObjectManager.PrepareManager(manager).Load());

                // A stale copy of the template's archive
                string zip = Path.Combine(Mapper.ReportsPath, "ACCOUNTS_LIST.zip");
                // Plain text in place of the archive, so its hash cannot match the server's.
                File.WriteAllText(zip, "старая копия шаблона");
                // The service proxy is used below to ask for the server's hash of the same
                // archive.
                KSSmartService service = ServiceWrapper.GetService(SmartClientSettings.ConnectionString).Service;

                // The user's grouping, which the form fetches from the service as Draw does
                typeof(FormNewReport).GetMethod("GetGroup", Private).Invoke(form, null);
                Assert.NotNull(form.groupTable1);
                // The generator's worker of ReportClass, for HTML
                typeof(ReportClass).GetMethod("bwGenDll_DoWork", Private)
                    .Invoke(report, new object[] { null, new DoWorkEventArgs((int)GenFormats.HTML) });

                // Equal hashes after the worker show the stale local archive was replaced by the
                // server's.
                Assert.True(Misc.HashEqual(Misc.GetHashFromFile(zip), service.GetHash("ACCOUNTS_LIST.zip")));
                // result holds the generated file paths; HTML generation is expected to produce a
                // single page.
                List<string> result = (List<string>)typeof(ReportClass).GetField("result", Private).GetValue(report);
                string page = File.ReadAllText(result.Single());
                Assert.Contains("Лицевые счета организации", page);
                Assert.Contains("03301000010", page);
            }
        }

        /// <summary>
        /// Looks up an account's link through the service. D holds a DataSet, and the first cell of
        /// its first row is returned; if no row is found, Rows[0] throws.
        /// </summary>
        private static string AccountLink(string account)
        {
            global::KSCommon.Services.ServerResult result = CommonUtils.GetDataSet(string.Format("select link from s_account where account = '{0}'", account));
            Assert.True(result.S, result.L);
            return ((DataSet)result.D).Tables[0].Rows[0][0].ToString();
        }
    }
}
