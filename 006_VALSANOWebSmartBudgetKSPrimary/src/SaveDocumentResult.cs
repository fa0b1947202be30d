using System;
using System.Xml.Serialization;

namespace VALSANO.Web.SmartBudget.KSPrimary
{
    /// <summary>
    /// Результат сохранения документа. 
    /// </summary>
    [Serializable]
    [XmlRoot("SvDR")]
    public class SaveDocumentResult
    {
        #region Хранимые данные

        /// <summary>
        /// Успешность сохранения
        /// </summary>
        public bool S
        {
            // S means the save succeeded. The one-letter names and the XmlRoot keep the serialized
            // XML short.
            get;
            set;
        }

        /// <summary>
        /// Лог ошибок сервера (не для выдачи пользователю)
        /// </summary>
        public string LN
        {
            get;
            set;
        }

        /// <summary>
        /// Теоретически переводимая на удобный для пользователя язык ошибка
        /// </summary>
        public string ER
        {
            get;
            set;
        }

        /// <summary>
        /// Документ пользователя
        /// </summary>
        public object D
        {
            // XmlSerializer can only write an object-typed value whose runtime type it knows, so D
            // needs a known type or the serializer throws.
            get;
            set;
        }

        /// <summary>
        /// The result of the document check attached to this save.
        /// </summary>
        public ControlDocumentResult CDR
        {
            get;
            set;
        }

        /// <summary>
        /// HT has no documented meaning and is carried as raw bytes, written in XML as base64.
        /// </summary>
        public byte[] HT
        {
            get;
            set;
        }

        #endregion
    }
}
