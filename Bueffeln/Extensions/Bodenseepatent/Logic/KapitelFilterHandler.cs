/*
 * Builds the chapter filter for Bodensee themas from the three learning settings, and defers to
 * the base handler for any other thema group.
 */
using Xamarin.Forms;

using static Bueffeln.Extensions.Bodenseepatent.Constants;

namespace Bueffeln.Extensions.Bodenseepatent.Logic {
    public class KapitelFilterHandler : Bueffeln.Logic.KapitelFilterHandler {
        public override string GetFilter() {
            var currentThema = BueffelnHelper.GetService<IThemaAccess>(true).GetThema(false);

            if (currentThema.GruppenKz == BODENSEE) {
                var settingsHandler = BueffelnHelper.GetService<ISettingsHandler>(true);
                var capitelkey = "";
                // Segelschein is checked first and defaults to true, so it wins over Motorschein
                // when both are set; its list holds the eight Motorschein ids plus two more.
                if (settingsHandler.GetAppPropertyValue("SegelscheinLernen", true)) {
                    capitelkey = "'ccea1ca0-ffcf-4b55-8cc3-97a83e4fb897','ec170952-0d25-482e-b3af-372ad21c74d1','9f2796f1-7bb0-4a1a-ac92-db9d8b0dccb7','f0fc9f45-9f2d-4137-ba0f-da6d5d18ce9e','b15f1eb6-eeda-4337-bc37-92bfb9820ab2','fed7e18d-7731-497d-8501-a9fe8168a6a9','4004a89e-d5fd-43fd-abf9-9c4d0bf2025c','ac40b879-d554-49d8-bab6-db078834db89','0c68a72b-1464-4b94-bc26-518a6f1fe040','7e98ccaf-598e-4087-944a-5a8ee5a73036'";
                } else if (settingsHandler.GetAppPropertyValue("MotorscheinLernen", false)) {
                    capitelkey = "'ccea1ca0-ffcf-4b55-8cc3-97a83e4fb897','ec170952-0d25-482e-b3af-372ad21c74d1','9f2796f1-7bb0-4a1a-ac92-db9d8b0dccb7','f0fc9f45-9f2d-4137-ba0f-da6d5d18ce9e','b15f1eb6-eeda-4337-bc37-92bfb9820ab2','fed7e18d-7731-497d-8501-a9fe8168a6a9','4004a89e-d5fd-43fd-abf9-9c4d0bf2025c','ac40b879-d554-49d8-bab6-db078834db89'";
                }
                // Hochrhein adds one id, with a comma only when a list already exists; for example
                // Segelschein plus Hochrhein gives eleven quoted ids, Hochrhein alone gives just
                // one, and no setting at all returns an empty string.
                if (settingsHandler.GetAppPropertyValue("HochrheinLernen", true)) {
                    capitelkey += (string.IsNullOrEmpty(capitelkey) ? "" : ",") + "'2f7b41fe-de9b-43bb-9c4d-5a666d8a8539'";
                }
                return capitelkey;
            } else {
                return base.GetFilter();
            }
        }
    }
}
