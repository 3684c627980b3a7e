/*
 * Hands out one lazily created, shared HttpClient and clears its Range header on each call, so a
 * range set by an earlier caller does not carry over.
 */
using Bueffeln.Interfaces;
using System.Net.Http;

namespace Bueffeln.Logic
{
    public class HttpClientHandler : IHttpClientHandler
    {
        public HttpClient httpClient = null;


        public HttpClient GetClient()
        {
            if (httpClient == null)
            {
                httpClient = new HttpClient();
            }

            httpClient.DefaultRequestHeaders.Range = null;

            return httpClient;
        }
    }
}
