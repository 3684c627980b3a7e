/*
 * Builds a scrollable purchase page with a back button in the menu header. An image sits in a
 * fixed 200-unit top row, followed by two auto-sized rows for a button and a description. A final
 * star row takes any remaining space. A new KapitelKaufViewModel supplies the button text
 * ("Model.TextKapitelKaufen"), its command ("KapitelKaufenCommand") and the description text
 * ("Model.Beschreibung").
 */
using Xamarin.Forms;
using Bueffeln.ViewModel;
using Bueffeln.Connectoren;
using Bueffeln.Controls;


namespace Bueffeln.Views
{
	public class KapitelKaufView : ViewBase
	{
        public KapitelKaufView()
		{

			GetMenuHeaderContent().MenuType = MenuType.Back;
			BindingContext = new KapitelKaufViewModel();

			var scrollview = new ScrollView();

            var grid = new Grid()
            {
                BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,

                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(200, GridUnitType.Absolute) },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength( 1, GridUnitType.Star) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star) }
                }
            };

			scrollview.Content = grid;

			// It is 150 high with a 20 top margin and end-aligned, so it sits at the bottom of the
			// 200-unit row, directly above the button.
			var image = new BueffelnImage
			{
				VerticalOptions = LayoutOptions.EndAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 150,
				Margin = new Thickness(0, 20, 0, 0),
				Source = BueffelnHelper
					.GetService<IEmbeddedResourceHandler>()
					.LoadImageSourceFromConfig("btn_bueffel.png")
			};

			grid.Children.Add(image, 0, 0);

			// TranslationY moves the button up 2 units when drawn without changing the size of its
			// row.
			var button = new RoundedButton
			{
				Margin = new Thickness(20, 0, 20, 0),
				TranslationY = -2
			};

			button.SetBinding(RoundedButton.TextProperty, new Binding("Model.TextKapitelKaufen"));
			button.SetBinding(RoundedButton.CommandProperty, new Binding("KapitelKaufenCommand"));

			// Goes into the first auto row, so the row takes the button's measured height.
			grid.Children.Add(button, 0, 1);

			var description = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				FontSize = Fonts.SmallFontSize,
				Margin = new Thickness(10, 10, 10, 10)
			};

			description.SetBinding(Label.TextProperty, new Binding("Model.Beschreibung"));

			grid.Children.Add(description, 0, 2);

            // The scroll view, not the grid, becomes the page content, so a long bound description
            // can be scrolled.
            this.Content = scrollview;
		}

	}
}
