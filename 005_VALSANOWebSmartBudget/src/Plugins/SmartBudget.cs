/*
 * Entry points for a plugin host. Each class implements IPluginInterface, and its Execute takes a
 * positional object array whose slot order is given by its CallParametersAttribute string. Most
 * Execute methods first check the slot count with PluginUtils.CheckCallParameters, then cast each
 * slot to a document, list, grid, form, table or string array. They then either hand off to an
 * Exec-style method inherited from a base class or open a modal form themselves. Several plugins
 * receive ACTIVE_LINKS as one comma-separated string of document ids, split it, and stop early
 * when nothing is selected. Plugins that show a form themselves return null, while delegating ones
 * return whatever their base method returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid.ExcelExport;

using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.Service;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Settings;

using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.Misc;
using Infragistics.Shared;
using Infragistics.Win;


namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Плагин обслуживания документов. Вызывается параметры - DOC_LIST, TOOL_CODE, ACTIVE_LINKS, ARGS
    /// </summary>
    [CallParametersAttribute("DOC_LIST, TOOL_CODE, ACTIVE_LINKS, ARGS")]
    public class ServiceModule : ServiceModuleBase, IPluginInterface
    {
        #region IPluginInterface Members

        /// <summary>
        /// Вызывает функцию выполнения обслуживания
        /// </summary>
        /// <param name="callParameters">Параметры вызова</param>
        /// <returns>Возвращает null</returns>
        public object Execute(object[] callParameters)
        {
            // Four slots are required, in attribute order: DOC_LIST at 0, TOOL_CODE at 1,
            // ACTIVE_LINKS at 2 and ARGS at 3.
            PluginUtils.CheckCallParameters(callParameters, 4);
            // The `as` casts give null instead of throwing when a slot has another type, so a
            // wrong TOOL_CODE or ARGS reaches Exec as null. ACTIVE_LINKS such as "1,5,9" splits
            // into {"1","5","9"}; pieces are not trimmed, so "1, 5" yields " 5".
            string links = callParameters[2] as string;
            string[] activeLinks = null;
            if (!Misc.IsStringEmpty(links))
                activeLinks = links.Split(',');

            // activeLinks stays null only when the links string was judged empty; the user gets an
            // information box and no service step or check reset runs.
            if (activeLinks == null)
            {
                MessageBox.Show("Выберите документы.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }
            // A hard cast, which throws InvalidCastException if slot 0 is not a DocumentList. The
            // Schema is cast through object so the conversion to DocumentSchema is checked at run
            // time rather than at compile time.
            DocumentList docList = (DocumentList)callParameters[0];
            Exec((DocumentSchema)(object)docList.Schema, callParameters[1] as string, activeLinks, callParameters[3] as string[]);
            // убираем галку выбора
            PluginUtils.ResetChecks(docList, activeLinks);
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Показать окно создания нового документа. Вызывается параметры - ARGS
    /// </summary>
    [CallParametersAttribute("ARGS")]
    public class Form_doc : IPluginInterface
    {       
        #region IPluginInterface Members

        /// <summary>
        /// Вызывает окно создания нового документа
        /// </summary>
        /// <param name="callParameters">Параметры вызова</param>
        /// <returns>Возвращает null</returns>
        public object Execute(object[] callParameters)
        {
            // ARGS is the only slot; args[0] names the document schema to open.
            PluginUtils.CheckCallParameters(callParameters, 1);
            string[] args = (string[])callParameters[0];
            DocumentSchema ds = new DocumentSchema(args[0]);
            // The schema's object manager is prepared and loaded, with a progress display, before
            // the new document is built on that same schema.
            ObjectManager objectManager = ObjectManager.PrepareManager(ds);
            objectManager.LoadWithProgress();
            Document document = new Document(ds, "0", null);
            FormDocument FormCreateDocument = new FormDocument(document, true);
            // A fixed 320x250 dialog with no maximize button and a fixed border, so the user
            // cannot resize the creation window.
            FormCreateDocument.Size = new System.Drawing.Size(320, 250);
            FormCreateDocument.MaximizeBox = false;
            FormCreateDocument.FormBorderStyle = FormBorderStyle.FixedDialog;
            // ShowDialog blocks until the form closes; its dialog result is ignored and null is
            // returned whatever the outcome.
            FormCreateDocument.ShowDialog();
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Вызывает информационное окно
    /// </summary>
    [CallParametersAttribute("")]
    public class Info : IPluginInterface
    {
        #region IPluginInterface Members

        /// <summary>
        /// No slots are declared, and this method makes no count check and never reads
        /// callParameters.
        /// </summary>
        public object Execute(object[] callParameters)
        {
            FormInfo formInfo = new FormInfo();
            formInfo.ShowDialog();
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Подготовка к редактированию документа
    /// </summary>
    [CallParametersAttribute("ACTIVE_LINKS, DOC_LIST")]
    public class EditInitialForm : EditInitialFormBase, IPluginInterface
    {
        #region IPluginInterface Members

        /// <summary>
        /// Хук
        /// </summary>
        public object Execute(object[] callParameters)
        {
            // Slot 0 is the raw ACTIVE_LINKS string, passed on unsplit; the base Exec decides what
            // to do with it, and its result goes back to the host.
            PluginUtils.CheckCallParameters(callParameters, 2);
            return Exec(callParameters[0] as string, (DocumentList)callParameters[1]);
        }

        #endregion
    }

    /// <summary>
    /// Вызывает окно заполнения документа. Вызывается параметры - ARGS, DOCUMENT
    /// </summary>
    [CallParametersAttribute("ARGS, DOCUMENT")]
    public class bStringfDS : IPluginInterface
    {
        #region IPluginInterface Members

        /// <summary>
        /// Вызывает окно заполнения документа
        /// </summary>
        /// <param name="callParameters">Параметры вызова</param>
        /// <returns>Возвращает null</returns>
        public object Execute(object[] callParameters)
        {
            // DOCUMENT is at slot 1 and ARGS at slot 0, the reverse of the attribute string's
            // wording order does not matter here because slots are read by index.
            PluginUtils.CheckCallParameters(callParameters, 2);
            Document d = (Document)callParameters[1];
            // The document itself runs its bStringfDS step with the ARGS array, which is null if
            // slot 0 is not a string array.
            d.bStringfDS(callParameters[0] as string[]);
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Вызывает окно редактирования реквизитов объекта аналитики, в котором можно будет связать его с другими объектами 
    /// (например код ЦСР с исполнителем, КОСГУ с КДБК, код аналитики основа с определенным документом формы 2)
    /// Вызывается с параметрами - DOCUMENT, ARGS
    /// </summary>
    [CallParametersAttribute("DOCUMENT, ARGS")]
    public class showbasises : IPluginInterface
    {
        #region IPluginInterface Members

        /// <summary>
        /// Хук вызова окна оснований
        /// </summary>
        public object Execute(object[] callParameters)
        {
            // The whole array is forwarded unchanged to ViewBasis without a count check here, so
            // ViewBasis receives DOCUMENT at 0 and ARGS at 1.
            IPluginInterface viewBasis = new ViewBasis();
            return viewBasis.Execute(callParameters);
        }

        #endregion
    }

    /// <summary>
    /// Вызывает окно предварительного просмотра перед печатью и печать выходных форм.
    /// Вызывается с параметрами - GRID, CODE, EXPORT_DATA
    /// </summary>
    [CallParametersAttribute("GRID, CODE, EXPORT_DATA")]
    public class ExportAccStateExcel : ExportAccStateExcelBase, IPluginInterface
    {
        #region IPluginInterface Members

        /// <summary>
        /// Вызывает окно предварительного просмотра и печати выходных форм
        /// </summary>
        /// <param name="callParameters">Параметры вызова</param>
        /// <returns>Возвращает null</returns>
        public object Execute(object[] callParameters)
        {
            // GRID and EXPORT_DATA use hard casts and throw on a wrong type, while CODE uses `as`
            // and becomes null instead.
            PluginUtils.CheckCallParameters(callParameters, 3);
            return Exec((UltraGrid)callParameters[0], callParameters[1] as string, (string[])callParameters[2]);
        }

        #endregion
    }

    /// <summary>
    /// Считает сумму по строкам грида 
    /// Вызывается с параметрами - GRID
    /// </summary>
    [CallParametersAttribute("GRID")]
    public class CountTotal : IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 1);

            UltraGrid dataGrid = (UltraGrid)callParameters[0];
            // A null grid slot is logged as an error and the plugin does nothing more.
            if (dataGrid == null)
            {
                ClientLogger.Error("Ошибка вычисления суммы. Не указан грид.");
                return null;
            }

            // выходим, если в гриде нет строк
            if (dataGrid.Rows.Count == 0)
            {
                return null;
            }

            // Each visible band-0 column becomes a four-item descriptor: the placeholder "empty",
            // the header caption, the column's index among all band-0 columns, and its key. With
            // columns A (hidden), B, C the entries carry indices "1" and "2", which are positions
            // in the row arrays built below.
            List<string[]> columnsList = new List<string[]>();

            for (int i = 0; i < dataGrid.DisplayLayout.Bands[0].Columns.Count; i++)
            {
                // Hidden columns get no descriptor but still keep their index position, so indices
                // can have gaps.
                if (!dataGrid.DisplayLayout.Bands[0].Columns[i].Hidden)
                    columnsList.Add(new string[4] { "empty", dataGrid.DisplayLayout.Bands[0].Columns[i].Header.Caption, i.ToString(), dataGrid.DisplayLayout.Bands[0].Columns[i].Key });
            }


            // Each top-level row is captured as the displayed Text of every band-0 column, hidden
            // ones included, so every row array has the full column count.
            List<string[]> rowsList = new List<string[]>();
            foreach (UltraGridRow row in dataGrid.Rows)
            {
                string[] rowstr = new string[dataGrid.DisplayLayout.Bands[0].Columns.Count];
                for (int j = 0; j < dataGrid.DisplayLayout.Bands[0].Columns.Count; j++)
                {
                    // Cell Text is the formatted display string, not the underlying value; any
                    // parsing into numbers is left to the form.
                    rowstr[j] = row.Cells[dataGrid.DisplayLayout.Bands[0].Columns[j]].Text;

                }
                rowsList.Add(rowstr);
            }

            // The form receives both lists and does the totalling; this plugin only gathers the
            // data and waits for the dialog to close.
            FormDocumentSettingsReferUtils countForm = new FormDocumentSettingsReferUtils(columnsList, rowsList);
            countForm.ShowDialog();
            return null;
        }
    }

    /// <summary>
	/// Вызывает окно просмотра офлайн документов
    /// </summary>
	[CallParametersAttribute("ACTIVE_LINKS, DOC_LIST")]
	public class ViewOfflineDoc : ViewOfflineDocBase, IPluginInterface
    {
        public object Execute( object[] callParameters )
        {
            PluginUtils.CheckCallParameters(callParameters, 2);
			// The (string) cast throws if ACTIVE_LINKS is another type, but lets a null through to
			// Exec.
			return Exec((string)callParameters[0], (DocumentList)callParameters[1]);
        }
    }

    /// <summary>
    /// Подписывание офлайн документов
    /// </summary>
	[CallParametersAttribute("ACTIVE_LINKS, DOC_LIST")]
	public class SignOfflineDoc : OfflineDocPlugins, IPluginInterface
    {
        public object Execute( object[] callParameters )
        {
            PluginUtils.CheckCallParameters(callParameters, 2);
            // Signing is done by the inherited SignOffDoc with the raw links string and the
            // document list.
            return SignOffDoc((string)callParameters[0], (DocumentList)callParameters[1]);
        }
    }

    /// <summary>
    /// Отзывает подпись документа, полученного из оффлайн-бюджетирования
    /// </summary>
	[CallParametersAttribute("ACTIVE_LINKS, DOC_LIST")]
	public class UnsignOfflineDoc : OfflineDocPlugins, IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);
            // This shares CheckOffDocSign with CheckOfflineDocSign; the true flag is the only
            // difference between withdrawing a signature and checking it.
            return CheckOffDocSign((string)callParameters[0], (DocumentList)callParameters[1], true);
        }
    }

    /// <summary>
	/// Проверка подписи к документу
    /// </summary>
	[CallParametersAttribute("ACTIVE_LINKS, DOC_LIST")]
	public class CheckOfflineDocSign : OfflineDocPlugins, IPluginInterface
    {
        public object Execute( object[] callParameters )
        {
            PluginUtils.CheckCallParameters(callParameters, 2);
            // The same shared method with the flag false, as used for signature checking.
            return CheckOffDocSign((string)callParameters[0], (DocumentList)callParameters[1], false);
        }
    }

    /// <summary>
	/// Последняя подпись к документу
    /// </summary>
	[CallParametersAttribute("ACTIVE_LINKS")]
	public class LastOfflineDocSign : OfflineDocPlugins, IPluginInterface
    {
        public object Execute( object[] callParameters )
        {
            PluginUtils.CheckCallParameters(callParameters, 1);
            // Only ACTIVE_LINKS is needed; the document list is not passed to LastOffDocSign.
            return LastOffDocSign((string)callParameters[0]);
        }
    }

    /// <summary>
	/// Сохранение нового документа с учетом повторений кодов и проверок статуса РО
    /// </summary>
	[CallParametersAttribute("ARGS, DOCUMENT, FORM")]
	public class AddDocSaveEx : AddDocSaveExBase, IPluginInterface
    {
        public object Execute( object[] callParameters )
        {
            // FORM must occupy slot 2 to pass the count check, but this plugin does not read it.
            // ARGS is cast to object[], not string[].
            PluginUtils.CheckCallParameters(callParameters, 3);
            Document document = (Document)callParameters[1];
            return Exec(document, (object[])callParameters[0]);
        }

    }

	/// <summary>
	/// Сохранение нового документа
	/// </summary>
	[CallParametersAttribute("ARGS, DOCUMENT, FORM")]
	public class AddDocSave : AddDocSaveBase, IPluginInterface
	{
		public object Execute(object[] callParameters)
		{
			// The same slot handling as AddDocSaveEx; only the inherited Exec differs.
			PluginUtils.CheckCallParameters(callParameters, 3);
			Document document = (Document)callParameters[1];
			return Exec(document, (object[])callParameters[0]);
		}
	}

    /// <summary>
	/// Сохранение отредактированного документа
    /// </summary>
	[CallParametersAttribute("ARGS, DOCUMENT, FORM")]
	public class EditDocSave : EditDocSaveBase, IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 3);
            // Unlike the add variants, editing passes the form on as well; `as` makes it null if
            // slot 2 is not a FormDocument.
            FormDocument FormDocument = callParameters[2] as FormDocument;
            return Exec(FormDocument, (Document)callParameters[1], (object[])callParameters[0]);
        }

    }

    /// <summary>
    /// Расчет сумм созданного документа
    /// </summary>
	[CallParametersAttribute("DOCUMENT, ARGS")]
	public class LoadSum : LoadSumBase, IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);
            // DOCUMENT comes first and ARGS second here, the reverse of the save plugins' order.
            return Exec((Document)callParameters[0], (object[])callParameters[1]);
        }

    }

    /// <summary>
    /// Сохранение на сервер документов, созданных в других организациях
    /// </summary>
    [CallParametersAttribute("DOC_SCHEMA, ACTIVE_LINKS, DOC_LIST, FORM")]
    public class SaveOtherToServer : IPluginInterface
    {
        #region IPluginInterface Members

        /// <summary>
        /// Перебрасывает документы, которые создаются в других разработках
        /// </summary>
        /// <param name="callParameters">Параметры вызова</param>
        /// <returns>Возвращает null</returns>
        public object Execute(object[] callParameters)
        {
            // The ids are in slot 1 here, not slot 2 as in ServiceModule; the parsing and the
            // empty-selection message are otherwise the same.
            PluginUtils.CheckCallParameters(callParameters, 4);
            string[] activeLinks = null;
            string links = callParameters[1] as string;
            if (!Misc.IsStringEmpty(links))
                activeLinks = links.Split(',');

            if (activeLinks == null)
            {
                MessageBox.Show("Выберите документы для сохранения", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }

            IDocumentSchema docSchema = (IDocumentSchema)callParameters[0];
            DocumentList docList = (DocumentList)callParameters[2];
            FormDocList master = (FormDocList)callParameters[3];

            // One OtherOrgDocument wrapper per selected id, keyed by id. Hashtable.Add throws
            // ArgumentException on a duplicate key, so a links string like "3,3" fails before the
            // transfer form opens.
            Hashtable htActiveDocs = new Hashtable();
            foreach (string id in activeLinks)
            {
                htActiveDocs.Add(id, new OtherOrgDocument(docSchema, id, docList));
            }

            // The transfer form gets the list, schema, ids and prepared wrappers, and reports back
            // through HasSavedDocuments and ListUpdated.
            FormTransferDocumets formTransf = new FormTransferDocumets(docList, docSchema, activeLinks, htActiveDocs);
            formTransf.ShowDialog();

            // If something was saved and the form has not already refreshed the list, the whole
            // list is reloaded from the server, which replaces the checked rows. In every other
            // case only the selection checks are cleared.
            if (formTransf.HasSavedDocuments && !formTransf.ListUpdated)
            {
                master.LoadDocumentListFromServer();
            }
            else
                PluginUtils.ResetChecks(docList, activeLinks);

            return null;
        }

       #endregion
    }

    /// <summary>
    /// Закрывает все дебетовые и кредетовые обороты Расходного и Прихода ордера
    /// </summary>
    [CallParametersAttribute("DOCUMENT")]
    public class InitAccOthers : InitAccOthersBase, IPluginInterface
    {
        /// <summary>
        /// Хук InitAccOthers
        /// </summary>
        /// <param name="callParameters">Параметры</param>
        /// <returns>Null или строку ошибки</returns>
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 1);
            // The inherited Exec's return value goes straight back to the host.
            return Exec((Document)callParameters[0]);
        }

    }

    /// <summary>
    /// Opens the "Реквизиты" attribute dialog for a document, with DOCUMENT in slot 0 and ARGS in
    /// slot 1.
    /// </summary>
    [CallParametersAttribute("DOCUMENT, ARGS")]
    public class DocExttraAttrEdit : IPluginInterface
    {
        #region IPluginInterface Members

        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);
            Document document = (Document)callParameters[0];
            string[] args = (string[])callParameters[1];
            // ARGS has two layouts. With exactly four items, args[3] is the save plugin and there
            // is no init plugin. With five or more, args[3] is init and args[4] is save. Example:
            // {"x","1","2","S"} gives init "" and save "S".
            string initPlugin = args.Length > 4 ? args[3] : "";
            string savePlugin = args.Length > 4 ? args[4] : args[3];
            // args[1] and args[2] must be integer strings; Int32.Parse throws FormatException
            // otherwise. The form also receives the document's currently active coordinate.
            FormBasis exttraAttrEdit = new FormBasis(document, Int32.Parse(args[1]), args[0], Int32.Parse(args[2]), initPlugin, savePlugin,
                document.GetActiveCoord());
            exttraAttrEdit.Text = "Реквизиты";
            exttraAttrEdit.ShowDialog();
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Инициализация расширенного представления Распоряжения
    /// </summary>
    [CallParametersAttribute("NASTR_SINGLE_ORDER, VIEW_TABLE")]
    public class InitRaspExtendEdit : RaspExtendEditBase, IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);
            // NASTR_SINGLE_ORDER goes through ToString before Int32.Parse, so it may arrive as a
            // number or a string. VIEW_TABLE becomes null if it is not a DataTable.
            return ExecInit(Int32.Parse(callParameters[0].ToString()), callParameters[1] as DataTable);
        }
    }

    /// <summary>
    /// Редактирование расширенного представление Распоряжения
    /// </summary>
    [CallParametersAttribute("NASTR_SINGLE_ORDER, VIEW_TABLE, SRC_TABLE")]
    public class RaspExtendEdit : RaspExtendEditBase, IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 3);
            // This is the same conversion as in InitRaspExtendEdit, plus SRC_TABLE as a third
            // table; both plugins share RaspExtendEditBase and differ only in ExecInit versus
            // ExecEdit.
            return ExecEdit(Int32.Parse(callParameters[0].ToString()), callParameters[1] as DataTable, callParameters[2] as DataTable);
        }
    }

    /// <summary>
    /// Вызывает окно состояния ЛС.
    /// </summary>
    [CallParametersAttribute("ACTIVE_LINKS")]
    public class AccStateShow : IPluginInterface
    {
        #region IPluginInterface Members

        /// <summary>
        /// Вызывает окно состояния ЛС
        /// </summary>
        /// <param name="callParameters">Параметры вызова</param>
        /// <returns>Возвращает null</returns>
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 1);
            string links = callParameters[0] as string;
            string[] activeLinks = null;
            // The Length check adds nothing over the null check, because Split always returns at
            // least one element.
            if (!Misc.IsStringEmpty(links)) activeLinks = links.Split(',');

            if (activeLinks == null || activeLinks.Length == 0)
            {
                ClientLogger.Error("Невозможно выполнить AccStateShow. Не инициализированы линки.");
                return null;
            }
            // Only the first selected id is shown; any further ids in ACTIVE_LINKS are ignored.
            FormState fs = new FormState(activeLinks[0], VALSANO.Web.SmartBudget.Forms.StateMode.LsState);
            fs.ShowDialog();
            return null;
        }

        #endregion
    }

    /// <summary>
    /// ACTIVE_LINKS is expected in slot 0 and the document list form in slot 1.
    /// </summary>
    [CallParametersAttribute("ACTIVE_LINKS, FORM")]
    public class CopyBoToPp : CopyBoToPpBase, IPluginInterface
    {
        #region IPluginInterface Members

        /// <summary>
        /// Хук копирования документа из БО в ПП. На входе документ БО, который будем копировать
        /// </summary>
        /// <param name="callParameters">ActiveLinks, FormDocList</param>
        /// <returns>null</returns>
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);
            string links = callParameters[0] as string;
            string[] activeLinks = null;
            if (!Misc.IsStringEmpty(links)) activeLinks = links.Split(',');

            if (activeLinks == null || activeLinks.Length == 0)
            {
                ClientLogger.Error("Невозможно выполнить AccStateShow. Не инициализированы линки.");
                return null;
            }
            // Unlike AccStateShow, every selected id is passed to the copy, not just the first.
            return ExecCopy((FormDocList)callParameters[1], activeLinks);
        }

        #endregion


    }


    /// <summary>
    /// Вызывает окно обмена проводками.
    /// </summary>
    [CallParametersAttribute("ACTIVE_LINKS, FORM, ARGS")]
    public class MoveDS : IPluginInterface
    {
        #region IPluginInterface Members

        /// <summary>
        /// Вызывает окно обмена проводками
        /// </summary>
        /// <param name="callParameters">Параметры вызова</param>
        /// <returns>Возвращает null</returns>
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 3);
            string links = callParameters[0] as string;
            string[] activeLinks = null;
            if (!Misc.IsStringEmpty(links)) activeLinks = links.Split(',');

            if (activeLinks == null || activeLinks.Length == 0)
            {
                ClientLogger.Error("Невозможно выполнить MoveDS. Не инициализированы линки.");
                return null;
            }
            // ARGS is checked separately after the links, and each failure logs its own error and
            // returns null.
            string[] args = callParameters[2] as string[];
            if (args == null || args.Length == 0)
            {
                ClientLogger.Error("Невозможно выполнить MoveDS. Не указаны аргументы вызова.");
                return null;
            }
            FormDocList form = (FormDocList) callParameters[1];
            // Only args[0] and the first selected id are used; the form carries out the exchange.
            form.MoveDS(args[0], activeLinks[0]);
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Вызывает окно состояния БО.
    /// </summary>
    [CallParametersAttribute("")]
    public class BOExecShow : IPluginInterface
    {
        #region IPluginInterface Members

        /// <summary>
        /// Вызывает окно состояния БО
        /// </summary>
        /// <param name="callParameters">Параметры вызова</param>
        /// <returns>Возвращает null</returns>
        public object Execute(object[] callParameters)
        {
            // No slots are read and there is no count check; the state window opens in BoState
            // mode.
            FormState fs = new FormState("-1", VALSANO.Web.SmartBudget.Forms.StateMode.BoState);
            fs.ShowDialog();
            return null;
        }

        #endregion
    }
}
