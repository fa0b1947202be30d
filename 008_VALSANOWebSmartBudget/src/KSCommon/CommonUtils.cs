using System;
using System.Data;
using System.Deployment.Application;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Service;

namespace VALSANO.Web.SmartBudget.KSCommon
{
    /// <summary>
    /// Общие операции клиента с сервисом: версии, кэш, выборки, сообщения об ошибках
    /// </summary>
    public static class CommonUtils
    {
        /// <summary>
        /// Файл с номером версии кэша пользователя (счетчик CacheCounter сервиса)
        /// </summary>
        private const string CACHE_VERSION_FILE = "cache.version";

        #region Версии

        /// <summary>
        /// Версия БКС (RELEASE_NUMBER комплекса); пустая строка, если ее не удалось получить
        /// </summary>
        public static string GetBksVersion()
        {
            try
            {
                // Версию спрашивают и при входе, до авторизации
                ServerGetResult gsr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString, false);
                if (!gsr.S)
                {
                    ClientLogger.Error(string.Format("Ошибка получения версии БКС. {0}", gsr.L));
                    return "";
                }
                ServerQueryResult res = gsr.Service.GetBksVersion(SmartClientSettings.ConnectionString);
                if (!res.S)
                {
                    ClientLogger.Error(string.Format("Ошибка получения версии БКС. {0}", res.L));
                    return "";
                }
                return res.D == null ? "" : res.D.ToString();
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения версии БКС.", ex);
                return "";
            }
        }

        /// <summary>
        /// Обновляет программу, развернутую по сети (ClickOnce). true - обновление установлено и
        /// программу нужно перезапустить.
        /// </summary>
        public static bool IsClientUpdated()
        {
            if (!ApplicationDeployment.IsNetworkDeployed)
                return false;
            try
            {
                ApplicationDeployment deployment = ApplicationDeployment.CurrentDeployment;
                if (!deployment.CheckForUpdate())
                    return false;
                if (!deployment.Update())
                    return false;
                MessageBox.Show("Программа обновлена. Запустите ее снова.", "Обновление", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return true;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка обновления программы.", ex);
                return false;
            }
        }

        /// <summary>
        /// Сверяет версию кэша пользователя со счетчиком сервиса; устаревший кэш очищается
        /// (локальные документы остаются)
        /// </summary>
        public static void CheckCacheActual()
        {
            string versionFile = Path.Combine(Mapper.UserCachePath, CACHE_VERSION_FILE);
            try
            {
                int version = 0;
                if (File.Exists(versionFile))
                    int.TryParse(File.ReadAllText(versionFile).Trim(), out version);

                ServerGetResult gsr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!gsr.S)
                {
                    ClientLogger.Error(string.Format("Ошибка проверки версии кэша. {0}", gsr.L));
                    return;
                }
                ServerQueryResult res = gsr.Service.CheckCacheVersion(version);
                if (!res.S)
                {
                    ClientLogger.Error(string.Format("Ошибка проверки версии кэша. {0}", res.L));
                    return;
                }
                int serverVersion = Convert.ToInt32(res.D);
                // 0 - кэш актуален
                if (serverVersion <= 0)
                    return;
                ClientLogger.Debug(string.Format("Кэш устарел ({0} < {1}), очищаем.", version, serverVersion));
                Mapper.ClearUserCache(true);
                Directory.CreateDirectory(Mapper.UserCachePath);
                File.WriteAllText(versionFile, serverVersion.ToString());
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка проверки версии кэша.", ex);
            }
        }

        #endregion

        #region Выборки

        /// <summary>
        /// Выполняет запрос на сервере. Успешный результат - ServerQueryResult с DataSet в D.
        /// </summary>
        public static ServerResult GetDataSet(string sql)
        {
            try
            {
                ServerGetResult gsr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!gsr.S)
                    return ServiceWrapper.GetResultObject(null, false, gsr.U, gsr.L);
                ServerQueryResult res = gsr.Service.ExecutePackedDataSet(SmartClientSettings.ConnectionString, Misc.SerializeAndCompress(sql));
                if (!res.S)
                    return res;
                return ServiceWrapper.GetResultObject(Misc.UnPackData<DataSet>(res.D as byte[]), true);
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка выполнения запроса [{0}]", sql), ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }

        #endregion

        #region Сообщения об ошибках

        /// <summary>
        /// Показывает ошибку вызова сервиса. true - была ошибка.
        /// </summary>
        public static bool ShowErrMsg(VALSANO.Web.SmartBudget.KSPrimary.ServerResult result, string message)
        {
            if (result == null)
            {
                ClientLogger.Error(string.Format("{0}Нет результата.", message));
                return true;
            }
            return ShowErrMsg(result.S, result.U, result.L, message);
        }

        /// <summary>
        /// Показывает ошибку получения сервиса. true - была ошибка.
        /// </summary>
        public static bool ShowErrMsg(ServerGetResult result, string message)
        {
            if (result == null)
            {
                ClientLogger.Error(string.Format("{0}Нет результата.", message));
                return true;
            }
            return ShowErrMsg(result.S, result.U, result.L, message);
        }

        /// <summary>
        /// Показывает ошибку загрузки объекта. true - была ошибка; отмененная загрузка (нет объекта
        /// или результата) - тоже ошибка, но без сообщения.
        /// </summary>
        public static bool ShowErrMsg(ILoadResult obj, string message)
        {
            if (obj == null || obj.LoadResult == null)
            {
                ClientLogger.Debug(string.Format("{0}Загрузка не выполнялась.", message));
                return true;
            }
            return ShowErrMsg(obj.LoadResult, message);
        }

        private static bool ShowErrMsg(bool success, string userMessage, string logMessage, string message)
        {
            if (success)
                return false;
            ClientLogger.Error(string.Format("{0}{1}", message, logMessage));
            MessageBox.Show(string.Format("{0}{1}", message, userMessage), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return true;
        }

        #endregion

        #region Плагины

        /// <summary>
        /// Выполняет сценарий плагинов: XML, каждый элемент которого несет в тексте строку вызова
        /// плагина; не XML - сами строки вызова (по одной в строке)
        /// </summary>
        public static void ExecuteXmlPlugins(object sender, string xml, ArgumentResolverHandler argResolver)
        {
            if (Misc.IsStringEmpty(xml))
                return;
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(xml);
            }
            catch (XmlException)
            {
                Utils.ExecutePlugin(xml, null, argResolver);
                return;
            }
            foreach (XmlNode node in doc.DocumentElement.SelectNodes("descendant-or-self::*[not(*)]"))
            {
                if (!Misc.IsStringEmpty(node.InnerText))
                    Utils.ExecutePlugin(node.InnerText.Trim(), null, argResolver);
            }
        }

        #endregion
    }
}
