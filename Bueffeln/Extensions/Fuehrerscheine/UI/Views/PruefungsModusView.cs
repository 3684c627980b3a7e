/*
 * Adds a tappable exam-type row to the exam mode view that switches between Ersterwerb and
 * Erweiterung for the current class. SetExtensionContent builds the row, loads the
 * IsErweiterungsPruefung setting into the label and hooks up the tap handler. The handler then
 * toggles the label and writes the setting back. The handler tests the label text itself as its
 * state, so SetExtensionContent must run before any tap.
 */
using System;

using Xamarin.Forms;

using Bueffeln.Views;
using Bueffeln.Extensions.Fuehrerscheine.Logic;

namespace Bueffeln.Extensions.Fuehrerscheine.UI.Views {
    public class PruefungsModusView : Bueffeln.Views.PruefungsModusView {

        private Label pruefungstyp;

        public override void SetExtensionContent(Grid layout) {

             // One 40-unit row at the bottom of the host grid, with an auto-width caption column
             // and a star column that takes the remaining width.
             Grid childLayout = new Grid() {
                Margin = new Thickness(50, 0, 50, 0),
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            childLayout.RowDefinitions.Add(
                new RowDefinition {
                    Height = 40
                }
            );

            childLayout.ColumnDefinitions.Add(
                new ColumnDefinition { Width = GridLength.Auto }
            );
            childLayout.ColumnDefinitions.Add(
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
            );

            childLayout.Children.Add(new Label() {
                FontSize = Fonts.DefaultFontSize,
                Text = "Prüfungstyp:"
            }, 0, 0);

            //Hier nur zwischen Ersterwerb oder Erweiterung unterscheiden.
            string klasse = PruefungsModusHandler.GetKlasse();
            // Classes in this list default to Ersterwerb because the setting's fallback is the
            // negation, false. E.g. B with no stored value shows Ersterwerb, while C shows
            // Erweiterung.
            bool erweiterungsModus =
                    klasse == "A" ||
                    klasse == "A2" ||
                    klasse == "A1" ||
                    klasse == "AM" ||
                    klasse == "B" ||
                    klasse == "L" ||
                    klasse == "T" ||
                    klasse == "Mofa";

            this.pruefungstyp = new Label() {
                FontSize = Fonts.DefaultFontSize,
                Text = BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue<bool>("IsErweiterungsPruefung", !erweiterungsModus) ? "Erweiterung" : "Ersterwerb",
                TextColor = BueffelnHelper.LoadColorFromStyle("RoundedButtonBackgroundColor")
            };

            // Tapping the value label, not the caption, toggles the type.
            TapGestureRecognizer pruefungstyp_Tap = new TapGestureRecognizer();
            pruefungstyp_Tap.Tapped += Pruefungstyp_Tap_Tapped;
            this.pruefungstyp.GestureRecognizers.Add(pruefungstyp_Tap);

            childLayout.Children.Add(this.pruefungstyp, 1, 0);

            // Placed in row 0, column 0 of the caller's grid.
            layout.Children.Add(childLayout, 0, 0);
        }

        private void Pruefungstyp_Tap_Tapped(object sender, EventArgs e) {

            string klasse = PruefungsModusHandler.GetKlasse();
            // Each direction has its own allowed list: Mofa may not switch to Erweiterung, and C,
            // C1, CE, D and D1 may not switch to Ersterwerb. E.g. tapping for C while it shows
            // Erweiterung only shows an error and leaves the text and setting unchanged.
            if (this.pruefungstyp.Text == "Ersterwerb") {
                //Hier nur zwischen Ersterwerb oder Erweiterung unterscheiden.
                if (klasse == "A"
                        || klasse == "A2"
                        || klasse == "A1"
                        || klasse == "AM"
                        || klasse == "B"
                        || klasse == "L"
                        || klasse == "T"
                        || klasse == "C"
                        || klasse == "C1"
                        || klasse == "CE"
                        || klasse == "D"
                        || klasse == "D1") {

                    this.pruefungstyp.Text = "Erweiterung";
                    // Stored under the same key read in SetExtensionContent, so the choice is kept
                    // when the view is built again.
                    BueffelnHelper.GetService<ISettingsHandler>().SetAppPropertyValue("IsErweiterungsPruefung", true);
                } else {
                    OverlayHelper.ShowMessagebox(Bueffeln.Dtos.Enums.MessageBoxType.Error, "Prüfungsmodus", "Für die Klasse " + klasse + " ist keine Erweiterungsprüfung vorgesehen!", null, null, null, false);
                }

            } else {

                if (klasse == "A"
                        || klasse == "A2"
                        || klasse == "A1"
                        || klasse == "AM"
                        || klasse == "B"
                        || klasse == "L"
                        || klasse == "T"
                        || klasse == "Mofa") {

                    this.pruefungstyp.Text = "Ersterwerb";
                    BueffelnHelper.GetService<ISettingsHandler>().SetAppPropertyValue("IsErweiterungsPruefung", false);
                } else {
                    OverlayHelper.ShowMessagebox(Bueffeln.Dtos.Enums.MessageBoxType.Error, "Prüfungsmodus", "Für die Klasse " + klasse + " ist keine Ersterwerbsprüfung vorgesehen!", null, null, null, false);
                }
            }

        }
    }
}
