/*
 * For FB1 or FB2, shows the Kapitelauswahl grid from SettingsView in the expandable section of a
 * Thema page, framed by two shadows and a separator line.
 */
using Bueffeln.Controls;
using System;
using Xamarin.Forms;

namespace Bueffeln.Extensions.ZenvaLor.Fahrtbereiche.UI;

public class ThemaView : Bueffeln.Views.ThemaView
{
	protected override Grid LoadExtensionExpandContent()
	{
		// Keyed on the Thema being viewed, not the active one, and so are the flags shown.
		string obj_id = base.viewModel.CurrentThema.obj_id;
		if (obj_id == Constants.FB1 || obj_id == Constants.FB2)
		{
			base.extensionButton.HeaderText = "Kapitelauswahl";
			base.extensionButton.IsVisible = true;
			Grid grid = SettingsView.LoadKapitelauswahl(obj_id);
			FooterSchatten view = new FooterSchatten
			{
				IsVisible = true,
				VerticalOptions = LayoutOptions.Start
			};
			// Top shadow in row 0, spanning every column. The arguments after the view give row,
			// column, row span and column span.
			grid.AddChild(view, 0, 0, 1, grid.ColumnDefinitions.Count);
			FooterSchatten view2 = new FooterSchatten
			{
				IsVisible = true,
				VerticalOptions = LayoutOptions.End,
				Rotation = 180.0
			};
			// Count - 1 is the last row, row 5 of the six built; this shadow is rotated 180
			// degrees and bottom-aligned.
			grid.AddChild(view2, grid.RowDefinitions.Count - 1, 0, 1, grid.ColumnDefinitions.Count);
			BoxView view3 = new BoxView
			{
				HeightRequest = 1.0,
				BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultSeperatorLineColor"),
				VerticalOptions = LayoutOptions.End
			};
			grid.AddChild(view3, grid.RowDefinitions.Count - 1, 0, 1, grid.ColumnDefinitions.Count);
			return grid;
		}
		return base.LoadExtensionExpandContent();
	}
}
