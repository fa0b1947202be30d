namespace VALSANO.Web.SmartBudget.KSCommon
{
    /// <summary>
    /// Результат проверки соединения с SQL-сервером. Accessible и InvalidUserOrPassword - те же
    /// значения под именами, которые читает форма логина.
    /// </summary>
    public enum SqlConnectResult
    {
        Success,
        LoginFailed,
        Failed,
        Accessible = Success,
        InvalidUserOrPassword = LoginFailed
    }
}
