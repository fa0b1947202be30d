namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Список первичных документов (файлов документов)
    /// </summary>
    public interface IPrimaryDocumentList : IDocumentList
    {
    }
}
