/*
 * Callback signature for the end of an asynchronous operation, carrying its OperationResult.
 */
namespace VALSANO.Web.SmartBudget.KSBase
{
    public delegate void AsyncCompletedHandler(object sender, OperationResult result);
}
