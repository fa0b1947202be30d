/*
 * Drives the budget schedule list (FormDocList) the way a user does, against the running service
 * as the seeded operator. The tests cover ticking rows, printing to Excel, deleting a local
 * document, copying into drafts and into payment orders, and adding a primary file. DocumentUi
 * reaches the forms through their private fields and methods by reflection, clicks tools by their
 * text and ticks rows through the grid's DataGridView. Its WaitFor pumps the message loop until a
 * condition holds. Dialogs runs on a UI timer during those pumps: it answers the program's message
 * boxes, records their texts and closes given forms. Each test creates a Dialogs object before
 * acting so no modal box can hang the run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using NPOI.HSSF.UserModel;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.Service;
using Xunit;

namespace SmartBudget.Tests
{
    /// <summary>
    /// The document list (FormDocList) of the seeded budget schedule (navigator node 2) with its server
    /// toolbar, used as the user uses it, against the running web service with the seeded user.
    /// Needs a display (xvfb-run where there is none).
    /// </summary>
    [Collection("Client")]
    public class DocumentListTests
    {
        /// <summary>
        /// Internal, so that DocumentCardTests can open the same list.
        /// </summary>
        internal const string CODE = "DOCUMENTS_7700022";

        [Fact]
        public void CheckedRowsReachThePluginsAndPrintToExcel()
        {
            using (new ClientSession("operator", "operator"))
            using (FormDocList form = DocumentUi.OpenList(CODE, "2"))
            using (Dialogs dialogs = new Dialogs())
            {
                // Nothing ticked: the plugin gets no links and answers with its own message
                Assert.Null(DocumentUi.Resolve(form, "ACTIVE_LINKS"));
                // With nothing ticked the delete plugin shows exactly one message box, which
                // Dialogs records.
                DocumentUi.Click(form, "Удалить");
                Assert.Equal("Выберите документы для удаления!", dialogs.Texts.Single());

                DocumentList list = DocumentUi.List(form);
                DocumentUi.Click(form, "Все");
                // After ticking all rows, ACTIVE_LINKS is every row's link in list order, joined
                // with commas and no spaces.
                Assert.Equal(string.Join(",", Enumerable.Range(0, list.GetDocumentsCount()).Select(list.GetRowLink)), DocumentUi.Resolve(form, "ACTIVE_LINKS"));
                DocumentUi.Click(form, "Снять все");
                DocumentUi.TickRow(form, "5002");
                Assert.Equal("5002", DocumentUi.Resolve(form, "ACTIVE_LINKS"));

                // The ticked row goes to an Excel file with the list's visible columns
                string[] before = Directory.Exists(Mapper.ProtocolsPath) ? Directory.GetFiles(Mapper.ProtocolsPath, "*.xls") : new string[0];
                Assert.True(form.PrintLinesToExcel(new[] { "5002" }));
                string file = Directory.GetFiles(Mapper.ProtocolsPath, "*.xls").Except(before).Single();
                using (FileStream stream = File.OpenRead(file))
                {
                    HSSFWorkbook book = new HSSFWorkbook(stream);
                    // In the first sheet, row 2 holds the column headers and row 3 the one
                    // exported document, with its number in column 0 and its note in column 4.
                    Assert.Equal("Номер", book.GetSheetAt(0).GetRow(2).GetCell(0).StringCellValue);
                    Assert.Equal("2", book.GetSheetAt(0).GetRow(3).GetCell(0).StringCellValue);
                    Assert.Equal("Роспись фонда оплаты труда", book.GetSheetAt(0).GetRow(3).GetCell(4).StringCellValue);
                    // An empty row 4 shows that only the ticked document was exported.
                    Assert.Null(book.GetSheetAt(0).GetRow(4));
                }
            }
        }

        [Fact]
        public void DeletedLocalDocumentLeavesTheListAndTheCache()
        {
            using (new ClientSession("operator", "operator"))
            using (FormDocList form = DocumentUi.OpenList(CODE, "2"))
            using (Dialogs dialogs = new Dialogs())
            {
                DocumentList list = DocumentUi.List(form);
                int count = list.GetDocumentsCount();
                // The local document is saved to the cache and added to the list at once, so the
                // count grows by one.
                Document local = DocumentUi.NewLocalDocument(list, "Л-1");
                Assert.Equal(count + 1, list.GetDocumentsCount());
                Assert.True(local.IsCached);
                Assert.Equal("1", list.GetText(DocumentList.LOCAL_DOC_COLUMN, DocumentUi.RowOf(list, local.Link)));

                DocumentUi.TickRow(form, local.Link);
                DocumentUi.Click(form, "Удалить");
                // The row leaves the list only after the confirmation box is answered, so the test
                // waits for it.
                DocumentUi.WaitFor(() => DocumentUi.RowOf(list, local.Link) < 0);

                // The confirmation naming one local document is the only message, and Dialogs
                // answered it Yes.
                Assert.Equal(new[] { "Удалить локальные документы (1)?" }, dialogs.Texts);
                Assert.False(local.IsCached);
                Assert.Equal(count, list.GetDocumentsCount());
            }
        }

        [Fact]
        public void CopyToDraftMakesALocalDraftOfTheDocument()
        {
            using (new ClientSession("operator", "operator"))
            using (FormDocList form = DocumentUi.OpenList(CODE, "2"))
            using (Dialogs dialogs = new Dialogs())
            {
                // Draft files are named with the draft schema's code, a '#', then the link;
                // earlier files are listed first so the new one can be told apart.
                string[] before = Directory.Exists(Mapper.LocalDocsPath) ? Directory.GetFiles(Mapper.LocalDocsPath, "DOCUMENTS_T7700022#*") : new string[0];
                DocumentUi.TickRow(form, "5001");
                DocumentUi.Click(form, "В проекты");
                // The copy finishes with a message box, which is the signal to continue.
                DocumentUi.WaitFor(() => dialogs.Texts.Count > 0);

                Assert.Equal("Скопировано в проекты документов: 1.", dialogs.Texts.Single());
                string file = Directory.GetFiles(Mapper.LocalDocsPath, "DOCUMENTS_T7700022#*").Except(before).Single();
                // The draft's link is the part of the file name after '#'.
                string link = Path.GetFileNameWithoutExtension(file).Split('#')[1];
                Document draft = new Document(SchemaBuilder.CreateSchema("DOCUMENTS_T7700022"), link, null);
                // The draft's schema is loaded first, then its cached data, then FillDocument
                // fills the document from that data.
                ObjectManager.PrepareManager((ILoadResult)draft.Schema).Load();
                ObjectManager.LoadCached(draft);
                draft.FillDocument();
                try
                {
                    Assert.StartsWith("-", link);
                    Assert.Equal("Роспись на год", draft.GetText(new VALSANO.Web.SmartBudget.Classes.DataCoordinates("hdr", "note")));
                    Assert.Equal(2, draft.GetRowCount("lines"));
                    // Copying leaves no row ticked in the list.
                    Assert.Null(DocumentUi.Resolve(form, "ACTIVE_LINKS"));
                }
                finally
                {
                    // The draft is removed from the local cache even if an assertion fails.
                    ObjectManager.DeleteFromCache(draft);
                }
            }
        }

        [Fact]
        public void ObligationCopiedIntoAPaymentOrderKeepsItsFieldsAndLink()
        {
            using (new ClientSession("operator", "operator"))
            {
                SmartClientSettings.Authorized = true;
                // The obligation list's navigator node is the gate link of the DOCUMENTS_BO
                // object.
                DataSet gate = (DataSet)CommonUtils.GetDataSet("select link from gate where object = dbo.obj_id('DOCUMENTS_BO')").D;
                using (FormDocList form = DocumentUi.OpenList("DOCUMENTS_BO", gate.Tables[0].Rows[0][0].ToString()))
                using (Dialogs dialogs = new Dialogs())
                {
                    // Payment order drafts are found the same way as above, by their schema code
                    // and '#' in the file name.
                    string[] before = Directory.Exists(Mapper.LocalDocsPath) ? Directory.GetFiles(Mapper.LocalDocsPath, "DOCUMENTS_T0401002#*") : new string[0];
                    DocumentUi.TickRow(form, "5301");
                    DocumentUi.Click(form, "В платежные поручения");
                    DocumentUi.WaitFor(() => dialogs.Texts.Count > 0);

                    string file = Directory.GetFiles(Mapper.LocalDocsPath, "DOCUMENTS_T0401002#*").Except(before).Single();
                    Document order = new Document(SchemaBuilder.CreateSchema("DOCUMENTS_T0401002"), Path.GetFileNameWithoutExtension(file).Split('#')[1], null);
                    ObjectManager.PrepareManager((ILoadResult)order.Schema).Load();
                    ObjectManager.LoadCached(order);
                    order.FillDocument();
                    Document obligation = new Document(DocumentUi.List(form).Schema, "5301", null);
                    ObjectManager.PrepareManager(obligation).Load();
                    obligation.FillDocument();
                    try
                    {
                        // Each field is compared for rows 0 and 1; header fields always use row 0,
                        // so they are checked twice.
                        foreach (string field in new[] { "hdr.caccount1", "hdr.corr1_n", "hdr.baccount", "hdr.caccount2", "hdr.corr2", "lines.num_bo", "lines.ctgt", "lines.item" })
                        {
                            for (int i = 0; i < 2; i++)
                            {
                                var coord = new VALSANO.Web.SmartBudget.Classes.MultiRowCoord(field.Split('.')[0], field.Split('.')[1], field.StartsWith("hdr") ? 0 : i);
                                Assert.Equal(obligation.GetText(coord), order.GetText(coord));
                            }
                        }
                        // The order keeps the obligation's link in its link_bo field.
                        Assert.Equal("5301", order.GetText(new VALSANO.Web.SmartBudget.Classes.DataCoordinates("hdr", "link_bo")));
                        // the recipient's (05301000010) bank details
                        Assert.Equal("03232643450000007300", order.GetText(new VALSANO.Web.SmartBudget.Classes.DataCoordinates("hdr", "xcaccount2")));
                    }
                    finally
                    {
                        ObjectManager.DeleteFromCache(order);
                    }
                }
            }
        }

        [Fact]
        public void PrimaryFileAddedThroughTheListIsSentAndReadBack()
        {
            // The file lives in the temp directory; the server copy is later found by its bare
            // file name.
            string file = Path.Combine(Path.GetTempPath(), "schet_16.txt");
            File.WriteAllText(file, "Счет на оплату № 16");
            using (new ClientSession("operator", "operator"))
            using (FormDocList form = DocumentUi.OpenList(CODE, "2"))
            using (Dialogs dialogs = new Dialogs())
            {
                // "Первичные документы → Просмотр" of two documents: their files' list with its toolbar
                DocumentUi.TickRow(form, "5001");
                DocumentUi.TickRow(form, "5002");
                DocumentUi.Click(form, "Просмотр");
                // "Просмотр" opens a second list form: the primary files of the ticked documents.
                FormDocList primary = Application.OpenForms.OfType<FormDocList>().Single(f => f != form);
                DocumentUi.WaitFor(() => DocumentUi.List(primary) != null && DocumentUi.List(primary).LoadResult != null &&
                                         DocumentUi.Tools(primary).Tools.IndexOf("MENU_BAR_TRANSFER") >= 0);
                DocumentList files = DocumentUi.List(primary);
                // The handler puts the file into the dialog's list box and presses its accept
                // button, which ends the dialog; it returns false, so Dialogs itself never closes
                // the form.
                dialogs.CloseWhen<FormMultiPrimary>(f =>
                {
                    Ui.FindControl<ListBox>(f).Items.Add(file);
                    f.AcceptButton.PerformClick();
                    return false;
                });
                DocumentUi.Click(primary, "Добавить файлы");
                // The added file is the last row of the files list, and its local link is what
                // gets sent.
                string local = files.GetRowLink(files.GetDocumentsCount() - 1);
                Assert.Equal(file, files.GetText("filename", files.GetDocumentsCount() - 1));

                DocumentUi.SendToServer(primary, local, dialogs);
                Assert.Empty(dialogs.Texts);
                Assert.False(new Document(files.Schema, local, files).IsCached);

                // The file comes back from the server among the first document's files
                DocumentList served = new DocumentList(files.Schema, new[] { "5001" });
                Assert.NotNull(ObjectManager.PrepareManager(served).Load());
                // Exactly one file of that name must come back; Single fails on none or on
                // duplicates.
                int row = Enumerable.Range(0, served.GetDocumentsCount()).Single(i => served.GetText("filename", i) == "schet_16.txt");
                try
                {
                    Assert.Equal("5001", served.GetText("linkdoc", row));
                    // LoadPrimaryDocument takes the stored path and the file name and returns in D
                    // the local path of the fetched copy.
                    string fetched = (string)DocumentList.LoadPrimaryDocument(
                        new[] { served.GetText("path", row), "schet_16.txt" }).D;
                    Assert.Equal("Счет на оплату № 16", File.ReadAllText(fetched));
                }
                finally
                {
                    // The server copy is deleted and the files form is closed even when an
                    // assertion fails.
                    Assert.True(served.DeleteDocumentsFromServer(new[] { served.GetRowLink(row) }).S);
                    primary.Close();
                }
            }
        }
    }

    /// <summary>
    /// What a user does in the document list and card, through the forms' own code
    /// </summary>
    internal static class DocumentUi
    {
        public static FormDocList OpenList(string code, string node)
        {
            // The toolbar is forced only while the form loads and is switched off again once its
            // refresh tool exists, so later forms are not affected.
            SmartClientSettings.Authorized = true;
            SmartClientSettings.ForceToolbar = true;
            FormDocList form = new FormDocList(code, node);
            form.Show();
            // Ready means the list is loaded, the grid has rows and the toolbar has its refresh
            // tool.
            WaitFor(() => List(form) != null && List(form).LoadResult != null && Grid(form).Rows.Count > 0 && Tools(form).Tools.IndexOf("MENU_BAR_REFRESH") >= 0);
            SmartClientSettings.ForceToolbar = false;
            return form;
        }

        public static DocumentList List(FormDocList form)
        {
            return (DocumentList)Field(form, "m_docList");
        }

        public static UltraGrid Grid(FormDocList form)
        {
            return (UltraGrid)Field(form, "ultraGrid");
        }

        public static Infragistics.Win.UltraWinToolbars.UltraToolbarsManager Tools(Form form)
        {
            return (Infragistics.Win.UltraWinToolbars.UltraToolbarsManager)Field(form, "utm");
        }

        private static object Field(object obj, string name)
        {
            // Reads a private instance field by name; a missing field leaves GetField null and the
            // call throws.
            return obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(obj);
        }

        /// <summary>
        /// The argument the form gives a plugin
        /// </summary>
        public static object Resolve(Form form, string argument)
        {
            MethodInfo resolver = form.GetType().GetMethod("ArgumentResolver", BindingFlags.Instance | BindingFlags.NonPublic);
            // ArgumentResolver takes two more arguments, passed here as null; the result is
            // whatever the form would give a plugin for that argument.
            return resolver.Invoke(form, new object[] { argument, null, null });
        }

        /// <summary>
        /// A click on a toolbar tool or a tool of one of its menus, by its text
        /// </summary>
        public static void Click(Form form, string text)
        {
            // Searches the form's control tree depth first and clicks the first item whose text is
            // exactly the one given.
            ToolStripItem item = FindItem(form.Controls.Cast<Control>(), text);
            Assert.True(item != null, "Нет инструмента " + text);
            item.PerformClick();
            // DoEvents lets the click's queued messages and the Dialogs timer run before the test
            // continues.
            Application.DoEvents();
        }

        private static ToolStripItem FindItem(IEnumerable<Control> controls, string text)
        {
            foreach (Control control in controls)
            {
                ToolStrip strip = control as ToolStrip;
                // A tool strip's items are searched before its child controls.
                ToolStripItem found = strip != null ? FindItem(strip.Items.Cast<ToolStripItem>(), text) : null;
                if (found == null)
                    found = FindItem(control.Controls.Cast<Control>(), text);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static ToolStripItem FindItem(IEnumerable<ToolStripItem> items, string text)
        {
            foreach (ToolStripItem item in items)
            {
                if (item.Text == text)
                    return item;
                ToolStripDropDownItem dropDown = item as ToolStripDropDownItem;
                // Menu items are searched recursively through their drop-down items, so a tool
                // nested in menus is found as well.
                ToolStripItem found = dropDown != null ? FindItem(dropDown.DropDownItems.Cast<ToolStripItem>(), text) : null;
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// A mouse click on the check box of the document's row
        /// </summary>
        public static void TickRow(FormDocList form, string link)
        {
            DataGridView view = Ui.FindControl<DataGridView>(Grid(form));
            // The list's filter row is the view's first row
            int row = Grid(form).Rows.GetRowWithListIndex(RowOf(List(form), link)).Index + 1;
            // The view may not have built its rows yet, so the test waits for the target row.
            WaitFor(() => view.Rows.Count > row);
            // The first check box column of the view is the tick column.
            int column = view.Columns.Cast<DataGridViewColumn>().First(c => c is DataGridViewCheckBoxColumn).Index;
            MethodInfo click = typeof(DataGridView).GetMethod("OnCellMouseClick", BindingFlags.Instance | BindingFlags.NonPublic);
            // The protected OnCellMouseClick gets a single left-button click at offset (5, 5)
            // inside the check box cell.
            click.Invoke(view, new object[] { new DataGridViewCellMouseEventArgs(column, row, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
            Application.DoEvents();
        }

        /// <summary>
        /// "На сервер" for the ticked local document; the transfer window closes once it has saved
        /// </summary>
        public static void SendToServer(FormDocList form, string link, Dialogs dialogs)
        {
            DateTime started = DateTime.Now;
            // The transfer window is closed once it reports saved documents, or after 40 seconds
            // so a stuck transfer does not hang the run.
            dialogs.CloseWhen<FormTransferDocumets>(f => f.HasSavedDocuments || DateTime.Now > started.AddSeconds(40));
            TickRow(form, link);
            Click(form, "На сервер");
        }

        public static int RowOf(DocumentList list, string link)
        {
            // Linear search by link; -1 when the document is not in the list.
            for (int i = 0; i < list.GetDocumentsCount(); i++)
            {
                if (link == list.GetRowLink(i))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// A budget schedule of one line saved on this computer and put in the list
        /// </summary>
        public static Document NewLocalDocument(DocumentList list, string number, params string[][] lineValues)
        {
            // The new document starts with NEW_LINK and must be initialized before any value is
            // set.
            Document document = new Document(list.Schema, Document.NEW_LINK, list);
            document.Init();
            Fill(document, number, lineValues);
            // SaveToLocal must succeed before the document is added to the list, so the list row
            // points at a cached document.
            Assert.True(document.SaveToLocal());
            document.AddToList();
            return document;
        }

        /// <summary>
        /// The header and one line of a budget schedule, with the line's further values given; the
        /// account through its dictionary
        /// </summary>
        public static void Fill(Document document, string number, params string[][] lineValues)
        {
            var header = new VALSANO.Web.SmartBudget.Classes.DataCoordinates("hdr", "num");
            document.SetValue(header, number);
            header.Field = "date";
            document.SetValue(header, "20.12.2026");
            header.Field = "caccount";
            document.SetValue(header, "03301000010");
            // After SetValue, OnValidate is called with the same account value.
            document.OnValidate(header, "03301000010");
            header.Field = "note";
            document.SetValue(header, "Тест списка документов");
            // The coordinate addresses row 0 of lines, the row AddRow creates; its Field is
            // changed for each value.
            var line = new VALSANO.Web.SmartBudget.Classes.MultiRowCoord("lines", "", 0);
            document.AddRow(line);
            // The default line values come first and the given ones after them, so a later pair
            // wins: with { "summa", "200" } the sum is set to 100 and then to 200.
            foreach (var value in new[] { new[] { "dep", "801" }, new[] { "summa", "100" }, new[] { "kv_1", "25" }, new[] { "kv_2", "25" }, new[] { "kv_3", "25" }, new[] { "kv_4", "25" } }.Concat(lineValues))
            {
                line.Field = value[0];
                document.SetValue(line, value[1]);
            }
        }

        public static void WaitFor(Func<bool> condition)
        {
            // Polls for 60 seconds at most, pumping messages every 50 ms so UI work and the
            // Dialogs timer keep running.
            DateTime until = DateTime.Now.AddSeconds(60);
            while (!condition() && DateTime.Now < until)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            // The condition is checked once more, so a wait that timed out fails with a message.
            Assert.True(condition(), "Не дождались");
        }
    }

    /// <summary>
    /// Answers the program's message boxes (Yes/OK) and keeps their texts; closes given forms when
    /// a condition holds
    /// </summary>
    internal sealed class Dialogs : IDisposable
    {
        /// <summary>
        /// A Windows Forms timer, so OnTick runs on the UI thread and only while messages are
        /// pumped, as in Click and WaitFor.
        /// </summary>
        private readonly Timer m_timer = new Timer { Interval = 100 };
        private readonly List<KeyValuePair<Type, Func<Form, bool>>> m_closers = new List<KeyValuePair<Type, Func<Form, bool>>>();

        public readonly List<string> Texts = new List<string>();

        public Dialogs()
        {
            m_timer.Tick += OnTick;
            m_timer.Start();
        }

        /// <summary>
        /// Closes an open form of type T once done(form) holds
        /// </summary>
        public void CloseWhen<T>(Func<T, bool> done) where T : Form
        {
            // The typed predicate is wrapped so closers of all form types share one list; the cast
            // holds because OnTick checks the type first.
            m_closers.Add(new KeyValuePair<Type, Func<Form, bool>>(typeof(T), f => done((T)f)));
        }

        private void OnTick(object sender, EventArgs e)
        {
            // A copy of the open forms is iterated, since answering or closing a form changes
            // Application.OpenForms.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                // Any visible form with a private msgbox_text field counts as a message box;
                // setting its DialogResult keeps it from being recorded twice.
                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                if (text != null && form.Visible && form.DialogResult == DialogResult.None)
                {
                    Texts.Add((string)text.GetValue(form));
                    string buttons = form.GetType().GetField("msgbox_buttons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form).ToString();
                    // Yes/No boxes get Yes and all others OK; setting DialogResult ends a modal
                    // box.
                    form.DialogResult = buttons.StartsWith("YesNo") ? DialogResult.Yes : DialogResult.OK;
                    // A message box is never offered to the closers.
                    continue;
                }
                foreach (KeyValuePair<Type, Func<Form, bool>> closer in m_closers)
                {
                    // Every closer whose type matches a visible form is asked, and the form is
                    // closed when the predicate holds.
                    if (closer.Key.IsInstanceOfType(form) && form.Visible && closer.Value(form))
                        form.Close();
                }
            }
        }

        public void Dispose()
        {
            // Stopping the timer ends the answering and closing; the closers are not called after
            // Dispose.
            m_timer.Stop();
            m_timer.Dispose();
        }
    }
}
