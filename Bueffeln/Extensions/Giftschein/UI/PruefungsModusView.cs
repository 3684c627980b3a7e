/*
 * For the Giftschein topic, adds a label to the exam view's extension grid that names the selected
 * learning mode and points to the chapter selection option; other topics get nothing added.
 */
using Xamarin.Forms;

namespace Bueffeln.Extensions.Giftschein.UI
{
    public class PruefungsModusView : Views.PruefungsModusView
    {
        public override void SetExtensionContent(Grid layout)
        {
            //Hinweistext über die gewählte Sachkunde
            if (BueffelnHelper.GetService<IThemaAccess>().GetThema().GruppenKz == Constants.GIFTSCHEIN)
            {
                // Thickness(20, 15) gives 20 units left and right and 15 units top and bottom.
                var pruefungsthemenLabel = new Label()
                {
                    Margin = new Thickness(20, 15),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontSize = Fonts.DefaultFontSize,
                };
                // Any value other than true for the restricted setting is shown as the full mode,
                // including the case where both settings are false.
                var isEingeschraenkteSachkunde = BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue<bool>("EingeschraenkteSachkundeLernen", false);
                var sachkunde = "";
                if (isEingeschraenkteSachkunde == true)
                    sachkunde = "Eingeschränkte Sachkunde";
                else
                    sachkunde = "Vollständige Sachkunde";
                var pruefungsTextFormatted = new FormattedString();
                // All three spans reuse the label's font size, so they are built after the label.
                // Only the mode name passes true as the last argument.
                pruefungsTextFormatted.Spans.Add(BueffelnHelper.CreateSpan(pruefungsthemenLabel.FontSize, "Prüfungsthemen: ", false));
                pruefungsTextFormatted.Spans.Add(BueffelnHelper.CreateSpan(pruefungsthemenLabel.FontSize, sachkunde, true));
                pruefungsTextFormatted.Spans.Add(BueffelnHelper.CreateSpan(pruefungsthemenLabel.FontSize, "\n(Die Themengebiete können in den Optionen bei \"Kapitelauswahl\" bestimmt werden.)", false));
                pruefungsthemenLabel.FormattedText = pruefungsTextFormatted;
                // Placed in the first row and column of the grid supplied by the caller.
                layout.Children.Add(pruefungsthemenLabel, 0, 0);
            }
        }
    }
}
