/*
 * Backs the two chapter checkboxes with the ErweiterungLernen setting. The constructor derives
 * both flags from the stored value. Each tap command flips its own flag, sets the other to the
 * opposite, then saves and recalculates in the background.
 */
using System.Windows.Input;

namespace Bueffeln.Extensions.AmateurfunkA.UI
{
    public class SettingsViewModel
    {
        public SettingsModelExtension ModelExtension { get; private set; }

        public SettingsViewModel()
        {
            InitCommands();

            var settingsHandler = BueffelnHelper.GetService<ISettingsHandler>();
            ModelExtension = new SettingsModelExtension();
            ModelExtension.IsErweiterung = settingsHandler.GetAppPropertyValue("ErweiterungLernen", false);
            ModelExtension.IsKomplett = !ModelExtension.IsErweiterung;
        }

        public ICommand KomplettTappedCommand { get; set; }
        public ICommand ErweiterungTappedCommand { get; set; }

        private void InitCommands()
        {
            KomplettTappedCommand = new Xamarin.Forms.Command(KomplettTappedEvent);
            ErweiterungTappedCommand = new Xamarin.Forms.Command(ErweiterungTappedEvent);
        }

        private void KomplettTappedEvent(object obj)
        {
            // Example: with IsKomplett true, a tap makes it false and IsErweiterung true, so
            // tapping the checked box moves the choice to the other one.
            ModelExtension.IsKomplett = !ModelExtension.IsKomplett;
            ModelExtension.IsErweiterung = !ModelExtension.IsKomplett;

            SettingsChanged();
        }

        private void ErweiterungTappedEvent(object obj)
        {
            ModelExtension.IsErweiterung = !ModelExtension.IsErweiterung;
            ModelExtension.IsKomplett = !ModelExtension.IsErweiterung;

            SettingsChanged();
        }

        private void SettingsChanged()
        {
            OverlayHelper.LoadAsync(() =>
            {
                // The lock is static because every LoadKapitelauswahl call creates its own view
                // model; it serializes the save and RecalculateTageswerte across all of them.
                lock (_lock)
                {
                    BueffelnHelper.GetService<ISettingsHandler>().SetAppPropertyValue("ErweiterungLernen", ModelExtension.IsErweiterung);

                    BueffelnHelper.GetService<IScoreHandler>().RecalculateTageswerte();
                }
            });
        }

        public static object _lock = new object();
    }
}
