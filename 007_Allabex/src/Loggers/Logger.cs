/*
 * Routes messages through one shared log4net logger, prefixing each with the user name and the
 * calling file and method. Current creates the single instance lazily under a lock. Its ILog must
 * be assigned through Log before any static logging method runs, since those methods read it
 * without a null check.
 */
using System;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Diagnostics;
using log4net;
using log4net.Config;

namespace Allabex.Loggers {
    public class Logger {
        #region Members & Main Declaration
        private log4net.ILog log;
        /// <summary>
        /// Volatile so that the unlocked null check in Current never sees a partly built instance.
        /// </summary>
        private static volatile Logger m_current = null;
        private static object syncRoot = new Object();

        public static string configPath;
        public static string userName;

        public log4net.ILog Log {
            get { return log; }
            set { log = value; }
        }

        private Logger() {
        }

        public static Logger Current {
            get {
                if (m_current == null) {
                    lock (syncRoot) {
                        // Checked again inside the lock in case another thread created the
                        // instance while this one waited.
                        if (m_current == null)
                            m_current = new Logger();

                    }
                }
                return m_current;
            }
        }
        #endregion

        #region Logging Functions

        public static void Debug(string message) {
            // Testing the level first skips the stack walk and formatting when Debug is off.
            if (Current.log.IsDebugEnabled)
                Current.log.Debug(ExtractInfo(message));
        }

        public static void Info(string message) {
            if (Current.log.IsInfoEnabled)
                Current.log.Info(ExtractInfo(message));
        }

        public static void Warn(string message) {
            if (Current.log.IsWarnEnabled)
                Current.log.Warn(ExtractInfo(message));
        }

        public static void Error(string message, Exception e) {
            if (Current.log.IsErrorEnabled)
                Current.log.Error(ExtractInfo(message), e);
        }

        public static void Error(string message) {
            if (Current.log.IsErrorEnabled)
                Current.log.Error(ExtractInfo(message));
        }

        public static void Fatal(string message) {
            if (Current.log.IsFatalEnabled)
                Current.log.Fatal(ExtractInfo(message));
        }

        private static string ExtractInfo(string message) {

            // Frame 0 is this method and frame 1 is the public logging method, so frame 2 is the
            // caller being reported.
            StackFrame stackFrame = new StackFrame(2, true);
            string methodName = stackFrame.GetMethod().ToString();
            string fileName = Path.GetFileName(stackFrame.GetFileName());
            return string.Format("[{0}][{1} - {2}] {3}", userName, fileName, methodName, message);
        }
        #endregion
    }
}
