/*
 * Computes the exam duration for Bodensee themas from the same three learning settings the chapter
 * filter reads, and uses the base duration otherwise.
 */
using Xamarin.Forms;

using static Bueffeln.Extensions.Bodenseepatent.Constants;

namespace Bueffeln.Extensions.Bodenseepatent.Logic {
    public class PruefungsModusHandler : Bueffeln.Logic.PruefungsModusHandler {

        public override int GetPruefungsdauer() {
            var currentThema = BueffelnHelper.GetService<IThemaAccess>(true).GetThema(false);
            if (currentThema.GruppenKz == BODENSEE) {
                // With nothing stored, the defaults are Segelschein and Hochrhein on and
                // Motorschein off, so a fresh install gets 95.
                var segelschein = BueffelnHelper.GetService<ISettingsHandler>(true).GetAppPropertyValue("SegelscheinLernen", true);
                var motorbootschein = BueffelnHelper.GetService<ISettingsHandler>(true).GetAppPropertyValue("MotorscheinLernen", false);
                var hochrhein = BueffelnHelper.GetService<ISettingsHandler>(true).GetAppPropertyValue("HochrheinLernen", true);
                // Segelschein 80, else Motorbootschein 60, plus 15 for Hochrhein; for example
                // Segelschein with Hochrhein gives 95, Hochrhein alone gives 15.
                return (segelschein ? 80 : motorbootschein ? 60 : 0) + (hochrhein ? 15 : 0);
            } else {
                // Other thema groups keep the base class duration unchanged.
                return base.GetPruefungsdauer();
            }
        }
    }
}
