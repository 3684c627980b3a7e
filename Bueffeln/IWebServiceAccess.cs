/*
 * Declares the web service calls. They cover a connectivity check, server time, Thema data and
 * change logs, highscores, user accounts, settings, purchases, and two-way sync of scores,
 * GemerkteFrage entries and TheorieScore entries. Every member except ConnectionPossible and
 * ConvertToObject returns a Task.
 */
using Bueffeln.Dtos;
using System;
using System.Threading.Tasks;
using Bueffeln.Dtos.Webservice;
using Bueffeln.Dtos.Database;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Bueffeln
{
    public interface IWebServiceAccess
    {
        /// <summary>
        /// A synchronous bool check, callable without awaiting anything.
        /// </summary>
        bool ConnectionPossible();

        Task<DateTime> GetServerTimeAsync();

        Task<List<WebServiceNewsResult>> GetProfilAsync(Store store, string sThemaId);

        /// <summary>
        /// errorReport defaults to true, so a call that omits it passes true.
        /// </summary>
        Task ProtokollEmailAsync(Store store, string sTitle, string sBody, bool errorReport = true);

        Task<DateTime> GetLastUpdateAsync(string sThemaId);

        Task<WebServiceGetWerbelinkResult> GetWerbelinksAsync(string themenId, string gebietID);

        Task SetHighscoreAsync(string sThemaId, string sAlias, int iPoints, int iSeconds);

        Task<WebServiceHighscoresResult> GetHighscoresAsync(string sThemaId, string sLastDate);

        Task<WebServiceChangeLogResult> GetChangeLogAsync(string sThemaId, DateTime lastUpdateTime);

        /// <summary>
        /// Each sync call returns a Tuple that pairs the web service result with a list of the same
        /// entity type that was sent. Only the score sync also takes a lastSyncDate.
        /// </summary>
        Task<Tuple<WebServiceSyncScoresResult, List<Score>>> SyncScoresAsync(string themaId, List<Score> scores, DateTime lastSyncDate);

        Task<Tuple<WebServiceSyncGemerkteFragenResult, List<GemerkteFrage>>> SyncGemerkteFragen(string themaId, List<GemerkteFrage> gemerkteFragen);
        Task<Tuple<WebServiceSyncBenutzerTheorieResult, List<TheorieScore>>> SyncBenutzerTheorie(string themaId, List<TheorieScore> theorieIds);

        /// <summary>
        /// GetObjects and GetGebiete return untyped object lists; ConvertToObject also yields
        /// List&lt;object&gt;, but from a string array and a Thema id and without a Task.
        /// </summary>
        Task<List<object>> GetObjects(string themaId, List<string> objIds, string objTyp);

        Task<List<object>> GetGebiete();
        Task<WebServiceGetFragenkatalogInfoResult> GetFragenkatalogInfo(string themaId);
        /// <summary>
        /// Registration and account calls take plain string arguments and return a string or a
        /// bool.
        /// </summary>
        Task<string> RegisterUserAltaro(string altaroNr, string email, string pw, string nachname, string vorname, string standort, string ausbildungstyp, string beruf, string start);
        Task<string> RegisterUser(string benutzername, string email, string pw, string newsletter);
        Task<bool> LoeschenUser();
        Task<string> PasswortVergessen(string userOrEmail);
        List<object> ConvertToObject(string[] splittedResult, string themaId);

        /// <summary>
        /// bFull defaults to true.
        /// </summary>
        Task<WebServiceDbFileInfoResult> GetDbFileInfoAsync(string sThemaId, bool bFull = true);

        Task<WebServiceGetLegalsResult> GetLegalsResult(string mandantID);

        Task<WebServiceGetContainerThemenUTCResult> GetContainerThemenUTCAsync(string sContainerId, string sGebietId = "");

        Task<string> IsAutoSync();
        Task<WebServiceGetContainerThemenResult> GetContainerThemenFromUsr(string sContainerId);

        Task<string> IsLoginCorrect(string user, string pass);

        Task<List<WebServiceGetUserThemenResult>> GetUserThemen(string sFilterStore = "", string sThemaAccessType = "");

        /// <summary>
        /// User and Thema settings are read as result objects and written as KeyValue lists.
        /// </summary>
        Task<WebServiceGetUserSettingsResult> GetUserSettings();
        Task<WebServiceSetUserSettingsResult> SetUserSettings(List<KeyValue> data);

        Task<WebServiceGetThemaSettingsResult> GetThemaSettings(string themaId);
        Task<WebServiceSetThemaSettingsResult> SetThemaSettings(string themaId, List<KeyValue> data);

        /// <summary>
        /// Takes the Store and a list of Thema ids purchased in-app.
        /// </summary>
        Task<WebServiceSyncPurchasesResult> SyncPurchases(Store store, List<string> inAppPurchasedThemenIds);
        Task<string> SetThemaAbo(string sThemaId, bool bAbo);

        Task<bool> PasswortAendern(string userOrEmail, string pwdOld, string pwdNew);
        
        Task<string> GetEMailCashed();
        
        Task<bool> EMailAendern(string pwd, string emailNew);

        Task<string> IsTester();
    }
}
