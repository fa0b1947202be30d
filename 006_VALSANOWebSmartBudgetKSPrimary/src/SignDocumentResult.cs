using System;
using System.Xml.Serialization;

namespace VALSANO.Web.SmartBudget.KSPrimary
{
    /// <summary>
    /// Результат подписи документа
    /// </summary>
    [Serializable]
    [XmlRoot("SnDR")]
    public class SignDocumentResult
    {
        public bool S
        {
            get;
            set;
        }

        /// <summary>
        /// E holds the error text, which is null when nothing is set.
        /// </summary>
        public string E
        {
            get;
            set;
        }

        /// <summary>
        /// H is raw bytes and serializes as base64.
        /// </summary>
        public byte[] H
        {
            get;
            set;
        }

        /// <summary>
        /// Непустой тег означает изменения в документе до подписи.
        /// (Например, после "склеивания" несколько объектов должны были стать проштампованы 
        /// ДАТА/ВРЕМЯ/АВТОР). 
        /// Должен проверяться приложением. В случае изменения баланса объекта и/или данных объекта  
        /// релевантных предварительному или основному контролю должен запускаться процесс контроля перед сохранением правленного документа.
        /// </summary>
        public object D
        {
            // Object-typed, so the runtime type of D must be known to XmlSerializer.
            get;
            set;
        }
    }
}
