/*
 * Builds a voucher screen on a three-row proportional grid and keeps the circle sized to the page.
 * A background image covers rows 0 and 1. A green ellipse spans rows 1 and 2, with the title
 * labels laid over it in row 1. Row 2 holds a colored box under the code, a hint and a tappable
 * link. A new GutscheinViewModel supplies the code through "Model.Gutscheincode" and the link's
 * "OpenWebPageCommand". OnSizeChanged recomputes the ellipse size on every resize.
 */
using System;
using Bueffeln.Connectoren;

using Xamarin.Forms;
using Bueffeln.ViewModel;
using Bueffeln.Connectoren;
using Bueffeln.Controls;



namespace Bueffeln.Views
{
	public class GutscheinView : ViewBase
	{
		/// <summary>
		/// Kept as a field so OnSizeChanged can resize the ellipse after construction.
		/// </summary>
		View kreis;
		public GutscheinView()
		{
			// The static flag is consumed once: it is reset here, so a later GutscheinView shows
			// the default menu unless the flag is set again first.
			if (GutscheinViewModelConnector.ActivateBackButton)
			{
				GutscheinViewModelConnector.ActivateBackButton = false;
				GetMenuHeaderContent().MenuType = MenuType.Back;
			}

			BindingContext = new GutscheinViewModel();
			BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor;


			// Star heights 0.5716, 0.1734 and 0.255 add up to 1, so each row gets that share of
			// the page height.
			var grid = new Grid()
            {
                RowSpacing = 0,
                RowDefinitions = 
                {
                    new RowDefinition { Height = new GridLength(0.5716, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(0.1734, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(0.255, GridUnitType.Star) },
                }
            };

			var imageBackground = new BueffelnImage
			{
				Source = BueffelnHelper
					.GetService<IEmbeddedResourceHandler>()
					.LoadImageSourceFromConfig("startimpressum.jpg"),
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Aspect = Aspect.AspectFill
			};


			// Only the vertical start is fixed, so the ellipse's top edge sits at the top of row
			// 1; its size is set later in OnSizeChanged.
			kreis = new Xamarin.Forms.Shapes.Ellipse
			{
				Fill = BueffelnHelper.GetStyle().BueffelnButton_Green,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Start

			};

			// Row 0 stays empty as a top spacer, and rows 1 and 2 split the rest 0.7 to 0.3
			// between title and subtitle.
			var grid1 = new Grid()
			{
				RowSpacing = 5,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(0.075, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(0.7, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(0.3, GridUnitType.Star) },
                }
            };

			var headLabel = new Label
			{
				Text = BueffelnHelper.Translate("Gutschein"),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				FontSize = 72,
				TextColor = Color.White
			};


			var subLabel = new Label
			{
				Text = BueffelnHelper.Translate("Gutschein1"),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				FontSize = 22,
				TextColor = Color.White
			};

			grid1.Children.Add(headLabel, 0, 1);
			grid1.Children.Add(subLabel, 0, 2);

            // Rows 0 and 4 stay empty and act as top and bottom padding around the three content
            // rows.
            var mainGrid = new Grid()
            {
                RowSpacing = 1,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(0.075, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(0.7, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(0.3, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(0.3, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(0.075, GridUnitType.Star) }
                }
            };

			var codeLabel = new Label()
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				FontSize = 62,
				TextColor = Color.White
			};
			codeLabel.SetBinding(Label.TextProperty, "Model.Gutscheincode");

			// Takes one value per platform; the first of the three text values uses the "_iOS"
			// translation key.
			var codeLabel2 = new Label()
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
                FontSize = BueffelnHelper.OnPlatform(16,18,20),
				TextColor = Color.White,
				Text = BueffelnHelper.OnPlatform(BueffelnHelper.Translate("Gutschein2_iOS"), BueffelnHelper.Translate("Gutschein2"), BueffelnHelper.Translate("Gutschein2"))
			};

			var subLabel2 = new Label
			{
				Text = BueffelnHelper.Translate("Gutschein3"),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				FontSize = 22,
				TextColor = Color.White,
				TextDecorations = TextDecorations.Underline
			};

            // Labels have no Command, so the underlined text is made tappable through a gesture
            // bound to OpenWebPageCommand on the view model.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OpenWebPageCommand"));
			subLabel2.GestureRecognizers.Add(tapGestureRecognizer);

            mainGrid.Children.Add(codeLabel, 0, 1);
            mainGrid.Children.Add(codeLabel2, 0, 2);
            mainGrid.Children.Add(subLabel2, 0, 3);

			// Later children are drawn on top. The image spans rows 0–1, the ellipse spans rows
			// 1–2, and the title grid in row 1 overlays the ellipse. The BoxView then covers the
			// ellipse's part in row 2, and mainGrid lies over that box.
			grid.Children.Add(imageBackground, 0, 1, 0, 2);
			grid.Children.Add(kreis, 0, 1, 1, 3);
			grid.Children.Add(grid1, 0, 1);
			grid.Children.Add(new BoxView{ Color = BueffelnHelper.GetStyle().Frage_RichtigBeantwortet }, 0, 2);
			grid.Children.Add(mainGrid, 0, 2);

			Content = grid;
		}

		protected override void OnSizeChanged(object sender, EventArgs e)
		{
			// In portrait the divisor is 3 minus the width/height ratio; in landscape it is 2. For
			// 450×900 the divisor is 2.5, giving 360. The result is clamped to at least 200 and at
			// most Height.
			var windowHeight = Height / (Height > Width ? 3 - (Width / Height) : 2);
			if (windowHeight < 200)
				windowHeight = 200;
			if (windowHeight > Height)
				windowHeight = Height;

			// For 360 this gives 300.6; a landscape 800×400 gives 200 → 167 → raised to 250.
			kreis.HeightRequest = windowHeight * 0.835;
			if (kreis.HeightRequest < 250)
				kreis.HeightRequest = 250;

			// Equal width and height make the ellipse a circle.
			kreis.WidthRequest = kreis.HeightRequest;
		}
	}
}
