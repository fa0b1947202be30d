/*
 * Entry points for document-list actions, plus a few shared helpers. Each action class has a
 * protected static Exec that usually takes the selected document links as one comma-separated
 * string and splits it. It checks the selection, for example that it is not empty and has no
 * unsaved local documents, and on failure shows a message box and returns early. Otherwise it
 * opens a form, or calls a list, form or server operation, and then may refresh the list.
 * PluginUtils holds helpers for checking parameter counts, reading field values of rows whose link
 * is in a given set, and clearing row checks.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Service;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Classes;

namespace VALSANO.Web.SmartBudget.Plugins
{
    public class PluginUtils
    {
        /// <summary>
        /// Throws ArgumentException for a null array or a count other than length, so callers can
        /// index the parameters without further checks.
        /// </summary>
        public static void CheckCallParameters(object[] callParameters, int length)
        {
            if (callParameters == null)
            {
                throw new ArgumentException("Параметры плагина не могут быть равны null", "callParameters");
            }

            if (callParameters.Length != length)
            {
                throw new ArgumentException("Неверное число параметров вызова плагина", "callParameters");
            }
        }

        /// <summary>
        /// Returns one string array per list row whose link is among links, with one string per
        /// requested field in the order of fields. Rows appear in list order, not in the order of
        /// links.
        /// </summary>
        public static string[][] GetListFieldsValues(DocumentList docList, string[] links, IEnumerable<string> fields)
        {
            // Any exception in the loop is logged and turns the whole result into null, so callers
            // see either every matching row or none.
            string[][] result = null;
            try
            {
                List<string[]> listFields = new List<string[]>();
                int count = docList.GetDocumentsCount();
                // BinarySearch below needs a sorted array. The caller's array is sorted in place,
                // so the caller sees its links reordered.
                Array.Sort<string>(links);
                for (int i = 0; i < count; i++)
                {
                    // The row link is read from the schema's close-code column. Rows with an empty
                    // link are skipped even if links holds an empty entry.
                    string rowLink = docList.GetText(docList.Schema.CloseCode, i);
                    if ((!Misc.IsStringEmpty(rowLink)) && (Array.BinarySearch(links, rowLink) >= 0))
                    {
                        List<string> rowFields = new List<string>();
                        foreach (string field in fields)
                        {
                            object val = docList.GetValue(field, i);
                            string data;
                            // Values that Misc.IsStringEmpty treats as empty become "", dates use
                            // the current culture's short date format, and everything else uses
                            // ToString. For example, with fields {"file_name"}, a matching row
                            // yields {"<its file name>"}.
                            if (Misc.IsStringEmpty(val))
                            {
                                data = "";
                            }
                            else if (val is DateTime)
                            {
                                data = ((DateTime)val).ToShortDateString();
                            }
                            else
                            {
                                data = val.ToString();
                            }
                            rowFields.Add(data);
                        }
                        listFields.Add(rowFields.ToArray());
                    }
                }
                result = listFields.ToArray();
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения значений списка документов.", ex);
                result = null;
            }
            return result;
        }
        
        /// <summary>
        /// Unchecks every list row whose link is in docLinks and leaves other rows as they are. The
        /// caller's array is sorted in place so that BinarySearch works.
        /// </summary>
        public static void ResetChecks(DocumentList docList, string[] docLinks)
        {
            Array.Sort(docLinks);
            int size = docList.GetDocumentsCount();
            for (int i = 0; i < size; i++)
            {
                // Here the row link comes from GetRowLink, while GetListFieldsValues reads the
                // close-code column.
                string link = docList.GetRowLink(i);
                if (Array.BinarySearch(docLinks, link) >= 0)
                {
                    docList.SetCheck(i, false);
                }
            }
        }
    }

    public class CopyDocLinkedToDraft
    {
        /// <summary>
        /// Copies only the single active document. It rejects an empty selection with an
        /// information message, and a schema that CommonUtils.IsDraftSchema reports as a draft
        /// schema with a logged error.
        /// </summary>
        protected static object Exec(FormDocList form, string activeLink, DocumentSchema schema)
        {
            if (Misc.IsStringEmpty(activeLink))
            {
                MessageBox.Show("Выберите документ для копирования.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }
            if (CommonUtils.IsDraftSchema(schema))
            {
                ClientLogger.Error("Невозможно скопировать в черновики " + schema.ObjectCode);
                MessageBox.Show("Некорректные параметры вызова модуля.", "Ошибка вызова модуля", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            // The second argument is passed as true. The method returns null right after the call,
            // whatever the copy's outcome.
            form.CopyToDraftAsync(new string[] { activeLink }, true);
            return null;
        }
    }

    public class ShowBKBase
    {
        /// <summary>
        /// Opens FormBC modally with a tab visibility flag and a flag for adding countable lines.
        /// Both default to 7 and true when arguments is null or does not hold exactly two entries.
        /// </summary>
        protected static object Exec(IDocument doc, string[] arguments, IDataCoordinates coords)
        {
            int tabsVisibleFlag = 7; //уровни видимости БП, ЭБ, КВР, ЭСР, КОСГУ, С**, ДОП, где 1 - показывать соответствующую закладку, 0 - скрыть
            bool canAddCountableLines = true;
        
            bool result;
            int res;

            if ((arguments != null) && (arguments.Length == 2))
            {
                // A failed parse sets tabsVisibleFlag to 0, so the range check below rejects it.
                // For example, {"x","1"} logs the parse error, gives 0, and ends at the error
                // message box.
                result = int.TryParse(arguments[0], out tabsVisibleFlag);

                if (!result)
                {     
                    ClientLogger.Error(string.Format("Ошибочное значение аргумента _видимость закладок_ [{0}]", arguments[0]));
                }

                result = int.TryParse(arguments[1], out res);
                
                if (result)
                {
                    // Only "1" allows adding lines. "0" or "2" forbid it, and an unparsable value
                    // keeps the default true after logging.
                    canAddCountableLines = (res == 1);
                }
                else
                {    
                    ClientLogger.Error(string.Format("Ошибочное значение аргумента _возможность добавления строк БК_ [{0}]", arguments[1]));
                }
            }

            // Only values 1 to 7 open the form. The message box is shown before returning null.
            if (tabsVisibleFlag < 1 || tabsVisibleFlag > 7)
            {
                ClientLogger.Debug(string.Format("Некорректное значение аругмента _видимость закладок_ [{0}]", tabsVisibleFlag));
                System.Windows.Forms.MessageBox.Show("Некорректные аргумент вызова модуля.", "Ошибка вызова модуля", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return null;
            }
            FormBC frmBC = new FormBC(doc, coords, tabsVisibleFlag, canAddCountableLines);
            frmBC.ShowDialog();

            return null;
        }
    }

    public class ViewPrimaryDocumentBase
    {
        /// <summary>
        /// When the list itself shows primary documents, only the first selected link is opened.
        /// Otherwise a new list of primary documents is opened for all selected links, but only if
        /// every one of them is already on the server.
        /// </summary>
        protected static object Exec(IDocumentSchema documentSchema, string linksStr, FormDocList formDocList)
        {
            string[] links = null;
            if (!Misc.IsStringEmpty(linksStr))
            {
                links = linksStr.Split(new char[] { ',' });
            }

            if (links == null)
            {
                MessageBox.Show("Выберите документы для просмотра", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }

            // In the primary-document schema case no cached or new-document check is made.
            if (documentSchema is PrimaryDocumentSchema)
            {
                formDocList.ShowPrimaryDocument(links[0]);
                return null;
            }

            // проверка документов на возможность просмотра
            bool hasNegativeLinks = false;
            foreach (string link in links)
            {
                // A Document is built per link only to read IsCached and IsNewDocument. The loop
                // stops at the first such link, and the whole action is refused.
                Document document = new Document(documentSchema, link, (IDocumentList)null);
                if (document.IsCached || document.IsNewDocument)
                {
                    hasNegativeLinks = true;
                    break;
                }
            }
            if (hasNegativeLinks)
            {
                MessageBox.Show("Для работы с первичными документами необходимо сохранить документ(ы) на сервер", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
            
            // The form is shown modelessly, so Exec returns while it stays open.
            FormDocList form = new FormDocList(new PrimaryDocumentSchema(), links);
            form.Show();

            return null;
        }
    }
    
    public class PrintReestrBase
    {
        /// <summary>
        /// Only a null string counts as no selection here. An empty string is split into one empty
        /// entry and goes on to the filtering step.
        /// </summary>
        protected static object Exec(string tmpLinks, DocumentSchema schema)
        {
            string[] links = null;
            if (tmpLinks != null)
            {
                links = tmpLinks.Split(new char[] { ',' });
            }

            if (links == null)
            {
                MessageBox.Show("Выберите документы для печати.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }

            // Utils.FilterNegativeLinks is applied before printing. When it leaves null or
            // nothing, the user is told to save the documents to the server first.
            links = Utils.FilterNegativeLinks(links);
            if ((links == null) || (links.Length == 0))
            {
                MessageBox.Show("Предварительно сохраните документы на сервер.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }

            // When CommonUtils.HasLocalDocuments reports local documents, printing goes on only
            // after a Yes answer. Any other answer returns without opening FormPrint.
            if (CommonUtils.HasLocalDocuments(schema, links))
            {
                if (DialogResult.Yes != MessageBox.Show("Документы не сохраненные на сервер напечатаны не будут.\r\n" + "Продолжить?", "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                {
                    return null;
                }
            }

            FormPrint frm = new FormPrint(links);
            frm.Show();

            return null;
        }
    }

    public class DeleteLocalDocumentsBase
    {
        /// <summary>
        /// Deletes only local documents among the selection through the list. The deleteFromServer
        /// output is received but not used.
        /// </summary>
        protected static object Exec(string links, DocumentList docList)
        {
            string[] linksArr = null;
            if (!Misc.IsStringEmpty(links))
            {
                linksArr = links.Split(new char[] { ',' });
            }
            if (linksArr == null)
            {
                MessageBox.Show("Выберите документы для удаления", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }
            string[] deleteFromServer;
            bool hasDeleted;
            // hasDeleted reports whether any local document was deleted; the list is refreshed only
            // in that case.
            docList.DeleteLocalDocuments(linksArr, out deleteFromServer, out hasDeleted);
            if (!hasDeleted)
            {
                MessageBox.Show("Нет локальных документов для удаления", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }
            // Runs only after at least one local document was deleted, so an unchanged list is not
            // reloaded.
            docList.RefreshAsync(false);
            return null;
        }
    }

    public class ServiceModuleBase
    {
        /// <summary>
        /// Runs a server-side tool for the object code of the schema and passes the links through
        /// unchanged. A non-empty args supplies, in args[0], the text of a Yes/No warning that must
        /// be confirmed.
        /// </summary>
        protected static void Exec(DocumentSchema documentSchema, string toolCode, string[] links, string[] args)
        {
            if ((args != null) && (args.Length > 0))
            {
                if (MessageBox.Show(args[0], "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                {
                    return;
                }
            }

            CommonUtils.ExecServiceModule(documentSchema.ObjectCode, toolCode, links);
        }
    }

    public class EditInitialFormBase
    {
        /// <summary>
        /// Edits the selected documents together in one modal form bound to a separately loaded
        /// schema. After the form closes, the edited rows are unchecked in the list.
        /// </summary>
        protected static object Exec(string links, DocumentList docList)
        {
            string[] ids = null;
            if (!Misc.IsStringEmpty(links))
            {
                ids = links.Split(new char[] { ',' });
            }
            if (ids == null)
            {
               MessageBox.Show("Выберите документы для редактирования", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
               return null;
            }

	        DocumentSchema schema = new DocumentSchema("DOCUMENTS_X401002_SHOW");

            // загрузка схемы с отображением процесса загрузки
	        ObjectManager om=ObjectManager.PrepareManager(schema);
            om.LoadWithProgress();

            InitialDocument doc = new InitialDocument(schema, docList, ids);
            
            FormDocument form = new FormDocument(doc, true);
            form.ShowDialog();
            // Runs after ShowDialog returns, so rows are unchecked whether or not the user saved.
            // The ids array is sorted in place by ResetChecks.
            PluginUtils.ResetChecks(docList, ids);
            
            return null;
        }
    }

    public class ExportAccStateExcelBase
    {
        /// <summary>
        /// Exports the grid through LsDocument.ExportExcel under the given export code. An empty
        /// grid is checked before a missing code, so with both problems the user sees only the "no
        /// data" message.
        /// </summary>
        protected static object Exec(UltraGrid ultraGrid, string code, string[] data)
        {
            if (ultraGrid.Rows.Count == 0)
            {
                ClientLogger.Debug("Грид, не содержит строк, экспортировать в Excel нечего");
                System.Windows.Forms.MessageBox.Show("Нет данных для экспорта", "Внимание", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                return null;
            }

            if (Misc.IsStringEmpty(code))
            {
                ClientLogger.Error("Нет указан код экспорта");
                MessageBox.Show("Некорректные параметры вызова модуля.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }

            try
            {

                // The `as string` cast turns any non-string export result into null, the same
                // value that the failure paths return.
                return LsDocument.ExportExcel(ultraGrid, code, "Состояние лицевого счета", data) as string;
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка при выводе {0} в Excel", code), ex);
                MessageBox.Show("Не удалость вывести в Excel", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }
    }

    public class EditDocumentBase
    {
        /// <summary>
        /// Opens editing forms for the selected links. Trailing commas are trimmed before
        /// splitting, so "a,b," gives {"a","b"} and not a third, empty entry.
        /// </summary>
        protected static object Exec(string links, IDocumentSchema schema, IDocumentList list, Form form)
        {
            if (Misc.IsStringEmpty(links))
            {
                MessageBox.Show("Выберите документ  для редактирования", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }

            string[] editedLinks = links.TrimEnd(new char[] { ',' }).Split(new char[] { ',' });

            // When the calling form is modal, only the first selected document opens, in a modal
            // FormDocument. Any further links are ignored.
            if (form.Modal)
            {
                // modal dialog           
                FormDocument frm = new FormDocument(new Document(schema, editedLinks[0], list), true);
                frm.ShowDialog();
                return null;
            }
            // редактирование через коллекцию форм
            foreach (string link in editedLinks)
            {
                // For a modeless caller each link gets its own modeless form, so several documents
                // can be open at once.
                FormDocument frmChild = new FormDocument(schema, link, list);
                frmChild.Show();
            }
            return null;
        }
    }

    public class DeleteDocumentsBase
    {
        /// <summary>
        /// Checks only for a non-empty selection and hands the split links to the list form's
        /// DeleteDocuments.
        /// </summary>
        protected static object Exec(string links, FormDocList formDocumentList)
        {
            string[] linksArr = null;
            if (!Misc.IsStringEmpty(links))
            {
                linksArr = links.Split(new char[] { ',' });
            }
            if (linksArr == null)
            {
                MessageBox.Show("Выберите документы для удаления!", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }
            formDocumentList.DeleteDocuments(linksArr);
            return null;
        }
    }

    public class ExportListToExcelBase
    {
        /// <summary>
        /// Exports the whole grid as it is shown to a file in a folder chosen by the user.
        /// Cancelling the folder dialog exports nothing.
        /// </summary>
        protected static object Exec(UltraGrid ultraGrid, DocumentSchema schema)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return null;
            }

            // The file name is the folder, a directory separator, the schema's object name and
            // ".xls". For example, folder C:\Out and object name Orders give C:\Out\Orders.xls.
            string fileName = String.Format("{0}{1}{2}.xls", dialog.SelectedPath, System.IO.Path.DirectorySeparatorChar, schema.ObjectName);

            Infragistics.Win.UltraWinGrid.ExcelExport.UltraGridExcelExporter exporter = new Infragistics.Win.UltraWinGrid.ExcelExport.UltraGridExcelExporter();
            try
            {
                // Export errors are logged and reported in a message box, and Exec still returns
                // null.
                exporter.Export(ultraGrid, fileName);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка при экспорте списка документов в Excel", ex);
                MessageBox.Show("Не удалось выгрузить список документов в Excel.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return null;
        }
    }
    
    public class SetAnaliticSignsBase
    {
        /// <summary>
        /// Opens FormAnalitics for the given code and the saved selected documents. The list is
        /// reloaded from the server only when the dialog returns DialogResult.Yes, not OK.
        /// </summary>
        protected static object Exec(string selectedLinks, FormDocList docList, string code)
        {
            string[] links = null;
            if (!Misc.IsStringEmpty(selectedLinks))
            {
                links = selectedLinks.Split(new char[] { ',' });
            }
            if (links == null)
            {
                MessageBox.Show("Выберите документы!", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }
            // Utils.HasNegativeLinks guards this action and the other analytic-sign actions below.
            // Any such link refuses the whole action and asks the user to save local documents
            // first.
            if (Utils.HasNegativeLinks(links))
            {
                MessageBox.Show("Предварительно сохраните локальные документы на сервер.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
            FormAnalitics frm = new FormAnalitics(code, links);
            DialogResult result = frm.ShowDialog();
            if (result != DialogResult.Yes)
            {
                return null;
            }
            docList.LoadDocumentListFromServer();
            return null;
        }
    }

    public class RunAnaliticSignsBase
    {
        /// <summary>
        /// Applies analytic signs to the selected saved documents with AnaliticSigns.RunSigns. The
        /// false flag separates this from the undo action, which calls RunSigns with true.
        /// </summary>
        protected static object Exec(string selectedLinks, FormDocList formDocList, DocumentList docList)
        {
            string[] links = null;
            if (!Misc.IsStringEmpty(selectedLinks))
            {
                links = selectedLinks.Split(new char[] { ',' });
            }
            if (links == null)
            {
                MessageBox.Show("Выберите документы!", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }
            if (Utils.HasNegativeLinks(links))
            {
                MessageBox.Show("Предварительно сохраните локальные документы на сервер.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
            ServerResult result = AnaliticSigns.RunSigns(docList, links, false);
            // A true result from CommonUtils.ShowErrMsg ends the handler before the success
            // message and the list reload.
            if (CommonUtils.ShowErrMsg(result, "Ошибка простановки аналитических признаков. "))
            {
                return null;
            }
            MessageBox.Show("Простановка аналитических признаков выполнена.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            formDocList.LoadDocumentListFromServer();

            return null;
        }
    }

    public class UndoAnaliticSignsBase
    {
        /// <summary>
        /// Cancels the last analytic sign by calling the same AnaliticSigns.RunSigns with the flag
        /// set to true. The checks and the reload follow the run action.
        /// </summary>
        protected static object Exec(string selectedLinks, FormDocList form, DocumentList docList)
        {
            string[] links = null;
            if (!Misc.IsStringEmpty(selectedLinks))
            {
                links = selectedLinks.Split(new char[] { ',' });
            }
            if (links == null)
            {
                MessageBox.Show("Выберите документы", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }
            if (Utils.HasNegativeLinks(links))
            {
                MessageBox.Show("Предварительно сохраните локальные документы на сервер", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
            ServerResult result = AnaliticSigns.RunSigns(docList, links, true);
            if (CommonUtils.ShowErrMsg(result, "Ошибка отмены последнего аналитического признака. "))
            {
                return null;
            }
            MessageBox.Show("Последний аналитический признак отменен.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            form.LoadDocumentListFromServer();

            return null;
        }
    }

    public class ResetAnaliticSignsBase
    {
        /// <summary>
        /// Clears analytic signs on the selected saved documents through AnaliticSigns.ResetSigns,
        /// then reloads the list from the server after a success message.
        /// </summary>
        protected static object Exec(string selectedLinks, FormDocList formDocList, DocumentList docList)
        {
            string[] links = null;
            if (!Misc.IsStringEmpty(selectedLinks))
            {
                links = selectedLinks.Split(new char[] { ',' });
            }
            if (links == null)
            {
                MessageBox.Show("Выберите документы", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }
            if (Utils.HasNegativeLinks(links))
            {
                MessageBox.Show("Предварительно сохраните локальные документы на сервер", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
            ServerResult result = AnaliticSigns.ResetSigns(docList, links);
            if (CommonUtils.ShowErrMsg(result, "Ошибка сброса аналитических признаков. "))
            {
                return null;
            }
            MessageBox.Show("Аналитические признаки сброшены.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            formDocList.LoadDocumentListFromServer();

            return null;
        }
    }
    
    public class ViewOfflineDocBase
    {
        /// <summary>
        /// Opens the local files behind the selected rows. An empty selection returns quietly
        /// without any message.
        /// </summary>
        protected static object Exec(string selectedLinks, DocumentList docList)
        {
            if (Misc.IsStringEmpty(selectedLinks))
            {
                return null;
            }

            string[] links = selectedLinks.Split(new char[] { ',' });
            // Reads the single file_name field for each selected row present in the list. Selected
            // links with no matching row give no entry.
            string[][] files = PluginUtils.GetListFieldsValues(
                docList, 
                links,
                new string[] { "file_name" });

            // Null means the read failed. GetListFieldsValues has already logged the error, so
            // nothing is shown to the user.
            if (files == null)
            {
                return null;
            }

            foreach (string[] file in files)
            {
                if (file.Length >= 1)
                {
                    // A missing file is only logged and skipped. The remaining files are still
                    // opened one by one through Utils.OpenFile.
                    if (!System.IO.File.Exists(file[0]))
                    {
                        ClientLogger.Error(string.Format("Файл {0} не найден.", file[0]));
                    }
                    else
                    {
                        Utils.OpenFile("Ошибка просмотра файла.", file[0]);
                    }
                }
            }

            return null;
        }
    }
}
