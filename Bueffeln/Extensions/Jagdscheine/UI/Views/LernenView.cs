/*
 * Learning start screen for this extension. It builds a footer with two tappable choices of
 * learning mode and a hint area that depends on the current theme's group key. The footer's
 * colours, images and tap commands come from bindings, which resolve against the LernenViewModel
 * set in InitBindingContext. The hint area exists only for the four group keys in Constants. It
 * links to the question list and, for JAGDSIGNALE in the non-full version, adds a notice that
 * links to the theme menu.
 */
using Bueffeln.Controls;
using Bueffeln.Dtos.Database;
using Bueffeln.Extensions.Jagdscheine.UI.ViewModel;
using Xamarin.Forms;

namespace Bueffeln.Extensions.Jagdscheine.UI.Views {
	public class LernenView : Bueffeln.Views.LernenView {
	
		/// <summary>
		/// Null for any group key outside Constants, and GetHinweisView treats that as "show no
		/// hint area".
		/// </summary>
		private static string GetText(Thema thema) {
			switch (thema.GruppenKz) {
				case Constants.JAGDHUNDE:
					return "Alle Jagdhunderassen ansehen";
				case Constants.JAGDSIGNALE:
					return "Alle Jagdsignale anhören";
				case Constants.TIERSPUREN:
					return "Alle Tierspuren ansehen";
				case Constants.VOGELKUNDE:
					return "Alle Vögel ansehen";
			}
			return null;
		}

		/// <summary>
		/// A non-empty text appears only for JAGDSIGNALE when the full version is not owned. The
		/// count is the size of the list GetFragenListItems returns. The empty string hides the
		/// label in GetHinweisView.
		/// </summary>
		private static string GetHinweisText(Thema thema) {
			if (thema.GruppenKz == Constants.JAGDSIGNALE && !BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().IsVollversion()) {
				int anzahlAlleFragen = BueffelnHelper.GetService<IQueryAccess>().GetFragenListItems().Count;
				return string.Format("Hinweis: In der Vollversion können {0} Jagdsignale gelernt werden.", anzahlAlleFragen);
			}
			return "";
		}

		/// <summary>
		/// Always returns a recognizer, so the caller can add it without a null check. For groups
		/// other than JAGDSIGNALE it has no handler, and a tap does nothing.
		/// </summary>
		private static TapGestureRecognizer GetHinweisTapGestureRecognizer(Thema thema) {
			var tapGestureRecognizer = new TapGestureRecognizer();
			if (thema.GruppenKz == Constants.JAGDSIGNALE) {
				tapGestureRecognizer.Tapped += (s, e) => {
					// Raises the menu event for ThemaView with the theme's Bezeichnung as its
					// argument.
					Menu.MenuHelper.ThrowMenuItemCalledEvent("ThemaView", thema.Bezeichnung);
				};
			}
			return tapGestureRecognizer;
		}

		protected override void InitBindingContext() {
			BindingContext = new LernenViewModel(this);
		}

		protected override View GetFooterView() {
			return GetFooterViewJagdscheine();
		}

