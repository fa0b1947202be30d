using System;
using System.Xml.Serialization;

namespace KSCommon.Services
{
    /// <summary>
    /// Результат вызова веб-сервиса. Члены S, L, U и D объявлены в KSPrimary; клиентские имена
    /// наследуют их, поэтому один объект годится и там, где ждут KSPrimary.ServerResult, и здесь.
    /// </summary>
    [Serializable]
    [XmlType("ClientServerResult")]
    public class ServerResult : VALSANO.Web.SmartBudget.KSPrimary.ServerQueryResult
    {
    }

    /// <summary>
    /// Результат вызова веб-сервиса с данными (D)
    /// </summary>
    [Serializable]
    [XmlType("ClientServerQueryResult")]
    public class ServerQueryResult : ServerResult
    {
        public ServerQueryResult()
        {
        }

        public ServerQueryResult(object data, bool success)
            : this(data, success, "", "")
        {
        }

        public ServerQueryResult(object data, bool success, string userMessage, string logMessage)
        {
            S = success;
            L = logMessage;
            U = userMessage;
            D = data;
        }
    }

    /// <summary>
    /// Результат получения прокси веб-сервиса (S, L, U - как у результата вызова, которым его и
    /// возвращают при неудаче)
    /// </summary>
    public class ServerGetResult : ServerResult
    {
        /// <summary>
        /// Прокси веб-сервиса
        /// </summary>
        public KSSmartService Service { get; set; }
    }

    /// <summary>
    /// Результат проверки соединения с SQL-сервером: Rt - SUCCESS, LOGIN FAILED или FAILED, Er - текст ошибки
    /// </summary>
    public class SqCnTrOb
    {
        public string Rt { get; set; }

        public string Er { get; set; }
    }
}
