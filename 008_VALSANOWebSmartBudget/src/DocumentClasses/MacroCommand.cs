using System;
using System.Data;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Команды документа, выполняемые на сервере
    /// </summary>
    public static class MacroCommand
    {
        /// <summary>
        /// Заполняет документ выборкой процедуры сервера: exec function link, param. Таблица
        /// выборки с именем таблицы документа заменяет ее строки; иначе первая таблица выборки
        /// заменяет строки таблицы alias (номер или имя таблицы документа).
        /// </summary>
        /// <param name="document">документ</param>
        /// <param name="alias">таблица документа для первой таблицы выборки</param>
        /// <param name="function">процедура сервера</param>
        /// <param name="link">линк документа</param>
        /// <param name="param">параметр процедуры (литерал SQL)</param>
        /// <param name="fields">не используется (поля берутся по именам колонок выборки)</param>
        public static void BindDsF(Document document, string alias, string function, string link, string param, string fields)
        {
            if (Misc.IsStringEmpty(function))
                return;
            string sql = string.Format("exec {0} {1}, {2}", function.Trim(), Document.ToSqlLiteral(link), Misc.IsStringEmpty(param) ? "NULL" : param);
            ClientLogger.Debug(string.Format("Заполняем документ [{0}, {1}]: {2}", document.Schema.ObjectCode, document.Link, sql));
            ServerResult result = CommonUtils.GetDataSet(sql);
            if (CommonUtils.ShowErrMsg(result, "Ошибка заполнения документа. "))
                return;
            DataSet ds = ((ServerQueryResult)result).D as DataSet;
            if (ds == null || ds.Tables.Count == 0)
                return;
            bool loaded = false;
            foreach (DataTable table in ds.Tables)
            {
                if (document.HasTable(table.TableName))
                {
                    document.LoadTable(table.TableName, table);
                    loaded = true;
                }
            }
            if (!loaded && !Misc.IsStringEmpty(alias))
                document.LoadTable(alias, ds.Tables[0]);
            else if (!loaded)
                MessageBox.Show("Нет данных для заполнения документа.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