		/// <summary>
		/// The grid is 130 high with no spacing, and its star rows split that height 3.5:8:1. That
		/// is 12.5 stars of 10.4 each, giving about 36.4 for the headline, 83.2 for the two choices
		/// and 10.4 for the separator row.
		/// </summary>
		View GetFooterViewJagdscheine() {
			var footerGrid = new Grid {
				BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultBackgroundColorDark")
			};
			footerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3.5, GridUnitType.Star) });
			footerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(8, GridUnitType.Star) });
			footerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			footerGrid.ColumnSpacing = 0;
			footerGrid.RowSpacing = 0;
			footerGrid.HeightRequest = 130;
			double buildscale = 0.8;
			// Images are drawn at 80% of their cell, or 70% on iOS.
			if (Device.RuntimePlatform == Device.iOS) {
				buildscale = 0.7;
			}
			double fontsize = Fonts.SmallFontSize;
			var labelBueffelnLernsystemLernen = new Label() { Text = BueffelnHelper.Translate("LernenView_BueffelnLernsystemLernen"), FontSize = fontsize };
			labelBueffelnLernsystemLernen.VerticalOptions = LayoutOptions.Center;
			// The text colour follows the view model. The view model can change it, for example to
			// mark the selected mode.
			labelBueffelnLernsystemLernen.SetBinding(Label.TextColorProperty, new Binding("Model.ColorBueffelnLernsystem", BindingMode.TwoWay));

			var imageBueffelnLernsystem = new BueffelnImage {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Scale = buildscale,
			};
			imageBueffelnLernsystem.SetBinding(Image.SourceProperty, new Binding("Model.ImgSourceLernsystem", BindingMode.TwoWay));
			var gridBueffelnLernsystemLernen = new Grid();
			gridBueffelnLernsystemLernen.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			gridBueffelnLernsystemLernen.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			// The image column and the label column split 1:2, so the image gets one third of the
			// tile's width.
			gridBueffelnLernsystemLernen.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
			gridBueffelnLernsystemLernen.Children.Add(imageBueffelnLernsystem, 0, 0);
			gridBueffelnLernsystemLernen.Children.Add(labelBueffelnLernsystemLernen, 1, 0);

			var tapGestureRecBueffelnLernsystemLernen = new TapGestureRecognizer();
			// The command is looked up by name on the binding context. It is not wired here, so
			// tapping anywhere on the tile runs whatever command the view model exposes under that
			// name.
			tapGestureRecBueffelnLernsystemLernen.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BueffelnLernsystemTappedCommand", BindingMode.TwoWay));
			gridBueffelnLernsystemLernen.GestureRecognizers.Add(tapGestureRecBueffelnLernsystemLernen);

			var labelReihenfolgeLernen = new Label() { Text = BueffelnHelper.Translate("LernenView_ReihenfolgeLernen"), FontSize = fontsize };
			labelReihenfolgeLernen.VerticalOptions = LayoutOptions.Center;
			labelReihenfolgeLernen.SetBinding(Label.TextColorProperty, new Binding("Model.ColorReihenfolgeLernsystem", BindingMode.TwoWay));


			var imageReihefolgeLernsystem = new BueffelnImage {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Scale = buildscale,
			};
			imageReihefolgeLernsystem.SetBinding(Image.SourceProperty, new Binding("Model.ImgSourceReiheLernen", BindingMode.TwoWay));
			var gridReihenfolgeLernsystemLernen = new Grid();
			gridReihenfolgeLernsystemLernen.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			gridReihenfolgeLernsystemLernen.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			gridReihenfolgeLernsystemLernen.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
			gridReihenfolgeLernsystemLernen.Children.Add(imageReihefolgeLernsystem, 0, 0);
			gridReihenfolgeLernsystemLernen.Children.Add(labelReihenfolgeLernen, 1, 0);

			var tapGestureRecReihenfolgeLernen = new TapGestureRecognizer();
			tapGestureRecReihenfolgeLernen.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ReihenfolgeLernsystemTappedCommand", BindingMode.TwoWay));
			gridReihenfolgeLernsystemLernen.GestureRecognizers.Add(tapGestureRecReihenfolgeLernen);

			// The separator is a 1-high line pinned to the bottom of the last row. Its top margin
			// keeps it 5 away from the tiles.
			var boxView = new BoxView();
			boxView.Color = BueffelnHelper.LoadColorFromStyle("DefaultSeperatorLineColor");
			boxView.VerticalOptions = LayoutOptions.End;
			boxView.HeightRequest = 1;
			boxView.Margin = new Thickness(0, 5, 0, 0);

			var labelBoxHeadline = new Label {
				Text = BueffelnHelper.Translate("LernenView_BoxHeadLine"),
				FontSize = fontsize,
				VerticalOptions = LayoutOptions.End,
				HorizontalOptions = LayoutOptions.Center,
			};
			footerGrid.Children.Add(labelBoxHeadline, 0, 0);
			// The headline and the separator span both columns and sit above and below the two
			// tiles.
			Grid.SetColumnSpan(labelBoxHeadline, 2);
			footerGrid.Children.Add(gridBueffelnLernsystemLernen, 0, 1);
			footerGrid.Children.Add(gridReihenfolgeLernsystemLernen, 1, 1);
			footerGrid.Children.Add(boxView, 0, 2);
			Grid.SetColumnSpan(boxView, 2);

			return footerGrid;
		}

		protected override View GetHinweisView() {
			var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema(false);
			string text = GetText(thema);
			// For a group key outside Constants, no hint view is built at all.
			if (string.IsNullOrEmpty(text)) {
				return null;
			}
			var gridMain = new Grid {
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowSpacing = 0
			};
			// Both rows are sized to their content, so the hint label's row collapses when the
			// label is hidden.
			gridMain.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			gridMain.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			gridMain.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			var gridText = new Grid {
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
			};
			var sl1 = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.Center,
				Margin = new Thickness(5, 20, 5, 20),
				Children = {
					new Image {
						Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_list.png") ,
						WidthRequest = 20,
						HeightRequest = 20,
						HorizontalOptions = LayoutOptions.CenterAndExpand
					},
					new Label {
						Text = text,
						HorizontalTextAlignment = TextAlignment.Center,
						FontSize = Fonts.SmallFontSize,
					},
				},
			};
			var listTap = new TapGestureRecognizer();
			// The recognizer is on gridText, not the stack layout. Any tap in the first row opens
			// the question list, titled with the translated FragenListView key.
			listTap.Tapped += (s, e) => {
				Menu.MenuHelper.ThrowMenuItemCalledEvent("FragenListView", BueffelnHelper.Translate("FragenListView"));
			};
			gridText.GestureRecognizers.Add(listTap);
			gridText.Children.Add(sl1);
			gridMain.Children.Add(gridText, 0, 0);
			var hinweisText = new Label {
				Text = GetHinweisText(thema),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = Fonts.SmallFontSize,
				Margin = new Thickness(5, 10, 5, 0),
			};
			// This recognizer has a handler only for JAGDSIGNALE.
			hinweisText.GestureRecognizers.Add(GetHinweisTapGestureRecognizer(thema));
			// GetHinweisText runs a second time here, so the purchase and question services are
			// queried twice. The label shows only when the text is non-empty.
			hinweisText.IsVisible = !string.IsNullOrEmpty(GetHinweisText(thema));
			gridMain.Children.Add(hinweisText, 0, 1);
			gridMain.BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultBackgroundColor");
			gridMain.HorizontalOptions = LayoutOptions.FillAndExpand;
			return gridMain;
		}

	}
}
