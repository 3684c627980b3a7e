/*
 * Hands out one HttpClient, created on first use and then kept and reused by this handler
 * instance.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Bueffeln.Droid;
using Bueffeln.Interfaces.PlatformSpecific;
using System.Security.Cryptography.X509Certificates;

namespace Bueffeln.Droid
{
    public class HttpClientHandler : IHttpClientHandler
    {
        public HttpClient httpClient;

        public HttpClient GetClient()
        {
            if(httpClient == null)
            {
                httpClient = new HttpClient();
            }
            // Runs on every call, clearing any Range header left on the shared default headers
            // before the client is returned.
            httpClient.DefaultRequestHeaders.Range = null;
            return httpClient;
        }
    }
}
