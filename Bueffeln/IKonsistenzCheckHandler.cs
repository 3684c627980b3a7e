/*
 * Declares an async consistency check per thema with an optional progress callback.
 */
using System;
using System.Threading.Tasks;

namespace Bueffeln
{
    public interface IKonsistenzCheckHandler
    {
        Task<bool> IsKonsistentAsync(string themaId, Action<double, string> progressAction = null);
    }
}
