using System;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.KSCommon
{
    /// <summary>
    /// Крипто-настройки пользователя: идентификатор сертификата (NASTR_EDS_KEYID) и крипто-провайдер -
    /// алгоритм хэширования подписи (NASTR_ALGO_CRYPT). Сервис (GCrSts) отдает их строкой
    /// идентификатор$провайдер.
    /// </summary>
    public class CryptoSettings
    {
        /// <summary>
        /// Идентификатор сертификата в хранилище пользователя: отпечаток или имя субъекта
        /// </summary>
        public string CertID { get; set; }

        /// <summary>
        /// Крипто-провайдер: алгоритм хэширования подписи (SHA256, SHA1 ...)
        /// </summary>
        public string Provider { get; set; }

        /// <summary>
        /// Крипто-настройки текущего пользователя с сервиса; в D результата - CryptoSettings
        /// </summary>
        public static ServerResult GetCryptoSettings()
        {
            try
            {
                ServerGetResult getService = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!getService.S)
                {
                    return ServiceWrapper.GetResultObject(null, false, getService.U, getService.L);
                }
                ServerQueryResult result = getService.Service.GetCryptoSettings(SmartClientSettings.ConnectionString);
                if (!result.S)
                {
                    return result;
                }
                string[] values = (result.D as string ?? "").Split('$');
                result.D = new CryptoSettings { CertID = values[0], Provider = values.Length > 1 ? values[1] : "" };
                return result;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения крипто-настроек. ", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }
    }
}
