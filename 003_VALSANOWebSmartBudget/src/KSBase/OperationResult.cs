/*
 * Outcome codes with explicit int values; None = 0 is the default value.
 */
namespace VALSANO.Web.SmartBudget.KSBase
{
    public enum OperationResult : int
    {
        None = 0,
        Canceled = 1,
        Error = 2,
        Success = 3
    }
}
