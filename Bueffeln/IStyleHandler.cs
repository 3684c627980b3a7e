/*
 * Exposes a get-only Style property typed from Bueffeln.Dtos.Logic.
 */
using Bueffeln.Dtos.Logic;

namespace Bueffeln
{
    public interface IStyleHandler
    {
        Style Style { get; }
    }
}
