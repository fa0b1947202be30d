/*
 * Fetches a composite report's settings, or one of its variants, from the service as a DataSet;
 * which one depends on how many operation arguments it was created with. GetReportManager stores
 * the save code and the arguments. GetFromWebService then calls GetNewReportSettings for four or
 * more arguments and GetNewReportVariant otherwise, with the service timeout raised fivefold. A
 * failure or an empty payload yields a failed result with no data, while LoadCached takes a
 * DataSet from the cache instead.
 */
using System;
using System.Data;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Настройки составного отчета (SQUERY) и его вариантов с сервиса: то же, что ReportManager для
    /// отчетов старого вида. Экземпляры - только из GetReportManager.
    /// </summary>
    public sealed class NewReportManager : IManagableObject, ICacheable, IGetable, ILoadResult
    {
        #region Поля
        /// <summary>
        /// Holds the last DataSet loaded from either the service or the cache.
        /// </summary>
        DataSet dsReport;
        readonly string m_saveCode = "";
        /// <summary>
        /// Fixed at true and never changed.
        /// </summary>
        readonly bool m_IsDownloadForced = true;
        /// <summary>
        /// False by default, until a caller sets IsCacheable.
        /// </summary>
        bool m_isCacheable;
        ServerResult m_LoadResult;

        string[] m_operationArguments = new string[0];
        #endregion

        NewReportManager(string saveCode)
        {
            m_saveCode = saveCode;
        }

        /// <summary>
        /// Четыре аргумента (узел навигатора, вариант, пользователь, код отчета) - настройки отчета;
        /// три (отчет, вариант, пользователь) - вариант отчета
        /// </summary>
        public static NewReportManager GetReportManager(string saveCode, string[] opArgs)
        {
            NewReportManager rm = new NewReportManager(saveCode);
            // The array is stored by reference, not copied, so later changes by the caller are
            // seen here.
            rm.m_operationArguments = opArgs;
            return rm;
        }

        /// <summary>
        /// Настройки отчета: элементы и их свойства, варианты, отборы, деревья, пользователь (GNRpSs)
        /// </summary>
        public DataSet GetFromWebServiceReportSettings(KSSmartService service)
        {
            // Sets the timeout on the passed service object itself and never restores it, so it
            // stays raised for later calls on that object; a setting of 60000 becomes 300000.
            service.Timeout = SmartClientSettings.ServiceTimeout * 5;

            ServerResult sr = service.GetNewReportSettings(
                SmartClientSettings.ConnectionString,
                m_operationArguments[0],
                m_operationArguments[1],
                m_operationArguments[2],
                m_operationArguments[3]);

            return UnpackResult(sr, "Ошибка на сервисе при получении настроек отчета. ");
        }

        /// <summary>
        /// Вариант отчета: его элементы, их свойства и отборы (GNRpV)
        /// </summary>
        public DataSet GetFromWebServiceReportVariant(KSSmartService service)
        {
            service.Timeout = SmartClientSettings.ServiceTimeout * 5;

            ServerResult sr = service.GetNewReportVariant(
                SmartClientSettings.ConnectionString,
                m_operationArguments[0],
                m_operationArguments[1],
                m_operationArguments[2]);

            return UnpackResult(sr, "Ошибка на сервисе при получении варианта отчета. ");
        }

        private static DataSet UnpackResult(ServerResult sr, string error)
        {
            // A service failure is logged together with the message in L and yields null; a
            // successful result with no bytes also yields null, without logging.
            if (!sr.S)
            {
                ClientLogger.Error(error + sr.L);
                return null;
            }

            // A successful result is cast to ServerQueryResult to reach the packed bytes in D.
            byte[] b = ((ServerQueryResult)sr).D as byte[];
            if (b == null || b.Length == 0)
                return null;

            return Misc.UnPackData<DataSet>(b);
        }

        public bool IsDownloadForced
        {
            get
            {
                return m_IsDownloadForced;
            }
        }

        #region ICacheable Members

        public bool IsCacheable
        {
            get
            {
                return m_isCacheable;
            }
            set
            {
                m_isCacheable = value;
            }
        }

        public Type[] GetSerializeTypes()
        {
            return new Type[] { typeof(DataSet) };
        }

        #endregion

        #region IManagableObject Members

        public string GetSaveId()
        {
            return m_saveCode;
        }

        public object LoadCached(object data)
        {
            dsReport = data as DataSet;
            return dsReport;
        }

        public ServerResult LoadResult
        {
            get
            {
                return m_LoadResult;
            }
            set
            {
                m_LoadResult = value;
            }
        }

        #endregion

        #region IGetable Members

        public ServerResult GetFromWebService(KSSmartService service)
        {
            // Four or more arguments select the settings request. Three or fewer select the
            // variant request, which reads indexes 0 to 2.
            if (m_operationArguments.Length > 3)
                dsReport = GetFromWebServiceReportSettings(service);
            else
                dsReport = GetFromWebServiceReportVariant(service);

            // A null DataSet, whether from a failure or an empty payload, is reported as a failed
            // result with no data.
            return dsReport == null ?
                ServiceWrapper.GetResultObject(null, false) :
                ServiceWrapper.GetResultObject(dsReport, true);
        }

        #endregion
    }
}
