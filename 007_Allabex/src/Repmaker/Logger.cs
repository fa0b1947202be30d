using System;

namespace Allabex.Repmaker
{
    /// <summary>
    /// Журнал генератора отчетов: пишет в общий журнал библиотеки (Allabex.Loggers.Logger)
    /// </summary>
    public static class Logger
    {
        public static void Debug(string message)
        {
            Allabex.Loggers.Logger.Debug(message);
        }

        public static void Error(string message)
        {
            Allabex.Loggers.Logger.Error(message);
        }

        public static void Error(string message, Exception e)
        {
            Allabex.Loggers.Logger.Error(message, e);
        }
    }
}
