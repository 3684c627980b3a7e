/*
 * Replaces the settings screen's extension content with a Kapitelauswahl grid for the two
 * Fahrtbereich Themen and builds that grid in a static method that ThemaView also calls. The grid
 * holds two checkboxes, one per module flag, bound to a new SettingsViewModel. Any other Thema
 * falls back to the base content.
 */
using Bueffeln.Controls;
using Bueffeln.Views;
using Xamarin.Forms;

namespace Bueffeln.Extensions.ZenvaLor.Fahrtbereiche.UI;

	public class SettingsView : Bueffeln.Views.SettingsView
{
	public override Grid LoadExtensionContent(string aktivesThemaId)
	{
		if (aktivesThemaId == Constants.FB1 || aktivesThemaId == Constants.FB2)
		{
			// Header text and visibility are set on the base view's extension button before the
			// grid is returned.
			base.extensionButton.HeaderText = "Kapitelauswahl";
			base.extensionButton.IsVisible = true;
			return LoadKapitelauswahl(aktivesThemaId);
		}
		return base.LoadExtensionContent(aktivesThemaId);
	}

	/// <summary>
	/// Static so ThemaView can reuse it; each call builds a fresh view model, which loads and saves
	/// the flags of the given Thema.
	/// </summary>
	public static Grid LoadKapitelauswahl(string aktivesThemaId)
	{
		SettingsViewModel settingsViewModel = new SettingsViewModel(aktivesThemaId);
		Grid grid = new Grid();
		// Six rows: 25-high spacers at rows 0 and 5 and four auto rows, of which only rows 2 and 3
		// get checkboxes here. ThemaView draws its shadows into the first and last row.
		grid.RowDefinitions.Add(new RowDefinition
		{
			Height = 25.0
		});
		grid.RowDefinitions.Add(new RowDefinition
		{
			Height = GridLength.Auto
		});
		grid.RowDefinitions.Add(new RowDefinition
		{
			Height = GridLength.Auto
		});
		grid.RowDefinitions.Add(new RowDefinition
		{
			Height = GridLength.Auto
		});
		grid.RowDefinitions.Add(new RowDefinition
		{
			Height = GridLength.Auto
		});
		grid.RowDefinitions.Add(new RowDefinition
		{
			Height = 25.0
		});
		grid.ColumnDefinitions.Add(new ColumnDefinition
		{
			Width = new GridLength(1.0, GridUnitType.Star)
		});
		// AutoCheck is off, so a tap runs the bound command, which flips the flag. The two-way
		// binding on ModelExtension.IsModulMotor then carries the new state back to the box.
		SettingsItem_CheckBox settingsItem_CheckBox = new SettingsItem_CheckBox
		{
			Text = "Modul Motoryacht",
			Description = "Auswählen, wenn das Modul Motoryacht gelernt werden soll",
			AutoCheck = false
		};
		settingsItem_CheckBox.SetBinding(SettingsItem_CheckBox.CheckedProperty, new Binding("ModelExtension.IsModulMotor", BindingMode.TwoWay, null, null, null, settingsViewModel));
		settingsItem_CheckBox.SetBinding(SettingsItem_CheckBox.TappedCommandProperty, new Binding("MotorbootscheinTappedCommand", BindingMode.Default, null, null, null, settingsViewModel));
		grid.Children.Add(settingsItem_CheckBox, 0, 2);
		string text = "Auswählen, wenn das Modul Segelyacht gelernt werden soll";
		// Only FB2 gets the longer Segeln description; the flag is loaded and saved the same way
		// for both Themen.
		if (aktivesThemaId == Constants.FB2)
		{
			text = "Auswählen, wenn das Modul Segelyacht geprüft werden soll, da in der Prüfung allerdings immer 5 Fragen des Segelmoduls abgefragt werden bleibt das Modul in jedem Fall zum Lernen aktiviert.";
		}
		SettingsItem_CheckBox settingsItem_CheckBox2 = new SettingsItem_CheckBox
		{
			Text = "Modul Segelyacht",
			Description = text,
			AutoCheck = false
		};
		settingsItem_CheckBox2.SetBinding(SettingsItem_CheckBox.CheckedProperty, new Binding("ModelExtension.IsModulSegeln", BindingMode.TwoWay, null, null, null, settingsViewModel));
		settingsItem_CheckBox2.SetBinding(SettingsItem_CheckBox.TappedCommandProperty, new Binding("SegelscheinTappedCommand", BindingMode.Default, null, null, null, settingsViewModel));
		grid.Children.Add(settingsItem_CheckBox2, 0, 3);
		return grid;
	}
}
