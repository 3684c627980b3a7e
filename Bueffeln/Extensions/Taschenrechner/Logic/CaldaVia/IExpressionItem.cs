/*
 * Contract for parsed items: a numeric value plus a priority the parser adjusts.
 */
namespace Bueffeln.Extensions.Taschenrechner.Logic.CaldaVia
{
    public interface IExpressionItem
    {
        double Evaluate();

        int Priority { get; set; }
    }
}
