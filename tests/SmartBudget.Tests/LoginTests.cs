/*
 * Checks three outcomes of LoginManager.TestConnection under a ClientSession. Seeded credentials
 * reach both the service and SQL Server. A wrong password reaches the service but is refused by
 * the database, with no offline access. An unreachable service after a stored login allows offline
 * work.
 */
using VALSANO.Web.SmartBudget.BrateVik;
using VALSANO.Web.SmartBudget.KSCommon;
using Xunit;

namespace SmartBudget.Tests
{
    /// <summary>
    /// LoginManager.TestConnection as FormLogin calls it, against the running web service and SQL
    /// Server stand-in with the seeded users.
    /// </summary>
    [Collection("Client")]
    public class LoginTests
    {
        [Fact]
        public void SeededUserLogsIn()
        {
            using (new ClientSession("operator", "operator"))
            {
                LoginResult result = LoginManager.TestConnection();

                Assert.True(result.WebServiceAccessible);
                Assert.Equal(SqlConnectResult.Accessible, result.SqlConnectResult);
            }
        }

        [Fact]
        public void WrongPasswordIsLoginFailed()
        {
            using (new ClientSession("operator", "wrong-password"))
            {
                LoginResult result = LoginManager.TestConnection();

                Assert.True(result.WebServiceAccessible);
                Assert.Equal(SqlConnectResult.InvalidUserOrPassword, result.SqlConnectResult);
                // A refused password gives no offline access.
                Assert.False(result.AllowOffline);
            }
        }

        [Fact]
        public void ServiceDownWithStoredConnectionAllowsOffline()
        {
            using (new ClientSession("operator", "operator"))
            {
                // A login that worked once stores its connection for offline work
                SmartClientSettings.Authorized = true;
                // Save(true) runs while Authorized is true, so the connection is stored. Only then
                // is Authorized cleared and the service address moved to port 1 on the local host,
                // where the call fails.
                SmartClientSettings.Save(true);
                SmartClientSettings.Authorized = false;
                SmartClientSettings.AppServer = "http://127.0.0.1:1/KSSmartService.asmx";

                LoginResult result = LoginManager.TestConnection();

                Assert.False(result.WebServiceAccessible);
                Assert.Equal(SqlConnectResult.Failed, result.SqlConnectResult);
                Assert.True(result.AllowOffline);
            }
        }
    }
}
