/*
 * Sets up a document's fields: every coordinate resolved from the purpose and dict aliases gets
 * the value 1, the ccorr and corr_n fields are disabled through GUI messages, and a request is
 * sent to find the cash account tab page. A null document raises an exception before anything
 * changes; otherwise the method returns null.
 */
using System;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.BrateVik;


namespace VALSANO.Web.SmartBudget.Plugins
{
    public class InitAccOthersBase 
    {
        protected static object Exec(Document doc)
        {
            if (doc == null)
                throw new Exception("Передан не инициализированный документ");

            String[][] aliases = doc.GetCallAliases("1.purpose, 1.dict");
            
            for(int i = 0; i < aliases.Length; i++)
            {
                DataCoordinates coord = new DataCoordinates(aliases[i][0], aliases[i][1]);
                doc.SetValue(coord, 1);
            }

            doc.SendMessage(GUISubMessage.SET_FLDENABLED, new GUISubMessageArg("1.ccorr", false));
            doc.SendMessage(GUISubMessage.SET_FLDENABLED, new GUISubMessageArg("1.corr_n", false));

            doc.SendMessage(GUISubMessage.FINDTABPAGE, new GUISubMessageArg("dict_account_page_cash", true));
            
            return null;
        }
    }
}
