/*
 * One method that returns loaded data as an untyped object.
 */
namespace VALSANO.Web.SmartBudget.Interfaces
{
    public interface IMemoryData
    {
        object Load();

    }
}
