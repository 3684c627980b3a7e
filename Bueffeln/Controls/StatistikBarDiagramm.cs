/*
 * Builds a two-row statistics panel: a header row with three captions that share one cell, and a
 * chart row that layers a faded background image, a bar diagram and two arrow buttons in one cell.
 * All changing content comes through bindings against the inherited BindingContext. Chart data and
 * button visibility are read from paths under "Model", while the two tap commands are looked up on
 * the context itself. The control keeps no state of its own, and everything is set up once in the
 * constructor.
 */
using System.Linq;
using Bueffeln.Logic;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Bueffeln.Controls
{
    public class StatistikBarDiagramm : Grid
    {
        public StatistikBarDiagramm()
        {
            // Fixed heights: 55 units for the caption row and 450 for the chart row, while the
            // single star column takes the full width.
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition{Height = 55},
                new RowDefinition{Height = 450}
            };
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition{Width = new GridLength(1, GridUnitType.Star)}
            };
            Margin = new Thickness(0, 10, 0, 0);

            // With AbsoluteLayoutFlags.All the rectangle values are proportional, so the image is
            // centred horizontally (x 0.5), top-aligned, 66% of the container width and full
            // height.
            var iconcontainer = new AbsoluteLayout();
            var bueffelImage = new BueffelnImage()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Opacity = 0.5,
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("Statistik.bueffel_background.png")
            };
            iconcontainer.Children.Add(bueffelImage, new Xamarin.Forms.Rectangle(0.5, 0, 0.66, 1), AbsoluteLayoutFlags.All);
            // Added to row 1 before the chart and buttons, so the later children in the same cell
            // draw on top of the image and it stays in the background.
            Children.Add(iconcontainer, 0, 1);

            // All three captions go into cell (0,0) and are separated only by their layout
            // options: Start/Start top-left, Center/Center in the middle and End/End bottom-right.
            var label1 = new Label()
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                WidthRequest = 100,
                FontSize = Fonts.SmallFontSize,
                Text = BueffelnHelper.Translate("AnzahlBearbeiteteFragen")
            };
            Children.Add(label1, 0, 0);

            var label0 = new Label()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                WidthRequest = 100,
                FontAttributes = FontAttributes.Bold,
                FontSize = Fonts.DefaultFontSize,
                Text = BueffelnHelper.Translate("LernChronik")
            };
            Children.Add(label0, 0, 0);

            // The right margin of 15 moves this caption in from the right edge of the row.
            var label2 = new Label()
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 15, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                WidthRequest = 70,
                TextColor = BueffelnHelper.GetStyle().DefaultButton,
                FontSize = Fonts.SmallFontSize,
                Text = BueffelnHelper.Translate("LernstandInProzent")
            };
            Children.Add(label2, 0, 0);

            // Each bindable property follows a path under Model, so the BindingContext must expose
            // a Model object with these names for the chart to show data.
            var bardiagramView = new BarDiagramView();
            bardiagramView.SetBinding(BarDiagramView.YAxisMaxValueProperty, "Model.YAxisMaxValue");
            bardiagramView.SetBinding(BarDiagramView.YAxisStepsProperty, "Model.YAxisSteps");
            bardiagramView.SetBinding(BarDiagramView.XAxisValuesProperty, "Model.XAxisValues");
            bardiagramView.SetBinding(BarDiagramView.StartScoreValueProperty, "Model.StartScoreValue");
            bardiagramView.SetBinding(BarDiagramView.DayStartCountProperty, "Model.DayStartCount");
            Children.Add(bardiagramView, 0, 1);

            // The 48 by 54 grid serves as a tap target much larger than the 18 by 18 arrow inside
            // it. It is painted with the default background colour over the bottom-left corner of
            // the chart.
            var barscrollleftbutton = new Grid()
            {
                HeightRequest = 54,
                WidthRequest = 48,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor,
                Children = {
                    new Polygon(){
                        // The points (0,9), (18,0) and (18,18) form a triangle pointing left
                        // inside an 18 by 18 box.
                        Fill = BueffelnHelper.GetStyle().DefaultTextColor,
                        StrokeThickness = 1,
                        StrokeLineJoin = PenLineJoin.Round,
                        Stroke = new SolidColorBrush(BueffelnHelper.GetStyle().DefaultTextColor),
                        Points = { new Point(0, 9), new Point(18, 0), new Point(18, 18) },
                        HeightRequest = 18,
                        WidthRequest = 18,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.End
                    },
                }
            };
            barscrollleftbutton.SetBinding(IsVisibleProperty, new Binding("Model.BarLeftButtonVisible"));
            var barLeftTapRecognizer = new TapGestureRecognizer();
            // This path has no "Model." prefix, so the command is resolved on the BindingContext
            // itself, unlike the visibility binding above.
            barLeftTapRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "BarLeftButtonClickedCommand");
            barscrollleftbutton.GestureRecognizers.Add(barLeftTapRecognizer);
            // Added after the chart in the same cell, so the button sits above the chart and
            // receives taps in its area.
            Children.Add(barscrollleftbutton, 0, 1);

            var barscrollrightbutton = new Grid()
            {
                HeightRequest = 54,
                WidthRequest = 48,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor,
                Children = {
                    new Polygon(){
                        // Mirror of the left arrow: the points (18,9), (0,0) and (0,18) point
                        // right, and the arrow is aligned to the start of its grid.
                        Fill = BueffelnHelper.GetStyle().DefaultTextColor,
                        StrokeThickness = 1,
                        StrokeLineJoin = PenLineJoin.Round,
                        Stroke = new SolidColorBrush(BueffelnHelper.GetStyle().DefaultTextColor),
                        Points = { new Point(18, 9), new Point(0, 0), new Point(0, 18) },
                        HeightRequest = 18,
                        WidthRequest = 18,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Start
                    },
                }
            };
            barscrollrightbutton.SetBinding(IsVisibleProperty, new Binding("Model.BarRightButtonVisible"));
            var barRightTapRecognizer = new TapGestureRecognizer();
            barRightTapRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "BarRightButtonClickedCommand");
            barscrollrightbutton.GestureRecognizers.Add(barRightTapRecognizer);
            // Added last, this button is placed over the bottom-right corner of the chart and
            // receives taps there, as the left button does on the other side.
            Children.Add(barscrollrightbutton, 0, 1);
        }
    }
}
