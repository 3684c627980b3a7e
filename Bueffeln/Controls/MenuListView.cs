/*
 * Defines an empty ListView subclass and the cell for an exam question list. The cell takes its
 * background color, text color, text and icon visibility from its binding context, whose property
 * names are bound as strings, so renaming them there breaks the bindings silently. Three 30×30
 * icons share the right grid cell and are stacked in one spot; the context's visibility flags
 * decide which of them can be seen. The correct and wrong icons come from embedded resources and
 * are bound to this cell rather than to the context.
 */
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    public class MenuListView : ListView
    {
        public MenuListView()
        {

        }
    }

    /// <summary>
    /// Row cell with a fixed height of 40, matching the single 40-high grid row.
    /// </summary>
    public class PruefungView_MenuCell : ViewCell
    {
        private Label text;

        public ImageSource RichtigIcon { get; set; }
        public ImageSource FalschIcon { get; set; }

        public PruefungView_MenuCell()
        {
            Height = 40;

            // Star column for the question text, Auto column for whichever icon is visible.
            var grid = new Grid()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = {
                    new RowDefinition { Height = 40 }
                },
                ColumnDefinitions =
                    {
                        new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition() { Width = GridLength.Auto }
                    }
            };

            grid.SetBinding(VisualElement.BackgroundColorProperty, "ListViewItemBackgroundColor");

            text = new Label
            {
                Margin = new Thickness(10, 0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontSize = Fonts.DefaultFontSize
            }; 

            text.SetBinding(Label.TextColorProperty, "ListViewItemTextColor");

            // On iOS only, the font family comes from the configuration service; other platforms
            // keep the default font.
            if (Device.RuntimePlatform == "iOS")
                text.FontFamily = BueffelnHelper.GetService<IConfigurationHandler>().GetFontName();

            text.SetBinding(Label.TextProperty, "AusgabeText");

            grid.Children.Add(text, 0, 0);

            // The icons are loaded here, before the bindings below are made. These auto-properties
            // raise no change notification, so the images only receive the values present when
            // SetBinding runs.
            RichtigIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Pruefungsmodus.icn_richtig.png");
            FalschIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Pruefungsmodus.icn_falsch.png");

            // Unlike the other two icons, this one takes both its image and its visibility from
            // the binding context.
            var argumentFrage = new BueffelnImage();
            argumentFrage.SetBinding(VisualElement.IsVisibleProperty, "IsFrageBeantwortetIconVisible");
            argumentFrage.SetBinding(Image.SourceProperty, "FrageBeantwortetIcon");
            argumentFrage.WidthRequest = 30;
            argumentFrage.HeightRequest = 30;
            argumentFrage.HorizontalOptions = LayoutOptions.End;
            argumentFrage.VerticalOptions = LayoutOptions.FillAndExpand;
            argumentFrage.Margin = new Thickness(0,0,10,0);
            grid.Children.Add(argumentFrage, 1, 0);

            var iconRichtig = new BueffelnImage();
            iconRichtig.SetBinding(VisualElement.IsVisibleProperty, "IsFrageRichtigBeantwortetIconVisible");
            // Bound with source set to this cell, so the image comes from RichtigIcon and not from
            // the binding context.
            iconRichtig.SetBinding(Image.SourceProperty, new Binding("RichtigIcon", source: this));
            iconRichtig.WidthRequest = 30;
            iconRichtig.HeightRequest = 30;
            iconRichtig.HorizontalOptions = LayoutOptions.End;
            iconRichtig.VerticalOptions = LayoutOptions.FillAndExpand;
            iconRichtig.Margin = new Thickness(0,0,10,0);
            grid.Children.Add(iconRichtig, 1, 0);

            var iconFalsch = new BueffelnImage();
            iconFalsch.SetBinding(VisualElement.IsVisibleProperty, "IsFrageFalschBeantwortetIconVisible");
            iconFalsch.SetBinding(Image.SourceProperty, new Binding("FalschIcon", source: this));
            iconFalsch.WidthRequest = 30;
            iconFalsch.HeightRequest = 30;
            iconFalsch.HorizontalOptions = LayoutOptions.End;
            iconFalsch.VerticalOptions = LayoutOptions.FillAndExpand;
            iconFalsch.Margin = new Thickness(0, 0, 10, 0);
            // All three icons go into cell (1, 0). If more than one visibility flag is true, they
            // overlap.
            grid.Children.Add(iconFalsch, 1, 0);

            View = grid;
        }
    }
}
