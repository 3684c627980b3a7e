/*
 * Lays out a page in a one-column grid: the picture and the start button take their natural height
 * in rows 0 and 1, and row 2 takes the rest for whatever SetContent puts there. The control's own
 * bindable properties feed the picture and the button through bindings whose source is the control
 * itself, so they work whatever BindingContext the page sets. IsButtonEnabled both enables the
 * button and guards the picture's tap, so the two start paths are open or closed together.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// Page frame with the Bueffel picture and the start button on top and the page's own content
    /// below (SetContent). The picture and the button both run StartCommand while the button is
    /// enabled.
    /// </summary>
    public class BackgroundImageViewControl : ContentView
    {
        public static readonly BindableProperty BueffelImageProperty = BindableProperty.Create(nameof(BueffelImage), typeof(ImageSource), typeof(BackgroundImageViewControl), null);
        public static readonly BindableProperty ButtonTextProperty = BindableProperty.Create(nameof(ButtonText), typeof(string), typeof(BackgroundImageViewControl), string.Empty);
        public static readonly BindableProperty StartCommandProperty = BindableProperty.Create(nameof(StartCommand), typeof(ICommand), typeof(BackgroundImageViewControl), null);
        /// <summary>
        /// Defaults to true, so both start paths work until a page turns them off.
        /// </summary>
        public static readonly BindableProperty IsButtonEnabledProperty = BindableProperty.Create(nameof(IsButtonEnabled), typeof(bool), typeof(BackgroundImageViewControl), true);

        public BackgroundImageViewControl()
        {
            // Rows: Auto for the picture, Auto for the button, Star for the page content.
            LayoutGrid = new Grid
            {
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                }
            };

            var bueffelImage = new BueffelnImage
            {
                HeightRequest = 120,
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
            };
            bueffelImage.SetBinding(Image.SourceProperty, new Binding(nameof(BueffelImage), source: this));
            var imageTap = new TapGestureRecognizer();
            // An image has no enabled state of its own, so the tap checks IsButtonEnabled itself;
            // the command gets null as its parameter.
            imageTap.Tapped += (s, e) =>
            {
                if (IsButtonEnabled)
                {
                    StartCommand?.Execute(null);
                }
            };
            bueffelImage.GestureRecognizers.Add(imageTap);
            LayoutGrid.Children.Add(bueffelImage, 0, 0);

            var startButton = new RoundedButton { Margin = new Thickness(40, 10) };
            startButton.SetBinding(Button.TextProperty, new Binding(nameof(ButtonText), source: this));
            // The button runs StartCommand through its own Command binding, while its IsEnabled
            // follows IsButtonEnabled.
            startButton.SetBinding(RoundedButton.CommandProperty, new Binding(nameof(StartCommand), source: this));
            startButton.SetBinding(IsEnabledProperty, new Binding(nameof(IsButtonEnabled), source: this));
            LayoutGrid.Children.Add(startButton, 0, 1);

            Content = LayoutGrid;
        }

        /// <summary>
        /// Public, so pages can add further children to the grid; SetContent manages only row 2.
        /// </summary>
        public Grid LayoutGrid { get; }

        /// <summary>
        /// Puts the page's content below the button; a second call replaces it.
        /// </summary>
        public void SetContent(View content)
        {
            // Only the first child found in row 2 is removed; if there are more, the rest stay.
            foreach (var child in LayoutGrid.Children)
            {
                if (Grid.GetRow(child) == 2)
                {
                    LayoutGrid.Children.Remove(child);
                    // The loop stops right after the removal, because the collection it walks has
                    // just changed.
                    break;
                }
            }
            LayoutGrid.Children.Add(content, 0, 2);
        }

        public ImageSource BueffelImage
        {
            get => (ImageSource)GetValue(BueffelImageProperty);
            set => SetValue(BueffelImageProperty, value);
        }

        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        public ICommand StartCommand
        {
            get => (ICommand)GetValue(StartCommandProperty);
            set => SetValue(StartCommandProperty, value);
        }

        public bool IsButtonEnabled
        {
            get => (bool)GetValue(IsButtonEnabledProperty);
            set => SetValue(IsButtonEnabledProperty, value);
        }
    }
}
