/*
 * Loads the relation tree for one operation number and edits the operation fields of a document.
 * GetRelation passes this object to ObjectManager.PrepareManager, calls Load, and then reads
 * LoadResult. GetFromWebService builds the SELECT_OPER_RELATION query from the stored number. The
 * static ChangeOperation family either lets the user pick a row from the DICTIONARY_OPER_PROV
 * dictionary or uses four DBNull values. It writes OPER, OPER_SNAME, CDEBIT and CCREDIT into the
 * current row or into every row of an alias.
 */
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Service;
using KSCommon.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

namespace VALSANO.Web.SmartBudget.Forms
{
    public class OperationTree : IGetable, ILoadResult
    {
        /// <summary>
        /// Set once in the constructor and used both in the SQL text and in log messages.
        /// </summary>
        private readonly string m_operationNum = "";

        public OperationTree(string opNum)
        {
            m_operationNum = opNum;
        }

        /// <summary>
        /// Returns null when no manager can be prepared. Otherwise it returns the value found in
        /// LoadResult after Load, logging L when S is false.
        /// </summary>
        public ServerResult GetRelation()
        {
            try
            {
                ObjectManager om = ObjectManager.PrepareManager(this);
                if (om == null)
                    return null;
                om.Load();
                // If LoadResult were still null here, reading S would throw, and the catch would
                // turn that into an error result.
                if (!LoadResult.S)
                    ClientLogger.Error("Ошибка на сервисе при получении дерева операций." + LoadResult.L);
                return LoadResult;
            }
            catch (Exception e)
            {
                ClientLogger.Error(
                    string.Format("Ошибка получения дерева операций для operNum={0}", m_operationNum),
                    e);
                return ServiceWrapper.GetResultObject(null, e);
            }
        }

        /// <summary>
        /// Returns null when the text at coords is null or the dictionary fails to load. After the
        /// dialog it returns the chosen values, or an array whose first item is "" when nothing was
        /// chosen.
        /// </summary>
        public static string[] ShowSelectForm(IDocBase doc, IDataCoordinates coords)
        {
            if (doc == null)
                throw new ArgumentNullException("doc", "Не инициализирован документ.");
            string oper = doc.GetText(coords);
            if (oper == null)
                return null;
            // The four slots follow the column order OPER, OPER_SNAME, CDEBIT, CCREDIT, which
            // ChangeOperation reads as indexes 0 to 3.
            string[] strings = new string[4];
            const string tableName = "DICTIONARY_OPER_PROV";
            Dictionary operDict =
                Dictionary.PrepareDictionary(tableName, new[] { "OPER", "OPER_SNAME", "CDEBIT", "CCREDIT" });
            if (!operDict.GetDictionaryWithProgress())
                return null;
            operDict.MarkerEnabled = false;
            operDict.Show();
            if (operDict.Values != null)
                strings = operDict.Values;
            else
                strings[0] = "";
            return strings;
        }

        /// <summary>
        /// resetMode skips the dialog and writes four DBNull values. changeActive writes only at
        /// coords, otherwise every row of coords.Alias is written.
        /// </summary>
        private static bool ChangeOperation(IDocBase doc, IDataCoordinates coords, bool resetMode, bool changeActive)
        {
            try
            {
                object[] vals = resetMode ? new object[] { DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value } : ShowSelectForm(doc, coords);
                // Null from the dialog means no change and returns false. An empty OPER after a
                // pick returns true with nothing written. Reset values are DBNull, so they skip
                // that check.
                if (vals == null)
                    return false;
                if (!resetMode)
                {
                    if (Misc.IsStringEmpty(vals[0]))
                        return true;
                }
                if (changeActive)
                {
                    doc.SetValue(coords, vals[0]);
                    // OPER_SNAME is written only if the column exists. CDEBIT and CCREDIT are
                    // always written, by changing Field on the same copied coordinate.
                    IDataCoordinates coord2 = coords.SmartCopy(coords.Alias, "OPER_SNAME");
                    if (doc.HasColumn(coord2))
                        doc.SetValue(coord2, vals[1]);
                    coord2.Field = "CDEBIT";
                    doc.SetValue(coord2, vals[2]);
                    coord2.Field = "CCREDIT";
                    doc.SetValue(coord2, vals[3]);
                }
                else
                {
                    // Field is reset to coords.Field on each pass because the previous row left it
                    // at CCREDIT. For example, with 3 rows, rows 0, 1 and 2 each get all four
                    // values.
                    int recCount = doc.GetRowCount(coords.Alias);
                    MultiRowCoord coord = new MultiRowCoord(coords.Alias, "");
                    for (int i = 0; i < recCount; i++)
                    {
                        coord.RowNum = i;
                        coord.Field = coords.Field;
                        doc.SetValue(coord, vals[0]);
                        coord.Field = "OPER_SNAME";
                        if (doc.HasColumn(coord))
                            doc.SetValue(coord, vals[1]);
                        coord.Field = "CDEBIT";
                        doc.SetValue(coord, vals[2]);
                        coord.Field = "CCREDIT";
                        doc.SetValue(coord, vals[3]);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                ClientLogger.Error("Ошибка изменения(сброса) операции", e);
            }
            // Exceptions are logged and turned into false, so callers cannot tell a failure from a
            // cancelled dialog.
            return false;
        }

        /// <summary>
        /// The four public wrappers only fix the two flags: Change uses (false, true), ChangeAll
        /// uses (false, false), Reset uses (true, true), and ResetAll uses (true, false).
        /// </summary>
        public static bool ChangeOperation(IDocBase doc, IDataCoordinates coords)
        {
            return ChangeOperation(doc, coords, false, true);
        }

        public static bool ChangeOperationAll(IDocBase doc, IDataCoordinates coords)
        {
            return ChangeOperation(doc, coords, false, false);
        }

        public static bool ResetOperation(IDocBase doc, IDataCoordinates coords)
        {
            return ChangeOperation(doc, coords, true, true);
        }

        public static bool ResetOperationAll(IDocBase doc, IDataCoordinates coords)
        {
            return ChangeOperation(doc, coords, true, false);
        }

        public ServerResult GetFromWebService(KSSmartService service)
        {
            ClientLogger.Debug("Получение дерева операций через Web сервис");
            try
            {
                // Single quotes are doubled, so O'K becomes 'O''K'. A null number is sent as an
                // empty string, and the second argument is always 0.
                String sql = String.Format("exec SELECT_OPER_RELATION '{0}', 0", (m_operationNum ?? "").Replace("'", "''"));

                return CommonUtils.GetDataSet(sql);
            }
            catch (Exception e)
            {
                ClientLogger.Error(
                    string.Format("Ошибка получения дерева операций для operNum={0} через Web-сервис", m_operationNum), e);
                return ServiceWrapper.GetResultObject(null, e);
            }
        }

        #region IGetable impl.

        public ServerResult LoadResult { get; set; }

        #endregion
    }
}
