/*
 * Declares the contract the app uses to talk to its remote web service: reading themes, legal
 * texts, news, highscores and content objects; syncing scores, GemerkteFrage entries, theory
 * progress, purchases and settings; and managing the user account. Every member except
 * ConnectionPossible is asynchronous. Each returns a result DTO, a plain value, or a tuple that
 * pairs a sync status with the records the server sent back. The shown implementation,
 * WebServiceAccess, adds the per-day app token and, for user-bound calls, the account token
 * itself, so callers pass only content parameters.
 */
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Webservice;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bueffeln.Logic
{
    /// <summary>
    /// Callers can use ConnectionPossible as a gate before the other members, because the
    /// implementation's async members never call it themselves.
    /// </summary>
    public interface IWebServiceAccess
    {
        bool ConnectionPossible();

        Task<WebServiceGetWerbelinkResult> GetWerbelinksAsync(string themenId, string gebietID);

        Task<WebServiceChangeLogResult> GetChangeLogAsync(string sThemaId, DateTime lastUpdateTime);

        Task<WebServiceHighscoresResult> GetHighscoresAsync(string sThemaId, string sLastDate);

        Task<WebServiceGetContainerThemenResult> GetContainerThemenFromUsr(string sContainerId);

        /// <summary>
        /// An empty sGebietId selects the container-wide request; any other value switches to a
        /// different request that also carries that Gebiet id.
        /// </summary>
        Task<WebServiceGetContainerThemenUTCResult> GetContainerThemenUTCAsync(string sContainerId, string sGebietId = "");

        Task<WebServiceGetLegalsResult> GetLegalsResult(string mandantID);

        /// <summary>
        /// WebServiceAccess gives bFull a default of true, but calls made through this interface
        /// must pass it, because the interface declares no default.
        /// </summary>
        Task<WebServiceDbFileInfoResult> GetDbFileInfoAsync(string sThemaId, bool bFull);

        Task<DateTime> GetLastUpdateAsync(string sThemaId);

        Task<List<WebServiceNewsResult>> GetProfilAsync(Store store, string sThemaId);

        Task<DateTime> GetServerTimeAsync();

        Task<List<object>> GetGebiete();

        Task<string> IsLoginCorrect(string user, string pass);

        Task<string> IsTester();

        Task<bool> PasswortAendern(string userOrEmail, string pwdOld, string pwdNew);

        Task<bool> EMailAendern(string pwd, string emailNew);

        Task<string> RegisterUser(string benutzername, string email, string pw, string newsletter);

        Task<bool> LoeschenUser();

        Task<string> PasswortVergessen(string userOrEmail);

        Task<string> RegisterUserAltaro(string altaroNr, string email, string pw, string nachname, string vorname, string standort, string ausbildungstyp, string beruf, string start);

        Task<string> SetThemaAbo(string sThemaId, bool bAbo);

        Task<string> IsAutoSync();

        Task ProtokollEmailAsync(Store store, string sTitle, string sBody, bool errorReport = true);

        Task SetHighscoreAsync(string sThemaId, string sAlias, int iPoints, int iSeconds);

        /// <summary>
        /// The tuple's second item is null when the sync failed or had nothing to do; otherwise it
        /// holds the server's records, which may be an empty list.
        /// </summary>
        Task<Tuple<WebServiceSyncScoresResult, List<Score>>> SyncScoresAsync(string themaId, List<Score> scores, DateTime lastSyncDate);

        Task<Tuple<WebServiceSyncGemerkteFragenResult, List<GemerkteFrage>>> SyncGemerkteFragen(string themaId, List<GemerkteFrage> gemerkteFragen);

        Task<Tuple<WebServiceSyncBenutzerTheorieResult, List<TheorieScore>>> SyncBenutzerTheorie(string themaId, List<TheorieScore> theorieScore);

        Task<WebServiceSyncPurchasesResult> SyncPurchases(Store store, List<string> inAppPurchasedThemenIds);

        Task<List<WebServiceGetUserThemenResult>> GetUserThemen(string sFilterStore = "", string sThemaAccessType = "");

        Task<WebServiceGetUserSettingsResult> GetUserSettings();

        Task<WebServiceSetUserSettingsResult> SetUserSettings(List<KeyValue> data);

        Task<WebServiceGetThemaSettingsResult> GetThemaSettings(string themaId);

        Task<WebServiceSetThemaSettingsResult> SetThemaSettings(string themaId, List<KeyValue> data);

        Task<List<object>> GetObjects(string themaId, List<string> objIds, string objTyp);

        Task<WebServiceGetFragenkatalogInfoResult> GetFragenkatalogInfo(string themaId);

        Task<string> GetEMailCashed();
    }
}
