namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Схема первичных документов (файлов, приложенных к документам)
    /// </summary>
    public class PrimaryDocumentSchema : DocumentSchema
    {
        /// <summary>
        /// Код объекта первичных документов
        /// </summary>
        public const string PRIMARY_OBJECT_CODE = "DOCUMENTS_PRIMARY";

        public PrimaryDocumentSchema()
            : base(PRIMARY_OBJECT_CODE)
        {
        }
    }
}
