/*
 * Replaces the base chapter list's button row with a two-column grid holding two rounded buttons,
 * whose commands are bound by property name, then appends that grid to the supplied layout.
 */
using Bueffeln.Controls;
using Bueffeln.Views;
using Xamarin.Forms;

namespace Bueffeln.Extensions.Jagdscheine.UI.Views
{
    public class KapitelListView : Bueffeln.Views.KapitelListView
    {
        public override void SetButtons(StackLayout mainLayout)
        {
            // Two 0.5-star columns split the width evenly: a 400-unit layout minus the 40 units of
            // horizontal margin leaves each column 180.
            Grid gridChooseQuestiosn = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition(){Width = new GridLength(0.5, GridUnitType.Star)},
                    new ColumnDefinition(){Width = new GridLength(0.5, GridUnitType.Star)}
                },
                RowDefinitions = new RowDefinitionCollection()
                {
                    new RowDefinition(){Height = GridLength.Star}
                },
                Margin = new Thickness(20, 20, 20, 15)
            };
            gridChooseQuestiosn.HorizontalOptions = LayoutOptions.FillAndExpand;
            RoundedButton buttonAllesLernen = new RoundedButton
            {
                Text = BueffelnHelper.Translate("allesLernen")
            };
            // The command path resolves against the binding context the button inherits once the
            // grid joins mainLayout.
            buttonAllesLernen.SetBinding(RoundedButton.CommandProperty, new Binding("AlleFragenLernenCommand"));
            gridChooseQuestiosn.AddChild(buttonAllesLernen, 0, 0);
            RoundedButton buttonGemerkteFragen = new RoundedButton
            {
                PressType = RoundedButton.ButtonPress.Transparent,
                Text = BueffelnHelper.Translate("GemerkteFragen")
            };
            // The string overload creates the same kind of path binding as the one above.
            buttonGemerkteFragen.SetBinding(RoundedButton.CommandProperty, "GemerkteFragenLernenCommand");
            gridChooseQuestiosn.AddChild(buttonGemerkteFragen, 0, 1);
            // Appending puts the grid after any children mainLayout already holds.
            mainLayout.Children.Add(gridChooseQuestiosn);
        }
    }
}
