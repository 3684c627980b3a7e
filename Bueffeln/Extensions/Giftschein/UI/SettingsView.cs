/*
 * Builds the settings page extension. For a Giftschein topic it shows the inherited extension
 * button titled Kapitelauswahl and returns the chapter selection grid; otherwise it returns the
 * base content. ThemaView reuses the static builder and decorates its first and last rows.
 */
using Xamarin.Forms;

namespace Bueffeln.Extensions.Giftschein.UI
{
    public class SettingsView : Views.SettingsView
    {
        public override Grid LoadExtensionContent(string aktivesThemaId)
        {
            var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema(aktivesThemaId);
            // A topic id with no matching topic yields null here, which falls through to the base
            // content.
            if (thema?.GruppenKz == Constants.GIFTSCHEIN)
            {
                extensionButton.HeaderText = "Kapitelauswahl";
                extensionButton.IsVisible = true;
                return LoadKapitelauswahl(aktivesThemaId);
            }
            return base.LoadExtensionContent(aktivesThemaId);
        }

        /// <summary>
        /// Each call creates a fresh view model, so the checkboxes reflect the settings as they are
        /// stored at the time of the call.
        /// </summary>
        public static Grid LoadKapitelauswahl(string aktivesThemaId)
        {
            var viewModel = new SettingsViewModel();
            Grid grid = new Grid();
            // Rows 0 and 3 are fixed 25-unit spacers, and rows 1 and 2 size to the two checkboxes.
            // ThemaView draws its shadows in the first and last rows.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var checkBox = new Bueffeln.Controls.SettingsItem_CheckBox
            {
                Text = "Eingeschränkte Sachkunde",
                Description = "Alle Fragen für den Giftschein von Modul 1 und 2 lernen",
                AutoCheck = false
            };
            // The path resolves to ModelExtension.IsEingeschraenkteSachkunde because nameof yields
            // only the final member name. Taps are routed to the view model's command, which sets
            // both flags.
            checkBox.SetBinding(Controls.SettingsItem_CheckBox.CheckedProperty, new Binding($"ModelExtension.{nameof(viewModel.ModelExtension.IsEingeschraenkteSachkunde)}", BindingMode.TwoWay, source: viewModel));
            checkBox.SetBinding(Controls.SettingsItem_CheckBox.TappedCommandProperty, new Binding($"{nameof(viewModel.EingeschraenkteSachkundeTappedCommand)}", BindingMode.Default, source: viewModel));
            grid.Children.Add(checkBox, 0, 1);

            var checkBox2 = new Bueffeln.Controls.SettingsItem_CheckBox
            {
                Text = "Vollständige Sachkunde",
                Description = "Alle Fragen für den Giftschein von Modul 1, 2 und 3 lernen",
                AutoCheck = false
            };
            checkBox2.SetBinding(Controls.SettingsItem_CheckBox.CheckedProperty, new Binding($"ModelExtension.{nameof(viewModel.ModelExtension.IsVollstaendigeSachkunde)}", BindingMode.TwoWay, source: viewModel));
            checkBox2.SetBinding(Controls.SettingsItem_CheckBox.TappedCommandProperty, new Binding($"{nameof(viewModel.VollstaendigeSachkundeTappedCommand)}", BindingMode.Default, source: viewModel));
            grid.Children.Add(checkBox2, 0, 2);

            return grid;
        }
    }
}
