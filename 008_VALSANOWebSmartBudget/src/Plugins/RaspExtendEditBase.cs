/*
 * Reduces and merges table rows keyed by their ACCOUNT2 and CORR2 values. ExecInit keeps one row
 * per key, the one with the most filled check fields, to build an edit view. ExecEdit writes the
 * check fields of an edited view back onto a copy of the source table. It drops source keys the
 * view no longer has and adds view keys the source lacks. A nastr of 0 makes both return the view
 * unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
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
    public class RaspExtendEditBase 
    {
        /// <summary>
        /// Fields counted by GetWeight and copied back by ExecEdit; any that are not columns of the
        /// table at hand are skipped.
        /// </summary>
        static readonly string[] m_checkFields = new string[] {"XPAYSTATUS", "XPAYCINCOME", "XPAYCATE", "XPAYREASON", "XPAYPERIOD", "XPAYINCNUMB", "XPAYINCDATE", "XPAYINCTYPE", "XPAY_STACK", "PAY_TYPE", "CPAY_TYPE", "SUMMA" };

        /// <summary>
        /// Key such as "401_202" from ACCOUNT2 "401" and CORR2 "202"; a null column value gives an
        /// empty part.
        /// </summary>
        private static string GetKey(DataRow row)
        {
            return String.Format("{0}_{1}", row["ACCOUNT2"], row["CORR2"]);
        }

        /// <summary>
        /// Counts check fields that exist in the row's table and are not empty, so a row weighs
        /// from 0 to 12.
        /// </summary>
        private static int GetWeight(DataRow row)
        {
            int res = 0;
            for(int i = 0; i < m_checkFields.Length; i++)
            {
                if(row.Table.Columns.IndexOf(m_checkFields[i]) >= 0 && !Misc.IsStringEmpty(row[m_checkFields[i]]))
                    res++;
            }
            return res;
        }
        
        /// <summary>
        /// Builds an empty table with the view's schema and adds, for each key in first-seen order,
        /// the heaviest row sharing that key.
        /// </summary>
        protected static object ExecInit(int nastr, DataTable viewData)
        {
            if (nastr == 0)
                return viewData;

            DataTable editTable = viewData.Copy();
            editTable.Rows.Clear();
            editTable.AcceptChanges();

            Hashtable processedStrings = new Hashtable();
            for (int i = 0; i < viewData.Rows.Count; i++)
            {
                DataRow row = viewData.Rows[i];

                string key = GetKey(row);
                if (processedStrings.ContainsKey(key))
                    continue;

                processedStrings.Add(key, "");
                
                int weight = GetWeight(row);

                // Later rows with the same key, compared case-insensitively, replace the pick only
                // when strictly heavier: weights 2, 5, 5 keep the second row.
                for (int j = i + 1; j < viewData.Rows.Count; j++)
                {
                    DataRow row1 = viewData.Rows[j];
                    string key1 = GetKey(row1);
                    
                    if(!key1.Equals(key, StringComparison.InvariantCultureIgnoreCase))
                        continue;

                    int weight1 = GetWeight(row1);
                    
                    if (weight1 > weight)
                    {
                        row = row1;
                        weight = weight1;
                    }
                }
                editTable.Rows.Add(row.ItemArray);
            }

            editTable.AcceptChanges();

            return editTable;
        }

        private static Hashtable GetKeyGroups(DataRowCollection rows)
        {
            Hashtable res = new Hashtable();
            
            foreach (DataRow row in rows)
            {
                string key = GetKey(row);

                List<DataRow> list;
                if(res.ContainsKey(key))
                {
                    list = (List<DataRow>)res[key];
                    list.Add(row);
                    continue;
                }

                (list = new List<DataRow>()).Add(row);
                res.Add(key, list);
            }
            
            return res;
        }


        /// <summary>
        /// Merges per key. Source copies whose key appears in the view get the check fields of that
        /// view group's first row, and other source rows are deleted. Whole view groups with
        /// unknown keys are appended, and AcceptChanges then commits all of it.
        /// </summary>
        protected static object ExecEdit(int nastr, DataTable viewData, DataTable srcTable)
        {
            if (nastr == 0)
                return viewData;

            // Only check fields that are columns of srcTable are copied; each is also read from
            // the view, so viewData needs those columns too.
            List<string> checkFields = new List<string>();
            foreach(string item in m_checkFields)
            {
                if(srcTable.Columns.IndexOf(item) >= 0)
                    checkFields.Add(item);
            }

            Hashtable srcKeyGroups = GetKeyGroups(viewData.Rows);
            
            DataTable res = srcTable.Copy();
            Hashtable resKeyGroups = GetKeyGroups(res.Rows);

            foreach (DictionaryEntry entry in resKeyGroups)
            {
                List<DataRow> resList = (List<DataRow>)entry.Value;
                if(srcKeyGroups.ContainsKey(entry.Key))
                {
                    List<DataRow> srcList = (List<DataRow>) srcKeyGroups[entry.Key];
                    foreach (DataRow resRow in resList)
                    {
                        foreach(string item in checkFields)
                        {
                            resRow[item] = srcList[0][item];
                        }
                    }
                    continue;
                }

                foreach (DataRow resRow in resList)
                {
                   resRow.Delete();
                }
            } // foreach (DictionaryEntry entry in resKeyGroups)
            
            foreach (DictionaryEntry entry in srcKeyGroups)
            {
                if (!resKeyGroups.ContainsKey(entry.Key))
                {
                    List<DataRow> srcList = (List<DataRow>)entry.Value;
                    foreach (DataRow srcRow in srcList)
                    {
                        // Rows are added by value array, so the view's column order must fit
                        // srcTable's.
                        res.Rows.Add(srcRow.ItemArray);
                    }
                }
            }
            // Accepting changes here also removes the rows marked deleted above from res.
            res.AcceptChanges();
            return res;
        }

    }

}
