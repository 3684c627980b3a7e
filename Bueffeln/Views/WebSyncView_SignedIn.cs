/*
 * Builds the signed-in state of the web-sync screen with the same outer control, sync-button
 * binding and logo as the login screen. Instead of entry fields, its grid shows the bound username
 * and the last-sync time. Each data row overlays a left-aligned caption and a right-aligned blue
 * value in the same cell. When the configuration allows removing the web-sync user, a bold [X]
 * label bound to ResetAccountCommand is laid over the account row. All bindings resolve against
 * the inherited BindingContext.
 */
namespace Bueffeln.Views
{
    using Bueffeln.Controls;
	using Xamarin.Forms;
	using Xamarin.Forms.Internals;
    public class WebSyncView_SignedIn : ContentView
    {
        public WebSyncView_SignedIn()
		{
			var backgroundImageViewControl = new BackgroundImageViewControl
			{
				ButtonText = BueffelnHelper.Translate("synchronisieren")
			};
			backgroundImageViewControl.SetBinding(BackgroundImageViewControl.StartCommandProperty, "DoWebSyncCommand");
			backgroundImageViewControl.SetBinding(BackgroundImageViewControl.BueffelImageProperty, "Model.BueffelImage");

			// Eight rows: logo, separator, account, separator, last sync, separator, an auto row
			// left empty, and the closing text in row 7.
			var grid = new Grid
			{
				RowSpacing = 0,
				RowDefinitions =
				{
					new RowDefinition()
					{
						Height = 20
					},
					new RowDefinition()
					{
						Height = 1
					},
					new RowDefinition
					{
						Height = 40
					},
					new RowDefinition()
					{
						Height = 1
					},
					new RowDefinition
					{
						Height = 40
					},
					new RowDefinition()
					{
						Height = 1
					},
					new RowDefinition()
					{
						Height = GridLength.Auto
					},
					new RowDefinition()
					{
						Height = GridLength.Auto
					}
				},
				ColumnDefinitions =
				{
					new ColumnDefinition
						{
							Width = new GridLength(1, GridUnitType.Star)
						}
				}
			};

			var logo = new BueffelnImage
			{
				Aspect = Aspect.AspectFit,
				VerticalOptions = LayoutOptions.EndAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(20, 23.0, 20, 0)
			};
			logo.SetBinding(Image.SourceProperty, "Model.BueffelImage");
			grid.Children.Add(logo, 0, 0);

			var background = new BoxView
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultBackgroundColor")
			};
			// With 8 rows the computed span is 7; the background is added before the text rows so
			// they draw above it.
			grid.AddChild(background, 1, 0, grid.RowDefinitions.Count - 1, 1);

			var separator = new BoxView
			{
				BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultSeperatorLineColor")
			};
			grid.Children.Add(separator, 0, 1);
            
			var label1 = new Label
			{
				FontSize = Fonts.DefaultFontSize,
                Margin = 10,
				Text = BueffelnHelper.Translate("bnetAccount")
			};
			grid.Children.Add(label1, 0, 2);

			// Shares the cell with the caption. End alignment puts it at the right, and the
			// 45-unit right margin keeps it left of the spot where the optional [X] sits with its
			// 20-unit margin.
			var accountValueLabel = new Label
			{
				FontSize = Fonts.DefaultFontSize,
				Margin = new Thickness(0, 10, 45, 10),
				HorizontalOptions = LayoutOptions.End,
				TextColor = BueffelnHelper.LoadColorFromStyle("DefaultTextColorBlue")
			};
			accountValueLabel.SetBinding(Label.TextProperty, "Model.Username");
			grid.Children.Add(accountValueLabel, 0, 2);

			if (BueffelnHelper.Config().IsWebSyncUserRemovable())
			{
				// Added after the value label, so it draws on top of it, and its own background
				// colour covers whatever lies beneath where the two overlap.
				var isUserRemovableLabel = new Label
				{
					FontSize = Fonts.DefaultFontSize,
					Margin = new Thickness(20, 10),
					HorizontalOptions = LayoutOptions.End,
					TextColor = BueffelnHelper.LoadColorFromStyle("Frage_FalschBeantwortet"),
					BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultBackgroundColor"),
					Text = "[X]",
					FontAttributes = FontAttributes.Bold
				};
				grid.Children.Add(isUserRemovableLabel, 0, 2);

				// Tapping [X] runs ResetAccountCommand directly; this view asks for no
				// confirmation.
				var removeAccountGestureRecognizer = new TapGestureRecognizer();
				removeAccountGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "ResetAccountCommand");
				isUserRemovableLabel.GestureRecognizers.Add(removeAccountGestureRecognizer);
			}

			var separator2 = new BoxView
			{
				BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultSeperatorLineColor")
			};			
			grid.Children.Add(separator2, 0, 3);

			var label2 = new Label
			{
				FontSize = Fonts.DefaultFontSize,
                Margin = 10,
				Text = BueffelnHelper.Translate("letzterSync")
			};			
			grid.Children.Add(label2, 0, 4);

			// Shows whatever text Model.LetzterSync provides; no formatting is applied here.
			var syncValueLabel = new Label
			{
				FontSize = Fonts.DefaultFontSize,
				Margin = new Thickness(20, 10),
				HorizontalOptions = LayoutOptions.End,
				TextColor = BueffelnHelper.LoadColorFromStyle("DefaultTextColorBlue")
			};
			syncValueLabel.SetBinding(Label.TextProperty, "Model.LetzterSync");
			grid.Children.Add(syncValueLabel, 0, 4);

			var separator3 = new BoxView
			{
				BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultSeperatorLineColor")
			};
			grid.Children.Add(separator3, 0, 5);

			// Placed in row 7, skipping row 6, which has no children and so collapses to zero
			// height.
			var label3 = new Label
			{
				Margin = new Thickness(20, 10),
				FormattedText = BueffelnHelper.GetService<ILanguageHandler>(true).TranslateFormatted("LernstandSync5", Fonts.DefaultFontSize)
			};			
			grid.Children.Add(label3, 0, 7);

			backgroundImageViewControl.SetContent(grid);

			base.Content = backgroundImageViewControl;
		}
    }
}
