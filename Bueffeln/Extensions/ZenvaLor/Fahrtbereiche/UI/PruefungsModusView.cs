/*
 * For the two Fahrtbereich Themen only, adds a label to the exam mode screen naming the active
 * Thema and which of its module flags are set. The flags are read from the app properties under
 * that Thema's own keys.
 */
using Bueffeln.Interfaces;
using Bueffeln.Views;
using Xamarin.Forms;

namespace Bueffeln.Extensions.ZenvaLor.Fahrtbereiche.UI;

	public class PruefungsModusView : Bueffeln.Views.PruefungsModusView
{
	public override void SetExtensionContent(Grid layout)
	{
		string aktivesThemaId = BueffelnHelper.GetService<ISettingsHandler>().GetSettings().AktivesThemaId;
		// For any other Thema this override adds nothing to the grid.
		if (aktivesThemaId == Constants.FB1 || aktivesThemaId == Constants.FB2)
		{
			Label label = new Label
			{
				Margin = new Thickness(20.0, 15.0, 20.0, 15.0),
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				FontSize = Fonts.DefaultFontSize
			};
			string text = "";
			if (aktivesThemaId == Constants.FB1)
			{
				bool modulSegeln = BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue<bool>("ModulSegelnFB1");
				bool modulMotor = BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue<bool>("ModulMotorFB1");
				// Both flags give the combined text. Otherwise Segeln is checked before Motor, so
				// Segeln false and Motor true gives the Motor text, and neither gives the bare
				// name.
				text = ((modulSegeln & modulMotor) ? "Fahrtbereich 1 mit Modul Segeln + Motor" : ((!modulSegeln) ? ((!modulMotor) ? "Fahrtbereich 1" : "Fahrtbereich 1 mit Modul Motor") : "Fahrtbereich 1 mit Modul Segeln"));
			}
			else
			{
				bool modulSegeln = BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue<bool>("ModulSegelnFB2");
				bool modulMotor = BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue<bool>("ModulMotorFB2");
				if (modulSegeln && modulMotor)
				{
					text = "Fahrtbereich 2 mit Modul Segeln + Motor";
				}
				else if (modulSegeln)
				{
					text = "Fahrtbereich 2 mit Modul Segeln";
				}
				else if (modulMotor)
				{
					text = "Fahrtbereich 2 mit Modul Motor";
				}
				else
				{
					text = "Fahrtbereich 2";
				}
			}
			// Builds three spans in one label: a plain prefix, the bold result text, and a hint on
			// a new line pointing to the Kapitelauswahl option.
			FormattedString formattedString = new FormattedString();
			formattedString.Spans.Add(BueffelnHelper.CreateSpan(label.FontSize, "Prüfungsthemen: "));
			formattedString.Spans.Add(BueffelnHelper.CreateSpan(label.FontSize, text, isBold: true));
			formattedString.Spans.Add(BueffelnHelper.CreateSpan(label.FontSize, "\n(Die Themengebiete können in den Optionen bei \"Kapitelauswahl\" bestimmt werden.)"));
			label.FormattedText = formattedString;
			// Placed in row 0, column 0 of the grid passed in.
			layout.Children.Add(label, 0, 0);
		}
	}
}
