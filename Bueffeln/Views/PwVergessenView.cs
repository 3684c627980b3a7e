/*
 * Builds a rounded, shadowless card for requesting a new password. It holds an optional header
 * image, a title, a divider line, a formatted description, an email field and two buttons, laid
 * out in a nine-row grid. The email text and both button commands bind to a PwVergessenViewModel
 * that the card creates as its own binding context, so sending and switching to the login area are
 * handled there. The header image's visibility follows this card's bindable IsHeadSymbol property.
 */
using Bueffeln.Connectoren;
using Bueffeln.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Bueffeln.Views
{
    public class PwVergessenView : Frame
    {

        private Image headSymbol;

        public PwVergessenView()
        {

            Padding = 0;
            HasShadow = false;
            CornerRadius = 12;
            BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor;
            WidthRequest = 500;

            // Each card gets its own view model instance, and the Model.Email and command bindings
            // below resolve against it.
            BindingContext = new ViewModel.PwVergessenViewModel();

            // padding sets the width of the outer columns and the height of the last row. abstand
            // is the bottom margin under the title, and abstand + 6, i.e. 14, is the margin under
            // the divider and the description.
            int padding = 13;
            double abstand = 8;

            // Content
            Grid grid = new Grid()
            {
                RowSpacing = 10,
                RowDefinitions =
                {
                    new RowDefinition {Height = 5 },
                    new RowDefinition{Height = new GridLength(1, GridUnitType.Auto)},
                    new RowDefinition{Height = new GridLength(1, GridUnitType.Auto)},
                    new RowDefinition{Height = new GridLength(1, GridUnitType.Auto)},
                    new RowDefinition{Height = new GridLength(1, GridUnitType.Auto)},
                    new RowDefinition{Height = new GridLength(1, GridUnitType.Auto)},
                    new RowDefinition{Height = new GridLength(1, GridUnitType.Auto)},
                    new RowDefinition{Height = new GridLength(1, GridUnitType.Auto)},
                    new RowDefinition{Height = padding},
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = padding },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = padding },
                },
            };

            headSymbol = new Image
            {
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("Controls.neues_kennwort.png"),
                HeightRequest = 100,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0,5,0,5),
                IsVisible = IsHeadSymbol,
            };
            // This binding uses the card itself as its source, not the binding context, so
            // visibility tracks IsHeadSymbol while the other bindings use the view model. The
            // initial IsVisible above reads the same property before the binding applies.
            headSymbol.SetBinding(IsVisibleProperty, new Binding(IsHeadSymbolProperty.PropertyName, source: this));
            // Row 0 is a fixed 5-unit spacer, so the content starts at row 1 in the middle column.
            grid.Children.Add(headSymbol,1,1);
            grid.Children.Add(
               new Label
               {
                   Text = BueffelnHelper.Translate("PwVergessenView_Ueberschrift"),
                   HorizontalOptions = LayoutOptions.FillAndExpand,
                   HorizontalTextAlignment = TextAlignment.Center,
                   FontAttributes = FontAttributes.Bold,
                   FontSize = Fonts.ButtonFontSize,
                   Margin = new Thickness(0, 0, 0, abstand)
               }, 1, 2);

            grid.Children.Add(
               new Line()
               {
                   BackgroundColor = Color.LightGray,
                   HeightRequest = 1,
                   Margin = new Thickness(0, 0, 0, abstand + 6)
               }, 1, 3);

            // The text comes from ILanguageHandler as formatted spans built for the default font
            // size, while the label's own FontSize is the button size.
            grid.Children.Add(
               new Label
               {
                   FormattedText = BueffelnHelper.GetService<ILanguageHandler>(true).TranslateFormatted("PwVergessenView_BeschreibungsText", Fonts.DefaultFontSize),
                   HorizontalOptions = LayoutOptions.Center,
                   FontSize = Fonts.ButtonFontSize,
                   IsVisible = true,
                   Margin = new Thickness(0, 0, 0, abstand + 6)
               }, 1, 4);

            var email = new BorderedEntry
            {
                Placeholder = BueffelnHelper.Translate("PwVergessenView_Email"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                IsPassword = false,
                TextColor = Color.Black,
                BorderColor = Color.LightGray,
                BorderRadius = 8,
                BorderWidth = 1.2f,
                HeightRequest = 48,
                FontSize = Fonts.ButtonFontSize,
                Margin = new Thickness(0, 0, 0, 3)
            };
            // Entry.Text binds two-way by default, so typing writes straight into Model.Email.
            email.SetBinding(Entry.TextProperty, "Model.Email");
            grid.Children.Add(email, 1, 5);

            var senden = new Controls.RoundedButton()
            {
                Text = BueffelnHelper.Translate("PwVergessenView_Senden"),
                HorizontalOptions = LayoutOptions.FillAndExpand,

                PressType = RoundedButton.ButtonPress.Timer,

            };
            // nameof ties the binding path to the command property on PwVergessenViewModel, so
            // renaming it there also updates this path.
            senden
               .SetBinding(RoundedButton.CommandProperty, nameof(ViewModel.PwVergessenViewModel.SendenCommand));
            grid.Children.Add(senden, 1, 6);

            // Zum Login
            var zumLogin = new Controls.RoundedButton()
            {
                Text = BueffelnHelper.Translate("PwVergessenView_ZumLogin"),
                HorizontalOptions = LayoutOptions.FillAndExpand,

                PressType = RoundedButton.ButtonPress.Timer,
            };
            zumLogin.SetBinding(RoundedButton.CommandProperty, nameof(ViewModel.PwVergessenViewModel.ShowLoginAreaCommand));
            grid.Children.Add(zumLogin, 1, 7);

            // On iOS the email field is 38 high instead of 48. This runs after the entry is
            // created, so it overrides the initial HeightRequest.
            if (Device.RuntimePlatform == "iOS")
            {
                email.HeightRequest = 38;
            }

            Content = grid;
        }

        /// <summary>
        /// Defaults to true, so the header image shows unless it is set to false. Later changes
        /// reach the image through its binding.
        /// </summary>
        public bool IsHeadSymbol
        {
            get { return (bool)GetValue(IsHeadSymbolProperty); }
            set { SetValue(IsHeadSymbolProperty, value); }
        }

        public static readonly BindableProperty IsHeadSymbolProperty =
            BindableProperty.Create(nameof(IsHeadSymbol), typeof(bool), typeof(LoginView), true, BindingMode.OneWay);
    }
}
