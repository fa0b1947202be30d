/*
 * Defines command plugins, each an IPluginInterface whose Execute takes a positional object array
 * laid out the way its CallParameters attribute lists it; for example "LINK, DOC_SCHEMA, DOC_LIST,
 * FORM" maps to indexes 0 to 3. Apart from Settings and PrintList, each command first calls
 * PluginUtils.CheckCallParameters with its expected count. It then casts the elements and drives a
 * form, a document, a document list or a grid. Selections arrive as comma-separated link strings,
 * which are split and checked for emptiness, and for server actions also for negative links,
 * before any work starts. Several commands only adapt arguments for static Exec methods on base
 * classes, and all but SaveDocument and ExecuteDocument return null.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Closes the application's main window and sets the restart flag; the FORM argument is only
    /// type-checked here and is not otherwise used.
    /// </summary>
    [CallParameters("FORM")]
    public class ExitComplecs : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 1);
            
            // A non-Form argument, null included, ends the command silently before any window is
            // touched.
            if (!(callParameters[0] is Form))
            {
                return null;
            }

            FormMain mainForm = null;
            // Application.OpenForms is scanned in order and the first FormMain found wins;
            // mainForm is reassigned on every pass, so it stays null when none of the open forms
            // is a FormMain.
            foreach (Form openForm in System.Windows.Forms.Application.OpenForms)
            {
                mainForm = openForm as FormMain;
                if (mainForm != null)
                {
                    break;
                }
            }

            if (mainForm == null)
            {
                return null;
            }

            // Program.RestartApp is set only when a main window was found and closed; with no
            // FormMain open, the flag keeps whatever value it had.
            mainForm.Close();
            Program.RestartApp = true;
            return null;
        }
    }

    /// <summary>
    /// Closes whichever form was passed; a null argument or a non-Form throws from the direct cast
    /// instead of returning quietly as ExitComplecs does.
    /// </summary>
    [CallParameters("FORM")]
    public class CloseDocument : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 1);

            ((Form)callParameters[0]).Close();
            
            return null;
        }
    }

    /// <summary>
    /// Opens a new document window non-modally; Show returns at once, so the command finishes while
    /// the form stays open.
    /// </summary>
    [CallParameters("DOC_SCHEMA, DOC_LIST")]
    public class NewDocument : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            // The schema is cast directly and throws on a wrong type, while the list goes through
            // "as" and becomes null when the argument is not an IDocumentList.
            FormDocument form = new FormDocument((DocumentClasses.DocumentSchema)callParameters[0], callParameters[1] as Interfaces.IDocumentList);
            form.Show();
            return null;
        }
    }

    /// <summary>
    /// Works like NewDocument, but hands a link string to the FormDocument constructor overload
    /// that accepts one.
    /// </summary>
    [CallParameters("DOC_SCHEMA, DOC_LIST, LINK")]
    public class NewChildNodeDocument : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 3);

            // ToString is called on the raw LINK argument, so a null link throws
            // NullReferenceException here rather than reaching the form.
            String link = callParameters[2].ToString();
            FormDocument form = new FormDocument((Interfaces.IDocumentSchema)callParameters[0],link, callParameters[1] as Interfaces.IDocumentList);
            form.Show();
            return null;
        }
    }

    /// <summary>
    /// Adapts the four arguments for EditDocumentBase.Exec; every one is converted with "as", so a
    /// wrong type arrives there as null, and Exec's result is returned unchanged.
    /// </summary>
    [CallParameters("LINK, DOC_SCHEMA, DOC_LIST, FORM")]
    public class EditDocument : EditDocumentBase, IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 4);
            return EditDocumentBase.Exec(callParameters[0] as String, callParameters[1] as Interfaces.IDocumentSchema, callParameters[2] as Interfaces.IDocumentList, callParameters[3] as Form);
        }
    }

    /// <summary>
    /// Takes no arguments and skips the count check; ShowDialog blocks until the settings window is
    /// closed.
    /// </summary>
    [CallParameters("")]
    public class Settings : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            FormSettings settings = new FormSettings();
            settings.ShowDialog();
            return null;
        }
    }

    /// <summary>
    /// Copies the selected document through the list form; the only difference from
    /// CopyDocumentLinked is the false flag given to CopyDocumentAsync.
    /// </summary>
    [CallParameters("FORM, LINK")]
    public class CopyDocuments : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            // "as string" turns a non-string LINK into null, which then falls into the
            // empty-selection message below.
            string link = callParameters[1] as string;

            if(KSPrimary.Misc.IsStringEmpty(link))
            {
                MessageBox.Show("Выберите документ для копирования.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }
            ((FormDocList)callParameters[0]).CopyDocumentAsync(link,false);
            return null;
        }
    }

    /// <summary>
    /// Same flow as CopyDocuments, with the CopyDocumentAsync flag set to true.
    /// </summary>
    [CallParameters("FORM, LINK, DOC_SCHEMA")]
    public class CopyDocumentLinked : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 3);
            string link = callParameters[1] as string;

            if (KSPrimary.Misc.IsStringEmpty(link))
            {
                MessageBox.Show("Выберите документ для копирования.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }
            ((FormDocList)callParameters[0]).CopyDocumentAsync(link, true);

            return null;
        }
    }

    /// <summary>
    /// Passes form, link and schema to CopyDocLinkedToDraft.Exec; the form and schema casts throw
    /// on a wrong type, while a non-string link becomes null.
    /// </summary>
    [CallParameters("FORM, LINK, DOC_SCHEMA")]
    public class CopyDocumentLinkedToDraft : CopyDocLinkedToDraft, IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 3);
            return CopyDocLinkedToDraft.Exec((FormDocList) callParameters[0], callParameters[1] as string, (DocumentClasses.DocumentSchema) callParameters[2]);
        }
    }

    /// <summary>
    /// ACTIVE_LINKS is passed on as one unsplit string, so any handling of the comma list happens
    /// inside DeleteDocumentsBase.Exec; a form that is not a FormDocList throws here.
    /// </summary>
    [CallParameters("ACTIVE_LINKS, FORM")]
    public class DeleteDocuments : DeleteDocumentsBase, IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);
            return DeleteDocumentsBase.Exec(callParameters[0] as string, (FormDocList) callParameters[1]);
        }
    }

    /// <summary>
    /// Runs a report for the given FormNewReport, passing empty strings for the other four
    /// ReportClass constructor arguments.
    /// </summary>
    [CallParameters("FORM")]
    public class PrintReport : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 1);

            ReportClass reportObject =
                new ReportClass((FormNewReport) callParameters[0], "", "", "", "");
            reportObject.ExecuteReport();
            return null;
        }
    }


    /// <summary>
    /// Печать документа
    /// </summary>
    [CallParameters("CODE, ACTIVE_LINKS, GRID, FORM, ACTIVE_CODE")]
    public class PrintDocument : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 5);

            // ACTIVE_CODE wins whenever it is not null, e.g. ACTIVE_CODE "docA" with CODE "docB"
            // gives "docA"; a non-null but non-string ACTIVE_CODE turns into null through "as" and
            // hits the error below without falling back to CODE.
            string objectCode;
            //т.к. контекстное меню из навигатора теряет код,
            //необходимо брать код, выделенной в этот момент строки
            if (callParameters[4] == null)
            {
                objectCode = callParameters[0] as string;
            }
            else
            {
                objectCode = callParameters[4] as string;
            }
            if (Misc.IsStringEmpty(objectCode))
            {
                MessageBox.Show("Неверные параметры вызова модуля.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            String links = callParameters[1] as string;

            // Example: "12,15" becomes ["12","15"]; an empty links string leaves link_arr null,
            // which both branches below treat as nothing selected.
            String[] link_arr = Misc.IsStringEmpty(links) ? null : links.Split(',');

            // Codes that start with "dictionary", in any letter case, print the checked grid rows
            // to Excel and return here without reaching the server lookup; with no links selected
            // nothing happens and no message is shown.
            if (objectCode.StartsWith("dictionary", StringComparison.InvariantCultureIgnoreCase))
            {
                ClientLogger.Debug("Печатаем записи грида");
                if (link_arr != null && link_arr.Length > 0)
                {
                    // On this path the FORM argument must be a FormDocList; any other form throws
                    // InvalidCastException, and because this code sits before the try block, that
                    // exception is not caught here.
                    FormDocList formDocList = (FormDocList)callParameters[3];
                    if (!formDocList.PrintLinesToExcel(link_arr))
                    {
                        MessageBox.Show("Ошибка печати", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        // Checks are cleared only after a successful export, so on failure the
                        // user's selection remains for another attempt.
                        Service.GridUtilities.SetAllChecks((Infragistics.Win.UltraWinGrid.UltraGridBase)callParameters[2], false);
                    }
                }
                return null;
            }
            // Everything from here on runs inside the try, so service faults and cast errors end
            // in a logged message box rather than escaping Execute.
            try
            {
                if (Misc.IsStringEmpty(link_arr))
                {
                    MessageBox.Show("Выберите документы для печати.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return null;
                }
                // As the log text states, negative links stand for local documents; printing
                // requires them to be saved to the server first.
                if (Utils.HasNegativeLinks(link_arr))
                {
                    ClientLogger.Warn(string.Format("Попытка напечатать локальный документ {0}", string.Join(",", link_arr)));
                    MessageBox.Show("Для печати, документ(ы) необходимо сохранить на сервер.", "Внимание",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return null;
                }

                // Both the service handle and the GetDocType result go through ShowErrMsg, and
                // printing stops whenever it returns true for either of them.
                global::KSCommon.Services.ServerGetResult service = global::KSCommon.Services.ServiceWrapper.GetService(VALSANO.Web.SmartBudget.KSCommon.SmartClientSettings.ConnectionString);
                if (VALSANO.Web.SmartBudget.KSCommon.CommonUtils.ShowErrMsg(service,"Ошибка печати документа. "))
                {
                    return null;
                }
                var docTypeResult = service.Service.GetDocType(objectCode, VALSANO.Web.SmartBudget.KSCommon.SmartClientSettings.ConnectionString);
                if (VALSANO.Web.SmartBudget.KSCommon.CommonUtils.ShowErrMsg(docTypeResult, "Ошибка печати документа. "))
                {
                    ClientLogger.Error(string.Format("Ошибка на сервисе при получении типа документа.{0}", docTypeResult.L));
                    return null;
                }
                // The D payload is read as a string array; any other payload becomes null and
                // takes the FormReport path.
                string[] docType_arr = ((global::KSCommon.Services.ServerQueryResult)(object)docTypeResult).D as string[];

             
                if (docType_arr == null)
                {
                    // With no document type, the links are joined back into one comma list for
                    // FormReport, and the dialog opens only when the form's correct flag is set.
                    FormReport report = new FormReport(String.Join(",",link_arr), "", objectCode);
                    if (report.correct)
                    {
                        report.ShowDialog();
                    }
                    
                }
                else
                {
                    // A type array whose first element is null stops with an error; elements [0]
                    // and [2] both feed ReportClass, so an array shorter than three throws
                    // IndexOutOfRangeException into the general handler below.
                    if (docType_arr[0] == null)
                    {
                        ClientLogger.Error("Не удалось получить код отчета соответствующего документу:" + objectCode);
                        MessageBox.Show("Не удалось получить код отчета соответствующего документу");
                        return null;
                    }
                    FormNewReport form_new_report = new FormNewReport();
                    ReportClass reportObject = new ReportClass(form_new_report,"null",docType_arr[0],docType_arr[2],"excel");
                    // These three calls run in this order on the freshly created FormNewReport;
                    // unlike the FormReport path, no ShowDialog call follows here.
                    reportObject.getToolBar();
                    reportObject.getReportControls();
                    reportObject.Draw();
                }
                // Checks are cleared after either report path, but not after the early returns
                // above, which leave the selection as it was.
                Service.GridUtilities.SetAllChecks((Infragistics.Win.UltraWinGrid.UltraGridBase)callParameters[2], false);
            }
            catch(System.Net.WebException wex)
            {
                // Web failures get server-specific text from GetWebExceptionMessage; this catch
                // has to stay ahead of the general Exception catch, which would otherwise take
                // these too.
                ClientLogger.Error("Ошибка при печати документа", wex);
                MessageBox.Show(string.Format("Ошибка печати документа. {0}", global::KSCommon.Services.ServiceWrapper.GetWebExceptionMessage(wex)), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception e)
            {
                ClientLogger.Error("Ошибка при печати документа", e);
                MessageBox.Show("Ошибка печати документа.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return null;
        }
    }

    [CallParameters("")]
    public class PrintList : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            MessageBox.Show("Модуль печати списка документов в разработке");
            return null;
        }
    }

    /// <summary>
    /// Unlike most commands here, returns a boxed bool: false when the local save fails, true once
    /// the document has also been added to its list.
    /// </summary>
    [CallParameters("DOCUMENT")]
    public class SaveDocument : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 1);

            Interfaces.IDocument document = (Interfaces.IDocument)callParameters[0];

            if (!document.SaveToLocal())
            {
                MessageBox.Show("Ошибка сохранения документа.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // AddToList runs only after SaveToLocal succeeds, so a failed save never puts the
            // document in the list.
            document.AddToList();

            return true;
        }
    }

    /// <summary>
    /// Saves locally, closes the editing form, then adds the document to the list; when the save
    /// fails the form stays open and false is returned.
    /// </summary>
    [CallParameters("DOCUMENT, FORM")]
    public class ExecuteDocument : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            Interfaces.IDocument document = (Interfaces.IDocument)callParameters[0];

            if (!document.SaveToLocal())
            {
                MessageBox.Show("Ошибка сохранения документа.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // The form is cast only on the success path, so a wrong FORM argument throws after the
            // local save has already been written and before AddToList runs.
            Form f = (Form)callParameters[1];
            f.Close();

            document.AddToList();
            return true;
        }
    }

    /// <summary>
    /// ARGS and CUR_COORD are converted with "as" and become null on a type mismatch, while the
    /// document cast throws; ShowBKBase.Exec's result is returned as is.
    /// </summary>
    [CallParameters("DOCUMENT, ARGS, CUR_COORD")]
    public class ShowBK : ShowBKBase, IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 3);
            return ShowBKBase.Exec((Interfaces.IDocument)callParameters[0], callParameters[1] as string[], callParameters[2] as Interfaces.IDataCoordinates);

        }
    }

    /// <summary>
    /// Checks every row through the document list itself; unlike the unselect and inverse commands,
    /// this one has no grid fallback.
    /// </summary>
    [CallParameters("DOC_LIST")]
    public class GridSelectAll : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 1);

            Interfaces.IDocumentList dL = (Interfaces.IDocumentList)callParameters[0];
            dL.SetAllChecks(true);

            return null;
        }
    }

    [CallParameters("DOC_LIST, GRID")]
    public class GridUnSelectAll : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            // A non-null document list takes precedence; GRID is read only when DOC_LIST is null,
            // and it must then be an UltraGrid or the cast throws.
            if (callParameters[0] != null)
            {
                Interfaces.IDocumentList dL = (Interfaces.IDocumentList)callParameters[0];
                dL.SetAllChecks(false);
            }
            else
            {
                Infragistics.Win.UltraWinGrid.UltraGrid grid = (Infragistics.Win.UltraWinGrid.UltraGrid)callParameters[1];
                Service.GridUtilities.SetAllChecks(grid, false);
            }
            return null;
        }
    }

    [CallParameters("DOC_LIST, GRID")]
    public class GridSelectInverse : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);
            // Uses the same fallback as GridUnSelectAll: the list when present, otherwise the raw
            // grid through GridUtilities.
            if (callParameters[0] != null)
            {
                Interfaces.IDocumentList dL = (Interfaces.IDocumentList)callParameters[0];
                dL.InverseSelection();
            }
            else
            {
                Infragistics.Win.UltraWinGrid.UltraGrid grid = (Infragistics.Win.UltraWinGrid.UltraGrid)callParameters[1];
                Service.GridUtilities.InverseSelection(grid);
            }

            return null;
        }
    }

    /// <summary>
    /// This command and the two range commands below each delegate a single call to IDocumentList,
    /// which decides what counts as start, current and end.
    /// </summary>
    [CallParameters("DOC_LIST")]
    public class GridCheckFromStartTillCurrent : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 1);

            Interfaces.IDocumentList dL = (Interfaces.IDocumentList)callParameters[0];
            dL.CheckFromStartTillCurrent();

            return null;
        }
    }

    [CallParameters("DOC_LIST")]
    public class GridCheckFromCurrenttTillEnd : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 1);

            Interfaces.IDocumentList dL = (Interfaces.IDocumentList)callParameters[0];
            dL.CheckFromCurrenttTillEnd();

            return null;
        }
    }

    [CallParameters("DOC_LIST")]
    public class GridCheckBeetwenSelected : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 1);

            Interfaces.IDocumentList dL = (Interfaces.IDocumentList)callParameters[0];
            dL.CheckBeetweenSelected();

            return null;
        }
    }

    /// <summary>
    /// The confirmation box appears only after SaveGridSettings returns, so an exception there
    /// skips it; a non-string CODE is passed on as null.
    /// </summary>
    [CallParameters("GRID,CODE")]
    public class SaveGridSettings : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);
            Classes.GridSettings.SaveGridSettings((UltraGrid)callParameters[0], callParameters[1] as string);
            MessageBox.Show("Настройки списка сохранены.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Information);

            return null;
        }
    }

    [CallParameters("DOC_SCHEMA, ACTIVE_LINKS, DOC_LIST, FORM")]
    public class TransferToServer : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 4);

            String links = callParameters[1] as string;

            string[] link_arr = null;
            
            if(!Misc.IsStringEmpty(links))
            {
                link_arr = links.Split(',');
            }

            // link_arr stays null only when the links string is empty, because Split on a
            // non-empty string always yields at least one element.
            if (link_arr == null)
            {
                MessageBox.Show("Выберите документы для сохранения!", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
            Interfaces.IDocumentSchema schema = (Interfaces.IDocumentSchema)callParameters[0];

            DocumentClasses.DocumentList dList = (DocumentClasses.DocumentList)callParameters[2];
            
            FormDocList formDocList = (FormDocList)callParameters[3];
            
            // The conformity check runs only for non-primary schemas; primary document schemas go
            // straight to the transfer dialog.
            if (!(schema is DocumentClasses.PrimaryDocumentSchema))
            {
                String[][][] conformityError = DocumentClasses.Document.CheckLocalDocs(schema.ObjectCode ,link_arr);

                // The && short-circuits, so the question is asked only when CheckLocalDocs
                // returned at least one entry, and any answer other than Yes cancels the transfer.
                if (conformityError.Length>0 && MessageBox.Show(" Среди выбранных для сохранения документов возможно\r\n" +
                                           "присутствуют документы с некорректными данными.\r\n" +
                                           "Продолжить?",
                                           "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Warning)!=DialogResult.Yes )
                {
                    return null;
                }
            }

            FormTransferDocumets transferDocumentsForm = new FormTransferDocumets(dList, schema, link_arr);
            transferDocumentsForm.ShowDialog();
            // Checks on the chosen links are reset right after the dialog closes, whether or not
            // anything was saved.
            PluginUtils.ResetChecks(dList, link_arr);
            if (transferDocumentsForm.HasSavedDocuments)
            {
                // When the dialog did not update the list, the || skips the cache save and the
                // list is reloaded from the server; when it did update the list, a reload happens
                // only if writing the list to cache fails.
                if (!transferDocumentsForm.ListUpdated || !formDocList.SaveDocumentListToCache())
                {
                    formDocList.LoadDocumentListFromServer();
                }
            }
            return null;
        }
    }


    [CallParameters("FORM")]
    public class GetServerDocumentsList : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 1);

            // The FORM argument chooses the refresh: a FormNavigator refreshes itself, and any
            // other object is cast to FormDocList, so a different form type throws.
            if(callParameters[0] is FormNavigator)
            {
                ((FormNavigator)callParameters[0]).UpdateFromServer();
            }
            else
            {
                ((FormDocList)callParameters[0]).LoadDocumentListFromServer();
            }
            return null;
        }
    }

    [CallParameters("DOC_SCHEMA, ACTIVE_LINKS, FORM")]
    public class ViewPrimaryDocument : ViewPrimaryDocumentBase, IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 3);
            // The links stay one comma string and the form goes through "as", so anything that is
            // not a FormDocList reaches ViewPrimaryDocumentBase.Exec as null.
            return ViewPrimaryDocumentBase.Exec((Interfaces.IDocumentSchema)callParameters[0],
                                                 callParameters[1] as string,
                                                 callParameters[2] as FormDocList);
        }
    }

    [CallParameters("DOC_SCHEMA, ACTIVE_LINKS, DOC_LIST, FORM")]
    public class SignDocumentList : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 4);

            String links = callParameters[1] as string;

            string[] link_arr = null;

            if (!Misc.IsStringEmpty(links))
            {
                link_arr = links.Split(',');
            }

            if (link_arr == null)
            {
                MessageBox.Show("Выберите документы для подписи", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }

            Interfaces.IDocumentSchema schema = (Interfaces.IDocumentSchema)callParameters[0];
            DocumentClasses.DocumentList dList = (DocumentClasses.DocumentList)callParameters[2];

            FormDocList formDocList = (FormDocList)callParameters[3];

            // Same rule as printing: links with negative values must be saved to the server before
            // signing.
            if (Utils.HasNegativeLinks(link_arr))
            {
                MessageBox.Show("Предварительно сохраните локальные документ(ы) на сервер", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
                    
            FormCrypto cryptoForm; 
 
            // For primary schemas, the "path" and "filename" field values of each link are read
            // from the list and passed along; other schemas pass only links and object code, in
            // the opposite argument order of the other constructor.
            if (schema is DocumentClasses.PrimaryDocumentSchema)
            {
                string[][] file_param = PluginUtils.GetListFieldsValues(dList, link_arr, new[] { "path", "filename" });
                cryptoForm = new FormCrypto(schema.ObjectCode, link_arr, file_param);
            }
            else
            {
                cryptoForm = new FormCrypto(link_arr, schema.ObjectCode);
            }
            cryptoForm.ShowDialog();
            // After a successful signing the whole list is reloaded from the server; otherwise
            // only the checks on the chosen links are cleared.
            if (cryptoForm.HasSigned)
            {
                formDocList.LoadDocumentListFromServer();
            }
            else  
                PluginUtils.ResetChecks(dList, link_arr);
            return null;
        }
    }

    [CallParameters("DOC_SCHEMA, ACTIVE_LINKS")]
    public class GetEodFileTxt : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            Interfaces.IDocumentSchema schema = (Interfaces.IDocumentSchema)callParameters[0];
            String links = callParameters[1] as string;

            string[] link_arr = null;

            if (!Misc.IsStringEmpty(links))
            {
                link_arr = links.Split(',');
            }

            if (link_arr == null)
            {
                MessageBox.Show("Выберите документы", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }

            if (Utils.HasNegativeLinks(link_arr))
            {
                MessageBox.Show("Предварительно сохраните локальные документы на сервер", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }

            PluginEod eodWriter = new PluginEod();
            // Joining the split array gives back the original string, e.g. "3,8" splits to
            // ["3","8"] and joins to "3,8"; the split is there so HasNegativeLinks can inspect
            // each link.
            eodWriter.SaveFile(schema.ObjectCode,String.Join(",",link_arr));
            
            return null;
        }
    }
    [CallParameters("DOCUMENT, ARGS")]
    public class MoveCandidates : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            DocumentClasses.Document doc = (DocumentClasses.Document)callParameters[0];
            String[] arguments = callParameters[1] as string[];
            // Exactly two arguments are required and are passed in order to
            // Document.MoveCandidates; null, a non-string array or any other count logs an error
            // and shows a message instead.
            if (arguments==null || arguments.Length!=2)
            {
                ClientLogger.Error("Некорректные аргументы вызова модуля (arguments == null && arguments.Length != 2)");
                System.Windows.Forms.MessageBox.Show("Некорректные аргументы вызова модуля.", "Ошибка", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return null;
            }
            doc.MoveCandidates(arguments[0], arguments[1]);

            return null;
        }
    }

    [CallParameters("DOC_LIST, FORM")]
    public class EDELoadDocument : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            DocumentClasses.DocumentList dList = (DocumentClasses.DocumentList)callParameters[0];

            OpenFileDialog fd = new OpenFileDialog() { Multiselect = false };
            // Cancelling the dialog ends the command with no change; Multiselect is off, so only
            // one file can be chosen.
            DialogResult dr = fd.ShowDialog();
            if (dr == DialogResult.OK)
            {
                String filename = fd.FileName;

                FormEDE formEde = new FormEDE(filename, dList, true);
                formEde.ShowDialog();

                // RefreshAsync(true) is called only when FormEDE reports Success, and the call is
                // not awaited here.
                if (formEde.Success)
                    dList.RefreshAsync(true);
            }
            return null;
        }
    }
}
