using System;
using System.IO;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.Service;
using Xunit;

namespace SmartBudget.Tests
{
    /// <summary>
    /// Client tests share the client's static settings, so they run one at a time.
    /// </summary>
    [CollectionDefinition("Client", DisableParallelization = true)]
    public class ClientCollection
    {
    }

    /// <summary>
    /// The client's settings pointed at the running web service (SMARTBUDGET_SERVICE_PORT, 8080) and
    /// SQL Server stand-in (SMARTBUDGET_SQL_PORT, 14330) with a seeded user. The user's settings
    /// file, which Save writes, is put back afterwards.
    /// </summary>
    public sealed class ClientSession : IDisposable
    {
        private static readonly string SettingsPath = Path.Combine(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SmartBudget"), "settings.xml");

        private readonly string m_savedSettings;

        public ClientSession(string user, string password)
        {
            m_savedSettings = File.Exists(SettingsPath) ? File.ReadAllText(SettingsPath) : null;
            string servicePort = Environment.GetEnvironmentVariable("SMARTBUDGET_SERVICE_PORT") ?? "8080";
            string sqlPort = Environment.GetEnvironmentVariable("SMARTBUDGET_SQL_PORT") ?? "14330";
            SmartClientSettings.AppServer = "http://127.0.0.1:" + servicePort + "/KSSmartService.asmx";
            SmartClientSettings.SqlServer = "127.0.0.1," + sqlPort;
            SmartClientSettings.DataBase = "smartbudget";
            SmartClientSettings.UserName = user;
            SmartClientSettings.Password = password;
            SmartClientSettings.Authorized = false;
            ObjectManager.State = ManagerState.Working;
        }

        public void Dispose()
        {
            SmartClientSettings.Authorized = false;
            ObjectManager.State = ManagerState.Working;
            if (m_savedSettings != null)
                File.WriteAllText(SettingsPath, m_savedSettings);
            else if (File.Exists(SettingsPath))
                File.Delete(SettingsPath);
        }
    }
}
