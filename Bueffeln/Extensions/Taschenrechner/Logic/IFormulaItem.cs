/*
 * Declares one member that takes a single string token.
 */
namespace Bueffeln.Extensions.Taschenrechner.Logic
{
    public interface IFormulaItem
    {
        void Set(string token);
    }
}
