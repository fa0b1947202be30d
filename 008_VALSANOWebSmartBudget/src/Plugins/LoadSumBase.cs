/*
 * Triggers a macro data binding for the document: it picks an account and correspondent alias pair
 * from the mode in args[0], reads their current texts and the document date, and passes them with
 * the document's load mode and link to MacroCommand.BindDsF. Empty args or an empty load mode end
 * the call with null before anything is bound.
 */
using System;
using System.Data;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.BrateVik;

namespace VALSANO.Web.SmartBudget.Plugins
{
    public class LoadSumBase 
    {
        protected static object Exec(Document doc, object[] args)
        {
            if (args == null || args.Length == 0)
                return null;

            string accMode = (string)args[0];

            String account = "";
            String corr = "";
            // Mode "1" (surrounding spaces ignored) selects the account1/corr1 aliases and "2"
            // selects account2/corr2; any other value leaves both aliases empty.
            switch (accMode.Trim())
            {
                case "1":
                    account = "1.account1";
                    corr = "1.corr1";
                    break;
                case "2":
                    account = "1.account2";
                    corr = "1.corr2";
                    break;
            }

            string loadMode = doc.GetLoadSumMode();
            if (Misc.IsStringEmpty(loadMode))
                return null;

            // Only the first coordinate pair each alias resolves to is read.
            string[][] aliases = doc.GetCallAliases(account);
            account = doc.GetText(new DataCoordinates(aliases[0][0], aliases[0][1]));
            aliases = doc.GetCallAliases(corr);
            corr = doc.GetText(new DataCoordinates(aliases[0][0], aliases[0][1]));

            
            aliases = doc.GetCallAliases("1.date");
            Object oDate = doc.GetValue(new DataCoordinates(aliases[0][0], aliases[0][1]));
            
            string pDate;
            if (oDate != null && oDate is DateTime)
                pDate = DateTimeConverter.ConvertDBDate((DateTime)oDate);
            else
                pDate = Misc.IsStringEmpty(oDate) ? "" : oDate.ToString();

            String pLink = doc.Link;

            // Single-quoted, comma-joined parameter: account "40101", corr "20" and a date give
            // "'40101,20,<date>'"; a missing date leaves a trailing comma.
            string strParam = "'" + account + "," + corr + "," + pDate + "'";

            MacroCommand.BindDsF(doc, "", loadMode, pLink, strParam, "");
            return null;
        }

    }
}
