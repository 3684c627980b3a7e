/*
 * Declares purchase logic: prices, buying and purchase checks by key, building keys from an in-app
 * id or a Thema, syncing and restoring, full-version checks, and group checks against settings
 * keys.
 */
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Logic;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bueffeln
{
    public interface IInAppPurchaseLogicHandler
    {
        Task<string> LoadPriceAsync(string key);

        Task<InAppPurchaseResult> BuyAsync(string key);

        Task<bool> IsProductPurchasedAsync(string key);

        void Initialize();
        void AddIAPKeyToSettings(string key);
        void AddThemaToVollversionen(Thema thema);

        Task<List<string>> CheckProductsPurchased(List<string> keys);

        /// <summary>
        /// Two overloads build a key, one from an in-app id string and one from a Thema.
        /// </summary>
        string CreateIAPKey(string InAppId);
        string CreateIAPKey(Thema thema);
        string[] GetAllInAppIds();
        Task SyncPurchasesAsync();
        Task<int> RestorePurchases();

        /// <summary>
        /// The Thema is optional and null by default.
        /// </summary>
        bool IsVollversion(Thema thema = null);
        /// <summary>
        /// The keys can be narrowed by a prefix, with none by default.
        /// </summary>
        List<string> GetSettingsPurchasedIAPKeys(string filterPrefix = null);

        bool IsInclude(Thema thema, string gruppenKz);
    }
}
