/*
 * Declares a contract that hands callers a list of Pruefungsfrage objects.
 */
using System.Collections.Generic;
using Bueffeln.Extensions.Fuehrerscheine.Dtos;

namespace Bueffeln.Extensions.Fuehrerscheine
{
    public interface IFuehrerscheinFrageAccess
    {
        List<Pruefungsfrage> GetFragenList();
    }
}
