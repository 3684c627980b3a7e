/*
 * Declares read access to app settings: store, database name, version, fonts, purchase keys,
 * feature switches and web service values, mostly as parameterless getters. Lookups taking an
 * optional Thema or a gruppenKz can target one theme or group, while the rest depend on the active
 * ConfigurationThema, so ChangeConfigurationThema can alter what they return.
 */
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;

namespace Bueffeln
{
    public interface IConfigurationHandler
    {
        /// <summary>
        /// The active theme that config lookups fall back to; ChangeConfigurationThema switches it.
        /// </summary>
        Thema ConfigurationThema { get; }

        Store GetStoreName();

        string GetDbName();

        string GetAppVersion();

        string GetFontName();

        string GetFontName2();

        string GetGutscheincode();

        /// <summary>
        /// Public key for purchase verification.
        /// </summary>
        string GetBASE64_PUBLIC_KEY();

        bool GetCleanScoresOnUpdate();

        bool GetMultipleChoiceOnlyOneAnswerPossible();

        bool GetHtmlBlaetternMitSwipeErlauben();

        bool IsFeedbackEnabled();

        string GetFeedBackUri();

        /// <summary>
        /// The optional thema lets the prefix be read for a theme other than the active one.
        /// </summary>
        string GetInAppPrefix(Thema thema = null);

        string GetDefaultHeaderText();

        string GetPluginViewAttribute(string key, string gruppenKz);

        /// <summary>
        /// With fromBaseConfig false, the theme-specific configuration is read.
        /// </summary>
        string GetConfigNodeValue(string nodeName, bool fromBaseConfig = true, Thema thema = null);

        string GetContainerId();

        bool IsContainerApp();

        bool ShowMehrVonObdaRex();

        bool ShowGutschein();

        bool ShowLernstandSync();

        bool ShowHighscore();

        bool ShowStartView();

        bool ShowAltaroStartView();

        bool WerbungBeiVollversion();

        /// <summary>
        /// Takes a theme id string rather than a Thema object; later lookups made without an
        /// explicit theme follow the new choice.
        /// </summary>
        void ChangeConfigurationThema(string themaId);

        bool ShowBueffelnIconInThemenview();

        bool ShowBueffelInOverlay();
        bool InAppKaufeSynchronisieren();
        bool IsWebSyncUserRemovable();
        string Subdomain();
        string WebserviceDomain();
        string MandantID();
    }
}
