/*
 * Chooses the fixed purchase key for the current store and decides whether a product counts as
 * bought. Initialize registers the store-specific key with the purchase service, plus every in-app
 * id when a container id is configured. IsProductPurchasedAsync first asks the base check. Only
 * for themes whose GruppenKz is class B does it then fall back to the fixed keys. CreateIAPKey
 * returns that same fixed key for single-theme class-B containers and defers to the base
 * otherwise.
 */
using Bueffeln.Logic;
using Bueffeln.Extensions.Fuehrerscheine.Logic;
using System.Threading.Tasks;
using System.Linq;

namespace Bueffeln.Extensions.Fuehrerscheine.Logic {
    public class InAppPurchaseLogicHandler : Bueffeln.Logic.InAppPurchaseLogicHandler {

        public const string IAPKEY_IOS = "de.welberel.auto.sim";
        public const string IAPKEY_DEFAULT = "de.callanix.bueffeln.auto.pruefungsmodus";

        public override void Initialize() {

            string[] keys = null;
            if (BueffelnHelper.GetService<IConfigurationHandler>().GetStoreName() == Store.iOS) {
                keys = new string[] { IAPKEY_IOS };
            } else {
                keys = new string[] { IAPKEY_DEFAULT };
            }

            if (!string.IsNullOrEmpty(BueffelnHelper.GetService<IConfigurationHandler>().GetContainerId())) {
                // Without a container id, only the single store key is registered.
                keys = keys.Concat(GetAllInAppIds()).ToArray();
            }

            BueffelnHelper.GetService<IInAppPurchaseHandler>().Initialize(keys);
        }

        public override async Task<bool> IsProductPurchasedAsync(string key) {
            
            //Prüfung, ob Produkt gekauft wurde (allgemein vermeidliche Klasse oder _All-Suffix)
            if (await base.IsProductPurchasedAsync(key)) {
                return true;
            }

            //Prüfung, ob Produkt gekauft wurde (Container-Bereich)
            if (BueffelnHelper.Config().ConfigurationThema != null
                    && BueffelnHelper.Config().ConfigurationThema.GruppenKz == Constants.FS_KLASSE_B) {

                string inAppPrefix = BueffelnHelper.Config().GetInAppPrefix();
                // Single-theme containers check the store-specific key. Multi-theme containers
                // with prefix de.callanix.auto check IAPKEY_IOS on every store.
                if (BueffelnHelper.GetService<IThemaAccess>().HasOneThema()) {

                    //Container mit nur einem Thema
                    string keyInSingleThemaContainer = BueffelnHelper.Config().GetStoreName() == Store.iOS ? IAPKEY_IOS : IAPKEY_DEFAULT;
                    if (await base.IsProductPurchasedAsync(keyInSingleThemaContainer)) {
                        return true;
                    }
                } else if (inAppPrefix == "de.callanix.auto") {

                    //Container mit versch. Themen
                    if (await base.IsProductPurchasedAsync(IAPKEY_IOS)) {
                        return true;
                    }
                } 
            }

            // Reached for a null or non-class-B theme, or when no fallback key was purchased.
            return false;
        }

        public override string CreateIAPKey(string InAppId) {
            if (BueffelnHelper.Config().ConfigurationThema != null
                    && BueffelnHelper.Config().ConfigurationThema.GruppenKz == Constants.FS_KLASSE_B
                    && BueffelnHelper.GetService<IThemaAccess>().HasOneThema()) {

                // The InAppId argument is ignored here, and every store but iOS gets
                // IAPKEY_DEFAULT.
                return BueffelnHelper.Config().GetStoreName() != Store.iOS ? IAPKEY_DEFAULT : IAPKEY_IOS;
            }

            return base.CreateIAPKey(InAppId);
        }
    }
}
