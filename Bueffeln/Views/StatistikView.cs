/*
 * Builds a scrollable statistics page on a two-row grid. The lower row holds a circle diagram. The
 * upper row holds either a bar diagram or an empty grid, depending on a static connector flag,
 * with a separator line layered in the same cell. The header gets a back button only when another
 * connector flag is set.
 */
using Bueffeln.ViewModel;
using Xamarin.Forms;
using Image = Bueffeln.Controls.BueffelnImage;
using Bueffeln.Logic;
using Bueffeln.Connectoren;
using Bueffeln.Controls;

namespace Bueffeln.Views
{
	public class StatistikView : ViewBase
	{

        private ContentView fragenStatistik;
        private Grid barDiagramGrid;
        private Grid grid;

        public StatistikView ()
		{
            SetHeaderContent();
            IsClippedToBounds = true;
            BindingContext = new StatistikViewModel();

            grid = new Grid {
                BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } }
            };

            fragenStatistik = new StatistikCircleDiagram();
            grid.Children.Add(fragenStatistik, 0, 1);

            // The flag is read once, at construction; changing it later does not affect an
            // existing page.
            if (!StatistikViewConnector.ShowOnlyCircleDiagram)
            {
                barDiagramGrid = new StatistikBarDiagramm();
            }
            else {
                barDiagramGrid = new Grid();
            }
            grid.Children.Add(barDiagramGrid, 0, 0);
            // It is added after the row-0 content, so it is drawn on top, and the negative bottom
            // margin pushes it 10 units below that row's edge.
            SeparatorLine seperator = new SeparatorLine(true, true)
            {
                Margin = new Thickness(50, 0, 50, -10)
            };
            grid.Children.Add(seperator, 0, 0);

            ScrollView layoutScollView = new ScrollView();
            layoutScollView.Content = grid;

            Content = layoutScollView;
        }

        private void SetHeaderContent()
        {
            // When the flag is off, the header's menu type is left unchanged.
            if (StatistikViewConnector.ActivateBackButton) {
                GetMenuHeaderContent().MenuType = MenuType.Back;
            }
        }
	}
}
