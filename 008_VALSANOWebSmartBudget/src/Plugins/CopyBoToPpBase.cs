/*
 * Starts the list form's asynchronous copy for the given links and returns null right after the
 * call, so callers get no result or completion signal from this entry point.
 */
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.BrateVik;
using VALSANO.Web.SmartBudget.Forms;

namespace VALSANO.Web.SmartBudget.Plugins
{
    public class CopyBoToPpBase 
    {
        protected static object ExecCopy(FormDocList form, string[] links)
        {
            form.CopyBoToPpAsync(links);

            return null;
        }
    }

}
