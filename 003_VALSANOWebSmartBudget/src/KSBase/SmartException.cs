/*
 * Exception that can carry a separate message for the user. Only the single-string constructor
 * sets UserMessage, and it leaves the base Message at its default; the other constructors keep
 * UserMessage empty.
 */
using System;
using System.Runtime.Serialization;

namespace VALSANO.Web.SmartBudget.KSBase
{
    [Serializable]
    public class SmartException : Exception
    {
        private readonly string m_userMessage = "";
        public string UserMessage { get { return m_userMessage; } }

        protected SmartException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public SmartException()
            : base()
        {
        }

        public SmartException(string message, Exception ex)
            : base(message, ex)
        {
        }

        public SmartException(string userMessage)
        {
            m_userMessage = userMessage;            
        }
    }
}
