// Stands in for the phone's store (in-app billing; no class in Bueffeln.Droid). Nothing is ever paid here: no product
// is owned and a purchase does not go through. Only a test's own call to MarkBought may mark a product bought.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bueffeln.Dtos.Logic;

namespace Bueffeln.Platform
{
    public class InAppPurchaseHandler : IInAppPurchaseHandler
    {
        /// <summary>The store's price for every product.</summary>
        public const string Price = "4,99 €";

        static readonly HashSet<string> bought = new HashSet<string>();
        string[] products = new string[0];

        /// <summary>For tests only: the store reports this product as bought from now on.</summary>
        public static void MarkBought(string productId)
        {
            lock (bought) bought.Add(productId);
        }

        /// <summary>For tests only: no product is bought any more.</summary>
        public static void ResetBought()
        {
            lock (bought) bought.Clear();
        }

        static bool IsBought(string key)
        {
            lock (bought) return bought.Contains(key);
        }

        public bool ManuallyRestorePurchases => false;

        public void Initialize(string[] productIDs)
        {
            products = productIDs ?? new string[0];
        }

        public void Disconnect()
        {
        }

        public Task<string> LoadPriceAsync(string key)
        {
            return Task.FromResult(Price);
        }

        public Task<bool> IsProductPurchasedAsync(string key)
        {
            return Task.FromResult(IsBought(key));
        }

        public Task<InAppPurchaseResult> BuyAsync(string key)
        {
            PlatformInit.Record("store: buy " + key + (IsBought(key) ? " (already bought)" : " (not paid)"));
            return Task.FromResult(IsBought(key) ? InAppPurchaseResult.AlreadyPurchased : InAppPurchaseResult.UserCancel);
        }

        public Task<List<string>> CheckProductsPurchased(List<string> keys)
        {
            return Task.FromResult(keys.Where(IsBought).ToList());
        }

        public string GetProductsInfo()
        {
            return string.Join("\n", products.Select(a => a + ": " + (IsBought(a) ? "gekauft" : "nicht gekauft")));
        }

        public Task<int> RestorePurchases()
        {
            lock (bought) return Task.FromResult(bought.Count);
        }
    }
}
