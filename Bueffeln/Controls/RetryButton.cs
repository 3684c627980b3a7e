namespace Bueffeln.Controls
{
    using System;
    using Xamarin.Forms;

    /// <summary>
    /// This content view is here to display a retry button for the user after something went wrong loading a page
    /// </summary>
    public class RetryButton : ContentView
    {
        /// <summary>
        /// This event is being called whenever the button has been clicked
        /// </summary>
        public EventHandler OnRetryTapped;

        public RetryButton()
        {
            // A single auto-sized cell keeps the grid as small as the frame, and centring the grid
            // centres the box within the page.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Auto } },
                RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = GridLength.Auto } },
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            };

            var frame = new Frame
            {
                BackgroundColor = Color.LightGray,
                BorderColor = Color.White,
                HasShadow = false,
                CornerRadius = 10,
                IsClippedToBounds = true,
                Content = new Label
                {
                    Text = BueffelnHelper.Translate("Retry"),
                    Margin = 0,
                    TextColor = Color.White,
                },
            };

            var tapGestureRecognizer = new TapGestureRecognizer();
            // The tap is caught on the frame, not the grid, so only the grey box reacts; taps on
            // the surrounding area are ignored.
            tapGestureRecognizer.Tapped += this.TapEvent;
            frame.GestureRecognizers.Add(tapGestureRecognizer);

            // Places the frame in row 0, column 0, spanning one cell.
            GridExtension.AddChild(grid, frame, 0, 0, 1, 1);

            this.Content = grid;
        }

        /// <summary>
        /// This method makes sure to forward all clicks on the button
        /// </summary>
        private void TapEvent(object sender, EventArgs args)
        {
            // The forwarded sender is the tap recognizer's sender, not this view. The null check
            // means a tap before any handler is attached does nothing.
            this.OnRetryTapped?.Invoke(sender, args);
        }
    }
}
