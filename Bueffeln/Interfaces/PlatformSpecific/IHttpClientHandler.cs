/*
 * Declares a platform-specific hook that returns the HttpClient instance to use.
 */
using System.Net.Http;

namespace Bueffeln.Interfaces.PlatformSpecific
{
    public interface IHttpClientHandler
    {
        HttpClient GetClient();

    }
}
