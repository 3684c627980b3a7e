/*
 * Shows the same Kapitelauswahl checkboxes in the expandable area of the thema screen for Bodensee
 * themas, decorated with shadows and a separator; other themas use the base content.
 */
using System;
using Bueffeln.Controls;
using Bueffeln.Views;
using Xamarin.Forms;

namespace Bueffeln.Extensions.Bodenseepatent.UI {
    public class ThemaView : Views.ThemaView {

        protected override Grid LoadExtensionExpandContent() {
            if (viewModel.CurrentThema.GruppenKz == Constants.BODENSEE) {
                extensionButton.HeaderText = "Kapitelauswahl";
                extensionButton.IsVisible = true;
                var extension = SettingsView.LoadKapitelauswahl(viewModel.CurrentThema.obj_id);
                var schatten = new FooterSchatten { IsVisible = true, VerticalOptions = LayoutOptions.Start };
                // The top shadow goes into the 25-unit spacer row 0 and the flipped one into the
                // last spacer row, each spanning every column.
                GridExtension.AddChild(extension, schatten, 0, 0, 1, extension.ColumnDefinitions.Count);
                var schatten2 = new FooterSchatten { IsVisible = true, VerticalOptions = LayoutOptions.End, Rotation = 180 };
                GridExtension.AddChild(extension, schatten2, extension.RowDefinitions.Count - 1, 0, 1, extension.ColumnDefinitions.Count);
                BoxView seperatorLine2 = new BoxView() {
                    HeightRequest = 1,
                    BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultSeperatorLineColor"),
                    VerticalOptions = LayoutOptions.End
                };
                // Added after the bottom shadow in the same last row, aligned to its bottom edge.
                GridExtension.AddChild(extension, seperatorLine2, extension.RowDefinitions.Count - 1, 0, 1, extension.ColumnDefinitions.Count);
                return extension;
            } else {
                return base.LoadExtensionExpandContent();
            }
        }
    }
}
