/*
 * Initializes the in-app purchase service with every product id that the registered purchase logic
 * service reports, copied into an array first.
 */
using System.Linq;
using Xamarin.Forms;

namespace Bueffeln.Extensions.Bodenseepatent.Logic {
    public class InAppPurchaseLogicHandler : Bueffeln.Logic.InAppPurchaseLogicHandler {

        public override void Initialize() {
            var productIds = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>(true).GetAllInAppIds().ToArray();
            BueffelnHelper.GetService<IInAppPurchaseHandler>(true).Initialize(productIds);
        }
    }
}
