using System.Xml.Serialization;

namespace VALSANO.Web.SmartBudget.KSPrimary
{
    /// <summary>
    /// Результат контроля документа
    /// </summary>
    [XmlRoot("CnDR")]
    public class ControlDocumentResult
    {
        /// <summary>
        /// There is no [Serializable] here, unlike the other result classes, so only XML
        /// serialization applies.
        /// </summary>
        public bool S
        {
            get;
            set;
        }

        /// <summary>
        /// Этап контроля, на котором выполненена проверка
        /// </summary>
        public int? ST
        {
            // A null ST means no stage was recorded.
            get;
            set;
        }

        public string ER
        {
            get;
            set;
        }

        public byte[] HT
        {
            get;
            set;
        }
    }
}
