/*
 * Declares the in-app purchase link: initializing with product ids, price and purchase lookups by
 * key, buying, restoring, product info and disconnecting.
 */
using Bueffeln.Dtos.Logic;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bueffeln
{
    public interface IInAppPurchaseHandler
    {
        Task<string> LoadPriceAsync(string key);
        Task<bool> IsProductPurchasedAsync(string key);
        Task<InAppPurchaseResult> BuyAsync(string key);
        void Initialize(string[] productIDs);
        void Disconnect();
        /// <summary>
        /// Takes a list of keys and returns a list of strings.
        /// </summary>
        Task<List<string>> CheckProductsPurchased(List<string> keys);
        string GetProductsInfo();
        /// <summary>
        /// ManuallyRestorePurchases is read-only; RestorePurchases yields an int.
        /// </summary>
        bool ManuallyRestorePurchases { get; }
        Task<int> RestorePurchases();
    }
}
