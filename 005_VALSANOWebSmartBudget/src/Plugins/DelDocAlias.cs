/*
 * Plugin that removes aliases from the document by passing the whole ARGS array to
 * Document.DelDocAlias. The add and edit plugins require exactly six entries, but this one accepts
 * any non-empty array. Null or empty ARGS is logged and reported with an error dialog.
 */
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Plugins;


namespace VALSANO.Web.SmartBudget.Plugins
{
    [VALSANO.Web.SmartBudget.KSBase.CallParametersAttribute("ARGS, DOCUMENT")]
    public class DelDocAlias : VALSANO.Web.SmartBudget.KSBase.IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters( callParameters, 2 );
            string[] args = callParameters[0] as string[];
            if (args == null || args.Length == 0)
            {
                ClientLogger.Error("Не заданы аргументы вызова плагина DelDocAlias");
                MessageBox.Show("Некорректные параметры вызова модуля AddDocAlias.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            // DOCUMENT is cast directly here, so a parameter that is not a Document throws instead
            // of being skipped.
            Document doc = (Document)callParameters[1];
            doc.DelDocAlias(args);
            return null;
        }
    }
}
