using System.Windows.Input;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// Header line of a foldable section: the text and an arrow that points down when open. A tap
    /// toggles IsExpanded. Every change of IsExpanded, by tap or by code, runs ExpandCommand with
    /// the new state as a bool.
    /// </summary>
    public class AccordionItemHeaderButton : ContentView
    {
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(AccordionItemHeaderButton), false, propertyChanged: IsExpandedProperty_Changed);

        private readonly Label headerLabel;
        private readonly BueffelnImage arrowImage;

        public AccordionItemHeaderButton()
        {
            HeightRequest = 50;
            BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor;

            var grid = new Grid
            {
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 40 },
                }
            };

            headerLabel = new Label
            {
                Margin = new Thickness(20, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                FontSize = Fonts.DefaultFontSize,
                FontAttributes = FontAttributes.Bold,
                TextColor = BueffelnHelper.GetStyle().DefaultTextColor,
            };
            grid.Children.Add(headerLabel, 0, 0);

            // The down arrow is turned to point right while the section is closed.
            arrowImage = new BueffelnImage
            {
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Controls.icn_accordion_black_DOWNx2.png"),
                Margin = new Thickness(10),
                Rotation = -90,
            };
            grid.Children.Add(arrowImage, 1, 0);

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => IsExpanded = !IsExpanded;
            GestureRecognizers.Add(tap);

            Content = grid;
        }

        private static void IsExpandedProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            var button = (AccordionItemHeaderButton)bindable;
            button.arrowImage.Rotation = (bool)newValue ? 0 : -90;
            button.ExpandCommand?.Execute(newValue);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public string HeaderText
        {
            get => headerLabel.Text;
            set => headerLabel.Text = value;
        }

        public ICommand ExpandCommand { get; set; }
    }
}
