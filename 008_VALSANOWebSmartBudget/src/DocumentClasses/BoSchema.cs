namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Модель документа состояния бюджетных обязательств под именем, которым ее называют формы
    /// состояния (BoDocumentSchema)
    /// </summary>
    public class BoSchema : BoDocumentSchema
    {
    }
}
