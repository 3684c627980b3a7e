/*
 * Reads the app's configuration from an embedded XML document and exposes each setting through a
 * typed getter. Every getter passes an element name to GetConfigNodeValue. That method asks a
 * resource handler for the document on each call and returns the text of the first element with
 * that name, or throws if there is none. Boolean getters treat the text as true only when it
 * equals TRUE, ignoring case. Font names are cached in static fields after their first read, and
 * GetPluginViewAttribute resolves view names from a separate plugin-view document.
 * ChangeConfigurationThema switches the active thema and clears the cached database settings so
 * they are read again for it.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Gui;
using Bueffeln.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Bueffeln.Logic
{
    /// <summary>zentrale Steuerung zum konfigurieren der App (abgleich aller Konfigurierbaren Einstellungen)</summary>
    public class ConfigurationHandler : IConfigurationHandler
    {
        /// <summary>
        /// XML element names passed to GetConfigNodeValue. XName matching is case-sensitive, so
        /// each constant's value must match the element name in the configuration exactly; the
        /// constant's own name plays no part in the lookup.
        /// </summary>
        public const string STORE = "Store";
        public const string DB_NAME = "DbName";
        public const string VERSION = "Version";
        public const string BASE64_PUBLIC_KEY = "BASE64_PUBLIC_KEY";
        public const string GUTSCHEINCODE = "Gutscheincode";
        public const string CLEANSCORESONUPDATE = "CleanScoresOnUpdate";
        public const string MultipleChoiceOnlyOneAnswerPossible = "MultipleChoice_OnlyOneAnswerPossible";
        public const string HtmlBlaetternMitSwipeErlauben = "HtmlBlaetternMitSwipeErlauben";
        
        public const string INAPP_PREFIX = "InAppPrefix";
        public const string FEEDBACK_ENABLED = "FeedbackEnabled";
        public const string FEEDBACK_URI = "FeedbackUri";
        public const string SHOW_MEHRVONOBDAREX = "ShowMehrVonObdaRex";
        public const string SHOW_GUTSCHEIN = "ShowGutschein";
        public const string SHOW_LERNSTANDSYNC = "ShowLernstandSync";   
        public const string SHOW_HIGHSCORE = "ShowHighscore";
        public const string SHOW_STARTVIEW = "ShowStartView";
        public const string SHOW_ALTAROSTARTVIEW = "ShowAltaroStartView";
        public const string WERBUNG_BEI_VOLLVERSION = "WerbungBeiVollversion";
        public const string SHOWTALVORAICONINTHEMENVIEW = "ShowBueffelnIconInThemenview";
        public const string SHOWBUEFFELINOVERLAY = "ShowBueffelInOverlay";
        public const string INAPPKAUFE_SYNCHRONISIEREN = "InAppKaufeSynchronisieren";
        public const string WEBSYNC_USER_REMOVABLE = "WebSyncUserRemovable";

        /// <summary>
        /// These three are read with forceFromBaseConfig false, so they come from the registered
        /// IEmbeddedResourceHandler service rather than from a directly created
        /// EmbeddedResourceHandler.
        /// </summary>
        public const string SUBDOMAIN = "Subdomain";
        public const string WEBSERVICEDOMAIN = "WebserviceDomain";
        public const string MANDANTID = "MandantID";

        /// <summary>
        /// Null until ChangeConfigurationThema first loads a thema; only that method assigns it.
        /// </summary>
        public Thema ConfigurationThema { get; private set; }

        public Store GetStoreName()
        {
            // ToLower makes the match case-insensitive, so "GooglePlay" gives Store.GooglePlay. An
            // unmatched value gives Store.Unknown, while a missing Store element throws from
            // GetConfigNodeValue instead.
            switch (GetConfigNodeValue(STORE).ToLower())
            {
                case "googleplay":
                    return Store.GooglePlay;
                case "amazon":
                    return Store.Amazon;
                case "amazonunderground":
                    return Store.AmazonUnderground;
                case "itunes":
                    return Store.iTunes;
                case "windows":
                    return Store.Windows;
                // devdefault picks the store from the running platform: Android gives Amazon, iOS
                // gives iTunes and any other platform gives Windows.
                case "devdefault":
                    if (Device.RuntimePlatform == "Android")
                    {
                        return Store.Amazon;
                    }
                    else if (Device.RuntimePlatform == "iOS")
                    {
                        return Store.iTunes;
                    }
                    else
                    {
                        return Store.Windows;
                    }
                default:
                    return Store.Unknown;
            }
        }

        public string GetDbName()
        {
            return GetConfigNodeValue(DB_NAME);
        }

        public string GetAppVersion()
        {
            return GetConfigNodeValue(VERSION);
        }

        /// <summary>
        /// Passing false reads through the registered resource handler service instead of the base
        /// handler; every getter below that passes false follows the same path.
        /// </summary>
        public string GetGutscheincode()
        {
            return GetConfigNodeValue(GUTSCHEINCODE, false);
        }

        public string GetBASE64_PUBLIC_KEY()
        {
            return GetConfigNodeValue(BASE64_PUBLIC_KEY);
        }

        public bool GetCleanScoresOnUpdate()
        {
            // Only the text TRUE in any casing yields true; values such as 1 or yes yield false.
            // All the boolean getters in this class apply the same comparison.
            return GetConfigNodeValue(CLEANSCORESONUPDATE).ToUpper() == "TRUE";
        }

        public bool GetMultipleChoiceOnlyOneAnswerPossible()
        {
            return GetConfigNodeValue(MultipleChoiceOnlyOneAnswerPossible, false).ToUpper() == "TRUE";
        }

        public bool GetHtmlBlaetternMitSwipeErlauben()
        {
            return GetConfigNodeValue(HtmlBlaetternMitSwipeErlauben, false).ToUpper() == "TRUE";
        }

        public bool IsFeedbackEnabled()
        {
            return GetConfigNodeValue(FEEDBACK_ENABLED, false).ToUpper() == "TRUE";
        }

        public string GetContainerId()
        {
            return GetConfigNodeValue("ContainerId");
        }

        public bool IsContainerApp()
        {
            // An empty ContainerId element yields false, while a missing element throws from
            // GetConfigNodeValue rather than returning false.
            return !string.IsNullOrEmpty(GetContainerId());
        }

        /// <summary>
        /// liefert das Prefix, welches am Android InApp-Purchase vorgestellt werden soll
        /// </summary>
        public virtual string GetInAppPrefix(Thema thema = null)
        {
            // The thema is handed on to GetConfigNodeValue, whose implementation in this class
            // does not read it.
            return GetConfigNodeValue(INAPP_PREFIX, false, thema);
        }

        public string GetDefaultHeaderText()
        {
            return GetConfigNodeValue("DefaultHeaderText");
        }

        public string GetFeedBackUri()
        {
            return GetConfigNodeValue(FEEDBACK_URI, false);
        }

        public bool ShowMehrVonObdaRex()
        {
            return GetConfigNodeValue(SHOW_MEHRVONOBDAREX).ToUpper() == "TRUE";
        }

        public bool ShowGutschein()
        {
            return GetConfigNodeValue(SHOW_GUTSCHEIN).ToUpper() == "TRUE";
        }

        public bool ShowLernstandSync()
        {
            return GetConfigNodeValue(SHOW_LERNSTANDSYNC).ToUpper() == "TRUE";
        }

        public bool ShowHighscore()
        {
            return GetConfigNodeValue(SHOW_HIGHSCORE).ToUpper() == "TRUE";
        }

        public bool ShowBueffelnIconInThemenview()
        {
            return GetConfigNodeValue(SHOWTALVORAICONINTHEMENVIEW).ToUpper() == "TRUE";
        }

        public bool ShowBueffelInOverlay()
        {
            return GetConfigNodeValue(SHOWBUEFFELINOVERLAY).ToUpper() == "TRUE";
        }

        public bool InAppKaufeSynchronisieren()
        {
            return GetConfigNodeValue(INAPPKAUFE_SYNCHRONISIEREN).ToUpper() == "TRUE";
        }

        public bool IsWebSyncUserRemovable()
        {
            return GetConfigNodeValue(WEBSYNC_USER_REMOVABLE).ToUpper() == "TRUE";
        }

        public bool ShowStartView()
        {
            return GetConfigNodeValue(SHOW_STARTVIEW).ToUpper() == "TRUE";
        }

        public bool ShowAltaroStartView()
        {
            return GetConfigNodeValue(SHOW_ALTAROSTARTVIEW, false)?.ToUpper() == "TRUE";
        }

        public bool WerbungBeiVollversion()
        {
            return GetConfigNodeValue(WERBUNG_BEI_VOLLVERSION).ToUpper() == "TRUE";
        }

        public string Subdomain()
        {
            return GetConfigNodeValue(SUBDOMAIN, false);
        }

        public string WebserviceDomain()
        {
            return GetConfigNodeValue(WEBSERVICEDOMAIN, false);
        }

        public string MandantID()
        {
            return GetConfigNodeValue(MANDANTID, false);
        }

        /// <summary>
        /// forceFromBaseConfig chooses the source of the document. True creates an
        /// EmbeddedResourceHandler directly, while false resolves IEmbeddedResourceHandler from the
        /// service locator, so a registered replacement handler can supply different values. The
        /// thema argument is not used here.
        /// </summary>
        public virtual string GetConfigNodeValue(string nodeName, bool forceFromBaseConfig = true, Thema thema = null)
        {
            XDocument xDoc=null;
            if(forceFromBaseConfig)
                xDoc = new EmbeddedResourceHandler().LoadBueffelnConfigFromConfig();
            else
                xDoc = BueffelnHelper.GetService<IEmbeddedResourceHandler>(false).LoadBueffelnConfigFromConfig();

            // Descendants searches the whole document, so the first element with this name at any
            // depth wins, whatever its parent.
            var node = xDoc.Descendants((XName) nodeName).FirstOrDefault();

            if (node == null)
            {
                // Every getter relies on this: a missing element always surfaces as an
                // ArgumentNullException naming the node, whereas an element with no text returns
                // an empty string.
                throw new ArgumentNullException("Fehler im ConfigurationHandler GetConfigNodeValue => nodeName not found: " + nodeName);
            }

            return node.Value;
        }

        /// <summary>
        /// Static caches shared by all instances. string.Empty marks "not yet read", so an element
        /// with empty text is loaded again on every call; nothing in this class resets a filled
        /// value.
        /// </summary>
        static string fontName = string.Empty;
        static string fontName2 = string.Empty;
        public string GetFontName()
        {
            lock (fontName)
            {
                if (fontName == string.Empty)
                {
                    XDocument xDoc = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadBueffelnConfigFromConfig();
                    // UWP and WPF take the font from FontNameUWP and every other platform from
                    // FontName; the first value read is then kept by the static cache.
                    if (Device.RuntimePlatform == "UWP" || Device.RuntimePlatform == "WPF")
                    {
                        fontName = xDoc.Descendants((XName)"FontNameUWP").FirstOrDefault().Value;
                    }
                    else
                    {
                        fontName = xDoc.Descendants((XName)"FontName").FirstOrDefault().Value;
                    }
                }
            }

            return fontName;
        }

        public string GetFontName2()
        {
            lock (fontName2)
            {
                if (fontName2 == string.Empty)
                {
                    XDocument xDoc = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadBueffelnConfigFromConfig();

                    fontName2 = xDoc.Descendants((XName)"FontName2").FirstOrDefault().Value;
                }
            }

            return fontName2;
        }

        /// <summary>
        /// Resolves the view for key in three tiers and returns the first non-empty View attribute.
        /// It tries an Override group whose comma-separated GruppenKz list contains gruppenKz, then
        /// an Override group without GruppenKz, then the entries under Default, and returns null
        /// when none match.
        /// </summary>
        public virtual string GetPluginViewAttribute(string key, string gruppenKz)
        {
            XDocument xDocPlugins = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadPluginViewsFromConfig();
            // Split(',') does no trimming, so GruppenKz="A,B" matches gruppenKz "B" but "A, B"
            // does not, and an empty gruppenKz never matches this tier. Each entry element below a
            // group must carry Key and View, because their values are read without a null check.
            var view = xDocPlugins.Descendants((XName)"Override").Nodes().OfType<XElement>().Where(a => a.Attribute((XName)"GruppenKz")?.Value.Split(',').Contains(gruppenKz) == true && !String.IsNullOrEmpty(gruppenKz))
                                                                            .Nodes().OfType<XElement>().Where(a => a.Attribute((XName)"Key").Value == key).Select(a => a.Attribute((XName)"View").Value).FirstOrDefault();

            if (!string.IsNullOrEmpty(view))
            {
                return view;
            }

            // Override groups whose GruppenKz is missing or empty apply to any group and are
            // consulted only after the group-specific ones.
            view = xDocPlugins.Descendants((XName)"Override").Nodes().OfType<XElement>().Where(a => string.IsNullOrEmpty(a.Attribute((XName)"GruppenKz")?.Value)).Nodes().OfType<XElement>().Where(a => a.Attribute((XName)"Key").Value == key)
                                                                            .Select(a => a.Attribute((XName)"View").Value).FirstOrDefault();

            if (!string.IsNullOrEmpty(view))
            {
                return view;
            }

            // Last tier: entries under Default. An empty View found in an earlier tier also falls
            // through to this lookup.
            view = xDocPlugins.Descendants((XName)"Default").Nodes().OfType<XElement>().Where(a => a.Attribute((XName)"Key").Value == key).Select(a => a.Attribute((XName)"View").Value).FirstOrDefault();

            return view;
        }

        public void ChangeConfigurationThema(string themaId)
        {
            // Skips the reload when the requested thema is already active, so repeated calls with
            // the same id keep the cached database settings.
            if (ConfigurationThema is null || ConfigurationThema.obj_id != themaId)
            {
                this.ConfigurationThema = BueffelnHelper.GetService<IThemaAccess>().GetThema(themaId);
                // ConfigurationThema is assigned before this hook runs, so the hook sees the new
                // thema.
                EnsureExtensionServicesAvailable();
                // The settings stored per thema are read again for the new thema.
                BueffelnHelper.GetService<IDbSettingsHandler>().Reset();
            }
        }

        /// <summary>
        /// Runs when the configuration thema changes; the services of Services.xml are registered at
        /// start, so the base has nothing to add.
        /// </summary>
        public virtual void EnsureExtensionServicesAvailable()
        {
        }
    }
}
