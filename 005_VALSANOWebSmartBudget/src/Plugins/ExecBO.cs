/*
 * Plugin entry that shows a FormBo dialog, ignoring call parameters.
 */
using System;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Forms;

namespace VALSANO.Web.SmartBudget.Plugins
{
    [CallParametersAttribute("")]
    public class ExecBO : IPluginInterface
    {
        public Object Execute(Object[] callParameters)
        {
            FormBo l_Form = new FormBo();
            l_Form.ShowDialog();
            // The dialog's result is discarded; callers always get null.
            return null;
        }
    }
}
