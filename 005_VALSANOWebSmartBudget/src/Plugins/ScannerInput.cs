/*
 * Plugin that opens FormScannerInput modally for the calling DocumentList and returns null once
 * the dialog closes. A parameter that is not a DocumentList throws InvalidCastException.
 */
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;

namespace VALSANO.Web.SmartBudget.Plugins
{
    /// <summary>
    /// Сканер развилка
    /// </summary>
    [VALSANO.Web.SmartBudget.KSBase.CallParameters("DOC_LIST")]
    public class ScannerInput : VALSANO.Web.SmartBudget.KSBase.IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 1);
            FormScannerInput fsi = new FormScannerInput((DocumentList)callParameters[0]);
            fsi.ShowDialog();
            return null;
        }
    }
}
