/*
 * Decides which chapters are usable without buying, using trial flags, the Thema's full-version
 * state and purchase keys stored in settings. A chapter without its own InAppId takes the current
 * Thema's InAppId in container apps. GetSqlFilter expresses the same rules as a SQL condition.
 * CheckKapitelPurchased asks the store about given chapters and records what it confirms.
 */
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Gui;
using Bueffeln.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Bueffeln.Logic
{
    public class KapitelIapHandler : IKapitelIapHandler
    {
        public bool IsFreeOrPurchased(Kapitel kapitel)
        {
            var inAppId = GetInAppId(kapitel);

            //aus App: keine Probekapitel und Sprachlektionen
            if (String.IsNullOrEmpty(inAppId) || kapitel.IsProbekapitel || BueffelnHelper.GetSettings().Vollversionen.Contains(kapitel.thema_id))
            {
                return true;
            }

            var iapKey = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().CreateIAPKey(inAppId);

            // Otherwise it answers from the purchase keys recorded in settings, without a store
            // call.
            return BueffelnHelper.GetSettings().InAppPurchases.Contains(iapKey);
        }

        private string GetInAppId(Kapitel kapitel)
        {
            var inAppId = kapitel.InAppId;
            // Outside container apps an empty chapter InAppId stays empty, which makes the chapter
            // free.
            if (string.IsNullOrEmpty(inAppId) && BueffelnHelper.Config().IsContainerApp()) {
                inAppId = BueffelnHelper.GetService<IThemaAccess>().GetThema().InAppId;
            }
            return inAppId;
        }

        public string GetSqlFilter()
        {
            var iapService = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>();
            bool themaKostenlos = BueffelnHelper.GetService<IThemaAccess>().ThemaKostenlos();

            if (iapService.IsVollversion() || themaKostenlos)
            {
                // This condition is true for every row and is used when everything is unlocked.
                return "(1 = 1)";
            }
            else
            {
                // The query must provide the aliases uk, k and t. The outer parenthesis opened
                // here is closed after the optional id list.
                string filter = "( uk.IsProbekapitel = 1 OR k.IsProbekapitel = 1 OR ((t.InAppId IS NULL OR t.InAppId ='') AND (k.InAppId IS NULL OR k.InAppId = ''))";

                var prefix = BueffelnHelper.GetService<IConfigurationHandler>().GetInAppPrefix() + ".";
                // Only keys carrying this app's prefix and dot are considered.
                var purchasedKeys = iapService.GetSettingsPurchasedIAPKeys(prefix);

                if (purchasedKeys.Count > 0) {
                    var purchasedKapitelIds = GetPurchasedKapitelIds(iapService, purchasedKeys);
                    if (purchasedKapitelIds.Count() > 0) {
                        // Each id is quoted, with embedded single quotes doubled. Example: ids a
                        // and b'c give 'a','b''c'.
                        var ids = string.Join(",", purchasedKapitelIds.Select(id => "'" + (id ?? "").Replace("'", "''") + "'"));
                        filter += " OR k.obj_id IN (" + ids + ")";
                    }
                }
                filter += " )";
                return filter;
            }
        }

        private List<string> GetPurchasedKapitelIds(IInAppPurchaseLogicHandler service, List<string> purchasedKeys)
        {
            var kapitelList = BueffelnHelper.GetService<IKapitelAccess>().GetFullKapitelList(false);
            // Keeps chapters whose key, built from their own InAppId, is among the purchased keys.
            // The Thema fallback of GetInAppId is not applied here.
            return kapitelList.Where(k => purchasedKeys.Contains(service.CreateIAPKey(k.InAppId)))
                                  .Select(k => k.obj_id).ToList();
        }

        public async Task CheckKapitelPurchased(List<Kapitel> kapitelList, Action<Kapitel, bool> setResult)
        {
            // Builds one store key per distinct effective InAppId, and skips the store call when
            // there are none.
            var iapKeys = kapitelList.Where(item => !string.IsNullOrEmpty(GetInAppId(item)))
                .Select(item => BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().CreateIAPKey(GetInAppId(item))).Distinct().ToList();

            if (iapKeys.Count > 0)
            {
                var result = await BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().CheckProductsPurchased(iapKeys);

                foreach (var key in result)
                {
                    BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().AddIAPKeyToSettings(key);

                    // Matching is by suffix, so key p.k1 marks every chapter whose effective
                    // InAppId is k1. Only purchased chapters get a callback.
                    foreach (var item in kapitelList.Where(item => GetInAppId(item) != null && key.EndsWith(GetInAppId(item))))
                    {
                        setResult(item, true);
                    }
                }
            }
        }

        public string GetBeschreibung(Kapitel kapitel)
        {
            var anzUk = BueffelnHelper.GetService<IUnterkapitelAccess>().GetAnzahlUnterkapitel(kapitel.obj_id);
            var anzFragen = BueffelnHelper.GetService<IFrageAccess>().GetAnzahlFragen(kapitel);
            string templateOhneUk = "Hiermit kaufst du das Kapitel '{0}'. Dieses Kapitel hat {1} Fragen.";
            string templateMitUk = "Hiermit kaufst du das Kapitel '{0}'. Dieses Kapitel hat {1} Unterkapitel und insgesamt {2} Fragen.";

            // The subchapter count picks which German sentence template is used.
            if (anzUk == 0)
                return string.Format(templateOhneUk, kapitel.Bezeichnung, anzFragen);
            else
                return string.Format(templateMitUk, kapitel.Bezeichnung, anzUk, anzFragen);
        }
    }
}
