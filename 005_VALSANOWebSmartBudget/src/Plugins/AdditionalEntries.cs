/*
 * Three plugins, each of which reads its call parameters and then opens a dialog or updates a
 * document. AdditionalEntries opens FormAdditionalEntries modally for the DOCUMENT. SetAddAttr
 * passes a two-element ARGS to the document's SetAddAttr as an attribute name and value.
 * ShowDocumentSettings opens FormDocumentSettings for a document code. Invalid ARGS, or a CODE
 * that fails the emptiness check, is logged and reported with an error dialog. Every Execute
 * returns null.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.Service;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.Plugins;


namespace VALSANO.Web.SmartBudget.Plugins
{
    [VALSANO.Web.SmartBudget.KSBase.CallParameters("DOCUMENT")]
	/// <summary>
	/// Доп. проводки.
    /// Параметры вызова:
    /// DOCUMENT - Document
	/// </summary>
	public class AdditionalEntries : VALSANO.Web.SmartBudget.KSBase.IPluginInterface
	{
		public object Execute(object[] callParameters)
		{
            PluginUtils.CheckCallParameters(callParameters, 1);
			// DOCUMENT is cast directly, so a parameter that is not a Document throws
			// InvalidCastException instead of showing a message.
			Document doc = (Document) callParameters[0];
			FormAdditionalEntries form = new FormAdditionalEntries(doc);
			form.ShowDialog();
			return null;
		}
	}

    [VALSANO.Web.SmartBudget.KSBase.CallParameters("DOCUMENT, ARGS")]
    /// <summary>
    /// Плагин установки атрибутов формы.
    /// Параметры вызова:
    /// DOCUMENT - Document
    /// ARGS - string[]
    /// args[0] - AttrName, args[1] - AttrValue
    /// </summary>
    public class SetAddAttr : VALSANO.Web.SmartBudget.KSBase.IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters( callParameters, 2 );
            Document doc = (Document)callParameters[0];
            string[] args = callParameters[1] as string[];
            // args[0] is the attribute name and args[1] is its value. Any other length, such as
            // one or three entries, is rejected before the document is touched.
            if (args == null || args.Length != 2)
            {
                VALSANO.Web.SmartBudget.KSBase.ClientLogger.Error("Неверное число аргументов вызова плагина SetAddAttr");
                MessageBox.Show("Некорректные параметры вызова модуля.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            doc.SetAddAttr(args[0], args[1]);
            return null;
        }
    }

    [VALSANO.Web.SmartBudget.KSBase.CallParameters("CODE")]
    /// <summary>
    /// Нстройки документов
    /// Параметры вызова:
    /// CODE - string - Код документа. Если "", то выводит параметры классов. 
    /// </summary>
    public class ShowDocumentSettings : VALSANO.Web.SmartBudget.KSBase.IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 1);
            // A CODE that is not a string becomes null through the as cast before the emptiness
            // check.
            string docCode = callParameters[0] as string;
            if (VALSANO.Web.SmartBudget.KSPrimary.Misc.IsStringEmpty(docCode))
            {
                VALSANO.Web.SmartBudget.KSBase.ClientLogger.Error("Не инициализированы или неверное количество аргументов вызова.");
                MessageBox.Show("Некорректные аргументы вызова модуля.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            // The dialog is modal, so Execute returns only after the settings form closes.
            VALSANO.Web.SmartBudget.Settings.FormDocumentSettings form = new VALSANO.Web.SmartBudget.Settings.FormDocumentSettings(docCode);
            form.ShowDialog();
            return null;
        }
    }

}
