/*
 * Keeps user and connection settings in static properties that persist to settings.xml. The static
 * constructor sets defaults and then calls Load, so file values override them. Load and Save match
 * XML element names to public static properties by reflection, converting values with the
 * invariant culture. Password and Authorized are never written. Instead, a SHA-256 hash of user,
 * password, server and database is stored in a "connection" element, and HasConnectionString
 * compares against it. ConnectionString is rebuilt from the current properties on every read.
 */
using System;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.KSCommon
{
    /// <summary>
    /// Настройки пользователя и соединения. Хранятся в файле settings.xml в папке SmartBudget
    /// профиля пользователя: элемент на настройку, значение в атрибуте value.
    /// </summary>
    public static class SmartClientSettings
    {
        #region Поля

        /// <summary>
        /// The file lives in the roaming application data folder under SmartBudget. The two nested
        /// calls are needed because this form of Path.Combine takes only two parts.
        /// </summary>
        private static readonly string m_settingsPath = Path.Combine(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SmartBudget"), "settings.xml");

        /// <summary>
        /// Хэш сохраненной строки соединения (пользователь, пароль, сервер, база) для автономной работы
        /// </summary>
        private static string m_connectionHash = "";

        #endregion

        /// <summary>
        /// This runs once, before the first use of any member. Defaults are assigned before Load,
        /// so any property missing from the file keeps its default.
        /// </summary>
        static SmartClientSettings()
        {
            AppServer = "http://127.0.0.1:8080/KSSmartService.asmx";
            SqlServer = "127.0.0.1,14330";
            DataBase = "smartbudget";
            UserName = "";
            Password = "";
            ConnectionId = "";
            ReaderDllPath = "";
            PrimaryScannedPath = "";
            // The units differ: ConnectionTimeout is in seconds (30), while ServiceTimeout is in
            // milliseconds (100000, that is 100 s).
            ConnectionTimeout = 30;
            ServiceTimeout = 100000;
            TabbedMdiView = true;
            Load();
        }

        #region Соединение

        /// <summary>
        /// Адрес веб-сервиса
        /// </summary>
        public static string AppServer { get; set; }

        public static string SqlServer { get; set; }

        public static string DataBase { get; set; }

        public static string UserName { get; set; }

        /// <summary>
        /// Пароль в файл настроек не пишется
        /// </summary>
        public static string Password { get; set; }

        /// <summary>
        /// Таймаут соединения с SQL-сервером, сек.
        /// </summary>
        public static int ConnectionTimeout { get; set; }

        /// <summary>
        /// Таймаут веб-сервиса, мс
        /// </summary>
        public static int ServiceTimeout { get; set; }

        /// <summary>
        /// Строка соединения с SQL-сервером, которую получает каждый метод веб-сервиса
        /// </summary>
        public static string ConnectionString
        {
            get
            {
                // The builder composes the string from the current property values each time, so a
                // property change affects the next call with no refresh step. The password is
                // included here even though it is never saved.
                SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();
                csb.DataSource = SqlServer;
                csb.InitialCatalog = DataBase;
                csb.UserID = UserName;
                csb.Password = Password;
                csb.ConnectTimeout = ConnectionTimeout;
                return csb.ConnectionString;
            }
        }

        /// <summary>
        /// Пользователь прошел проверку соединения (или вошел в автономном режиме)
        /// </summary>
        public static bool Authorized { get; set; }

        /// <summary>
        /// Есть ли сохраненная строка соединения с такими параметрами (для автономной работы)
        /// </summary>
        public static bool HasConnectionString(string user, string pwd, string server, string db)
        {
            // An empty stored hash means nothing was remembered, so the result is false without
            // hashing. Otherwise all four values must match exactly, including case, to produce
            // the same hash.
            return m_connectionHash != "" && m_connectionHash == GetConnectionHash(user, pwd, server, db);
        }

        #endregion

        #region Прочие настройки

        /// <summary>
        /// Название комплекса на заставке формы логина
        /// </summary>
        public static string ComplexName
        {
            // This property has no setter, so Load ignores an element with this name and Save
            // never writes it.
            get { return "SmartBudget"; }
        }

        /// <summary>
        /// Ключ удаленного подключения (RAS)
        /// </summary>
        public static string ConnectionId { get; set; }

        public static string ReaderDllPath { get; set; }

        public static string PrimaryScannedPath { get; set; }

        public static bool TabbedMdiView { get; set; }

        public static bool KeepAlive { get; set; }

        public static bool Lan { get; set; }

        public static bool CompressPrimary { get; set; }

        public static bool ForceComplexSettings { get; set; }

        public static bool ForceDates { get; set; }

        public static bool ForceDocumentSchema { get; set; }

        public static bool ForceNavigator { get; set; }

        public static bool ForceToolbar { get; set; }

        public static bool RefreshDocumentList { get; set; }

        public static bool SaveServerDocs { get; set; }

        public static bool ShowConnectDialog { get; set; }

        public static bool SignPrimarySave { get; set; }

        /// <summary>
        /// Показывать вкладку "Дополнительно" в настройках
        /// </summary>
        public static bool ShowHiddenTab { get; private set; }

        #endregion

        #region Загрузка и сохранение

        /// <summary>
        /// Читает настройки из файла; при его отсутствии остаются значения по умолчанию
        /// </summary>
        public static void Load()
        {
            // With no file, this returns quietly and every property keeps its constructor default.
            if (!File.Exists(m_settingsPath)) return;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(m_settingsPath);
                foreach (XmlElement el in doc.DocumentElement.ChildNodes)
                {
                    string value = el.GetAttribute("value");
                    // The "connection" element carries the stored hash rather than a property, so
                    // it is handled before the reflection lookup.
                    if (el.Name == "connection")
                    {
                        m_connectionHash = value;
                        continue;
                    }
                    // The lookup is case-sensitive. Unknown element names and properties without a
                    // set accessor are skipped rather than treated as errors.
                    PropertyInfo pi = typeof(SmartClientSettings).GetProperty(el.Name, BindingFlags.Public | BindingFlags.Static);
                    if (pi == null || !pi.CanWrite) continue;
                    // Values are text such as "True" or "30". A value that cannot be converted
                    // throws into the catch below: elements already applied stay set, and later
                    // ones are not read.
                    pi.SetValue(null, Convert.ChangeType(value, pi.PropertyType, CultureInfo.InvariantCulture), null);
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка чтения настроек " + m_settingsPath, ex);
            }
        }

        /// <summary>
        /// Сохраняет настройки. storeConnection - запомнить текущую строку соединения для
        /// автономной работы (только для авторизованного пользователя).
        /// </summary>
        public static void Save(bool storeConnection)
        {
            // The hash is replaced only when both conditions hold. Otherwise the previously loaded
            // hash is written back unchanged.
            if (storeConnection && Authorized)
            {
                m_connectionHash = GetConnectionHash(UserName, Password, SqlServer, DataBase);
            }
            try
            {
                // CreateDirectory does nothing if the folder already exists, so the first save
                // also works.
                Directory.CreateDirectory(Path.GetDirectoryName(m_settingsPath));
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement("settings");
                doc.AppendChild(root);
                foreach (PropertyInfo pi in typeof(SmartClientSettings).GetProperties(BindingFlags.Public | BindingFlags.Static))
                {
                    // ShowHiddenTab has a private setter, so GetSetMethod() returns null and it is
                    // not saved. Password and Authorized are excluded by name.
                    if (!pi.CanWrite || pi.GetSetMethod() == null || pi.Name == "Password" || pi.Name == "Authorized") continue;
                    XmlElement el = doc.CreateElement(pi.Name);
                    // Writing with the invariant culture gives Load text it can convert back. A
                    // null string property is written as an empty value.
                    el.SetAttribute("value", Convert.ToString(pi.GetValue(null, null), CultureInfo.InvariantCulture));
                    root.AppendChild(el);
                }
                // The element is written even when the hash is empty; HasConnectionString then
                // returns false after the next Load.
                XmlElement conn = doc.CreateElement("connection");
                conn.SetAttribute("value", m_connectionHash);
                root.AppendChild(conn);
                // The whole file is replaced on each save, so settings not written above do not
                // survive.
                doc.Save(m_settingsPath);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка сохранения настроек " + m_settingsPath, ex);
            }
        }

        private static string GetConnectionHash(string user, string pwd, string server, string db)
        {
            using (SHA256 sha = SHA256.Create())
            {
                // Joining with "\n" keeps the four fields apart; for example, user "a" and
                // password "b" are hashed as "a\nb\n" followed by the server and database. The
                // 32-byte digest becomes a 44-character Base64 string.
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(string.Join("\n", new[] { user, pwd, server, db })));
                return Convert.ToBase64String(hash);
            }
        }

        #endregion
    }
}
