using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using VALSANO.Web.SmartBudget.KSPrimary;
using log4net;
using Application = System.Windows.Forms.Application;

namespace VALSANO.Web.SmartBudget.KSBase
{
    /// <summary>
    /// Клиентский логер.    
    /// </summary>
    public class ClientLogger
    {
        /// <summary>
        /// Guards only the one-time creation of the singleton.
        /// </summary>
        static readonly object syncRoot = new Object(); //Синхронизация доступа к логгеру.
        /// <summary>
        /// The config file sits next to the executable; both reading and the level setter use this
        /// same path.
        /// </summary>
        static readonly String configFileName = String.Format("{0}{1}{2}", Application.StartupPath, Path.DirectorySeparatorChar,"log.config"); //Имя конфигурационного файла.
        /// <summary>
        /// volatile makes the instance fully published before other threads see it outside the
        /// lock.
        /// </summary>
        static volatile ClientLogger m_current;       //Экземпляр синглетона.
        readonly ILog log;                            //Логгер.

        /// <summary>
        /// Конструктор класса. 
        /// </summary>
        private ClientLogger()
        {
            //Получаем фкйл конфигурации логгера.
            log4net.Config.XmlConfigurator.ConfigureAndWatch(new FileInfo(configFileName));
            // This logger name must match the logger node that SetLogLevel looks for in the config
            // file.
            log = LogManager.GetLogger("SmartBudget.Logging");

            // Gives the same log4net logger to the Allabex logging library.
            Allabex.Loggers.Logger.Current.Log = log;
        }

        /// <summary>
        /// Установка текущего уровня логирования через свойство конфигурации.
        /// </summary>
        public static string LogLevel
        {
            // Reports only DEBUG, ERROR or OFF; the INFO and WARN levels are reported as ERROR.
            get
            {
                return GetLogLevel();
            }
            
            set 
            { 
                // Edits the config file rather than the live logger; ConfigureAndWatch picks up
                // the change when the file is saved.
                SetLogLevel(value); 
            }
        }

        /// <summary>
        /// Установка текущего уровня логирования.
        /// </summary>
        /// <param name="logLevel">Новое значение уровня логирования.</param>
        private static void SetLogLevel(string logLevel)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(configFileName);
                XmlNode node = doc.SelectSingleNode("//logger[@name = 'SmartBudget.Logging']");
                if (node != null)
                {
                    XmlNode levelNode = node.SelectSingleNode("level");
                    if (levelNode != null)
                    {
                        // Throws if the level node has no value attribute; the catch below then
                        // logs the error.
                        levelNode.Attributes["value"].Value = logLevel;
                    }
                }
                // The file is saved even when no matching node was found, leaving it unchanged in
                // content.
                doc.Save(configFileName);
            }
            catch (Exception ex)
            {
                // Logs through the same logger, which creates the singleton if it does not exist
                // yet.
                Error("Произошла ошибка при смене уровня логгирования", ex);
            }
        }

        /// <summary>
        /// Получение текущего уровня логгирования.
        /// </summary>
        /// <returns></returns>
        private static string GetLogLevel()
        {
            if (Current.log.IsDebugEnabled)
            {
                return "DEBUG";
            }
            if (Current.log.IsErrorEnabled)
            {
                return "ERROR";
            }
            return "OFF";
        }

        /// <summary>
        /// Возвращает ссылку на экземпляр класса.
        /// </summary>
        public static ClientLogger Current
        {
            get
            {
                // Outer check skips the lock on every call after the first.
                if (m_current == null) //Если мы еще не создали экземпляр класса, то создаем его.
                {
                    lock (syncRoot)
                    {
                        if (m_current == null) //Double-Check Locking что б создавать один экземпляр ClientLogger.
                        {
                            m_current = new ClientLogger();                            
                        }
                    }
                }

                return m_current;
            }
        }

        /// <summary>
        /// Логирование уровня Debug.
        /// </summary>
        /// <param name="message">Сообщение.</param>
        public static void Debug(string message)
        {
            if (Current.log.IsDebugEnabled)
            {
                Current.log.Debug(ExtractInfo(message));
            }
        }

        /// <summary>
        /// Логирование уровня Info.
        /// </summary>
        /// <param name="message">Сообщение.</param>
        public static void Info(string message)
        {            
            if (Current.log.IsInfoEnabled)
            {
                Current.log.Info(ExtractInfo(message));                
            }
        }

        /// <summary>
        /// Логирование уровня Warn.
        /// </summary>
        /// <param name="message">Сообщение.</param>
        public static void Warn(string message)
        {
            if (Current.log.IsWarnEnabled)
            {
                Current.log.Warn(ExtractInfo(message));
            }
        }

        /// <summary>
        /// Логирование уровня Error.
        /// </summary>
        /// <param name="message">Сообщение.</param>
        /// <param name="e">Исключение.</param>
        public static void Error(string message, Exception e)
        {
            if (Current.log.IsErrorEnabled)
            {
                Current.log.Error(ExtractInfo(message), e);
            }
        }

        /// <summary>
        /// Логирование уровня Error.
        /// </summary>
        /// <param name="message">Сообщение.</param>
        public static void Error(string message)
        {
            if (Current.log.IsErrorEnabled)
            {
                Current.log.Error(ExtractInfo(message));
            }
        }

        /// <summary>
        /// Логирование уровня Error.
        /// </summary>
        /// <param name="ex">Исключение.</param>
        public static void Error(Exception ex)
        {
            if (ex == null)
            {
                throw new ArgumentNullException("ex", "Не инициализировано исключение.");
            }

            if (Current.log.IsErrorEnabled)
            {
                // Only the message is logged, with no stack trace and no caller prefix.
                Current.log.Error(ex.Message);
            }            
        }

        /// <summary>
        /// Логирование уровня Fatal.
        /// </summary>
        /// <param name="message">Сообщение.</param>
        public static void Fatal(string message)
        {
            if (Current.log.IsFatalEnabled)
            {
                Current.log.Fatal(ExtractInfo(message));
            }
        }
        
        /// <summary>
        /// GetInfo.
        /// </summary>
        /// <param name="message">Сообщение.</param>
        private static string ExtractInfo(string message)
        {
            // Frame 0 is ExtractInfo and frame 1 the public logging method, so the search starts
            // at the caller of that method.
            string methodInfo = null;
            string fileInfo = null;
            // Checks frames 2 and 3, to get past one more wrapper method; without a file name (no
            // pdb) the values from frame 3 are used.
            for (int index = 2; index < 4; index ++)
            {
                StackFrame frame = new StackFrame(index, true);
                // Stops if the stack is shallower than the index, because GetMethod then returns
                // null.
                if (frame.GetMethod() == null) break;
                methodInfo = frame.GetMethod().ToString();
                fileInfo = Path.GetFileName(frame.GetFileName());
                if (!Misc.IsStringEmpty(fileInfo)) break;
            }
            return String.Format("[{0} - {1}] {2}", fileInfo, methodInfo, message);            
        }
    }
}
