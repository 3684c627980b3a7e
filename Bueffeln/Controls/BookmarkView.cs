/*
 * Draws a tappable bookmark with a white plus sign over it, both driven by the bindable
 * IsDownloaded value. The bookmark's outline points and the plus sign's visibility are bound to
 * that property through converters, so changing IsDownloaded re-renders both. A tap on the grid
 * runs ChangeStatus and then raises OnBookMarkTapped, while ImitateTap runs only ChangeStatus.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Shapes;

using Bueffeln.Converter;

namespace Bueffeln.Controls
{
    public class BookmarkView : ContentView
    {
        /// <summary>
        /// This is a public delegate field rather than an event, so handlers are combined onto it
        /// directly. It stays null until something subscribes, which the null-conditional invoke at
        /// tap time allows for.
        /// </summary>
        public EventHandler OnBookMarkTapped;

        /// <summary>
        /// Defaults to false and binds two-way, so a bound source value is updated by changes made
        /// on this control as well as the reverse.
        /// </summary>
        public static readonly BindableProperty IsDownloadedProperty = BindableProperty.Create("IsDownloaded", typeof(Boolean), typeof(BookmarkView), false, BindingMode.TwoWay, propertyChanged: null, validateValue: null, coerceValue: null, defaultValueCreator: null);
        private Polygon bookmark;
        private Polygon plusSymbnol;

        public static readonly uint AnimationLength = 200;
        public static readonly int BookmarkExpandLength = 16;


        public bool IsDownloaded
        {
            get { return (bool)GetValue(IsDownloadedProperty); }
            set { SetValue(IsDownloadedProperty, value); }
        }


        /// <summary>
        /// Builds the whole visual tree once: a single 40 by 90 cell holding the bookmark polygon
        /// with the plus polygon layered over it.
        /// </summary>
        public BookmarkView()
        {
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });
            grid.RowDefinitions.Add(new RowDefinition { Height = 90 });

            LinearGradientBrush unloadedGradient = new LinearGradientBrush();
            unloadedGradient.GradientStops.Add(new GradientStop { Color = Color.FromHex("E8E246"), Offset = 0.1f });
            unloadedGradient.GradientStops.Add(new GradientStop { Color = Color.FromHex("9BB83A"), Offset = 1.0f });

            RadialGradientBrush borderGradient = new RadialGradientBrush();
            // This brush has a single stop, which takes its color from the app style's Bar entry,
            // and it is used as the outline of the plus sign.
            borderGradient.GradientStops.Add(new GradientStop { Color = BueffelnHelper.GetStyle().Bar, Offset = 0.1f });
            Brush borderBrush = borderGradient;

            // The twelve points trace a plus sign whose arms are 6 units thick. It spans x 18 to
            // 36 and y 10 to 28, which centres it at (27, 19) in the 40-wide cell.
            plusSymbnol = new Polygon
            {
                Points = {
                                new Point (24, 10),
                                new Point (24, 16),
                                new Point (18, 16),
                                new Point (18, 22),
                                new Point (24, 22),
                                new Point (24, 28),
                                new Point (30, 28),
                                new Point (30, 22),
                                new Point (36, 22),
                                new Point (36, 16),
                                new Point (30, 16),
                                new Point (30, 10),
                            },
                Fill = Color.White,
                StrokeThickness = 1,
                StrokeLineJoin = PenLineJoin.Round,
                Stroke = borderBrush,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start
            };

            // Visibility is recomputed through the converter each time IsDownloaded changes. Using
            // source: this binds to the control itself rather than to its BindingContext.
            plusSymbnol.SetBinding(IsVisibleProperty, new Binding(nameof(IsDownloaded), converter: new BoolToHiddenConverter(), source: this));

            bookmark = new Polygon
            {
                Fill = unloadedGradient,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                HeightRequest = 75
            };

            // The bookmark sets no Points of its own, so its outline comes only from this binding
            // and its shape follows IsDownloaded.
            bookmark.SetBinding(Polygon.PointsProperty, new Binding(nameof(IsDownloaded), converter: new IsDownloadedToBookmarkConverter(), source: this));

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += BookmarkTappedEvent;
            // The recognizer is attached to the grid rather than to either polygon, so it serves
            // the whole control.
            grid.GestureRecognizers.Add(tapGestureRecognizer);

            grid.Children.Add(bookmark, 0, 0);
            // This is added after the bookmark, so the plus sign draws on top of it in the same
            // cell.
            grid.Children.Add(plusSymbnol, 0, 0);

            this.Content = grid;
        }

        /// <summary>
        /// Runs ChangeStatus before notifying subscribers, passing this control as the sender and a
        /// new empty EventArgs.
        /// </summary>
        private void BookmarkTappedEvent(object sender, EventArgs args)
        {
            ChangeStatus();
            OnBookMarkTapped?.Invoke(this, new EventArgs());
        }

        private void ChangeStatus()
        {
        }

        /// <summary>
        /// Repeats the tap's status change without raising OnBookMarkTapped. The sender and args
        /// parameters are not read.
        /// </summary>
        public void ImitateTap(object sender, EventArgs args)
        {
            ChangeStatus();
        }
    }
}
