using System;

namespace VALSANO.Web.SmartBudget.Serialize
{
    /// <summary>
    /// Результат проверки соединения с SQL-сервером (веб-метод TSC)
    /// </summary>
    [Serializable]
    public class SqCnTrOb
    {
        /// <summary>
        /// Результат: SUCCESS, LOGIN FAILED или FAILED
        /// </summary>
        public string Rt { get; set; }

        /// <summary>
        /// Текст ошибки
        /// </summary>
        public string Er { get; set; }
    }
}
