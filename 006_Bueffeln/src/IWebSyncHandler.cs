using Bueffeln.Dtos.Gui;
using Bueffeln.Dtos.Webservice;
using System;
using System.Threading.Tasks;

namespace Bueffeln
{
    /// <summary>
    /// Manual and automatic syncing, tracked by a last sync date per Thema.
    /// </summary>
    public interface IWebSyncHandler
    {
        DateTime GetLastSyncDate(string themaId);
        void SetLastSyncDate(DateTime lastSyncDate, string themaId);

        /// <summary>
        /// The progress status is updated while the sync runs.
        /// </summary>
        Task<WebServiceSyncScoresResult> DoWebSync(string themaId, ProgressStatus progressStatus);

        /// <summary>
        /// With forceSync the sync runs even if it would normally be skipped.
        /// </summary>
        Task<string> DoAutomWebSyncAsync(string themaId, bool forceSync = false);
    }
}
