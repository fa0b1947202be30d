namespace VALSANO.Web.SmartBudget.KSBase
{
    public interface IPluginInterface
    {
        /// <summary>
        /// Выполнение модуля
        /// </summary>
        /// <param name="callParameters">Параметры для выполнения модуля</param>
        /// <returns>Результат выполнения модуля</returns>
        object Execute(object[] callParameters);
    }
}
