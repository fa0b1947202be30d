/*
 * Fetches report data or saved report settings from a KSSmartService and returns them as a
 * DataSet, or uploads report settings to it. The factory methods set a save code, an optional
 * argument array and optional ReportControls. GetFromWebService picks the data call or the
 * settings call from the argument count, stores the DataSet in dsReport and wraps it in a
 * ServerResult. ReportControls, when set, are serialized and compressed before sending, and
 * replies are unpacked from bytes.
 */
using System;
using KSCommon;
using System.Data;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSCommon;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Classes;
using Allabex.Reports;
using System.Xml.Serialization;



namespace VALSANO.Web.SmartBudget.Classes
{
	public sealed class ReportManager: IManagableObject, ICacheable, IGetable, ILoadResult
	{
		
		#region Поля
		/// <summary>
		/// Holds the last DataSet, set by GetFromWebService or LoadCached.
		/// </summary>
		DataSet dsReport;
		readonly string m_saveCode = "";
		/// <summary>
		/// Fixed at true, since nothing assigns it after construction.
		/// </summary>
		readonly bool m_IsDownloadForced = true;
		ReportControls rc;
		bool m_isCacheable;
        ServerResult m_LoadResult;

        /// <summary>
        /// Stays empty when the (saveCode, rc1) factory is used, so GetFromWebService then takes
        /// the settings path, which reads indexes 0 to 2.
        /// </summary>
        string[] m_operationArguments = new string[0];
		
		#endregion

		ReportManager(string saveCode)
		{
			m_saveCode = saveCode;
		}

        public static ReportManager GetReportManager(string saveCode, string[] opArgs)
        {
            ReportManager rm = new ReportManager(saveCode);
            rm.m_operationArguments = opArgs;
            return rm;
        }

        public static ReportManager GetReportManager(string saveCode, string[] opArgs, ReportControls rc1)
        {
            ReportManager rm = new ReportManager(saveCode);
            rm.m_operationArguments = opArgs;
            rm.rc = rc1;
            return rm;
        }

        public static ReportManager GetReportManager(string saveCode, ReportControls rc1)
        {
            ReportManager rm = new ReportManager(saveCode);
            rm.rc = rc1;
            return rm;
        }		

		public void SaveReportSettings(KSSmartService service)
		{

			// Uses twenty times the configured service timeout; the timeout is set even if the
			// method returns early below.
			service.Timeout = SmartClientSettings.ServiceTimeout * 20;
			byte[] data = null;
			// Without controls nothing is sent to the service.
			if (this.rc == null) return;
			data = KSZipHandler.Compress(ObjectSerializer.Serialize(this.rc));
			bool result = service.SaveReportSettings(data, SmartClientSettings.ConnectionString);

			if (!result) ClientLogger.Error("Ошибка на сервисе при сохранении настроек отчета.");
		}
		public DataSet GetFromWebServiceReportData(KSSmartService service)
		{
			service.Timeout = SmartClientSettings.ServiceTimeout * 20;
			
			byte[] data = null;
			if (this.rc != null)
			{
				data = KSZipHandler.Compress(ObjectSerializer.Serialize(this.rc));
			}

			// Reads indexes 0 to 13, so the argument array must hold at least fourteen entries;
			// data stays null when rc is not set.
			ServerResult sr = service.GetReportData(
				m_operationArguments[0],
				m_operationArguments[1],
				m_operationArguments[2],
				m_operationArguments[3],
				m_operationArguments[4],
				m_operationArguments[5],
				m_operationArguments[6],
				m_operationArguments[7],
				m_operationArguments[8],
				m_operationArguments[9],
				m_operationArguments[10],
				m_operationArguments[11],
				m_operationArguments[12],
				m_operationArguments[13],
				data);

			// On failure the log gets the reply's L text and the caller gets null, not an
			// exception.
			if (!sr.S)
			{
				ClientLogger.Error("Ошибка на сервисе при получении отчета. " + sr.L);
				return null;
			}



			// The cast throws if the reply is not a ServerQueryResult, while a D that is not a
			// byte array gives null.
			byte[] b = ((ServerQueryResult)sr).D as byte[];
			if (b == null || b.Length == 0)
				return null;

			return Misc.UnPackData<DataSet>(b);
		}
		public DataSet GetFromWebServiceReportSettings(KSSmartService service)
		{

			// Uses five times the configured timeout for this settings request.
			service.Timeout = SmartClientSettings.ServiceTimeout * 5;

			ServerResult sr = service.GetReportSettings(
				SmartClientSettings.ConnectionString,
				m_operationArguments[0],
				m_operationArguments[1],
				m_operationArguments[2]);

			if (!sr.S)
			{
				ClientLogger.Error("Ошибка на сервисе при получении отчета. " + sr.L);
				return null;
			}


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
			// Data that is not a DataSet leaves dsReport null.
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
            // Four or more arguments select the report data call, which needs fourteen; for
            // example, three arguments select the settings call, which reads the first three.
            if (this.m_operationArguments.Length > 3)
                dsReport = this.GetFromWebServiceReportData(service);
            else
			    dsReport = this.GetFromWebServiceReportSettings(service);
			
			// A null DataSet from either path, whether from a service error or empty bytes,
			// becomes a failed result.
			return dsReport == null? 
				ServiceWrapper.GetResultObject(null, false): 
				ServiceWrapper.GetResultObject(dsReport, true);

		}

		#endregion
	}
}
