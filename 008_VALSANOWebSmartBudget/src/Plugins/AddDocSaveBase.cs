/*
 * Exposes a protected static entry point that hands the argument array straight to the document's
 * AddDocSave and returns whatever that call returns, adding no checks of its own.
 */
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.BrateVik;

namespace VALSANO.Web.SmartBudget.Plugins
{
    public class AddDocSaveBase
    {
        protected static object Exec(Document doc, object[] args)
        {
            return doc.AddDocSave(args);
        }

    }
}
