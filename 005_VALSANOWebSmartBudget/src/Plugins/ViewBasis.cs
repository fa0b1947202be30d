/*
 * Plugin that opens FormBasis modally for a document and a basis number taken from the first ARGS
 * entry. ARGS goes through the same count check as the call parameters. Its first element is then
 * parsed as an integer through its string form.
 */
using System;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.Service;
using VALSANO.Web.SmartBudget.Plugins;

using System.Diagnostics;

namespace VALSANO.Web.SmartBudget.Plugins
{
    [VALSANO.Web.SmartBudget.KSBase.CallParameters("DOCUMENT, ARGS")]
    /// <summary>
    /// Вывод списка оснований для выделенной операции.
    /// Параметры вызова:
    /// DOCUMENT - IDocument
    /// ARGS - object[]
    /// args[0] - номер текущей строки
    /// </summary>
    public class ViewBasis : VALSANO.Web.SmartBudget.KSBase.IPluginInterface
    {
        public Object Execute( object[] callParameters)
        {
            PluginUtils.CheckCallParameters( callParameters, 2 );

            IDocument doc = (IDocument)callParameters[0];
            VALSANO.Web.SmartBudget.KSBase.ClientLogger.Debug("Просмотр оснований " + doc.Schema.ObjectCode);

            // A string[] also passes this as cast, because arrays of reference types are
            // covariant.
            object[] args = callParameters[1] as object[];
            PluginUtils.CheckCallParameters( args, 1 );

            // An args[0] of 3 or "3", for example, gives 3. A non-numeric value throws
            // FormatException, and a null element throws NullReferenceException.
            int basisNum = int.Parse( args[0].ToString() );
            FormBasis frm = new FormBasis( doc, basisNum );
            frm.ShowDialog();
            return null;
        }
    }
}
