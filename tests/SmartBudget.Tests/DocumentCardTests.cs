/*
 * Drives the document card and its neighbours against the running service as the seeded operator.
 * A new card is opened from the list's create tool, filled through DocumentUi, saved locally under
 * a negative link and sent to the server. The test then checks the list row and the service's own
 * list, and deletes the server copy in finally. Further tests cover the required field check on
 * save, deleting a basis in FormBasis, and HtmlText's plain text rendering of protocols.
 * OpenNewCard waits until the card's toolbar is built before any test acts on it.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.Service;
using Xunit;

namespace SmartBudget.Tests
{
    /// <summary>
    /// The document card (FormDocument) opened from the list's "Создать", its save and the sending of
    /// local documents to the server (FormTransferDocumets), against the running web service with the
    /// seeded user. Needs a display (xvfb-run where there is none).
    /// </summary>
    [Collection("Client")]
    public class DocumentCardTests
    {
        [Fact]
        public void NewDocumentSavedLocallyIsSentToTheServerAndListedThere()
        {
            using (new ClientSession("operator", "operator"))
            using (FormDocList list = DocumentUi.OpenList(DocumentListTests.CODE, "2"))
            using (Dialogs dialogs = new Dialogs())
            {
                FormDocument card = OpenNewCard(list);
                DocumentUi.Fill(card.Document, "Т-12");
                DocumentUi.Click(card, "Сохранить");
                // The link is read after the save; a locally saved document gets a link starting
                // with "-".
                string localLink = card.Document.Link;
                DocumentUi.Click(card, "Закрыть");

                DocumentList documents = DocumentUi.List(list);
                int row = DocumentUi.RowOf(documents, localLink);
                Assert.StartsWith("-", localLink);
                // The local document column holds "1" for a document kept only on this computer
                // and "0" once it has been sent to the server.
                Assert.Equal("1", documents.GetText(DocumentList.LOCAL_DOC_COLUMN, row));
                Assert.Equal("Т-12", documents.GetText("num", row));

                DocumentUi.SendToServer(list, localLink, dialogs);

                Assert.Empty(dialogs.Texts);
                // After sending, the document no longer stays in the local cache under its
                // negative link.
                Assert.False(new Document(documents.Schema, localLink, documents).IsCached);
                // The same row now carries the server's link, which must be a positive integer.
                string serverLink = documents.GetRowLink(row);
                Assert.True(int.Parse(serverLink) > 0);
                Assert.Equal("0", documents.GetText(DocumentList.LOCAL_DOC_COLUMN, row));

                // The document comes back from the service's list with its values
                DocumentList fromServer = new DocumentList(documents.Schema, "2");
                ObjectManager manager = ObjectManager.PrepareManager(fromServer);
                // ForceDownload is set before Load so that the check rests on the service's answer
                // rather than on the row already shown.
                manager.ForceDownload = true;
                DataTable served = (DataTable)manager.Load();
                try
                {
                    DataRow saved = served.Rows.Cast<DataRow>().Single(r => r["link"].ToString() == serverLink);
                    Assert.Equal("Т-12", saved["num"]);
                    Assert.Equal("03301000010", saved["caccount"]);
                    Assert.Equal(100m, saved["summa"]);
                }
                finally
                {
                    // The server copy is deleted even when an assertion fails, so the seeded list
                    // keeps its size for the other tests.
                    Assert.True(documents.DeleteDocumentsFromServer(new[] { serverLink }).S);
                }
            }
        }

        [Fact]
        public void EmptyRequiredFieldStopsTheSave()
        {
            using (new ClientSession("operator", "operator"))
            using (FormDocList list = DocumentUi.OpenList(DocumentListTests.CODE, "2"))
            using (Dialogs dialogs = new Dialogs())
            {
                FormDocument card = OpenNewCard(list);
                // An empty number leaves the required number field unfilled.
                DocumentUi.Fill(card.Document, "");
                DocumentUi.Click(card, "Сохранить");

                // Dialogs recorded both message boxes in the order they appeared: first the
                // missing field, then the save error.
                Assert.Equal(new[] { "Не заполнены обязательные поля:\r\n«Номер»", "Ошибка сохранения документа." }, dialogs.Texts);
                // A failed save leaves the card new and writes nothing to the local cache.
                Assert.True(card.Document.IsNewDocument);
                Assert.False(card.Document.IsCached);
                card.Close();
            }
        }

        [Fact]
        public void DeleteInTheBasesRemovesTheSelectedBasis()
        {
            using (new ClientSession("operator", "operator"))
            using (FormDocList list = DocumentUi.OpenList(DocumentListTests.CODE, "2"))
            {
                FormDocument card = new FormDocument(DocumentUi.List(list).Schema, "5001", DocumentUi.List(list));
                card.Show();
                // The save tool shows that the card's toolbar has been built, so the document is
                // loaded.
                DocumentUi.WaitFor(() => DocumentUi.Tools(card).Tools.IndexOf("MENU_BAR_SAVE") >= 0);
                // as ViewBasis opens it, without the modal loop
                using (FormBasis bases = new FormBasis(card.Document, 3))
                {
                    bases.Show();
                    UltraGrid grid = null;
                    // The grid is taken from inside the lambda; the wait ends once it exists and
                    // holds both bases.
                    DocumentUi.WaitFor(() => (grid = Ui.FindControl<UltraGrid>(bases)) != null && grid.Rows.Count == 2);
                    // the user clicks the second basis
                    typeof(Control).GetMethod("OnEnter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid, new object[] { EventArgs.Empty });
                    grid.ActiveRow = grid.Rows[1];
                    DocumentUi.Click(bases, "Удалить");

                    // Only the first basis remains after the delete.
                    Assert.Equal(1, grid.Rows.Count);
                    Assert.Equal("12-р", grid.Rows[0].Cells["num"].Text);
                }
                card.Close();
            }
        }

        [Fact]
        public void ProtocolWithoutBrowserIsShownAsText()
        {
            // Mono's WebBrowser has no engine: the protocols are shown as text, tables in columns
            string html = "<html><head><title>x</title></head><body><h3>Протокол</h3><table border=1>" +
                          "<tr><th>Документ</th><th>Сообщение</th></tr><tr><td>11080</td><td>Документ&nbsp;создан</td></tr>" +
                          "</table><p>Всего: 1</p></body></html>";
            // Columns are padded to their widest cell and joined by " | ": "Документ" has 8
            // characters and "Документ создан" has 15, so "11080" gets three spaces and the dashes
            // run 8 + 3 + 15 = 26. The entity &nbsp; turns into a space, and blocks are separated
            // by blank lines.
            Assert.Equal("Протокол\r\n\r\nДокумент | Сообщение\r\n--------------------------\r\n11080    | Документ создан\r\n\r\nВсего: 1",
                         HtmlText.ToText(html));
        }

        /// <summary>
        /// "Создать" in the list opens the card of a new document
        /// </summary>
        private static FormDocument OpenNewCard(FormDocList list)
        {
            DocumentUi.Click(list, "Создать");
            FormDocument card = null;
            // The card is the first open FormDocument; the wait also needs its save tool, so the
            // card is ready for input.
            DocumentUi.WaitFor(() => (card = Application.OpenForms.OfType<FormDocument>().FirstOrDefault()) != null &&
                                     DocumentUi.Tools(card).Tools.IndexOf("MENU_BAR_SAVE") >= 0);
            Assert.True(card.Document.IsNewDocument);
            return card;
        }
    }
}
