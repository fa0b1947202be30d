using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Локальный документ, созданный в другой организации: его линк - линк другой базы, поэтому на
    /// сервере он всегда сохраняется как новый
    /// </summary>
    public class OtherOrgDocument : Document
    {
        public OtherOrgDocument(IDocumentSchema schema, string link, DocumentList documentList)
            : base(schema, link, documentList)
        {
        }

        /// <summary>
        /// Документ другой организации не считается документом этого сервера
        /// </summary>
        public override bool IsServerDocument
        {
            get { return false; }
        }
    }
}
