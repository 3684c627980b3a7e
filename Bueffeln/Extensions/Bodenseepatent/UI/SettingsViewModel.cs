/*
 * Backs the Kapitelauswahl checkboxes: the constructor loads the three learning flags from
 * settings, each tap command toggles one flag, and SettingsChanged writes all three back and
 * recalculates the daily values in the background.
 */
using System.Windows.Input;
using Xamarin.Forms;

using static Bueffeln.Extensions.Bodenseepatent.Constants;

namespace Bueffeln.Extensions.Bodenseepatent.UI {
    public class SettingsViewModel {

        /// <summary>
        /// Static, so writes from every instance, such as those built by SettingsView and
        /// ThemaView, are serialized against each other.
        /// </summary>
        public static object _lock = new object();

        public SettingsModelExtension ModelExtension { get; private set; }

        public SettingsViewModel() {
            // Commands are created before the flags are loaded; the defaults match those read by
            // the filter, duration and exam-mode label.
            InitCommands();
            var settingsLogicHandler = BueffelnHelper.GetService<ISettingsHandler>(true);
            ModelExtension = new SettingsModelExtension();
            ModelExtension.IsMotorbootschein = settingsLogicHandler.GetAppPropertyValue("MotorscheinLernen", false);
            ModelExtension.IsSegelschein = settingsLogicHandler.GetAppPropertyValue("SegelscheinLernen", true);
            ModelExtension.IsHochrhein = settingsLogicHandler.GetAppPropertyValue("HochrheinLernen", true);
        }

        public ICommand MotorbootscheinTappedCommand { get; set; }
        public ICommand SegelscheinTappedCommand { get; set; }
        public ICommand HochrheinTappedCommand { get; set; }

        private void InitCommands() {
            MotorbootscheinTappedCommand = new Command(MotorbootscheinTappedEvent);
            SegelscheinTappedCommand = new Command(SegelscheinTappedEvent);
            HochrheinTappedCommand = new Command(HochrheinTappedEvent);
        }

        private void HochrheinTappedEvent(object obj) {
            ModelExtension.IsHochrhein = !ModelExtension.IsHochrhein;
            SettingsChanged();
        }

        /// <summary>
        /// Segelschein and Motorbootschein exclude each other: turning one on clears the other,
        /// while turning one off leaves the other untouched.
        /// </summary>
        private void SegelscheinTappedEvent(object obj) {
            ModelExtension.IsSegelschein = !ModelExtension.IsSegelschein;
            if (ModelExtension.IsMotorbootschein && ModelExtension.IsSegelschein) {
                ModelExtension.IsMotorbootschein = false;
            }
            SettingsChanged();
        }

        private void MotorbootscheinTappedEvent(object obj) {
            ModelExtension.IsMotorbootschein = !ModelExtension.IsMotorbootschein;
            if (ModelExtension.IsMotorbootschein && ModelExtension.IsSegelschein) {
                ModelExtension.IsSegelschein = false;
            }
            SettingsChanged();
        }

        private void SettingsChanged() {
            OverlayHelper.LoadAsync(() => {
                lock (_lock) {
                    // At least one area must stay selected: for example, with only Hochrhein on,
                    // unticking it turns Motorbootschein on before anything is saved.
                    if (!ModelExtension.IsMotorbootschein && !ModelExtension.IsSegelschein && !ModelExtension.IsHochrhein) {
                        ModelExtension.IsMotorbootschein = true;
                    }
                    var settingsHandler = BueffelnHelper.GetService<ISettingsHandler>(true);
                    settingsHandler.SetAppPropertyValue("MotorscheinLernen", ModelExtension.IsMotorbootschein);
                    settingsHandler.SetAppPropertyValue("SegelscheinLernen", ModelExtension.IsSegelschein);
                    settingsHandler.SetAppPropertyValue("HochrheinLernen", ModelExtension.IsHochrhein);
                    var scoreHandler = BueffelnHelper.GetService<IScoreHandler>(true);
                    // Runs after all three flags are stored, still inside the lock.
                    scoreHandler.RecalculateTageswerte();
                }
            });
        }
    }

}
