/*
 * Row template for the menu list. Each cell binds a menu item's Title and IconSource and lays them
 * out side by side. A 20-unit icon column and a 220-unit text column sit between two star columns,
 * which share the leftover width equally and so center the pair.
 */
using Bueffeln.Controls;
using Xamarin.Forms;

namespace Bueffeln.Menu
{
    public class MenuCell: ViewCell
    {
        public MenuCell()
        {
            var icon = new BueffelnImage();

            StackLayout stackLayout = new StackLayout();

            Grid grid = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition() {Height = GridLength.Auto}
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition() {Width = new GridLength(1,GridUnitType.Star)},
                    new ColumnDefinition() {Width = 20},
                    new ColumnDefinition() {Width = 220},
                    new ColumnDefinition() {Width = new GridLength(1,GridUnitType.Star)},
                }
            };

            // Only the third platform value passed to OnPlatform adds a bottom margin. On the
            // other platforms the label has no margin.
            Label text = new Label() { FontSize = Fonts.DefaultFontSize, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(0, 0, 0, BueffelnHelper.OnPlatform(0, 0, 10)) };

            text.SetBinding(Label.TextProperty, "Title");
            icon.SetBinding(Image.SourceProperty, "IconSource");
            // The 40-unit icon height equals the RowHeight that MenuListView sets, so the icon
            // fills the row.
            icon.HeightRequest = 40;
            icon.Margin = new Thickness(0, BueffelnHelper.OnPlatform(0, 0, 5), 0, 1);
            icon.VerticalOptions = LayoutOptions.Start;
            stackLayout.Padding = 0;
            grid.Children.Add(icon, 1, 0);
            grid.Children.Add(text, 2, 0);
            stackLayout.Children.Add(grid);
            View = stackLayout;           
        }
    }
}
