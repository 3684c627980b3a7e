/*
 * Supplies an HttpClient from System.Net.Http through one parameterless call.
 */
using System.Net.Http;

namespace Bueffeln.Interfaces
{
    public interface IHttpClientHandler
    {
        HttpClient GetClient();
    }
}
