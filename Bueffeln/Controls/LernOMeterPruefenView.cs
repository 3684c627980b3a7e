/*
 * Draws a half-circle play button in the same style as the score gauge and turns a tap into a
 * command. SetContent stacks two rings, a triangle and a masking strip in one grid cell and puts a
 * tap area on top. A tap runs Play_Typped, which animates the triangle, plays a click and then
 * runs TappedCommand.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Bueffeln.Connectoren;

namespace Bueffeln.Controls
{
    public class LernOMeterPruefenView : ContentView
    {
        public Command TappedCommand
        {
            get { return (Command)GetValue(TappedCommandProperty); }
            set { SetValue(TappedCommandProperty, value); }
        }
        /// <summary>
        /// Bound two-way with no default value, so until a command is assigned a tap only animates
        /// and plays the sound.
        /// </summary>
        public static readonly BindableProperty TappedCommandProperty = BindableProperty.Create("TappedCommand", typeof(Command), typeof(LernOMeterView), null, BindingMode.TwoWay);

        /// <summary>
        /// Kept as a field so the tap handler can animate this triangle after construction.
        /// </summary>
        Polygon playPolygon;

        public LernOMeterPruefenView()
        {
            SetContent();
        }

        protected virtual void SetContent()
        {
            //Main Grid
            var mainGrid = new Grid { RowDefinitions = { new RowDefinition { Height = 130 }, new RowDefinition { Height = GridLength.Auto } }, HeightRequest = 130, RowSpacing = 0, };

            //Circle
            var circle = new Ellipse { Fill = BueffelnHelper.GetStyle().DefaultBackground, WidthRequest = 220, HeightRequest = 220, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.End, Margin = new Thickness(0, 0, 0, -110) };

            //Circle2
            var gradient = new LinearGradientBrush { EndPoint = new Point(1, 0) };
            // The middle and end stops both sit at offset 1, so the blend from start to middle
            // colour spans the whole width.
            gradient.GradientStops.Add(new GradientStop(BueffelnHelper.GetStyle().VerlaufStart, 0));
            gradient.GradientStops.Add(new GradientStop(BueffelnHelper.GetStyle().VerlaufMitte, 1));
            gradient.GradientStops.Add(new GradientStop(BueffelnHelper.GetStyle().VerlaufEnd, 1));

            // A bottom margin of minus half the height (100 of 200 here, 110 of 220 above) lowers
            // each ellipse so its centre lies on the bottom edge of the 130-unit row.
            var circle2 = new Ellipse { WidthRequest = 200, HeightRequest = 200, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.End, Margin = new Thickness(0, 0, 0, -100), Stroke = gradient, StrokeThickness = 30 };

            //Playbutton
            playPolygon = new Polygon { Points = { new Point(0, 0), new Point(0, 36), new Point(30, 18), }, Fill = Color.Black, VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.Center, Margin = new Thickness(5, 0, 0, 20) };

            // Painted in the page background colour over the bottom 11 units to hide the lower
            // edge of the rings.
            var buttonBox = new BoxView { BackgroundColor = BueffelnHelper.GetStyle().DefaultBackground, VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.Center, HeightRequest = 11, Margin = new Thickness(0, 0, 0, -1), WidthRequest = 216 };

            var playTapGesture = new TapGestureRecognizer();
            playTapGesture.Tapped += Play_Typped;

            // This 60 by 60 tap area is added last, so it is the topmost child and catches taps
            // over the triangle.
            var playButtonContainer = new Grid { RowDefinitions = { new RowDefinition { Height = 60 } }, ColumnDefinitions = { new ColumnDefinition { Width = 60 } }, VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.Center, Margin = new Thickness(0, 0, 0, 8) };
            playButtonContainer.Children.Add(new StackLayout());
            playButtonContainer.GestureRecognizers.Add(playTapGesture);

            mainGrid.Children.Add(circle);
            mainGrid.Children.Add(circle2);            
            mainGrid.Children.Add(playPolygon);
            mainGrid.Children.Add(buttonBox);
            mainGrid.Children.Add(playButtonContainer);

            Content = mainGrid;
        }

        /// <summary>
        /// Both ScaleTo calls are awaited: the triangle shrinks to 80 % and back in 75 ms each, so
        /// the sound and command follow about 150 ms after the tap.
        /// </summary>
        protected async void Play_Typped(object sender, EventArgs e)
        {
            await playPolygon.ScaleTo(0.8, 75);
            await playPolygon.ScaleTo(1, 75);

            BueffelnHelper.GetService<ISoundHelper>(true).Play(SoundType.Klick);

            // Runs with a null parameter; if no command is set, nothing runs.
            TappedCommand?.Execute(null);
        }
    }
}
