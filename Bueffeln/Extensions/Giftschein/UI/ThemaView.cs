/*
 * For the Giftschein topic, shows the inherited extension button as Kapitelauswahl and returns the
 * shared chapter selection grid, framed by shadows and a separator; other topics get the base
 * content.
 */
using System;
using Xamarin.Forms;

namespace Bueffeln.Extensions.Giftschein.UI
{
    public class ThemaView : Views.ThemaView
    {
        protected override Grid LoadExtensionExpandContent()
        {
            if (viewModel.CurrentThema.GruppenKz == Constants.GIFTSCHEIN)
            {
                extensionButton.HeaderText = "Kapitelauswahl";
                extensionButton.IsVisible = true;
                var grid = SettingsView.LoadKapitelauswahl(viewModel.CurrentThema.obj_id);
                // Adds a shadow aligned to the top of the first 25-unit spacer row, spanning all
                // columns.
                grid.AddChild(
                    new Controls.FooterSchatten()
                    {
                        IsVisible = true,
                        VerticalOptions = LayoutOptions.Start,
                    },
                    rowIndex: 0,
                    columnIndex: 0,
                    rowSpan: 1,
                    columnSpan: grid.ColumnDefinitions.Count
                    );
                // The bottom shadow is the same control turned 180 degrees and aligned to the end
                // of the last row.
                grid.AddChild(
                    new Controls.FooterSchatten()
                    {
                        IsVisible = true,
                        VerticalOptions = LayoutOptions.End,
                        Rotation = 180
                    },
                    rowIndex: grid.RowDefinitions.Count - 1,
                    columnIndex: 0,
                    rowSpan: 1,
                    columnSpan: grid.ColumnDefinitions.Count
                    );
                // A one-unit line in the separator style color sits at the bottom of the last row.
                // It is added after the shadow, so it is drawn above it.
                grid.AddChild(
                    new BoxView()
                    {
                        HeightRequest = 1,
                        BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultSeperatorLineColor"),
                        VerticalOptions = LayoutOptions.End,
                    },
                    rowIndex: grid.RowDefinitions.Count - 1,
                    columnIndex: 0,
                    rowSpan: 1,
                    columnSpan: grid.ColumnDefinitions.Count
                    );

                return grid;
            }
            return base.LoadExtensionExpandContent();
        }
    }
}
