/*
 * Drives the client's forms against the running service as the seeded operator and checks that the
 * numbers they show agree with each other and with the server. Each test opens a ClientSession,
 * usually with a Dialogs helper that watches pop-ups, then shows a form and waits with
 * DocumentUi.WaitFor until its private grid or tree has loaded before asserting. Private controls
 * and documents are reached by reflection through Field, so renaming such a field breaks a test
 * only at run time. The tests share the "Client" collection, so xUnit runs them one after another
 * rather than in parallel. The first test deletes the document it sent, and the last resets the
 * sign it set.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTree;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Controls;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.Settings;
using Xunit;

namespace SmartBudget.Tests
{
    /// <summary>
    /// The account state (FormState, FormSumMoving), the operation tree (FormOperationTree) and the
    /// analytic signs (FormAnalitics, the list's "Признаки") over the seeded budget schedules, against
    /// the running web service with the seeded user. Needs a display (xvfb-run where there is none).
    /// </summary>
    [Collection("Client")]
    public class AccountStateTests
    {
        /// <summary>
        /// The first test filters the list's rows by this exact value in caccount and also types it
        /// into the form's CACCOUNT field, so both sides of its comparison use the same account.
        /// </summary>
        private const string ACCOUNT = "03301000010";

        [Fact]
        public void AccountStateOfASeededAccountSumsItsDocuments()
        {
            // The using blocks dispose in reverse order: dialogs first, then the list, and the
            // session last, after everything opened inside it.
            using (new ClientSession("operator", "operator"))
            using (FormDocList list = DocumentUi.OpenList(DocumentListTests.CODE, "2"))
            using (Dialogs dialogs = new Dialogs())
            {
                // A document of 5001's first classification sent from this computer: its add_bk and lcl are empty
                DocumentList documents = DocumentUi.List(list);
                Document added = DocumentUi.NewLocalDocument(documents, "Т-31",
                    new[] { "div", "113" }, new[] { "tgt", "9900001" }, new[] { "exp", "244" }, new[] { "item", "226" });
                // The row is found before sending and its link is read again after sending, and
                // the finally block deletes by that later link rather than by added.Link.
                int row = DocumentUi.RowOf(documents, added.Link);
                DocumentUi.SendToServer(list, added.Link, dialogs);
                string sent = documents.GetRowLink(row);
                try
                {
                    // The server's documents of the account in the list: their sums
                    decimal expected = DocumentUi.List(list).GetDataTableCopy().Rows.Cast<DataRow>()
                        .Where(r => r[DocumentList.LOCAL_DOC_COLUMN].ToString() != "1" && r["caccount"].ToString() == ACCOUNT)
                        .Sum(r => Convert.ToDecimal(r["summa"]));

                    // The form loads its document asynchronously, so nothing can be set until
                    // m_document is non-null.
                    using (FormState form = new FormState("5001", StateMode.LsState))
                    {
                        form.Show();
                        DocumentUi.WaitFor(() => Field(form, "m_document") != null);
                        LsDocument state = (LsDocument)Field(form, "m_document");
                        DataCoordinates account = new DataCoordinates("data", "CACCOUNT");
                        state.SetValue(account, ACCOUNT);
                        // The account is set and then validated as the form would do after input,
                        // before the date is set and the form's first ControlButton is clicked to
                        // build the state.
                        state.OnValidate(account, ACCOUNT);
                        state.SetValue(new DataCoordinates("data", "DATE"), "31.12.2026");
                        Ui.FindControl<ControlButton>(form).PerformClick();

                        UltraGrid grid = (UltraGrid)Field(form, "ultraGrid");
                        DocumentUi.WaitFor(() => grid.DataSource != null && grid.Rows.Count > 0);
                        // Every row's summa must add up to the server documents' total for the
                        // account; list rows whose LOCAL_DOC_COLUMN is "1" are left out of the
                        // expected sum.
                        Assert.Equal(expected, grid.Rows.Cast<UltraGridRow>().Sum(r => Convert.ToDecimal(r.Cells["summa"].Value)));

                        // One row of the classification; its movements are the documents that make its sum
                        UltraGridRow classification = grid.Rows.Cast<UltraGridRow>().Single(r => r.Cells["item"].Value.ToString() == "226");
                        // The fixed 120100 is the sum of this row's movements, which are checked
                        // below to be exactly the documents "1" and the sent "Т-31". Single fails
                        // if item 226 appears on more than one row.
                        Assert.Equal(120100m, Convert.ToDecimal(classification.Cells["summa"].Value));
                        // The classification row is made active before FormSumMoving is built from
                        // the same state document.
                        grid.ActiveRow = classification;
                        using (FormSumMoving moving = new FormSumMoving(state, "5001"))
                        {
                            moving.Show();
                            UltraGrid movingGrid = (UltraGrid)Field(moving, "ultraGrid");
                            DocumentUi.WaitFor(() => movingGrid.DataSource != null);
                            Assert.Equal(Convert.ToDecimal(classification.Cells["summa"].Value),
                                         movingGrid.Rows.Cast<UltraGridRow>().Sum(r => Convert.ToDecimal(r.Cells["summa"].Value)));
                            // Assert.Equal compares sequences element by element, so the movements
                            // must also arrive in this order.
                            Assert.Equal(new[] { "1", "Т-31" }, movingGrid.Rows.Cast<UltraGridRow>().Select(r => r.Cells["num"].Value.ToString()));
                        }
                    }
                }
                finally
                {
                    // This runs whether or not the asserts passed, so the sent document does not
                    // change the sums of later runs.
                    Assert.True(documents.DeleteDocumentsFromServer(new[] { sent }).S);
                }
            }
        }

        [Fact]
        public void ObligationsByCodesTotalTheirSums()
        {
            using (new ClientSession("operator", "operator"))
            using (Dialogs dialogs = new Dialogs())
            using (FormBo form = new FormBo())
            {
                // The wait also requires MENU_BAR_COUNT_TOTAL among the form's tools, so the
                // "Итого" click below finds that tool loaded.
                SmartClientSettings.Authorized = true;
                form.Show();
                DocumentUi.WaitFor(() => Field(form, "m_document") != null && DocumentUi.Tools(form).Tools.IndexOf("MENU_BAR_COUNT_TOTAL") >= 0);
                // the operator's default account is filled in
                ((BoDocument)Field(form, "m_document")).SetValue(new DataCoordinates("st", "DATE"), "31.12.2026");
                Ui.FindControl<ControlButton>(form).PerformClick();
                UltraGrid grid = (UltraGrid)Field(form, "ultraGrid");
                DocumentUi.WaitFor(() => grid.DataSource != null && grid.Rows.Count > 0);

                // "Итого" adds up the column "Всего"
                object total = null;
                // The handler is registered before the click because the totals form opens during
                // it. The handler reads the last row of sortTotalGrid and returns true to have the
                // form closed.
                dialogs.CloseWhen<FormDocumentSettingsReferUtils>(f =>
                {
                    UltraGrid totals = (UltraGrid)Field(f, "sortTotalGrid");
                    total = totals.Rows[totals.Rows.Count - 1].Cells["summa"].Value;
                    return true;
                });
                DocumentUi.Click(form, "Итого");
                // For example, grid rows of 100 and 250 must give a last totals row of 350.
                Assert.Equal(grid.Rows.Cast<UltraGridRow>().Sum(r => Convert.ToDecimal(r.Cells["summa"].Value)), Convert.ToDecimal(total));
            }
        }

        [Fact]
        public void OperationTreeLoadsItsLevels()
        {
            using (new ClientSession("operator", "operator"))
            using (new Dialogs())
            {
                SmartClientSettings.Authorized = true;
                // The tree fills asynchronously, so the test waits for at least one node, and
                // Single then requires exactly one root.
                using (FormOperationTree form = new FormOperationTree("120"))
                {
                    form.Show();
                    UltraTree tree = (UltraTree)Field(form, "operTree");
                    DocumentUi.WaitFor(() => tree.Nodes.Count > 0);

                    UltraTreeNode root = tree.Nodes.Cast<UltraTreeNode>().Single();
                    Assert.Equal("Доведение бюджетных ассигнований", root.Text);
                    Assert.Equal(new[] { "Изменение бюджетных ассигнований", "Доведение лимитов бюджетных обязательств" },
                                 root.Nodes.Cast<UltraTreeNode>().Select(n => n.Text));
                    // Below the root the tree has two levels: the second child has one child of
                    // its own and the first has none.
                    Assert.Equal("Изменение лимитов бюджетных обязательств", root.Nodes[1].Nodes.Cast<UltraTreeNode>().Single().Text);
                    Assert.Empty(root.Nodes[0].Nodes);

                    // The search takes the text as it is typed
                    string[] options = { "searchButton", "", "", "0" };
                    // The first phrase must make root.Nodes[1] the active node. None of the node
                    // texts contains the second phrase, which ends with " (", so that search
                    // returns false.
                    Assert.True(form.Search(options, new[] { "Название", "NAME", "=", "лимитов бюджетных" }));
                    Assert.Same(root.Nodes[1], tree.ActiveNode);
                    Assert.False(form.Search(options, new[] { "Название", "NAME", "=", "ассигнований (" }));
                }
            }
        }

        [Fact]
        public void AnaliticSignSetOnADocumentReadsBackAndResets()
        {
            using (new ClientSession("operator", "operator"))
            using (FormDocList list = DocumentUi.OpenList(DocumentListTests.CODE, "2"))
            using (Dialogs dialogs = new Dialogs())
            {
                DocumentList documents = DocumentUi.List(list);
                // Only document 5002 is passed. The CHECKED row's value is set directly on its
                // grid cell and then saved, and saving must close the form with Yes.
                using (FormAnalitics form = new FormAnalitics(DocumentListTests.CODE, new[] { "5002" }))
                {
                    form.Show();
                    UltraGrid signs = (UltraGrid)Field(form, "signsGrid");
                    DocumentUi.WaitFor(() => signs.Rows.Count > 0);
                    signs.Rows.Cast<UltraGridRow>().Single(r => r.Cells["code"].Value.ToString() == "CHECKED").Cells["value"].Value = true;
                    ((Button)Field(form, "saveButton")).PerformClick();
                    Assert.Equal(DialogResult.Yes, form.DialogResult);
                }

                // The sign reads back in the service's list of the document's signs and in the list
                Assert.Equal(new[] { "Проверен" }, SignsOf("5002"));
                // The list is reloaded from the server, then polled until row 5002's canalitic
                // text shows the sign.
                list.LoadDocumentListFromServer();
                DocumentUi.WaitFor(() => documents.GetText("canalitic", DocumentUi.RowOf(documents, "5002")) == "Проверен");

                // The reset applies to ticked rows, so 5002 is ticked first. The wait ends when
                // the text Dialogs collected shows the reset, and the service must then report no
                // signs.
                DocumentUi.TickRow(list, "5002");
                DocumentUi.Click(list, "Сбросить признаки");
                DocumentUi.WaitFor(() => dialogs.Texts.Contains("Аналитические признаки сброшены."));
                Assert.Empty(SignsOf("5002"));
            }
        }

        /// <summary>
        /// Names of the analytic signs the service gives for the document
        /// </summary>
        private static string[] SignsOf(string link)
        {
            // This asks the service directly rather than a form. A failing call fails the test,
            // with result.L as the message.
            KSCommon.Services.ServerResult result = AnaliticSigns.LoadSigns(DocumentListTests.CODE, new[] { link });
            Assert.True(result.S, result.L);
            DataTable signs = ((DataSet)result.D).Tables["doc_signs"];
            // The names come from the doc_signs table of the returned DataSet, so an empty table
            // gives an empty array.
            return signs.Rows.Cast<DataRow>().Select(r => r["name"].ToString()).ToArray();
        }

        private static object Field(object obj, string name)
        {
            // Only private fields declared on the object's own runtime type are found, not those
            // of its base classes. A missing name makes GetField return null, so the following
            // GetValue call throws NullReferenceException.
            return obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(obj);
        }
    }
}
