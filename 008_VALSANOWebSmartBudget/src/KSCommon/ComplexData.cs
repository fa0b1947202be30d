/*
 * Loads the user's organization and accounts as a DataSet, either from the web service by querying
 * corr_user_data or from a cache entry. Both paths run through Apply, which stores the set in
 * static fields that every instance shares and takes the title from the first row's corr_n column.
 * A null or table-less set is rejected and leaves the earlier state untouched. Until a load
 * succeeds, the static properties return their defaults.
 */
using System;
using System.Data;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.KSCommon
{
    /// <summary>
    /// Данные комплекса для пользователя: его организация и счета (corr_user_data). Название
    /// организации - заголовок главного окна. Кэшируется под именем "complexdata".
    /// </summary>
    public class ComplexData : IManagableObject, ICacheable, IGetable, ILoadResult
    {
        #region Поля

        /// <summary>
        /// These are static, so Loaded, Title and Data are shared by all instances. Only Apply
        /// writes them, and nothing here sets m_loaded back to false.
        /// </summary>
        private static bool m_loaded;
        private static string m_title = "";
        private static DataSet m_data;

        private bool m_isCacheable = true;

        #endregion

        #region Данные комплекса

        /// <summary>
        /// Данные загружены
        /// </summary>
        public static bool Loaded
        {
            get { return m_loaded; }
        }

        /// <summary>
        /// Заголовок комплекса (название организации пользователя)
        /// </summary>
        public static string Title
        {
            get { return m_title; }
        }

        /// <summary>
        /// Организация и счета пользователя
        /// </summary>
        public static DataSet Data
        {
            get { return m_data; }
        }

        /// <summary>
        /// Returns false without touching state when ds is null or has no tables; LoadCached then
        /// returns null and GetFromWebService reports a failure. A first table with no rows or no
        /// corr_n column still counts as loaded, just with an empty Title.
        /// </summary>
        private static bool Apply(DataSet ds)
        {
            if (ds == null || ds.Tables.Count == 0)
                return false;
            DataTable table = ds.Tables[0];
            m_title = table.Rows.Count > 0 && table.Columns.Contains("corr_n") ? Convert.ToString(table.Rows[0]["corr_n"]) : "";
            m_data = ds;
            m_loaded = true;
            return true;
        }

        #endregion

        #region IManagableObject, ICacheable

        public string GetSaveId()
        {
            return "complexdata";
        }

        public object LoadCached(object data)
        {
            // The as cast turns a cached value of any other type into null, so a wrong-typed entry
            // is rejected instead of throwing.
            return Apply(data as DataSet) ? data : null;
        }

        public bool IsDownloadForced
        {
            get { return SmartClientSettings.ForceComplexSettings; }
        }

        public bool IsCacheable
        {
            get { return m_isCacheable; }
            set { m_isCacheable = value; }
        }

        public Type[] GetSerializeTypes()
        {
            return new[] { typeof(DataSet) };
        }

        #endregion

        #region IGetable, ILoadResult

        public ServerResult GetFromWebService(KSSmartService service)
        {
            ServerQueryResult res = service.ExecutePackedDataSet(SmartClientSettings.ConnectionString,
                                                                 Misc.SerializeAndCompress("select * from corr_user_data()"));
            // A failed service result is returned unchanged, and the previous static state stays
            // in place.
            if (!res.S)
                return res;
            DataSet ds = Misc.UnPackData<DataSet>(res.D as byte[]);
            return Apply(ds)
                       ? ServiceWrapper.GetResultObject(ds, true)
                       : ServiceWrapper.GetResultObject(null, false, "Не получены данные комплекса.", "Пустая выборка corr_user_data");
        }

        public ServerResult LoadResult { get; set; }

        #endregion
    }
}
