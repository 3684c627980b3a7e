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
        /// Signs in first unless the stored account already holds this user and token, then syncs
        /// the active Thema. Null when the learning algorithm cannot be synced.
        /// </summary>
        Task<WebServiceSyncScoresResult> DoWebSync(string username, string password, ProgressStatus progressStatus);

        /// <summary>
        /// True when another user than the one of the last sync is given.
        /// </summary>
        bool AccountChanged(string username);

        /// <summary>
        /// With forceSync the sync runs even if it would normally be skipped.
        /// </summary>
        Task<string> DoAutomWebSyncAsync(string themaId, bool forceSync = false);
    }
}
