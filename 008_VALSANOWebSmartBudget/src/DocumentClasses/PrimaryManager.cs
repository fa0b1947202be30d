/*
 * Downloads a named primary document from the service and saves it as a local file. fileData[0] is
 * the document name and fileData[1] the requested local path; the bytes, decompressed when
 * CompressPrimary is set, go to a unique file name, and the result's D then carries that path
 * instead of the data.
 */
using System;
using System.IO;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.DocumentClasses {

	/// <summary>
	/// Менеджер первичных документов
	/// </summary>
	public static class PrimaryManager {
		#region Public methods

		public static ServerResult LoadPrimaryDocument(string[] fileData) {
			
			if(VALSANO.Web.SmartBudget.KSPrimary.Misc.IsStringEmpty(fileData[0])) {
				return ServiceWrapper.GetResultObject(null, false, "Не задано имя файла первичного документа", "Не задано имя файла первичного документа");
			}
			ServerGetResult getServiceResult = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
			if(!getServiceResult.S) {
				return getServiceResult;
			}
			ServerQueryResult qr=getServiceResult.Service.GetPrimaryDocument(SmartClientSettings.ConnectionString,fileData[0],SmartClientSettings.CompressPrimary);
			if(!qr.S) {
				ClientLogger.Error(string.Format("Ошибка получения первичного документа на сервисе: {0}", qr.L));
				return qr;
			}
			FileStream fs = null;
			try {
				string uniqueFileName = Utils.GetUniqueFileName(fileData[1]);
				fs = new FileStream(uniqueFileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
				byte[] buffer = (byte[])qr.D;
				// Uses the same flag that was sent to the service, so compressed downloads are
				// unpacked before writing.
				if(SmartClientSettings.CompressPrimary) {
					buffer = KSZipHandler.Decompress(buffer);
				}
				fs.Write(buffer, 0, buffer.Length);
				// On success the caller gets the saved file's path, not the bytes.
				qr.D = uniqueFileName;
			} catch(Exception ex) {
				ClientLogger.Error(string.Format("Ошибка при записи файла {0}", fileData[0]), ex);
				qr=(ServerQueryResult)ServiceWrapper.GetResultObject(null, ex);
			}
			finally {
				// fs stays null if building the unique name or opening the stream throws.
				if(fs!=null) {
					fs.Close();
				}
			}
			return qr;
		}
		#endregion
	}
}
