/*
 * Builds the web-sync login screen: a BackgroundImageViewControl whose start button runs the bound
 * DoWebSyncCommand, wrapping a one-column grid. The grid holds a logo, username and password
 * entries separated by thin lines, and explanatory formatted labels below them. Every binding is a
 * string path resolved against the BindingContext this view inherits. That context must therefore
 * expose DoWebSyncCommand, ShowObdaRexCommand, ShowGutscheinCommand and a Model with BueffelImage,
 * Username and Password. Platform and configuration checks decide which label texts appear and
 * which labels react to taps.
 */
namespace Bueffeln.Views
{ 
    using Bueffeln.Controls;
	using Bueffeln.Logic;
	using Xamarin.Forms;
	using Xamarin.Forms.Internals;
    using Device = Xamarin.Forms.Device;

    public class WebSyncView_Login : ContentView
    {
        public WebSyncView_Login()
		{
			// The outer control owns the sync button; its command and image come from bindings,
			// and the grid built below becomes its content at the end.
			var backgroundImageViewControl = new BackgroundImageViewControl
			{
				ButtonText = BueffelnHelper.Translate("synchronisieren")
			};
			backgroundImageViewControl.SetBinding(BackgroundImageViewControl.StartCommandProperty, "DoWebSyncCommand");
			backgroundImageViewControl.SetBinding(BackgroundImageViewControl.BueffelImageProperty, "Model.BueffelImage");

			// Eleven rows: logo (20), separator (1), username (40), separator (1), password (40),
			// separator (1), then five auto rows for text. Row 6 is never filled, and row 10 only
			// when vouchers are shown; an auto row without children takes no height. The
			// hard-coded row indexes in the Add calls below must be updated if rows are inserted.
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
					},
					new RowDefinition()
					{
						Height = GridLength.Auto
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
			// The span is derived from the row count, so with 11 rows it is 10 and follows along
			// when rows are added or removed. Grid children draw in the order they are added, so
			// the entries and separators added later sit above this box.
			grid.AddChild(background, 1, 0, grid.RowDefinitions.Count - 1, 1);

			var separator1 = new BoxView
			{
				BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultSeperatorLineColor")
			};
			grid.Children.Add(separator1, 0, 1);

			// Entry.Text binds two-way by default, so typed text flows into Model.Username; the
			// top margin is picked per platform by the helper.
			var entry1 = new Entry
			{
				TextColor = Color.Black,
				PlaceholderColor = BueffelnHelper.LoadColorFromStyle("DefaultTextColorInaktiv"),
				BackgroundColor = Color.Transparent,
				VerticalOptions = LayoutOptions.Center,
				FontSize = Fonts.DefaultFontSize,
				Placeholder = BueffelnHelper.Translate("Benutzername"),
				Margin = new Thickness(5, BueffelnHelper.OnPlatform(0, 0, 5.0), 5, 0),
				Keyboard = Keyboard.Plain
			};
			entry1.SetBinding(Entry.TextProperty, "Model.Username");
			grid.Children.Add(entry1, 0, 2);

			var separator2 = new BoxView
			{
				BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultSeperatorLineColor")
			};
			grid.Children.Add(separator2, 0, 3);

			// Styled like the username field, but IsPassword masks the input and the text goes to
			// Model.Password.
			var entry2 = new Entry
			{
				TextColor = Color.Black,
				PlaceholderColor = BueffelnHelper.LoadColorFromStyle("DefaultTextColorInaktiv"),
				BackgroundColor = Color.Transparent,
				VerticalOptions = LayoutOptions.Center,
				FontSize = Fonts.DefaultFontSize,
				Placeholder = BueffelnHelper.Translate("Passwort"),
				Margin = new Thickness(5, BueffelnHelper.OnPlatform(0, 0, 5.0), 5, 0),
				IsPassword = true
			};
			entry2.SetBinding(Entry.TextProperty, "Model.Password");
			grid.Children.Add(entry2, 0, 4);

			var separator3 = new BoxView
			{
				BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultSeperatorLineColor")
			};
			grid.Children.Add(separator3, 0, 5);

			// Starts with the iOS text; on other platforms the text is replaced below and the
			// label is made tappable.
			var label1 = new Label
			{
				FormattedText = BueffelnHelper.GetService<ILanguageHandler>(true).TranslateFormatted("LernstandSync1_iOS", Fonts.DefaultFontSize),
				Margin = new Thickness(20, 10)
			};
			grid.Children.Add(label1, 0, 7);

			// The recognizer is created on every platform but attached only outside iOS, so on iOS
			// tapping the label does nothing.
			var tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "ShowObdaRexCommand");

			if (Device.RuntimePlatform != Device.iOS)
			{
				label1.FormattedText = BueffelnHelper.GetService<ILanguageHandler>(true).TranslateFormatted("LernstandSync1", Fonts.DefaultFontSize);
				label1.GestureRecognizers.Add(tapGestureRecognizer);
			}

			var label2 = new Label
			{
				Margin = new Thickness(20, 10),
				FormattedText = BueffelnHelper.GetService<ILanguageHandler>(true).TranslateFormatted("LernstandSync2", Fonts.DefaultFontSize)
			};
			grid.Children.Add(label2, 0, 8);

			var label3 = new Label
			{
				Margin = new Thickness(20, 10),
				FormattedText = BueffelnHelper.GetService<ILanguageHandler>(true).TranslateFormatted("LernstandSync3_iOS", Fonts.DefaultFontSize)
			};
			grid.Children.Add(label3, 0, 9);

			// Same pattern as the first label: on iOS this label keeps its iOS text and gets no
			// tap handler.
			var tapGestureRecognizer2 = new TapGestureRecognizer();
			tapGestureRecognizer2.SetBinding(TapGestureRecognizer.CommandProperty, "ShowObdaRexCommand");

			if (Device.RuntimePlatform != Device.iOS)
			{
				label3.FormattedText = BueffelnHelper.GetService<ILanguageHandler>(true).TranslateFormatted("LernstandSync3", Fonts.DefaultFontSize);
				label3.GestureRecognizers.Add(tapGestureRecognizer2);
			}

			// The voucher label exists only when the configuration enables it; otherwise row 10
			// stays empty and collapses.
			if (BueffelnHelper.Config().ShowGutschein())
			{
				var label4 = new Label
				{
					Margin = new Thickness(20, 10),
					FormattedText = BueffelnHelper.GetService<ILanguageHandler>(true).TranslateFormatted("LernstandSync4", Fonts.DefaultFontSize)
				};
				grid.Children.Add(label4, 0, 10);

				var gutscheinTapGesture = new TapGestureRecognizer();
				gutscheinTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "ShowGutscheinCommand");

				label4.GestureRecognizers.Add(gutscheinTapGesture);
			}

			// The grid is complete at this point, and assigning Content last makes the outer
			// control this view's visual tree.
			backgroundImageViewControl.SetContent(grid);

			base.Content = backgroundImageViewControl;
		}
    }
}
