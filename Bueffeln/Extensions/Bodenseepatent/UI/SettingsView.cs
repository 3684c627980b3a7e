/*
 * Supplies the Kapitelauswahl block of the settings page for Bodensee themas: three checkboxes
 * bound two-way to a fresh SettingsViewModel, whose tap commands change and persist the learning
 * flags. LoadKapitelauswahl is static so the thema screen can build the same grid. Non-Bodensee
 * themas fall back to the base settings extension.
 */
using Bueffeln.Controls;
using Bueffeln.Dtos;
using Xamarin.Forms;

using static Bueffeln.Extensions.Bodenseepatent.Constants;

namespace Bueffeln.Extensions.Bodenseepatent.UI {
    public class SettingsView : Views.SettingsView {
        public override Grid LoadExtensionContent(string aktivesThemaId) {
            var currentThema = BueffelnHelper.GetService<IThemaAccess>(true).GetThema(aktivesThemaId);
            // The null-conditional lets a null thema fall through to the base implementation
            // instead of throwing.
            if (currentThema?.GruppenKz == BODENSEE) {
                extensionButton.HeaderText = "Kapitelauswahl";
                extensionButton.IsVisible = true;
                return LoadKapitelauswahl(aktivesThemaId);
            } else {
                return base.LoadExtensionContent(aktivesThemaId);
            }
        }

        /// <summary>
        /// Builds a new view model on every call, so each grid starts from the currently stored
        /// settings rather than from another grid's state.
        /// </summary>
        public static Grid LoadKapitelauswahl(string aktivesThemaId) {
            var viewModel = new SettingsViewModel();
            var extension = new Grid();
            // Five rows: fixed 25-unit spacers at top and bottom, with the checkboxes in rows 1 to
            // 3; ThemaView puts its shadows and separator into those spacer rows.
            extension.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            extension.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            extension.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            extension.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            extension.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            extension.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            var motorbootschein = new SettingsItem_CheckBox {
                Text = "Motorbootschein",
                Description = "Alle Fragen für das Bodenseepatent mit Motorbootschein lernen",
                AutoCheck = false,
            };
            // With AutoCheck off, the change is left to the bound tapped command, which flips the
            // model flag the Checked binding reads, so the Segelschein and Motorbootschein
            // exclusion in the view model takes effect.
            motorbootschein.SetBinding(SettingsItem_CheckBox.CheckedProperty, new Binding("ModelExtension.IsMotorbootschein", BindingMode.TwoWay, source: viewModel));
            motorbootschein.SetBinding(SettingsItem_CheckBox.TappedCommandProperty, new Binding("MotorbootscheinTappedCommand", source: viewModel));
            extension.Children.Add(motorbootschein, 0, 1);
            var segelschein = new SettingsItem_CheckBox {
                Text = "Segelschein",
                Description = "Alle Fragen für das Bodenseepatent mit Motorbootschein und Segelschein lernen",
                AutoCheck = false,
            };
            segelschein.SetBinding(SettingsItem_CheckBox.CheckedProperty, new Binding("ModelExtension.IsSegelschein", BindingMode.TwoWay, source: viewModel));
            segelschein.SetBinding(SettingsItem_CheckBox.TappedCommandProperty, new Binding("SegelscheinTappedCommand", source: viewModel));
            extension.Children.Add(segelschein, 0, 2);
            var hochrhein = new SettingsItem_CheckBox {
                Text = "Hochrhein",
                Description = "Alle Fragen für den Hochrhein lernen",
                AutoCheck = false,
            };
            hochrhein.SetBinding(SettingsItem_CheckBox.CheckedProperty, new Binding("ModelExtension.IsHochrhein", BindingMode.TwoWay, source: viewModel));
            hochrhein.SetBinding(SettingsItem_CheckBox.TappedCommandProperty, new Binding("HochrheinTappedCommand", source: viewModel));
            extension.Children.Add(hochrhein, 0, 3);
            return extension;
        }
    }

}
