/*
 * Builds the chapter choice panel shared by the settings and topic screens. LoadExtensionContent
 * shows the extension button with its header and returns the panel. The static LoadKapitelauswahl
 * creates a fresh SettingsViewModel, which reads the stored setting, and binds two checkboxes to
 * it. ThemaView calls the static method directly and decorates the first and last rows.
 */
using Xamarin.Forms;
using Bueffeln.Controls;
using Bueffeln.Dtos.Database;

namespace Bueffeln.Extensions.AmateurfunkA.UI
{
    public class SettingsView : Bueffeln.Views.SettingsView
    {
        public override Grid LoadExtensionContent(string aktivesThemaId)
        {
            extensionButton.HeaderText = "Kapitelauswahl";
            extensionButton.IsVisible = true;

            return LoadKapitelauswahl(aktivesThemaId);
        }

        public static Grid LoadKapitelauswahl(string aktivesThemaId)
        {
            SettingsViewModel model = new SettingsViewModel();
            var grid = new Grid();

            // Rows 0 and 3 are fixed 25-high spacers around the two auto-sized checkbox rows 1 and
            // 2; ThemaView places its shadows in the first and last row.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var item = new SettingsItem_CheckBox()
            {
                Text = "Amateurfunk A",
                Description = "Alle Fragen für den Amateurfunk lernen",
                AutoCheck = false
            };
            // The checked state comes from the model through this binding, while the tap goes to
            // the view model command, which toggles both flags.
            item.SetBinding(SettingsItem_CheckBox.CheckedProperty, new Binding("ModelExtension.IsKomplett", BindingMode.TwoWay, null, null, null, model));
            item.SetBinding(SettingsItem_CheckBox.TappedCommandProperty, new Binding("KomplettTappedCommand", BindingMode.Default, null, null, null, model));
            grid.Children.Add(item, 0, 1);

            var itemErweiterung = new SettingsItem_CheckBox()
            {
                Text = "Erweiterung der E-Lizenz",
                Description = "Nur die Fragen für die Erweiterung der E-Lizenz lernen",
                AutoCheck = false
            };
            itemErweiterung.SetBinding(SettingsItem_CheckBox.CheckedProperty, new Binding("ModelExtension.IsErweiterung", BindingMode.TwoWay, null, null, null, model));
            itemErweiterung.SetBinding(SettingsItem_CheckBox.TappedCommandProperty, new Binding("ErweiterungTappedCommand", BindingMode.Default, null, null, null, model));
            grid.Children.Add(itemErweiterung, 0, 2);

            return grid;
        }
    }
}
