/*
 * Wraps one log4net logger behind static level methods. The first call to any of them creates the
 * single instance through Current, configured from "log.config" mapped against the current
 * request. Each level method checks whether its level is enabled before calling ExtractInfo, so
 * disabled levels skip the stack lookup. Messages are prefixed with the client's address and host
 * and the calling file and method, so logging needs an active HttpContext.
 */
using System;

using log4net;
using log4net.Config;
using System.IO;
using System.Web;
using System.Diagnostics;

namespace VALSANO.Web.SmartBudget.Services
{
	public class Logger
	{
        private readonly ILog log;

        /// <summary>
        /// Private, so the only instance is the one Current creates, and log4net is configured once
        /// per instance.
        /// </summary>
        private Logger()
        {
            // Configure logging using XML file.
            XmlConfigurator.Configure(new FileInfo(HttpContext.Current.Server.MapPath("log.config")));

            this.log = LogManager.GetLogger("SmartBudget.Logging");
        }

        private static readonly Object syncRoot = new Object();//Создаем по лонку (заглушку) для синхробизации потокового доступа к статическому полю m_current

        private static volatile Logger m_current;//Поле изменено volatile - это значит что данные в нем будут обновляется всеми потоками

        /// <summary>
        /// Возвращает реализацию протокола()
        /// </summary>
        public static Logger Current
        {
            get
            {
                // The outer check avoids locking once the instance exists. The inner check stops
                // two threads that both saw null from building two loggers.
                if (m_current == null)
                {
                    lock (syncRoot)
                    {
                        if (m_current == null)
                        {
                            m_current = new Logger();
                        }
                    }
                }
                return m_current;
            }
        }
		
		public static void Debug(string message)
		{
            if (Current.log.IsDebugEnabled)
            {
                Current.log.Debug(ExtractInfo(message));
            }
		}

        public static void Info(string message)
        {
            if (Current.log.IsInfoEnabled)
            {
                Current.log.Info(ExtractInfo(message));
            }
        }

        public static void Warn(string message)
        {
            if (Current.log.IsWarnEnabled)
            {
                Current.log.Warn(ExtractInfo(message));
            }
        }

        public static void Error(string message, System.Exception e)
        {
            if (Current.log.IsErrorEnabled)
            {
                Current.log.Error(ExtractInfo(message), e);
            }
        }

        public static void Error(string message)
        {
            if (Current.log.IsErrorEnabled)
            {
                Current.log.Error(ExtractInfo(message));
            }
        }

        /// <summary>
        /// Logs only the exception message, with no caller prefix and no stack trace.
        /// </summary>
        public static void Error(Exception ex)
        {
            if (Current.log.IsErrorEnabled)
            {
                Current.log.Error(ex.Message);
            }
        }

        public static void Fatal(string message)
        {
            if (Current.log.IsFatalEnabled)
            {
                Current.log.Fatal(ExtractInfo(message));
            }
        }

        private static string ExtractInfo(string message)
        {
            // Frame 0 is ExtractInfo and frame 1 is the public Logger method, so frame 2 is the
            // code that called Logger. This holds only while ExtractInfo is called directly from
            // those methods.
            StackFrame callStack = new StackFrame(2, true);
            string methodName = callStack.GetMethod().ToString();
            string fileName = Path.GetFileName(callStack.GetFileName());

            // The output layout is "[address@host] [file - method] message".
            return string.Format("[{0}@{1}] [{2} - {3}] {4}",
                HttpContext.Current.Request.UserHostAddress,
                HttpContext.Current.Request.UserHostName,
                fileName, methodName, message);
        }
	}
}
