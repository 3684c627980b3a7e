/*
 * Async helpers for adding Themen. They load Gebiet models and info, check purchase state and
 * price by InAppId, download subscribed Themen, refresh, and fetch one Thema's info from the web
 * service.
 */
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Logic;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bueffeln
{
    public interface IThemenHinzufuegenViewHelper
    {
        Task<List<GebietModel>> GetGebieteModelAsync();
        Task<List<GebietInfoModel>> GetGebieteAsync();
        /// <summary>
        /// GetIsPurchased and GetPreis both take an isFree flag next to the InAppId.
        /// </summary>
        Task<bool> GetIsPurchased(bool isFree, string id, string InAppId);
        Task<string> GetPreis(string InAppId, bool isFree);
        Task DownloadSubscribedThemen();

        Task<bool> RefreshThemen();

        Task<Thema> GetThemaInfoFromWebservice(string themaId);
    }
}
