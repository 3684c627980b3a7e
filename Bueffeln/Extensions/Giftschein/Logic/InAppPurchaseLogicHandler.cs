/*
 * Overrides initialization so that every in-app id from the registered logic handler service is
 * collected into an array and passed to the purchase handler's Initialize.
 */
using System.Linq;

namespace Bueffeln.Extensions.Giftschein.Logic
{
    public class InAppPurchaseLogicHandler : Bueffeln.Logic.InAppPurchaseLogicHandler
    {
        public override void Initialize()
        {
            string[] entitlementIdentifiers = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>()
                .GetAllInAppIds().ToArray();
            BueffelnHelper.GetService<IInAppPurchaseHandler>().Initialize(entitlementIdentifiers);
        }
    }
}
