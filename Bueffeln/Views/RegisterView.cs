/*
 * Builds a rounded, shadowless registration card. The card's entries, check boxes and buttons bind
 * to the Model properties and commands of a view model created in the constructor. The constructor
 * builds the head image, title, divider and four text entries once, but puts only the image in the
 * grid, so the full layout appears only after the grid raises SizeChanged. That handler calls
 * SetPortraitItems, which resets the rows and columns, clears every child and builds the terms
 * section and buttons anew, and then adds the constructor's controls back. The image's visibility
 * follows IsHeadSymbol and the lower controls' visibility follows IsPortrait, both read from the
 * view itself.
 */
using System.Runtime.CompilerServices;
using Bueffeln.Controls;
using Bueffeln.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Bueffeln.Views
{
    /// <summary>
    /// The Frame's only Content is the grid. Bindings here that give only a path resolve against
    /// the RegisterViewModel set as BindingContext.
    /// </summary>
    public class RegisterView : Frame
    {
        /// <summary>
        /// Defaults to true and is two-way. The image's IsVisible binds to this property with the
        /// view as source, so changing it shows or hides the image at once.
        /// </summary>
        public static readonly BindableProperty IsHeadSymbolProperty = BindableProperty.Create(nameof(IsHeadSymbol), typeof(bool), typeof(RegisterView), true, BindingMode.TwoWay);

        /// <summary>
        /// Defaults to true. The terms section, register button, account hint label and login
        /// button made in SetPortraitItems all bind IsVisible to it, so false hides that whole
        /// lower part while the entries stay visible.
        /// </summary>
        public static readonly BindableProperty IsPortraitProperty = BindableProperty.Create(nameof(IsPortrait), typeof(bool), typeof(RegisterView), true, BindingMode.TwoWay);

        public static readonly BindableProperty ShowCancelButtonProperty = BindableProperty.Create(nameof(ShowCancelButton), typeof(bool), typeof(RegisterView), false, BindingMode.TwoWay);

        /// <summary>
        /// Width in device units of the two outer grid columns, and the height of the last row once
        /// SetPortraitItems has run; before that, the constructor's last row is 5 high.
        /// </summary>
        private int padding = 13;

        /// <summary>
        /// Kept as a field so the SizeChanged handler can add the same image instance back after
        /// the grid is cleared.
        /// </summary>
        private Image headSymbol;

        private Grid layout;

        public bool IsHeadSymbol
        {
            get => (bool)GetValue(IsHeadSymbolProperty);
            set => SetValue(IsHeadSymbolProperty, value);
        }

        public bool IsPortrait
        {
            get => (bool)GetValue(IsPortraitProperty);
            set => SetValue(IsPortraitProperty, value);
        }

        public bool ShowCancelButton
        {
            get => (bool)GetValue(ShowCancelButtonProperty);
            set => SetValue(ShowCancelButtonProperty, value);
        }

        public RegisterView()
        {
            Padding = 0;
            HasShadow = false;
            CornerRadius = 12;
            BackgroundColor = BueffelnHelper.GetStyle().DefaultBackground;
            WidthRequest = 583;
            // Each RegisterView gets its own view model here. A BindingContext assigned later by a
            // parent would replace it and redirect every path-only binding below.
            BindingContext = new RegisterViewModel();

            // Fourteen rows: a fixed 5 at index 0 and at index 13, with twelve Auto rows between
            // them, plus 10 of spacing between each pair. These definitions hold only until the
            // first SizeChanged replaces them.
            layout = new Grid() { RowSpacing = 10 };
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5) });
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)});
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5) });

            // The int padding converts implicitly to an absolute GridLength of 13, so column 1 is
            // inset by 13 on each side and the Star column takes the rest of the requested 583
            // width.
            layout.ColumnDefinitions.Add(new ColumnDefinition() { Width = padding });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            layout.ColumnDefinitions.Add(new ColumnDefinition() { Width = padding });

            headSymbol = new Image
            {
                Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("Controls.register.png"),
                HeightRequest = 120,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0f, 0f, 0f, 8),
                Scale = 1.1,
                IsVisible = IsHeadSymbol
            };

            // Passing this as the Binding source makes the path resolve on the view rather than
            // the view model. The IsVisible value set in the initializer only covers the moment
            // before this binding applies.
            headSymbol.SetBinding(IsVisibleProperty, new Binding(IsHeadSymbolProperty.PropertyName, BindingMode.Default, null, null, null, this));

            var registerLabel = new Label
            {
                Text = BueffelnHelper.Translate("RegisterView_Registrieren"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = Fonts.DefaultFontSize,
                Margin = new Thickness(0f, 0f, 0f, 8)
            };

            var line = new Line
            {
                BackgroundColor = Color.LightGray,
                Margin = new Thickness(0f, 0f, 0f, 14),
                HeightRequest = 1
            };

            // The four entries differ only in placeholder, keyboard, password masking and return
            // key: the last uses Done and the others use Next.
            var user = new BorderedEntry
            {
                FontSize = Fonts.DefaultFontSize,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                BorderColor = Color.LightGray,
                BorderRadius = 8,
                BorderWidth = 1.2f,
                HeightRequest = 48,
                Margin = new Thickness(0, 0, 0, 3),
                Placeholder = BueffelnHelper.Translate("RegisterView_User"),
                ReturnType = ReturnType.Next
            };
            // The path is relative to the view model, so the text goes to its Model.Benutzername.
            // Entry text bindings are two-way by default, so typing updates the model.
            user.SetBinding(Entry.TextProperty, new Binding("Model.Benutzername"));

            var email = new BorderedEntry
            {
                FontSize = Fonts.DefaultFontSize,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                BorderColor = Color.LightGray,
                BorderRadius = 8,
                BorderWidth = 1.2f,
                HeightRequest = 48,
                Margin = new Thickness(0, 0, 0, 3),
                Keyboard = Keyboard.Email,
                Placeholder = BueffelnHelper.Translate("RegisterView_Email"),
                ReturnType = ReturnType.Next
            };
            email.SetBinding(Entry.TextProperty, new Binding("Model.Email"));

            var passwort = new BorderedEntry
            {
                FontSize = Fonts.DefaultFontSize,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                BorderColor = Color.LightGray,
                BorderRadius = 8,
                BorderWidth = 1.2f,
                HeightRequest = 48,
                Margin = new Thickness(0, 0, 0, 3),
                IsPassword = true,
                Placeholder = BueffelnHelper.Translate("RegisterView_Password"),
                ReturnType = ReturnType.Next
            };
            passwort.SetBinding(Entry.TextProperty, new Binding("Model.Kennwort"));

            var passwortWiederholen = new BorderedEntry
            {
                FontSize = Fonts.DefaultFontSize,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                BorderColor = Color.LightGray,
                BorderRadius = 8,
                BorderWidth = 1.2f,
                HeightRequest = 48,
                Margin = new Thickness(0, 0, 0, 3),
                IsPassword = true,
                Placeholder = BueffelnHelper.Translate("RegisterView_Password1"),
                ReturnType = ReturnType.Done
            };
            passwortWiederholen.SetBinding(Entry.TextProperty, new Binding("Model.KennwortWiederholen"));

            // On iOS the entries are 38 high instead of 48.
            if(Device.RuntimePlatform == "iOS")
            {
                user.HeightRequest = 38;
                email.HeightRequest = 38;
                passwort.HeightRequest = 38;
                passwortWiederholen.HeightRequest = 38;
            }

            // Until the first SizeChanged, only the image is in the grid, at column 1, row 1.
            layout.Children.Add(headSymbol, 1, 1);

            // Runs on every size change of the grid, not only the first. SetPortraitItems clears
            // all children, so the constructor's controls must be added back after it in rows 1 to
            // 7, while SetPortraitItems itself fills rows 8 to 11.
            layout.SizeChanged += (s, e) =>
            {
                // Must come first; calling it after the Add calls would clear the controls just
                // placed.
                SetPortraitItems(layout);
                layout.Children.Add(headSymbol, 1, 1);
                layout.Children.Add(registerLabel, 1, 2);
                layout.Children.Add(line, 1, 3);
                layout.Children.Add(user, 1, 4);
                layout.Children.Add(email, 1, 5);
                layout.Children.Add(passwort, 1, 6);
                layout.Children.Add(passwortWiederholen, 1, 7);
            };

            Content = layout;

        }

        /// <summary>
        /// Resets the grid to thirteen rows (a fixed 5, eleven Auto rows, and a final row of
        /// padding height) and to the same three columns, and removes all children. It then creates
        /// the newsletter and terms check boxes, the register button, the account hint and the
        /// login button, and places them in rows 8 to 11 of column 1. Rows 1 to 7 are left for the
        /// caller to fill. New controls and bindings are created on each call.
        /// </summary>
        private void SetPortraitItems(Grid layout)
        {
            layout.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = new GridLength(5) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                new RowDefinition { Height = new GridLength(padding) }
            };
            layout.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = padding },
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                new ColumnDefinition { Width = padding }
            };

            // This also removes the constructor's controls and the head image; the caller adds
            // them back.
            layout.Children.Clear();

            // Margins of -15 on the left and -10 on the right pull the section past the 13-wide
            // padding columns. The check boxes go in column 0 and their labels in column 1.
            var agbSection = new Grid
            {
                RowSpacing = 10,
                RowDefinitions =
            {
                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)},
                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)}
            },
                ColumnDefinitions =
            {
                new ColumnDefinition{ Width = new GridLength(0.5, GridUnitType.Auto)},
                new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Auto)},
            },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 0,
                Margin = new Thickness(-15, 0, -10, 5)
            };

            var newsletterLable = new Label
            {
                Text = BueffelnHelper.Translate("RegisterView_Newsletter"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            var newsletterCheckBox = new Controls.CheckBox
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 30,
                Checked = false
            };
            // The check state binds to Model.Newsletter on the view model; Checked = false above
            // only sets the value before that binding applies.
            newsletterCheckBox.SetBinding(Controls.CheckBox.CheckedProperty, new Binding("Model.Newsletter"));

            var agbLable = new Label
            {
                FormattedText = BueffelnHelper.GetService<ILanguageHandler>(true).TranslateFormatted(
                "PwVergessenView_AGB", Fonts.DefaultFontSize),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            // A tap anywhere on the terms label runs the view model's ShowRechtlichesCommand. The
            // check box beside the label is a separate control bound to Model.AgbAkzeptiert.
            var agbTap = new TapGestureRecognizer();
            agbTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ShowRechtlichesCommand"));
            agbLable.GestureRecognizers.Add(agbTap);
            var agbCheckBox = new Controls.CheckBox
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 30,
                Checked = false
            };
            agbCheckBox.SetBinding(Controls.CheckBox.CheckedProperty, new Binding("Model.AgbAkzeptiert"));

            agbSection.Children.Add(newsletterLable, 1, 1);
            agbSection.Children.Add(newsletterCheckBox, 0, 1);
            agbSection.Children.Add(agbLable, 1, 2);
            agbSection.Children.Add(agbCheckBox, 0, 2);

            // With the view as source, setting IsPortrait to false hides both check boxes and
            // their labels together.
            agbSection.SetBinding(IsVisibleProperty, new Binding(IsPortraitProperty.PropertyName, BindingMode.Default, null, null, null, this));

            var sendeButton = new RoundedButton
            {
                Text = BueffelnHelper.Translate("RegisterView_Registrieren"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = BueffelnHelper.GetStyle().Frage_RichtigBeantwortet
            };
            // The view model drives the button's IsLocked state through
            // Model.RegisterButtonLocked, and the button runs SendenCommand.
            sendeButton.SetBinding(RoundedButton.IsLockedProperty, new Binding("Model.RegisterButtonLocked"));
            sendeButton.SetBinding(RoundedButton.CommandProperty, new Binding("SendenCommand"));
            sendeButton.SetBinding(IsVisibleProperty, new Binding(IsPortraitProperty.PropertyName, BindingMode.Default, null, null, null, this));

            var switchModelLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                IsVisible = true,
                FormattedText = BueffelnHelper.GetService<ILanguageHandler>(true).TranslateFormatted(
                "RegisterView_HastSchonAccount", Fonts.DefaultFontSize)
            };
            // This binding replaces the IsVisible = true set in the initializer, so the label
            // follows IsPortrait like the buttons.
            switchModelLabel.SetBinding(IsVisibleProperty, new Binding(IsPortraitProperty.PropertyName, BindingMode.Default, null, null, null, this));

            var openLogin = new RoundedButton
            {
                PressType = RoundedButton.ButtonPress.Timer,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = BueffelnHelper.GetStyle().Frage_RichtigBeantwortet,
                Text = BueffelnHelper.Translate("RegisterView_HierEinloggen")
            };
            // Runs the view model's ShowLoginAreaCommand, and is hidden together with the other
            // lower controls when IsPortrait is false.
            openLogin.SetBinding(RoundedButton.CommandProperty, new Binding("ShowLoginAreaCommand"));
            openLogin.SetBinding(IsVisibleProperty, new Binding(IsPortraitProperty.PropertyName, BindingMode.Default, null, null, null, this));

            // Rows 8 to 11 follow the seven rows the SizeChanged handler fills. Row 12 stays empty
            // and adds bottom space of padding height, and row 0 adds 5 at the top.
            layout.Children.Add(agbSection, 1, 8);
            layout.Children.Add(sendeButton, 1, 9);
            layout.Children.Add(switchModelLabel, 1, 10);
            layout.Children.Add(openLogin, 1, 11);
        }
    }
}
