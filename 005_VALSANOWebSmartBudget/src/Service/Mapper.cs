using System;
using System.IO;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;

namespace VALSANO.Web.SmartBudget.Service
{
    /// <summary>
    /// Папки клиента. Общая папка - SmartBudget в локальных данных профиля пользователя Windows;
    /// в ней Data (локальные данные: кэш каждого пользователя базы), Backups и Temp.
    /// </summary>
    public static class Mapper
    {
        #region Общие папки

        /// <summary>
        /// Общая папка данных клиента
        /// </summary>
        public static string BasePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SmartBudget"); }
        }

        /// <summary>
        /// Локальные данные (кэши пользователей с их локальными документами); их ежедневно архивирует навигатор
        /// </summary>
        public static string CommonDataPath
        {
            get { return Path.Combine(BasePath, "Data"); }
        }

        /// <summary>
        /// Архивы локальных данных
        /// </summary>
        public static string BackupsPath
        {
            get { return Path.Combine(BasePath, "Backups"); }
        }

        /// <summary>
        /// Временные файлы
        /// </summary>
        public static string TemporaryPath
        {
            get { return Path.Combine(BasePath, "Temp"); }
        }

        #endregion

        #region Кэш текущего пользователя

        /// <summary>
        /// Кэш текущего пользователя: папка сервер_база_пользователь в локальных данных
        /// </summary>
        public static string UserCachePath
        {
            get
            {
                string name = string.Format("{0}_{1}_{2}", SmartClientSettings.SqlServer, SmartClientSettings.DataBase, SmartClientSettings.UserName);
                foreach (char c in Path.GetInvalidFileNameChars())
                    name = name.Replace(c, '_');
                return Path.Combine(CommonDataPath, name);
            }
        }

        /// <summary>
        /// Схемы документов
        /// </summary>
        public static string SchemesPath
        {
            get { return Path.Combine(UserCachePath, "Schemes"); }
        }

        /// <summary>
        /// Панели инструментов
        /// </summary>
        public static string ToolbarsPath
        {
            get { return Path.Combine(UserCachePath, "Toolbars"); }
        }

        /// <summary>
        /// Локальные документы
        /// </summary>
        public static string LocalDocsPath
        {
            get { return Path.Combine(UserCachePath, "LOCALDOCS"); }
        }

        /// <summary>
        /// Дополнительные реквизиты
        /// </summary>
        public static string AdditionalEntriesPath
        {
            get { return Path.Combine(UserCachePath, "ADDITIONAL_DATA"); }
        }

        /// <summary>
        /// Протоколы
        /// </summary>
        public static string ProtocolsPath
        {
            get { return Path.Combine(UserCachePath, "PROTOCOLS"); }
        }

        /// <summary>
        /// Данные отчетов (DBF)
        /// </summary>
        public static string DBFPath
        {
            get { return Path.Combine(UserCachePath, "DBF"); }
        }

        /// <summary>
        /// Схемы отчетов: шаблоны и модули, загруженные с сервера (папка создается при обращении)
        /// </summary>
        public static string ReportsPath
        {
            get
            {
                string path = Path.Combine(UserCachePath, "Reps");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Результаты генератора отчетов
        /// </summary>
        public static string RepGenPath
        {
            get { return Path.Combine(UserCachePath, "RepGens"); }
        }

        #endregion

        #region Очистка

        /// <summary>
        /// Удаляет папку протоколов текущего пользователя, если это возможно
        /// </summary>
        public static void ClearProtocolsDirectory()
        {
            try
            {
                if (Directory.Exists(ProtocolsPath))
                    Directory.Delete(ProtocolsPath, true);
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Не удалось удалить папку протоколов [{0}]", ProtocolsPath), ex);
            }
        }

        /// <summary>
        /// Очищает кэш текущего пользователя
        /// </summary>
        /// <param name="keepLocalDocuments">не трогать локальные (не отправленные на сервер) документы</param>
        public static void ClearUserCache(bool keepLocalDocuments)
        {
            string cachePath = UserCachePath;
            if (!Directory.Exists(cachePath))
                return;
            foreach (string dir in Directory.GetDirectories(cachePath))
            {
                if (keepLocalDocuments && Path.GetFileName(dir).Equals("LOCALDOCS", StringComparison.InvariantCultureIgnoreCase))
                    continue;
                try
                {
                    Directory.Delete(dir, true);
                }
                catch (Exception ex)
                {
                    ClientLogger.Error(string.Format("Не удалось удалить папку кэша [{0}]", dir), ex);
                }
            }
            foreach (string file in Directory.GetFiles(cachePath))
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception ex)
                {
                    ClientLogger.Error(string.Format("Не удалось удалить файл кэша [{0}]", file), ex);
                }
            }
        }

        #endregion
    }
}
