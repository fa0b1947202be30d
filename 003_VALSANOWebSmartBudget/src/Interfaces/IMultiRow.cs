/*
 * Adds or deletes a row at the given data coordinates; each returns a bool.
 */
namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Интерфейс мультиграницы
    /// </summary>
    public interface IMultiRow
    {
        bool AddRow(IDataCoordinates coords);
        bool DeleteRow(IDataCoordinates coords);
    }
}
