/*
 * Plugin that passes the selected document keys (null when ACTIVE_LINKS is not a string) and the
 * document schema to the inherited PrintReestrBase.Exec and returns its result. A second parameter
 * that is not a DocumentSchema throws InvalidCastException.
 */
using System;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.Plugins;


namespace VALSANO.Web.SmartBudget.Plugins
{
    [VALSANO.Web.SmartBudget.KSBase.CallParameters("ACTIVE_LINKS, DOC_SCHEMA")]
    /// <summary>
    /// Печать реестра.
    /// </summary>
    public class PrintReestr : PrintReestrBase, VALSANO.Web.SmartBudget.KSBase.IPluginInterface
    {
        public Object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 2);
            return PrintReestrBase.Exec(callParameters[0] as string, (DocumentSchema)callParameters[1]);
        }
    }
}
