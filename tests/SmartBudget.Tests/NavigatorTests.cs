/*
 * Checks the navigator against the live service inside a ClientSession. The first test checks that
 * ObjectManager loads the navigator tree online, caches it, and returns the same rows from that
 * cache once its State is Offline. The second test checks that the navigator form's refresh tool
 * is bound to the GetServerDocumentsList plugin and that clicking it rebuilds the tree. Both tests
 * set SmartClientSettings.Authorized inside the session before touching the client. The form test
 * pumps the message loop through WaitFor because the tree may still be empty when Show returns.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.Service;
using Xunit;

namespace SmartBudget.Tests
{
    /// <summary>
    /// The navigator's data through ObjectManager, and the seeded navigator toolbar's plugins, against
    /// the running web service with the seeded user. The toolbar test opens the navigator form, so it
    /// needs a display (xvfb-run where there is none).
    /// </summary>
    [Collection("Client")]
    public class NavigatorTests
    {
        [Fact]
        public void ObjectLoadsOnlineThenOfflineFromItsCache()
        {
            using (new ClientSession("operator", "operator"))
            {
                SmartClientSettings.Authorized = true;
                NavigatorTree online = NavigatorTree.GetNavigatorTree();
                ObjectManager manager = ObjectManager.PrepareManager(online);
                // Makes this first load the online one, which the IsCached check below relies on.
                manager.ForceDownload = true;
                DataTable fromService = (DataTable)manager.Load();

                // S is the success flag; L is the message Assert shows when the load fails.
                Assert.True(online.LoadResult.S, online.LoadResult.L);
                Assert.True(ObjectManager.IsCached(online));

                // State is set on the ObjectManager type, so every manager prepared after this
                // line loads offline.
                ObjectManager.State = ManagerState.Offline;
                NavigatorTree offline = NavigatorTree.GetNavigatorTree();
                DataTable fromCache = (DataTable)ObjectManager.PrepareManager(offline).Load();

                Assert.True(offline.LoadResult.S, offline.LoadResult.L);
                // Equal row counts plus one known row name are how the test decides the cache
                // holds the tree the service sent.
                Assert.Equal(fromService.Rows.Count, fromCache.Rows.Count);
                Assert.Contains(fromCache.Rows.Cast<DataRow>(), r => "Бюджетная роспись расходов".Equals(r["name"]));
            }
        }

        [Fact]
        public void SeededToolbarToolRunsItsPluginWithTheNavigator()
        {
            using (new ClientSession("operator", "operator"))
            using (FormNavigator navigator = new FormNavigator())
            {
                SmartClientSettings.Authorized = true;
                // utm and utNavigator are private fields of FormNavigator. If either is renamed,
                // GetField returns null and GetValue throws.
                UltraToolbarsManager utm = (UltraToolbarsManager)typeof(FormNavigator)
                    .GetField("utm", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(navigator);
                UltraTree tree = (UltraTree)typeof(FormNavigator)
                    .GetField("utNavigator", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(navigator);
                // The navigator loads its toolbar (MAIN_MENU_WEB) and then its tree
                navigator.Show();
                WaitFor(() => tree.Nodes.Count > 0);

                // "Обновить" calls the plugin that reloads the navigator it is given
                string call = (string)utm.Tools["MENU_BAR_REFRESH"].Tag;
                string key;
                // The plugin key comes back through the out parameter and is then resolved through
                // AssemblyHandler.
                Utils.ExtractPluginArguments(call, out key);
                Assert.Equal("SmartBudget.GetServerDocumentsList()", call);
                Assert.IsType<VALSANO.Web.SmartBudget.Plugins.GetServerDocumentsList>(AssemblyHandler.GetPluginInterface(key));
                // Kept so a reference comparison can tell a rebuilt tree from the old one, even
                // when the texts match.
                UltraTreeNode loaded = tree.Nodes[0];

                Ui.FindItem(navigator, "Обновить").PerformClick();
                // If the wait times out it just returns, and the NotSame assertion below fails.
                WaitFor(() => tree.Nodes.Count > 0 && tree.Nodes[0] != loaded);

                Assert.NotSame(loaded, tree.Nodes[0]);
                Assert.Equal("Документы", tree.Nodes[0].Text);
                Assert.Equal("DOCUMENTS_7700022", tree.Nodes[0].Nodes[0].Tag.ToString());
                navigator.Hide();
            }
        }

        /// <summary>
        /// Polls the condition every 50 ms for at most 60 s. DoEvents runs the form's queued UI
        /// work on this thread. On timeout it returns silently and leaves the failure to the
        /// assertions that follow.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            DateTime until = DateTime.Now.AddSeconds(60);
            while (!condition() && DateTime.Now < until)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
        }
    }
}
