/*
 * Keeps the two learning-mode flags mutually exclusive and persists them. The constructor creates
 * the commands first and then loads both flags from the settings, with restricted defaulting to
 * off and full to on. Each tap command flips its own checkbox, sets the other one to the opposite
 * value, and then calls SettingsChanged, which stores both flags and recalculates the daily
 * values.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Bueffeln.Extensions.Giftschein.UI
{
    public class SettingsViewModel
    {
        public SettingsModelExtension ModelExtension { get; private set; }

        public SettingsViewModel()
        {
            InitCommands();

            var settingsHandler = BueffelnHelper.GetService<ISettingsHandler>();
            ModelExtension = new SettingsModelExtension();
            ModelExtension.IsEingeschraenkteSachkunde = settingsHandler.GetAppPropertyValue<bool>("EingeschraenkteSachkundeLernen", false);
            ModelExtension.IsVollstaendigeSachkunde = settingsHandler.GetAppPropertyValue<bool>("VollstaendigeSachkundeLernen", true);
        }

        public ICommand EingeschraenkteSachkundeTappedCommand { get; set; }
        public ICommand VollstaendigeSachkundeTappedCommand { get; set; }

        private void InitCommands()
        {
            EingeschraenkteSachkundeTappedCommand = new Command(EingeschraenkteSachkundeTappedEvent);
            VollstaendigeSachkundeTappedCommand = new Command(VollstaendigeSachkundeTappedEvent);
        }

        private void VollstaendigeSachkundeTappedEvent(object obj)
        {
            // Tapping full when it is checked switches to restricted, and tapping it when
            // unchecked switches back to full, so exactly one flag is true after every tap.
            if (ModelExtension.IsVollstaendigeSachkunde == true)
            {
                ModelExtension.IsVollstaendigeSachkunde = false;
                ModelExtension.IsEingeschraenkteSachkunde = true;
            }
            else
            {
                ModelExtension.IsVollstaendigeSachkunde = true;
                ModelExtension.IsEingeschraenkteSachkunde = false;
            }
            SettingsChanged();
        }

        private void EingeschraenkteSachkundeTappedEvent(object obj)
        {
            // Mirrors the full-mode handler: a checked restricted box switches to full, and an
            // unchecked one switches to restricted.
            if (ModelExtension.IsEingeschraenkteSachkunde == true)
            {
                ModelExtension.IsVollstaendigeSachkunde = true;
                ModelExtension.IsEingeschraenkteSachkunde = false;
            }
            else
            {
                ModelExtension.IsVollstaendigeSachkunde = false;
                ModelExtension.IsEingeschraenkteSachkunde = true;
            }
            SettingsChanged();
        }

        private void SettingsChanged()
        {
            // The save runs inside OverlayHelper.LoadAsync. The static lock below serializes saves
            // from every instance, so two quick taps cannot interleave their writes and
            // recalculation.
            OverlayHelper.LoadAsync(() =>
            {
                lock (_lock)
                {
                    // If both flags are false, restricted is set before saving, so this save never
                    // stores both flags off.
                    if (ModelExtension.IsEingeschraenkteSachkunde == false &&
                        ModelExtension.IsVollstaendigeSachkunde == false)
                        ModelExtension.IsEingeschraenkteSachkunde = true;

                    var logic = BueffelnHelper.GetService<ISettingsHandler>();
                    logic.SetAppPropertyValue("EingeschraenkteSachkundeLernen", ModelExtension.IsEingeschraenkteSachkunde);
                    logic.SetAppPropertyValue("VollstaendigeSachkundeLernen", ModelExtension.IsVollstaendigeSachkunde);
                    // The daily values are recalculated only after both settings are written, so
                    // the recalculation sees the new mode.
                    BueffelnHelper.GetService<IScoreHandler>().RecalculateTageswerte();
                }
            });
        }

        public static object _lock = new object();
    }
}
