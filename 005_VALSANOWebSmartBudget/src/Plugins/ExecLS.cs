/*
 * Plugin entry that shows a FormState dialog with the fixed argument "-1" in LsState mode,
 * ignoring call parameters.
 */
using System;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Forms;

namespace VALSANO.Web.SmartBudget.Plugins
{
    [CallParametersAttribute("")]
    public class ExecLS : IPluginInterface
    {
        public Object Execute(Object[] callParameters)
        {
            FormState l_Form = new FormState("-1", StateMode.LsState);
            l_Form.ShowDialog();
            // The dialog's result is discarded; callers always get null.
            return null;
        }
    }
}
