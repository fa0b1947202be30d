/*
 * A settable data holder that TestConnection fills with web-service reachability, the SQL outcome,
 * error texts and the offline permission.
 */
namespace VALSANO.Web.SmartBudget.KSCommon
{
    public sealed class LoginResult
    {
        public bool WebServiceAccessible { get; set; }

        public string WebServiceAccessErrorMessage { get; set; }

        public SqlConnectResult SqlConnectResult { get; set; }

        public string SqlConnectErrorMessage { get; set; }

        public bool AllowOffline { get; set; }
    }
}
