/*
 * Plugin that passes the selected document keys, the calling FormDocList and a code string to the
 * inherited SetAnaliticSignsBase.Exec and returns its result. ACTIVE_LINKS and CODE become null if
 * they are not strings. A FORM that is not a FormDocList throws InvalidCastException.
 */
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.Plugins;


namespace VALSANO.Web.SmartBudget.Plugins
{
    [VALSANO.Web.SmartBudget.KSBase.CallParameters("ACTIVE_LINKS, FORM, CODE")]
    /// <summary>
    /// установка признаков аналитики
    /// ACTIVE_LINKS, FORM, CODE
    /// </summary>
    public class SetAnaliticSigns : SetAnaliticSignsBase, VALSANO.Web.SmartBudget.KSBase.IPluginInterface
    {
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 3);

            return SetAnaliticSignsBase.Exec(
                callParameters[0] as string, 
                (VALSANO.Web.SmartBudget.Forms.FormDocList) callParameters[1], 
                callParameters[2] as string);
        }
    }
}
