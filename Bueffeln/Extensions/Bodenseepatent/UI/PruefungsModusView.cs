/*
 * Adds a label to the exam-mode screen naming which question areas the exam covers for Bodensee
 * themas; other themas get no extra content.
 */
using Bueffeln.Controls;
using Xamarin.Forms;

namespace Bueffeln.Extensions.Bodenseepatent.UI {
    public class PruefungsModusView : Views.PruefungsModusView {

        public override void SetExtensionContent(Grid layout) {
            if (BueffelnHelper.GetService<IThemaAccess>(true).GetThema(false).GruppenKz == Constants.BODENSEE) {
                var label = new Label {
                    Margin = new Thickness(20, 15, 20, 15),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontSize = Fonts.DefaultFontSize
                };

                // These reads use the same keys and defaults as the filter and duration handlers,
                // so the label agrees with the values computed from them.
                var segelschein = BueffelnHelper.GetService<ISettingsHandler>(true).GetAppPropertyValue("SegelscheinLernen", true);
                var motorbootschein = BueffelnHelper.GetService<ISettingsHandler>(true).GetAppPropertyValue("MotorscheinLernen", false);
                var hochrhein = BueffelnHelper.GetService<ISettingsHandler>(true).GetAppPropertyValue("HochrheinLernen", true);

                var kapitelauswahl = "";
                // Branches follow the filter's precedence of Segelschein before Motorbootschein;
                // the Segelschein text names Motorbootschein too because its chapter list includes
                // the Motorschein chapters.
                if (segelschein && hochrhein) {
                    kapitelauswahl = "Segelschein, Motorbootschein und Hochrheinstrecke";
                } else if (motorbootschein && hochrhein) {
                    kapitelauswahl = "Motorbootschein und Hochrheinstrecke";
                } else if (segelschein) {
                    kapitelauswahl = "Segelschein und Motorbootschein";
                } else if (motorbootschein) {
                    kapitelauswahl = "Motorbootschein";
                } else {
                    kapitelauswahl = "Hochrheinstrecke";
                }

                var fs = new FormattedString();
                // Only the selection span passes true, setting it apart from the fixed prefix and
                // the hint pointing to the Kapitelauswahl option.
                fs.Spans.Add(BueffelnHelper.CreateSpan(label.FontSize, "Pr\u00fcfungsthemen: ", false));
                fs.Spans.Add(BueffelnHelper.CreateSpan(label.FontSize, kapitelauswahl, true));
                fs.Spans.Add(BueffelnHelper.CreateSpan(label.FontSize, "\n(Die Themengebiete k\u00f6nnen in den Optionen bei \"Kapitelauswahl\" bestimmt werden.)", false));
                label.FormattedText = fs;
                layout.Children.Add(label, 0, 0);
            }
        }
    }
}
