/*
 * Drives the client-side document settings classes against the running web service the way the
 * settings form does. Each test opens a ClientSession, picks a user through DocumentSettingsUsers,
 * loads the document's DocSetting, renders it into an UltraTree and takes the parameter object
 * from a node's Tag. A simple parameter is saved as a user value, read back and reset; the automat
 * editor form is run modally and scripted from timers that click its menu items and answer its
 * dialogs; and the automat is exported and imported again. Private form fields are reached by
 * reflection, and every wait pumps the message loop so timers and background work can run.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.Service;
using VALSANO.Web.SmartBudget.Settings;
using Xunit;

namespace SmartBudget.Tests
{
    /// <summary>
    /// The settings of the seeded document type through the 004 classes (DocSetting, DocProperty*,
    /// FormDocumentSettingsOper) against the running web service. The automat's editor is a form, so
    /// these tests need a display (xvfb-run where there is none).
    /// </summary>
    [Collection("Client")]
    public class DocumentSettingsTests
    {
        private const string DocCode = "DOCUMENTS_7700022";

        [Fact]
        public void SimpleSettingSavedForUserReadsBackAndResetsToDefault()
        {
            using (new ClientSession("operator", "operator"))
            {
                SmartClientSettings.Authorized = true;
                DocumentSettingsUsers users = Users("operator");
                DocSetting setting;
                // Each LoadProperty builds a new DocSetting and loads it from the service, so
                // later calls see what the server now holds rather than a cached object.
                DocPropertySimple level = LoadProperty<DocPropertySimple>(users, "NASTR_PRINT_LEVEL_BUDGET", out setting);
                // The common value seeded for every user
                Assert.Equal("Бюджет муниципального образования", level.DisplayValue);
                Assert.False(level.IsUserProperty);

                // As FormDocumentSettingsSimple saves a VARCHAR value
                level.PropertyDescription[5] = "Бюджет сельского поселения";
                // Saving under the chosen user turns the parameter into a user value, which the
                // read-back shows through IsUserProperty and HasUserValues.
                ServerResult saved = level.SaveToWebService();
                Assert.True(saved.S, saved.L);

                DocPropertySimple readBack = LoadProperty<DocPropertySimple>(users, "NASTR_PRINT_LEVEL_BUDGET", out setting);
                Assert.Equal("Бюджет сельского поселения", readBack.DisplayValue);
                Assert.True(readBack.IsUserProperty);
                Assert.True(setting.HasUserValues("operator"));

                // ResetProperty updates the passed object in place back to the common value, so
                // both the local object and a fresh load are checked afterwards.
                ServerResult reset = setting.ResetProperty(readBack);
                Assert.True(reset.S, reset.L);
                Assert.Equal("Бюджет муниципального образования", readBack.DisplayValue);
                Assert.False(readBack.IsUserProperty);
                Assert.False(setting.HasUserValues("operator"));
                Assert.Equal("Бюджет муниципального образования",
                    LoadProperty<DocPropertySimple>(users, "NASTR_PRINT_LEVEL_BUDGET", out setting).DisplayValue);
            }
        }

        [Fact]
        public void AutomatConditionIsInsertedUpdatedAndDeletedInItsEditor()
        {
            using (new ClientSession("admin", "admin"))
            {
                SmartClientSettings.Authorized = true;
                // The automat is edited under the all-users entry, so the saved rows are the
                // common ones.
                DocumentSettingsUsers users = Users("Все пользователи");
                DocSetting setting;
                DocPropertyOper oper = LoadProperty<DocPropertyOper>(users, "NASTR_AUTO_OPER", out setting);
                string condition = null;

                // ShowEditForm blocks in a modal loop, so the script runs from a timer inside that
                // loop and asserts on the form's controls and on fresh loads from the service.
                RunModal(oper.ShowEditForm, () =>
                {
                    // Exactly one editor must be open; its controls are private fields reached
                    // through Get.
                    FormDocumentSettingsOper form = Application.OpenForms.OfType<FormDocumentSettingsOper>().Single();
                    UltraTree tree = Get<UltraTree>(form, "operTree");
                    ComboBox fieldBox = Get<ComboBox>(form, "fieldBox");
                    ComboBox functionBox = Get<ComboBox>(form, "functionBox");
                    ComboBox valueBox = Get<ComboBox>(form, "valueBox");
                    // The tree fills after the form opens, so the script waits until operation
                    // nodes appear.
                    WaitFor(() => tree.Nodes.Count > 0);

                    // Insert: a condition under the "И" of operation 1 (the dialog asks: function or condition)
                    UltraTreeNode and = tree.Nodes[0].Nodes[0];
                    // The first child of the first operation must be the И group the new condition
                    // goes under.
                    Assert.Equal("И", and.Text);
                    Select(tree, and);
                    // The answer timer is armed before the click, because the click opens the
                    // modal question and does not return until noButton closes it.
                    Answer<FormDocumentSettingsOperAsk>("noButton");
                    Ui.FindItem(form, "Добавить элемент условия").PerformClick();
                    // The new condition becomes the active node; its text is rebuilt from field,
                    // function and value, so Сумма, > and 500 give Сумма > 500.
                    UltraTreeNode node = tree.ActiveNode;
                    Assert.Same(and, node.Parent);
                    fieldBox.SelectedIndex = fieldBox.Items.IndexOf("Сумма");
                    functionBox.SelectedIndex = functionBox.Items.IndexOf(">");
                    Type(valueBox, "500");
                    Assert.Equal("Сумма > 500", node.Text);
                    Save(form);
                    // After saving, element 0 of the node's Tag holds the service link; ServerRow
                    // finds the stored row by it, where elements 1 and 2 are text and type.
                    condition = ((string[])node.Tag)[0];
                    Assert.Equal(new[] { "Сумма > 500", "AUTO_EXPR" }, ServerRow(users, condition).Skip(1).Take(2));

                    // Update: another value
                    Select(tree, node);
                    Type(valueBox, "700");
                    Save(form);
                    // The update keeps the same link, so the same row now carries the new value.
                    Assert.Equal("Сумма > 700", ServerRow(users, condition)[1]);

                    // Delete, after an edit that is not saved
                    Select(tree, node);
                    // An unsaved edit to 900 before the delete must not keep the row alive: after
                    // delete and save the link is gone.
                    Type(valueBox, "900");
                    Ui.FindItem(form, "Удалить элемент условия").PerformClick();
                    Save(form);
                    Assert.Null(ServerRow(users, condition));

                    // A field with a list of values, compared with "= Пусто"
                    Select(tree, and);
                    Answer<FormDocumentSettingsOperAsk>("noButton");
                    Ui.FindItem(form, "Добавить элемент условия").PerformClick();
                    UltraTreeNode empty = tree.ActiveNode;
                    fieldBox.SelectedIndex = fieldBox.Items.IndexOf("Строка документа");
                    functionBox.SelectedIndex = functionBox.Items.IndexOf("= Пусто");
                    Save(form);
                    string emptyCondition = ((string[])empty.Tag)[0];
                    Assert.Equal("Строка документа = Пусто", ServerRow(users, emptyCondition)[1]);
                    Select(tree, empty);
                    Ui.FindItem(form, "Удалить элемент условия").PerformClick();
                    Save(form);
                    Assert.Null(ServerRow(users, emptyCondition));
                    // Выход closes the editor, which ends the modal loop so ShowEditForm returns
                    // and RunModal can rethrow any recorded error.
                    Ui.FindItem(form, "Выход").PerformClick();
                });

                // condition is set only inside the script, so null here means the script never got
                // that far.
                Assert.NotNull(condition);
                // The operations' text that the editor saved as the common value is dropped again
                Assert.True(setting.ResetProperty(oper).S);
            }
        }

        [Fact]
        public void AutomatExportedThenImportedHasTheSameOperations()
        {
            using (new ClientSession("admin", "admin"))
            {
                SmartClientSettings.Authorized = true;
                DocumentSettingsUsers users = Users("Все пользователи");
                DocSetting setting;
                DocPropertyOper oper = LoadProperty<DocPropertyOper>(users, "NASTR_AUTO_OPER", out setting);
                // Rows are (link, text, type, parent link, ...), taken before and after the round
                // trip.
                string[][] before = OperTree(oper);

                // Export returns a script text in D; importing that text recreates the automat.
                ServerResult exported = oper.ExportAutomat(null, true);
                Assert.True(exported.S, exported.L);
                string script = (string)exported.D;
                ServerResult imported = oper.ImportAutomat(script, true);
                Assert.True(imported.S, imported.L);
                string[][] after = OperTree(oper);

                // The same operations with the same functions and conditions, as new rows
                Func<string[][], string[]> shape = rows => rows.Select(r =>
                    r[1] + "|" + r[2] + "|" + (r[3] == null ? "" : rows.Single(p => p[0] == r[3])[1])).ToArray();
                Assert.Equal(shape(before), shape(after));
                // An operation whose text starts with 2 - 130 must exist, and the empty
                // intersection of links shows every row was created anew.
                Assert.Contains(after, r => r[2] == "OPERATION" && r[1].StartsWith("2 - 130"));
                Assert.Empty(after.Select(r => r[0]).Intersect(before.Select(r => r[0])));
            }
        }

        #region Helpers

        /// <summary>
        /// The users of the settings form with one of them chosen, as its users' list does
        /// </summary>
        private static DocumentSettingsUsers Users(string userName)
        {
            // LoadUsers fills the list from the service, Init binds it to a bare combo box and
            // ComboIndexChanged makes the chosen name current; a name not in the list gives index
            // -1, which clears the selection instead of failing here.
            DocumentSettingsUsers users = new DocumentSettingsUsers();
            ServerResult loaded = users.LoadUsers(false);
            Assert.True(loaded.S, loaded.L);
            ComboBox combo = new ComboBox();
            users.Init(combo);
            combo.SelectedIndex = combo.Items.IndexOf(userName);
            users.ComboIndexChanged();
            return users;
        }

        /// <summary>
        /// A parameter of the document's own setting, loaded and shown as FormDocumentSettings does
        /// </summary>
        private static T LoadProperty<T>(DocumentSettingsUsers users, string propCode, out DocSetting setting) where T : class, IDocumentProperty
        {
            // RenderData must report exactly one setting; the parameter is then the single node
            // Tag of type T with the code, so a missing or duplicate code throws from Single.
            setting = new DocSetting(DocCode, DocCode, "Бюджетная роспись расходов", "1");
            setting.SetUsers(users);
            ObjectManager.PrepareManager(setting).Load();
            Assert.True(setting.LoadResult.S, setting.LoadResult.L);
            UltraTree tree = new UltraTree();
            Assert.Equal(1, setting.RenderData(tree));
            return Nodes(tree.Nodes).Select(n => n.Tag as T).Single(p => p != null && p.PropertyCode == propCode);
        }

        private static System.Collections.Generic.IEnumerable<UltraTreeNode> Nodes(TreeNodesCollection nodes)
        {
            // Yields each node before its children, recursively, so parameters at any depth are
            // reached.
            foreach (UltraTreeNode node in nodes)
            {
                yield return node;
                foreach (UltraTreeNode child in Nodes(node.Nodes))
                    yield return child;
            }
        }

        /// <summary>
        /// The automat's tree as the service gives it: (link, text, type, parent link, ...)
        /// </summary>
        private static string[][] OperTree(DocPropertyOper oper)
        {
            // Reloads through ObjectManager; LoadResult.D is an array of string tables, and index
            // 2 holds the automat's element rows.
            ObjectManager.PrepareManager(oper).Load();
            Assert.True(oper.LoadResult.S, oper.LoadResult.L);
            return ((string[][][])oper.LoadResult.D)[2];
        }

        /// <summary>
        /// The row of an automat's element read anew from the service (null when it is not there)
        /// </summary>
        private static string[] ServerRow(DocumentSettingsUsers users, string link)
        {
            DocSetting setting;
            // SingleOrDefault gives null when the link is gone, which the delete checks rely on.
            return OperTree(LoadProperty<DocPropertyOper>(users, "NASTR_AUTO_OPER", out setting)).SingleOrDefault(r => r[0] == link);
        }

        private static T Get<T>(Form form, string field)
        {
            // A wrong field name makes GetField return null and the call throw.
            return (T)form.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        private static void Select(UltraTree tree, UltraTreeNode node)
        {
            // Both the active node and the selection are set, then pending messages run so the
            // form's selection handlers fill its editors.
            tree.ActiveNode = node;
            node.Selected = true;
            Application.DoEvents();
        }

        /// <summary>
        /// Types a value into a combo box and lets the key go, as a user does
        /// </summary>
        private static void Type(ComboBox box, string text)
        {
            box.Text = text;
            // OnKeyUp is protected, so it is invoked by reflection with Enter to run the form's
            // key handling on the new text.
            typeof(Control).GetMethod("OnKeyUp", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(box, new object[] { new KeyEventArgs(Keys.Enter) });
        }

        /// <summary>
        /// "Сохранить", then waits until the SQL of the automat is made anew
        /// </summary>
        private static void Save(FormDocumentSettingsOper form)
        {
            Ui.FindItem(form, "Сохранить").PerformClick();
            // Saving hands work to the form's BackgroundWorker; waiting until it is idle and
            // pumping once more lets its completion update the tree and Tags.
            System.ComponentModel.BackgroundWorker worker = Get<System.ComponentModel.BackgroundWorker>(form, "bwLongOperationDo");
            WaitFor(() => !worker.IsBusy);
            Application.DoEvents();
        }

        /// <summary>
        /// Presses a button of the dialog T when it opens
        /// </summary>
        private static void Answer<T>(string button) where T : Form
        {
            // A Windows Forms timer ticks on the UI thread, so it still fires while the dialog's
            // modal loop runs; it polls every 100 ms and stops at the first dialog found.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault();
                if (dialog == null)
                    return;
                timer.Stop();
                Get<Button>(dialog, button).PerformClick();
            };
            timer.Start();
        }

        /// <summary>
        /// Shows a modal form and runs the script inside its message loop; a message box that opens
        /// meanwhile is closed and fails the test
        /// </summary>
        private static void RunModal(Action show, Action script)
        {
            Exception error = null;
            // start fires once 200 ms after show begins, running the script inside the modal loop;
            // on an exception it records it and closes all open forms, newest first, which ends
            // the modal call.
            Timer start = new Timer { Interval = 200 };
            start.Tick += (s, e) =>
            {
                start.Stop();
                try
                {
                    script();
                }
                catch (Exception ex)
                {
                    error = ex;
                    foreach (Form form in Application.OpenForms.Cast<Form>().Reverse().ToArray())
                        form.Close();
                }
            };
            // watch checks every 500 ms for a message box, keeps the first error seen, and closes
            // the box so the script can continue.
            Timer watch = new Timer { Interval = 500 };
            watch.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().FullName.Contains("MessageBox"));
                if (box == null)
                    return;
                error = error ?? new Exception("Сообщение: " + box.Text + " " + string.Join(" ", box.Controls.Cast<Control>().Select(c => c.Text)));
                box.Close();
            };
            start.Start();
            watch.Start();
            try
            {
                show();
            }
            finally
            {
                // watch is stopped whether show returns or throws; any recorded error is then
                // rethrown with its original stack.
                watch.Stop();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Waits up to 60 seconds, pumping messages every 50 ms; on timeout it returns quietly
            // and the next assertion reports the failure.
            DateTime until = DateTime.Now.AddSeconds(60);
            while (!condition() && DateTime.Now < until)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
        }

        #endregion
    }
}
