/*
 * Shows a half-circle gauge with the current score as a percentage and a triangle pointer that
 * swings across the arc. The constructor builds the layered shapes and labels, turns the pointer
 * to zero at once and registers a callback on the static LernOMeterViewConnector. That callback
 * recomputes Score through IScoreHandler, rewrites the label and animates the pointer. Each size
 * change also animates the pointer to the stored Score after a half-second pause.
 */
using System;
using System.Threading.Tasks;
using Bueffeln.Connectoren;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Bueffeln.Controls
{
    public class LernOMeterView : ContentView
    {

        /// <summary>
        /// Rotated as a whole, so the triangle at its top edge circles the grid's centre, which is
        /// also the centre of the rings.
        /// </summary>
        Grid percentPointerGrid;

        public LernOMeterView()
        {
            SetContent();
        }

        protected virtual void SetContent()
        {
            //Main Grid
            var mainGrid = new Grid { HeightRequest = 220, WidthRequest = 220 };

            //Circle1
            var circle1 = new Ellipse { Fill = BueffelnHelper.GetStyle().DefaultBackground, WidthRequest = 220, HeightRequest = 220, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.End, Margin = new Thickness(0, 0, 0, -90) };
            // Its centre ends 20 units above the grid's bottom: its bottom edge sits 90 below and
            // the centre 110 above that. Circle2 and the pointer grid, 205 high with margin -82.5,
            // share this centre.
            mainGrid.Children.Add(circle1, 0, 0);

            //Circle2 - Has a gaint stroke width with a gradient that will looke like the backgroundcolor of the app.
            var circle2 = new Ellipse { WidthRequest = 205, HeightRequest = 205, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.End, Margin = new Thickness(0, 0, 0, -82.5) };
            var gradient = new LinearGradientBrush { EndPoint = new Point(1, 0) };
            gradient.GradientStops.Add(new GradientStop(BueffelnHelper.GetStyle().VerlaufStart, 0));
            gradient.GradientStops.Add(new GradientStop(BueffelnHelper.GetStyle().VerlaufMitte, 0.5f));
            gradient.GradientStops.Add(new GradientStop(BueffelnHelper.GetStyle().VerlaufEnd, 1));

            circle2.Stroke = gradient;
            circle2.StrokeThickness = 20;
            mainGrid.Children.Add(circle2, 0, 0);

            // This 19-unit strip in background colour covers the rings from the bottom to just
            // below their shared centre, so only the upper half shows.
            BoxView buttonBox = new BoxView { BackgroundColor = BueffelnHelper.GetStyle().DefaultBackground, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.End, HeightRequest = 19, WidthRequest = 216 };
            mainGrid.Children.Add(buttonBox, 0, 0);

            //Container for the InnerGrid with the pointer
            percentPointerGrid = new Grid { WidthRequest = 205, HeightRequest = 205, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.End, BackgroundColor = Color.Transparent, Margin = new Thickness(0, 0, 0, -82.5) };

            //Triangle - MovingPointer
            var percentPointer = new Polygon { Points = { new Point(0, 20.3), new Point(5, 0), new Point(10, 20.3), }, Fill = Color.Black, BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.Center };

            //Add pointer to inner grid
            mainGrid.Children.Add(percentPointerGrid, 0, 0);
            percentPointerGrid.Children.Add(percentPointer);

            //WordDescription
            var subLabel = new Label { Text = LernOMeterViewConnector.SubText, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.End, Margin = new Thickness(0, 0, 0, 10) };
            mainGrid.Children.Add(subLabel, 0, 0);

            //Percentlabel
            var percentLabel = new Label { Text = LernOMeterViewConnector.Score.ToString() + " %", HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.End, Margin = new Thickness(0, 0, 0, 25), CharacterSpacing = -1, FontSize = 40 };
            mainGrid.Children.Add(percentLabel, 0, 0);

            Content = mainGrid;

            SizeChanged += OnSizeChanged;

            //Set Pointer to Start Pos.
            MovePointerToStart();


            //Aktion wenn der Score neu berechnet wird;
            LernOMeterViewConnector.UpdateScore = () =>
            {
                // The callback is assigned, not added, so only the view built last reacts when
                // UpdateScore is called.
                LernOMeterViewConnector.Score = BueffelnHelper.GetService<IScoreHandler>(true).CalculateScore();

                percentLabel.Text = LernOMeterViewConnector.Score.ToString() + " %";

                RotatePointer(LernOMeterViewConnector.Score, 1000);
            };
        }

        /// <summary>
        /// Zero percent with zero duration turns the pointer straight to -90 degrees, pointing
        /// left.
        /// </summary>
        void MovePointerToStart()
        {
            RotatePointer(0, 0);
        }

        async void RotatePointer(double percent = 0, uint animationTime = 250)
        {
            // Maps 0–100 % onto about half a turn: 0 gives -90 (left), 50 gives 0.25 (up) and 100
            // gives 90.5 (right). Values outside that range are not clamped.
            double rot = 180.5 * percent * 0.01;
            await percentPointerGrid.RotateTo(-90 + rot, animationTime, Easing.CubicOut);
        }

        async void OnSizeChanged(object sender, EventArgs e)
        {
            // Waits 500 ms, then turns from the current angle to Score over one second; this runs
            // on every size change.
            await Task.Delay(500);
            RotatePointer(LernOMeterViewConnector.Score, 1000);
        }
    }
}
