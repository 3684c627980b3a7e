/*
 * Group key constants of the form KLASSE-<name>. The in-app purchase handler compares FS_KLASSE_B
 * with the configured theme's GruppenKz to turn on its container-specific purchase rules.
 */
namespace Bueffeln.Extensions.Fuehrerscheine {
    public class Constants {
        public const string FS_KLASSE_A = "KLASSE-A";
        public const string FS_KLASSE_A1 = "KLASSE-A1";
        public const string FS_KLASSE_A2 = "KLASSE-A2";
        public const string FS_KLASSE_AM = "KLASSE-AM";

        /// <summary>
        /// Drives the GruppenKz checks in InAppPurchaseLogicHandler.IsProductPurchasedAsync and
        /// CreateIAPKey.
        /// </summary>
        public const string FS_KLASSE_B = "KLASSE-B";

        public const string FS_KLASSE_C = "KLASSE-C";
        public const string FS_KLASSE_C1 = "KLASSE-C1";
        public const string FS_KLASSE_CE = "KLASSE-CE";

        public const string FS_KLASSE_D = "KLASSE-D";
        public const string FS_KLASSE_D1 = "KLASSE-D1";

        public const string FS_KLASSE_L = "KLASSE-L";
        public const string FS_KLASSE_M = "KLASSE-M";
        public const string FS_KLASSE_T = "KLASSE-T";
        public const string FS_KLASSE_MOFA = "KLASSE-MOFA";
    }
}
