/*
 * Adds the chapter choice panel to the topic screen's expandable area, reusing
 * SettingsView.LoadKapitelauswahl for the current topic.
 */
using System;
using Xamarin.Forms;
using Bueffeln.Controls;

namespace Bueffeln.Extensions.AmateurfunkA.UI
{
    public class ThemaView : Bueffeln.Views.ThemaView
    {
        protected override Grid LoadExtensionExpandContent()
        {
            extensionButton.HeaderText = "Kapitelauswahl";
            extensionButton.IsVisible = true;

            var layout = SettingsView.LoadKapitelauswahl(viewModel.CurrentThema.obj_id);

            FooterSchatten shadow;
            // Shadows go into the first row at the top and, rotated 180, into the last row at the
            // bottom, each spanning every column; both sit in the 25-high spacer rows.
            GridExtension.AddChild(layout, shadow = new FooterSchatten()
            {
                IsVisible = true,
                VerticalOptions = LayoutOptions.Start
            }, 0, 0, 1, layout.ColumnDefinitions.Count);
            GridExtension.AddChild(layout, shadow = new FooterSchatten()
            {
                IsVisible = true,
                VerticalOptions = LayoutOptions.End,
                Rotation = 180
            }, layout.RowDefinitions.Count - 1, 0, 1, layout.ColumnDefinitions.Count);

            // A one-high separator line in the style color sits at the bottom of the last row,
            // found from RowDefinitions.Count minus one, so it follows if rows are added.
            GridExtension.AddChild(layout, new BoxView()
            {
                HeightRequest = 1,
                BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultSeperatorLineColor"),
                VerticalOptions = LayoutOptions.End
            }, layout.RowDefinitions.Count - 1, 0, 1, layout.ColumnDefinitions.Count);

            return layout;
        }
    }
}
