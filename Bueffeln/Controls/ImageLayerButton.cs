/*
 * A composite button that shows an image and a text label over a RoundedButton. The button and a
 * one-row grid holding the image and label are stacked in an AbsoluteLayout, with the grid added
 * last so it sits on top. Because the button is not stretched by the layout, a PropertyChanged
 * handler copies the control's Width and Height into the button's size requests, and copies
 * IsEnabled to every part.
 */
using Bueffeln.Logic;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    public class ImageLayerButton : AbsoluteLayout
    {
        public Image Image { get; }
        public RoundedButton Button { get; }
        public Label Text { get; }

        /// <summary>
        /// Overlay grid: an Auto column sized to the 50×50 image and a Star column where the label
        /// takes the remaining width.
        /// </summary>
        private Grid Layer { get; }

        public ImageLayerButton(ImageSource imgSource, string text)
        {

            Image = new Image()
            {
                Source = imgSource,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 50,
                HeightRequest = 50
            };

            Button = new RoundedButton();

            Text = new Label()
            {
                Text = text,
                TextColor = Button.TextColor,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0)
            };

            Layer = new Grid()
            {
                Margin = new Thickness(15, 0, 15, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 0,
                RowDefinitions = {
                    new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) }
                },
                ColumnDefinitions = {
                    new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) },
                    new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            // Placed through the AddChild helper; the label goes to index 1, matching the grid's
            // second column.
            Layer.AddChild(Image, 0, 0);
            Layer.AddChild(Text, 0, 1);

            Children.Add(Button);
            Children.Add(Layer);

            PropertyChanged += ImageLayerButton_PropertyChanged;
        }

        /// <summary>
        /// Runs for every property change on this layout and reacts only to Width, Height and
        /// IsEnabled.
        /// </summary>
        private void ImageLayerButton_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Width")
            {
                Button.WidthRequest = Width;
            }
            else if (e.PropertyName == "IsEnabled")
            {
                Button.IsEnabled = IsEnabled;
                Text.IsEnabled = IsEnabled;
                // A disabled control greys its label to DarkGray.
                Text.TextColor = IsEnabled ? Button.TextColor : Color.DarkGray;
                Image.IsEnabled = IsEnabled;
            }
            else if (e.PropertyName == "Height")
            {
                Button.HeightRequest = Height;
            }
        }
    }
}
