using KSCommon.Services;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Документ начального ввода: значения нескольких документов (ids) в одной карточке
    /// </summary>
    public class InitialDocument : Document
    {
        private readonly string[] m_ids;

        /// <summary>
        /// Документ начального ввода по документам ids списка documentList
        /// </summary>
        public InitialDocument(DocumentSchema schema, DocumentList documentList, string[] ids)
            : base(schema, NEW_LINK, documentList)
        {
            m_ids = ids ?? new string[0];
        }

        /// <summary>
        /// Документы, значения которых в карточке
        /// </summary>
        public string[] Ids
        {
            get { return m_ids; }
        }

        /// <summary>
        /// Значения документов ids с сервиса
        /// </summary>
        public override ServerResult GetFromWebService(KSSmartService service)
        {
            ClientLogger.Debug(string.Format("Загружаем документы [{0}] [{1}] через сервис.", Schema.ObjectCode, string.Join(",", m_ids)));
            ServerQueryResult res = service.GetDocumentValues(SmartClientSettings.ConnectionString, Schema.ObjectCode, NEW_LINK, true, m_ids);
            if (!res.S)
                return res;
            LoadCached(Misc.UnPackData<System.Data.DataSet>(res.D as byte[]));
            return ServiceWrapper.GetResultObject(m_loadedValues, true);
        }
    }
}
