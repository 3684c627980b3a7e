/*
 * Sends web service requests by method name with string key-value parameters, and downloads files
 * with progress reporting.
 */
using Bueffeln.Dtos.Logic;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bueffeln
{
    public interface IWebServiceConnector
    {
        /// <summary>
        /// A params array must come last, so errorReport sits before it; callers then list
        /// KeyValuePair items directly after the method name.
        /// </summary>
        Task<WebServiceResponse> SendRequest(string wsMethod, bool errorReport = true, params KeyValuePair<string, string>[] parameter);

        /// <summary>
        /// Same with errorReport true.
        /// </summary>
        Task<WebServiceResponse> SendRequest(string wsMethod, params KeyValuePair<string, string>[] parameter);

        /// <summary>
        /// Takes the expected file size and creation date. progressAction receives a double and a
        /// string and may be omitted, and fileName has a default value.
        /// </summary>
        Task<string> DownloadFileAsync(string url, long fileSize, DateTime creationfiledate, Action<double, string> progressAction = null, string fileName = "Fragenkatalog");
    }
}
