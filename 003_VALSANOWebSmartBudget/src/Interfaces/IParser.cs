/*
 * Exposes SQL create and insert script strings plus two void text-processing calls.
 */
namespace VALSANO.Web.SmartBudget.Interfaces
{
    public interface IParser
    {
        string SqlScriptCreate { get; }
        string SqlScriptInsert { get; }
        void ReplaceForbiddenSymbols();
        void RestoreLineEnds();
    }
}
