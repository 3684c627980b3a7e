/*
 * Combines the platform purchase service with purchase records kept in settings. There are two
 * semicolon-separated strings: InAppPurchases holds store keys and Vollversionen holds Thema ids.
 * A store key is the configured prefix, a dot and an InAppId. Buying or confirming a product
 * appends its key locally, and later checks read that list before asking the store.
 * SyncPurchasesAsync sends the Thema ids derived from those keys to a web service and replaces
 * Vollversionen with the ids it returns.
 */
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Gui;
using Bueffeln.Dtos.Logic;
using Bueffeln.Dtos.Webservice;
using Bueffeln.Interfaces;
using Bueffeln.Config;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Bueffeln.Logic
{
    public class InAppPurchaseLogicHandler : IInAppPurchaseLogicHandler
    {
        public virtual void Initialize()
        {
            // Store products are registered only when a container id is configured; otherwise
            // nothing is registered here.
            if (!string.IsNullOrEmpty(BueffelnHelper.GetService<IConfigurationHandler>().GetContainerId()))
            {
                BueffelnHelper.GetService<IInAppPurchaseHandler>().Initialize(GetAllInAppIds());
            }
        }

        public async Task<string> LoadPriceAsync(string key)
        {
            return await BueffelnHelper.GetService<IInAppPurchaseHandler>().LoadPriceAsync(key);
        }

        public async Task<InAppPurchaseResult> BuyAsync(string key)
        {
            var result = await BueffelnHelper.GetService<IInAppPurchaseHandler>().BuyAsync(key);

            // Only a completed purchase is recorded, so later checks can answer from settings.
            if (result.Purchased)
            {
                AddIAPKeyToSettings(key);
            }

            return result;
        }

        public virtual async Task<bool> IsProductPurchasedAsync(string key)
        {
            // A locally recorded key answers true without a store call, and only positive store
            // answers are written back.
            if (BueffelnHelper.GetSettings().InAppPurchases.Contains(key)) return true;

            var purchased = await BueffelnHelper.GetService<IInAppPurchaseHandler>().IsProductPurchasedAsync(key);

            if (purchased)
            {
                AddIAPKeyToSettings(key);
            }

            return purchased;
        }

        public async Task<List<string>> CheckProductsPurchased(List<string> keys)
        {
            return await BueffelnHelper.GetService<IInAppPurchaseHandler>().CheckProductsPurchased(keys);
        }

        public void AddIAPKeyToSettings(string key)
        {
            // The duplicate check is a substring search on the whole string. Example: adding a and
            // then b to an empty value gives "a" and then "a;b", with no leading separator.
            if (!BueffelnHelper.GetSettings().InAppPurchases.Contains(key))
            {
                var sign = BueffelnHelper.GetSettings().InAppPurchases.Length > 0 ? ";" : "";
                BueffelnHelper.GetSettings().InAppPurchases += sign + key;
            }
        }

        public void AddThemaToVollversionen(Thema thema)
        {
            if (!BueffelnHelper.GetSettings().Vollversionen.Contains(thema.obj_id))
            {
                var sign = BueffelnHelper.GetSettings().Vollversionen.Length > 0 ? ";" : "";
                BueffelnHelper.GetSettings().Vollversionen += sign + thema.obj_id;
            }

        }

        public List<string> GetSettingsPurchasedIAPKeys(string filterPrefix = null)
        {
            string testKeys = "";
            // Splits the stored keys and drops empty parts. When filterPrefix is given, it keeps
            // only keys that start with it.
            return BueffelnHelper.GetSettings().InAppPurchases.Split(';').Where(a => !string.IsNullOrEmpty(a) &&
                (string.IsNullOrEmpty(filterPrefix) || a.StartsWith(filterPrefix) || testKeys.Contains(a))).ToList();
        }

        public virtual string CreateIAPKey(string InAppId)
        {
            // Example: prefix p and InAppId k1 give the key p.k1.
            return BueffelnHelper.GetService<IConfigurationHandler>().GetInAppPrefix() + "." + InAppId;
        }

        public virtual string CreateIAPKey(Thema thema)
        {
            return BueffelnHelper.GetService<IConfigurationHandler>().GetInAppPrefix(thema) + "." + thema.InAppId;
        }

        public virtual string[] GetAllInAppIds()
        {
            var list1 = BueffelnHelper.GetService<IThemaAccess>().GetAllInAppIds();
            var list2 = BueffelnHelper.GetService<IKapitelAccess>().GetAllInAppIds();

            // Takes Item2 of each Thema and Kapitel entry as the InAppId and turns it into a store
            // key. Distinct makes a product named by both lists appear once.
            return list1.Concat(list2).Select(a => CreateIAPKey(a.Item2)).Distinct().ToArray();
        }

        public async Task<int> RestorePurchases()
        {
            return await BueffelnHelper.GetService<IInAppPurchaseHandler>().RestorePurchases();
        }

        public bool IsVollversion(Thema thema = null)
        {
            thema = thema ?? BueffelnHelper.GetService<IThemaAccess>().GetThema();
            var iapKey = CreateIAPKey(thema);

            // The Thema counts as a full version when it has no InAppId, its id is in
            // Vollversionen, its store key is recorded, or the app is not a container app.
            return string.IsNullOrEmpty(thema.InAppId) || BueffelnHelper.GetSettings().Vollversionen.Contains(thema.obj_id) ||
                BueffelnHelper.GetSettings().InAppPurchases.Contains(iapKey) ||
                !BueffelnHelper.Config().IsContainerApp();
        }

        public virtual bool IsInclude(Thema thema, string gruppenKz)
        {
            return thema.GruppenKz == gruppenKz;
        }

        public async Task SyncPurchasesAsync()
        {
            try {
                // Does nothing while offline. Any exception is reported in the background and not
                // rethrown.
                if (CurrentStateHandler.CurrentState.IsConnected) {
                    var storeName = BueffelnHelper.Config().GetStoreName();
                    var purchasedThemen = GetPurchasedThemenIds();

                    var result = await BueffelnHelper.GetService<IWebServiceAccess>().SyncPurchases(storeName, purchasedThemen);
                    if (result != null && result.Type == WebServiceSyncResultType.success) {
                        // This overwrites rather than merges: the server's list becomes the whole
                        // Vollversionen value.
                        BueffelnHelper.GetSettings().Vollversionen = string.Join(";", result.PurchasedThemenIds);
                    }
                }
            }
            catch (Exception ex) {
                ExceptionHandler.ReportBackgroundException(ex, "Fehler bei SyncPurchasesAsync");
            }
        }

        protected virtual List<string> GetPurchasedThemenIds()
        {
            // Excludes the android.test.purchased key. It then keeps each Thema whose computed
            // store key is among the recorded keys and returns that Thema's obj_id.
            List<string> purchasedIapKeys = GetSettingsPurchasedIAPKeys().Where(a => a != "android.test.purchased").ToList();

            return BueffelnHelper.GetService<IThemaAccess>().GetThemenList().Select(a => new { Id = a.obj_id, InAppId = CreateIAPKey(a) })
                .Where(a => purchasedIapKeys.Contains(a.InAppId))
                .Select(a => a.Id).ToList();
        }
    }
}
