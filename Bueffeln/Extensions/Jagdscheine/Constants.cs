/*
 * Defines the group keys of four special themes, which the views and view models here compare with
 * Thema.GruppenKz to pick texts, hints and list filtering, plus a test against those keys.
 */
using Bueffeln.Logic;

namespace Bueffeln.Extensions.Jagdscheine {

    public class Constants {

        public const string TIERSPUREN = "TIERSPUREN";
        public const string VOGELKUNDE = "VOGELKUNDE";
        public const string JAGDHUNDE = "JAGDHUNDE";
        public const string JAGDSIGNALE = "JAGDSIGNALE";

        /// <summary>
        /// Returns false when the key equals one of the four keys above, and true for any other
        /// value, including null.
        /// </summary>
        public static bool IsJagdschein(string gruppenKz) {
            if (gruppenKz == JAGDHUNDE ||
                gruppenKz == JAGDSIGNALE ||
                gruppenKz == TIERSPUREN ||
                gruppenKz == VOGELKUNDE) {
                return false;
            }
            return true;
        }
    }

    // Hack to ensure that the assembly is saved in to the Extensions folder
    // https://stackoverflow.com/questions/6479214/how-can-i-make-sure-a-referenced-assembly-gets-copied-into-my-output-directory
    public static class ReferenceDummy {
        public static void UseAssembly() {
        }
    }
}
