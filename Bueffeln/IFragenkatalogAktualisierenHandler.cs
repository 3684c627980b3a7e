/*
 * Declares async catalogue work: checking for and running updates, fetching the change log,
 * downloading and importing a thema database, and checking and refreshing the thema list. Progress
 * callbacks receive a double and a string.
 */
using Bueffeln.Dtos.Webservice;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bueffeln
{
    public interface IFragenkatalogAktualisierenHandler
    {
        Task FragenkatalogAktualisierenAsync();

        Task<bool> HasUpdateAsync();
        Task UpdateAsync(Action<double, string> progressAction = null);
        Task<WebServiceChangeLogResult> GetChangeLogAsync();
        /// <summary>
        /// Same as the overload below with doWebSync true.
        /// </summary>
        Task DownloadDatabaseAsync(string themaId, string url, long fileSize, DateTime creationFileDate, Action<double, string> progressAction = null);
        /// <summary>
        /// fileSize and creationFileDate describe the file at url; the overload without doWebSync
        /// passes true.
        /// </summary>
        Task DownloadDatabaseAsync(string themaId, 
            string url, 
            long fileSize, 
            DateTime creationFileDate, 
            bool doWebSync, 
            Action<double, string> progressAction = null);
        /// <summary>
        /// Takes the path of an already unzipped file; addToDatabase defaults to false.
        /// </summary>
        Task<List<object>> DownloadDatabase_ImportDataAsync(string themaId, 
            string unzippedFile, 
            bool addToDatabase = false, 
            Action<double, string> progressAction = null);

        /// <summary>
        /// Returns a list of thema ids as strings.
        /// </summary>
        Task<List<string>> CheckForNewThemaIdsAsync();
        Task UpdateThemenlisteAsync();
    }
}
