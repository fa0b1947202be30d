/*
 * Result envelopes for server calls, serialized to XML under short element names: ServerResult
 * holds a success flag, a log message and a user message, and ServerQueryResult adds a data
 * payload. Messages start as empty strings, and the parameterless constructor lets XmlSerializer
 * create instances.
 */
using System;
using System.Xml.Serialization;

namespace VALSANO.Web.SmartBudget.KSPrimary
{
    [Serializable]
    [XmlRoot("SR")]
    public class ServerResult
    {
        /// <summary>
        /// Успех катрий
        /// </summary>
        public bool S
        {
            get; 
            set;
        }

        /// <summary>
        /// Log сообщение
        /// </summary>
        public string L
        {
            get { return m_logMessage; }
            set { m_logMessage = value; }
        }

        /// <summary>
        /// Пользовательское сообщение
        /// </summary>
        public string U
        {
            get { return m_userMessage; }
            set { m_userMessage = value; }
        }

        #region private

        /// <summary>
        /// With these defaults, an instance built by XmlSerializer or the parameterless constructor
        /// reports empty, not null, messages.
        /// </summary>
        private string m_logMessage = "";
        private string m_userMessage = "";

        #endregion
    }

    [XmlRoot("SQR")]
    public class ServerQueryResult : ServerResult
    {
        /// <summary>
        /// Данные
        /// </summary>
        public object D
        {
            get;
            set;
        }

        public ServerQueryResult()
        {
        }

        public ServerQueryResult(object data, bool success)
        {
            S = success;
            L = "";
            U = "";
            D = data;
        }

        /// <summary>
        /// Parameter order is userMessage then logMessage, while L, the log message, is assigned
        /// first.
        /// </summary>
        public ServerQueryResult(object data, bool success, string userMessage, string logMessage)
        {
            S = success;
            L = logMessage;
            U = userMessage;
            D = data;
        }
    }
}
