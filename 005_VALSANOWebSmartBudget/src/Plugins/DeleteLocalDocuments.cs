/*
 * Plugin that passes the selected document keys (ACTIVE_LINKS, or null if it is not a string) and
 * the DocumentList to the inherited DeleteLocalDocumentsBase.Exec and returns its result. A second
 * parameter that is not a DocumentList throws InvalidCastException.
 */
namespace VALSANO.Web.SmartBudget.Plugins
{
    using VALSANO.Web.SmartBudget.DocumentClasses;

    using System.Windows.Forms;
    using VALSANO.Web.SmartBudget.KSBase;

    [VALSANO.Web.SmartBudget.KSBase.CallParameters("ACTIVE_LINKS, DOC_LIST")]
    public class DeleteLocalDocuments : DeleteLocalDocumentsBase, VALSANO.Web.SmartBudget.KSBase.IPluginInterface
    {

        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);

            return DeleteLocalDocumentsBase.Exec(
                callParameters[0] as string, 
                (DocumentList)callParameters[1]);
        }
    }
}
