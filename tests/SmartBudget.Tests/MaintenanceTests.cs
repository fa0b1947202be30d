/*
 * Exercises settings and cache maintenance against the running web service. Each test opens a
 * ClientSession, sets Authorized by hand, and then drives a form's private handlers, a background
 * worker's DoWork, or a data object's load and save. Private members are reached by reflection
 * with the Private flags, and asynchronous saves are awaited with WaitFor, which pumps the message
 * loop. The period, default-account, package and layout tests read or create their state first and
 * restore or delete it in a finally block, so a failed assertion still leaves things as found.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinTree;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Common;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Service;
using Xunit;

namespace SmartBudget.Tests
{
    /// <summary>
    /// Settings and the cache manager against the running web service with the seeded user: the
    /// period saved from FormSettings, the default account saved through PersonalAccount, a cache
    /// package made and unpacked by FormSelectTemporary, the tax export 28n (FormExport28n) and the
    /// administrator's cache counter. Forms need a display (xvfb-run).
    /// </summary>
    [Collection("Client")]
    public class MaintenanceTests
    {
        /// <summary>
        /// Instance and non-public: the flags used for every private field and handler reached
        /// below.
        /// </summary>
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        [Fact]
        public void PeriodSavedInSettingsIsWhatTheServiceReturnsNext()
        {
            using (new ClientSession("operator", "operator"))
            {
                // ClientSession leaves Authorized false, so it is set to true here before any
                // service call.
                SmartClientSettings.Authorized = true;
                KSSmartService service = ServiceWrapper.GetService(SmartClientSettings.ConnectionString).Service;
                // The stored period is read first so the finally block can write it back
                // unchanged.
                string before = GetPeriod(service);
                try
                {
                    using (FormSettings form = new FormSettings())
                    {
                        form.Show();
                        OperationResult? saved = null;
                        // Saved on the shared DateManager reports the outcome of the save started
                        // below, and the handler captures that outcome for the wait.
                        DateManager.GetDateManager().Saved += (sender, result) => saved = result;
                        Field<UltraDateTimeEditor>(form, "udteCurrent").Value = new DateTime(2026, 3, 15);
                        // Begin and end are read after the current date is set, so the expectation
                        // uses whatever the form shows for them at that moment.
                        DateTime begin = Field<UltraDateTimeEditor>(form, "udteBegin").DateTime;
                        DateTime end = Field<UltraDateTimeEditor>(form, "udteEnd").DateTime;

                        // The private click handler is invoked directly with a null sender, in
                        // place of pressing the button.
                        typeof(FormSettings).GetMethod("ubSaveToServer_Click", Private).Invoke(form, new object[] { null, EventArgs.Empty });
                        WaitFor(() => saved != null);

                        Assert.Equal(OperationResult.None, saved);
                        // With begin 1 March and end 31 March, for example, the stored text would
                        // start current_20260315$begin_20260301$end_20260331$. StartsWith allows
                        // anything stored after the last $.
                        Assert.StartsWith(string.Format("current_20260315$begin_{0:yyyyMMdd}$end_{1:yyyyMMdd}$", begin, end), GetPeriod(service));
                        form.Close();
                    }
                }
                finally
                {
                    // Writes back the period in the same string form GetPeriod returned.
                    service.SetDateTime(SmartClientSettings.ConnectionString, before);
                }
            }
        }

        [Fact]
        public void DefaultAccountSavedIsTheOneReadBack()
        {
            using (new ClientSession("operator", "operator"))
            {
                SmartClientSettings.Authorized = true;
                // The current default account is kept so that a different one can be picked and
                // the original restored.
                PersonalAccount account = Load(new PersonalAccount());
                string before = account.Account;
                // Picks the first account in ComplexData's first table that differs from the
                // current one. First throws if the seed holds no other account.
                DataRow other = ((DataSet)Load(new ComplexData()).LoadResult.D).Tables[0].Rows.Cast<DataRow>()
                    .First(r => r["caccount"].ToString() != before);
                try
                {
                    // SetAccount returns the account it now holds, which is checked against the
                    // one asked for.
                    Assert.Equal(other["caccount"].ToString(), account.SetAccount(other["caccount"].ToString()));
                    Assert.Equal(OperationResult.None, Save(account));

                    // A freshly loaded object must show the new account, so the value was stored
                    // on the service and not only held in memory.
                    Assert.Equal(other["caccount"].ToString(), Load(new PersonalAccount()).Account);
                }
                finally
                {
                    // Restores through a freshly loaded object whether or not the asserts above
                    // passed.
                    PersonalAccount restore = Load(new PersonalAccount());
                    restore.SetAccount(before);
                    Save(restore);
                }
            }
        }

        [Fact]
        public void CachePackageUnpacksToTheSameFiles()
        {
            using (new ClientSession("operator", "operator"))
            using (FormSelectTemporary form = new FormSelectTemporary(false, false))
            {
                SmartClientSettings.Authorized = true;
                // The unique name keeps the test's folder apart from real cache content.
                string name = "package_test_" + Guid.NewGuid().ToString("N");
                string folder = Path.Combine(Mapper.UserCachePath, "ADDITIONAL_DATA");
                // Recorded so cleanup removes only the test's folder when ADDITIONAL_DATA already
                // existed, or the whole folder when this test created it.
                bool folderExisted = Directory.Exists(folder);
                string cached = Path.Combine(folder, name);
                string package = Path.Combine(Path.GetTempPath(), name + ".smdz");
                string unpacked = Path.Combine(Path.GetTempPath(), name);
                Directory.CreateDirectory(Path.Combine(cached, "inner"));
                File.WriteAllText(Path.Combine(cached, "a_additional_data.xml"), "<data>Реквизиты</data>", Encoding.UTF8);
                // A nested file of 5000 bytes of i*7 cut to the low byte (i = 37 gives 259, stored
                // as 3). The comparison thus covers binary content inside a subfolder.
                File.WriteAllBytes(Path.Combine(Path.Combine(cached, "inner"), "b.bin"), Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray());
                try
                {
                    // m_workingFile names the package UnloadDataDoWork writes, and the work
                    // argument lists the folders to pack.
                    typeof(FormSelectTemporary).GetField("m_workingFile", Private).SetValue(form, package);
                    DoWorkEventArgs unload = new DoWorkEventArgs(new[] { cached });
                    typeof(FormSelectTemporary).GetMethod("UnloadDataDoWork", Private).Invoke(form, new object[] { null, unload });
                    Assert.Equal("", unload.Result);

                    // Unpacking reads the package named in the open-file dialog and extracts it to
                    // m_tempPath. Its result must equal the argument 1.
                    Field<OpenFileDialog>(form, "openFileDialog").FileName = package;
                    typeof(FormSelectTemporary).GetField("m_tempPath", Private).SetValue(form, unpacked);
                    DoWorkEventArgs unpack = new DoWorkEventArgs(1);
                    typeof(FormSelectTemporary).GetMethod("UnpackDataDoWork", Private).Invoke(form, new object[] { null, unpack });
                    Assert.Equal(1, unpack.Result);

                    // Inside the package the folder sits under User/ADDITIONAL_DATA/name, so the
                    // copy is looked for there.
                    string copy = Path.Combine(Path.Combine(Path.Combine(unpacked, "User"), "ADDITIONAL_DATA"), name);
                    string[] files = Directory.GetFiles(cached, "*", SearchOption.AllDirectories);
                    Assert.Equal(files.Length, Directory.GetFiles(copy, "*", SearchOption.AllDirectories).Length);
                    foreach (string file in files)
                        Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(copy + file.Substring(cached.Length)));
                    // description.xml is expected at the package root, next to the User folder.
                    Assert.True(File.Exists(Path.Combine(unpacked, "description.xml")));
                }
                finally
                {
                    Directory.Delete(folderExisted ? cached : folder, true);
                    if (Directory.Exists(unpacked))
                        Directory.Delete(unpacked, true);
                    File.Delete(package);
                }
            }
        }

        [Fact]
        public void TaxExportGivesEachTypeItsFileNamedAsTheFormNamesIt()
        {
            using (new ClientSession("operator", "operator"))
            using (FormExport28n form = new FormExport28n())
            {
                // Set after the session starts, as in the other tests, because ClientSession
                // resets it to false.
                SmartClientSettings.Authorized = true;
                // No filter chosen ("Отобраны все элементы"), January 2026, both types
                ExportParameters parameters = new ExportParameters
                {
                    beginDate = "20260101", endDate = "20260131", notCreateEmptyFiles = "1",
                    documentTypes = new StringCollection { "1", "5" },
                    links = new[] { "", "", "", "" }, rowFilters = new[] { "orders = 1", "orders = 2", "orders = 3", "orders = 4" },
                    selectionNames = new[] { "счета бюджета", "ИМНС", "ОКАТО", "доходов" }
                };
                // bwExport_DoWork is called on the test thread with a null sender, so the export
                // runs synchronously and leaves its ServerQueryResult in work.Result.
                DoWorkEventArgs work = new DoWorkEventArgs(parameters);
                typeof(FormExport28n).GetMethod("bwExport_DoWork", Private).Invoke(form, new object[] { null, work });

                KSCommon.Services.ServerQueryResult result = (KSCommon.Services.ServerQueryResult)work.Result;
                Assert.True(result.S, result.L);
                // The result DataSet holds one table per requested type, named by the type codes
                // "1" and "5".
                DataTable benefits = ((DataSet)result.D).Tables["1"], territories = ((DataSet)result.D).Tables["5"];
                // The name is 7710, the last digit of the current year, a dot and the day of the
                // year in three digits. On the 36th day of a year ending in 6 it is 77106.036. It
                // follows today's date, not the exported period.
                string name = string.Format("7710{0}.{1:000}", DateTime.Now.Year % 10, DateTime.Now.DayOfYear);
                Assert.Equal("T01" + name, benefits.Rows[0]["cNameFile"]);
                // Two January lines for the seeded account appear in this order, and the March
                // entry outside the period is left out.
                Assert.Contains("1|15.01.2026|03301000010|120000.00\r\n1|15.01.2026|03301000010|60000.00", benefits.Rows[0]["cText"].ToString());
                Assert.DoesNotContain("10.03.2026", benefits.Rows[0]["cText"].ToString());
                Assert.Equal("T05" + name, territories.Rows[0]["cNameFile"]);
                // Territories come as code|name lines joined by \r\n. The whole text is compared,
                // so no trailing line break may follow.
                Assert.Equal("45000000000|г. Москва\r\n45286560000|Тверской район", territories.Rows[0]["cText"]);
            }
        }

        [Fact]
        public void ColumnSettingsOfAListInTheCacheOpenNoDocument()
        {
            using (new ClientSession("operator", "operator"))
            {
                SmartClientSettings.Authorized = true;
                // the column settings of a document list, as GridSettings saves them: "DOCUMENTS_" but no "#"
                string layout = Path.Combine(Path.Combine(Mapper.UserCachePath, "Layouts"), "DOCUMENTS_T" + DateTime.Now.Ticks + ".xml");
                Directory.CreateDirectory(Path.GetDirectoryName(layout));
                File.WriteAllText(layout, "");
                try
                {
                    using (FormSelectTemporary form = new FormSelectTemporary(false, false))
                    {
                        form.Show();
                        UltraTree tree = Field<UltraTree>(form, "cacheTree");
                        // find is declared as null first so the lambda can call itself.
                        // Depth-first, it returns the first node whose NodeData path is the layout
                        // file, searches a node's children when the node itself doesn't match, and
                        // returns null when nothing matches.
                        Func<TreeNodesCollection, UltraTreeNode> find = null;
                        find = nodes => nodes.Cast<UltraTreeNode>()
                            .Select(n => ((NodeData)n.Tag).Path == layout ? n : find(n.Nodes)).FirstOrDefault(n => n != null);
                        // The found node is made active before the menu handler is invoked, and
                        // NotNull confirms that the tree listed the file.
                        tree.ActiveNode = find(tree.Nodes);
                        Assert.NotNull(tree.ActiveNode);
                        typeof(FormSelectTemporary).GetMethod("openMenuItem_Click", Private).Invoke(form, new object[] { null, EventArgs.Empty });
                        // No FormDocument may be open afterwards.
                        Assert.Empty(Application.OpenForms.OfType<FormDocument>());
                    }
                }
                finally
                {
                    File.Delete(layout);
                }
            }
        }

        [Fact]
        public void CacheCounterRaisedByTheAdministratorIsAnsweredAndKept()
        {
            using (new ClientSession("admin", "admin"))
            using (Dialogs dialogs = new Dialogs())
            {
                SmartClientSettings.Authorized = true;
                KSSmartService service = ServiceWrapper.GetService(SmartClientSettings.ConnectionString).Service;
                // The counter's value before the operations, read as the D of
                // CheckCacheVersion(0).
                int before = Convert.ToInt32(service.CheckCacheVersion(0).D);

                // ExecOpers reports its outcome in a dialog, which Dialogs records; exactly one
                // such text is expected.
                Administrative.ExecOpers(true, false, false);

                Assert.Equal(new[] { "Операции выполнены." }, dialogs.Texts);
                // The counter grows by exactly one, and a later call still returns the raised
                // value.
                Assert.Equal(before + 1, Convert.ToInt32(service.CheckCacheVersion(0).D));
            }
        }

        private static string GetPeriod(KSSmartService service)
        {
            KSCommon.Services.ServerQueryResult result = service.GetDateTime(SmartClientSettings.ConnectionString);
            Assert.True(result.S, result.L);
            // D holds compressed bytes; after decompression they are read as UTF-16
            // (Encoding.Unicode) into the period string.
            return Encoding.Unicode.GetString(KSZipHandler.Decompress((byte[])result.D));
        }

        private static T Load<T>(T obj) where T : ILoadResult
        {
            ObjectManager manager = ObjectManager.PrepareManager(obj);
            // ForceDownload is set before Load, and the outcome lands in the object's LoadResult,
            // which must report success.
            manager.ForceDownload = true;
            manager.Load();
            Assert.True(obj.LoadResult.S, obj.LoadResult.L);
            return obj;
        }

        private static OperationResult Save(PersonalAccount account)
        {
            OperationResult? saved = null;
            // The handler is attached before SaveToServer so that an early completion is not
            // missed.
            account.Saved += (sender, result) => saved = result;
            account.SaveToServer();
            WaitFor(() => saved != null);
            // When the wait times out no result arrives and Canceled is returned, which fails any
            // assertion expecting None.
            return saved ?? OperationResult.Canceled;
        }

        private static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, Private).GetValue(form);
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls every 50 ms for up to 60 seconds, pumping the message loop with DoEvents so
            // that events raised on the UI thread can run. On timeout it returns silently and
            // leaves the failure to the caller's asserts.
            DateTime until = DateTime.Now.AddSeconds(60);
            while (!condition() && DateTime.Now < until)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
        }
    }
}
