/*
 * Builds a login card as a rounded Frame holding a Grid: a symbol image, a heading, a divider,
 * user and password fields, a forgotten-password link, a login button and an optional register
 * label and button, stacked in the middle column. The field texts, the login button's lock state
 * and the commands bind to a LoginViewModel set as binding context, while the symbol's visibility
 * binds to the view's own IsLoginSymbol property. The constructor calls the three protected
 * virtual factories, so subclasses can swap the buttons or return null from the register factories
 * to leave those rows empty.
 */
using Bueffeln.Controls;
using Bueffeln.ViewModel;
using Xamarin.Forms;

namespace Bueffeln.Views
{
	public class LoginView : Frame
	{
		public LoginView()
		{
			Padding = 0;
			HasShadow = false;
			CornerRadius = 12;
			BackgroundColor = BueffelnHelper.GetStyle().DefaultBackground;
			// The bindings below that name no explicit source, such as Model.Benutzername or
			// LoginCommand, resolve against this LoginViewModel.
			BindingContext = new LoginViewModel();
			WidthRequest = 500;

			// Row 0 and the last row are fixed spacers of 5 and 13, and columns 0 and 2 are
			// 13-unit side gutters; the controls go in column 1, rows 1 to 9.
			Grid layout = new Grid
			{
				RowSpacing = 10,
				RowDefinitions = {
					new RowDefinition { Height = 5 },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = 13 }
				},
				ColumnDefinitions = {
					new ColumnDefinition { Width = 13 },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = 13 }
				},
			};

			layout.Children.Add(loginSymbol = new Image
			{
				Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Controls.login.png"),
				HorizontalOptions = LayoutOptions.Center,
				Margin = new Thickness(0, 5, 0, 7),
				HeightRequest = 100,
				IsVisible = IsLoginSymbol
			}, 1, 1);

			// The binding's source is this view, not the LoginViewModel, so setting IsLoginSymbol
			// on the view (default true) shows or hides the image; it replaces the one-time value
			// from the initializer with a live link.
			loginSymbol.SetBinding(IsVisibleProperty, new Binding(IsLoginSymbolProperty.PropertyName, BindingMode.Default, null, null, null, this));

			layout.Children.Add(new Label
			{
				Text = BueffelnHelper.Translate("LoginView_Login"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				FontAttributes = FontAttributes.Bold,
				FontSize = Fonts.ButtonFontSize,
				Margin = new Thickness(0, 0, 0, 8)
			}, 1, 2);

			layout.Children.Add(new Xamarin.Forms.Shapes.Line
			{
				BackgroundColor = Color.LightGray,

				HeightRequest = 1,
				Margin = new Thickness(0, 0, 0, 14)
			}, 1, 3);

			BorderedEntry benutzer = new BorderedEntry
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,

				Margin = new Thickness(0, 0, 0, 3),

				HeightRequest = 48,
				BackgroundColor = Color.White,
				BorderRadius = 8,
				BorderWidth = 1.2f,
				BorderColor = Color.LightGray,

				Placeholder = BueffelnHelper.Translate("LoginView_User"),
				TextColor = Color.Black,
				FontSize = Fonts.ButtonFontSize,
				ReturnType = ReturnType.Next,
				Keyboard = Keyboard.Email
			};

			// Entry's Text binds two-way by default, so typing writes straight into the model's
			// Benutzername.
			benutzer.SetBinding(Entry.TextProperty, new Binding("Model.Benutzername"));
			layout.Children.Add(benutzer, 1, 4);

			BorderedEntry kennwort = new BorderedEntry
			{
				Placeholder = BueffelnHelper.Translate("LoginView_Password"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.White,
				HorizontalTextAlignment = TextAlignment.Center,
				IsPassword = true,
				TextColor = Color.Black,

				BorderColor = Color.LightGray,
				BorderRadius = 8,
				BorderWidth = 1.2f,
				HeightRequest = 48,
				FontSize = Fonts.ButtonFontSize,

				Margin = new Thickness(0, 0, 0, 3),
				ReturnType = ReturnType.Done
			};

			kennwort.SetBinding(Entry.TextProperty, new Binding("Model.Kennwort"));
			layout.Children.Add(kennwort, 1, 5);

			Label vergessen = new Label
			{
				Text = BueffelnHelper.GetService<ILanguageHandler>().Translate("LoginView_KennwortVergessen"),
				HorizontalOptions = LayoutOptions.Center,
				TextDecorations = TextDecorations.Underline,
				TextColor = BueffelnHelper.GetStyle().Link,
				FontSize = Fonts.SmallFontSize,
				Margin = 7,
				IsVisible = true
			};
			layout.Children.Add(vergessen, 1, 6);

			TapGestureRecognizer gesture = new TapGestureRecognizer();
			// The recognizer takes the label's binding context, so tapping the link runs
			// ShowKennwortVergessenAreaCommand on the LoginViewModel.
			gesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding($"{nameof(LoginViewModel.ShowKennwortVergessenAreaCommand)}"));
			vergessen.GestureRecognizers.Add(gesture);

			// The this. qualifier is required because the local variable of the same name is
			// already in scope inside its own initializer.
			View loginButton = this.loginButton();
			layout.Children.Add(loginButton, 1, 7);

			View registerLabel = this.registerLabel();
			// A subclass override returning null skips this row; rows 8 and 9 then stay empty
			// rather than shifting later elements up.
			if (registerLabel != null)
				layout.Children.Add(registerLabel, 1, 8);

			View registerButton = this.registerButton();
			if (registerButton != null)
				layout.Children.Add(registerButton, 1, 9);

			Content = layout;
		}

		public static readonly BindableProperty IsLoginSymbolProperty = BindableProperty.Create(nameof(IsLoginSymbol), typeof(bool), typeof(LoginView), true, BindingMode.OneWay);
		public bool IsLoginSymbol
		{
			get
			{
				return (bool)GetValue(IsLoginSymbolProperty);
			}
			set
			{
				SetValue(IsLoginSymbolProperty, value);
			}
		}

		/// <summary>
		/// Bindable one-way flag, false by default, settable by a parent or a binding.
		/// </summary>
		public static readonly BindableProperty ShowCancelButtonProperty = BindableProperty.Create(nameof(ShowCancelButton), typeof(bool), typeof(LoginView), false, BindingMode.OneWay);
		public bool ShowCancelButton
		{
			get
			{
				return (bool)GetValue(ShowCancelButtonProperty);
			}
			set
			{
				SetValue(ShowCancelButtonProperty, value);
			}
		}

		private Image loginSymbol;
		/// <summary>
		/// Called from the base constructor, so an override runs before the deriving class's
		/// constructor body has set anything up. The default binds the button's IsLocked to
		/// Model.LoginButtonLocked and its command to LoginCommand.
		/// </summary>
		protected virtual View loginButton()
		{
			RoundedButton button = new RoundedButton
			{
				Text = BueffelnHelper.Translate("RegisterView_HierEinloggen"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = BueffelnHelper.GetStyle().Frage_RichtigBeantwortet
			};
			button.SetBinding(RoundedButton.IsLockedProperty, new Binding("Model.LoginButtonLocked"));
			button.SetBinding(RoundedButton.CommandProperty, new Binding("LoginCommand"));
			return button;
		}

		protected virtual View registerLabel()
		{
			return new Label
			{
				FormattedText = BueffelnHelper.GetService<ILanguageHandler>().TranslateFormatted("LoginView_NochKeinAccount", Fonts.DefaultFontSize),

				HorizontalOptions = LayoutOptions.Center,
				IsVisible = true,
				Margin = new Thickness(0, 20, 0, 0)
			};
		}

		/// <summary>
		/// Like registerLabel, an override may return null to omit the button; the default routes
		/// presses to ShowRegistrierenAreaCommand.
		/// </summary>
		protected virtual View registerButton()
		{
			RoundedButton button = new RoundedButton
			{
				PressType = RoundedButton.ButtonPress.Timer,

				Text = BueffelnHelper.Translate("LoginView_Registrieren"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = BueffelnHelper.GetStyle().Frage_RichtigBeantwortet
			};
			button.SetBinding(RoundedButton.CommandProperty, new Binding($"{nameof(LoginViewModel.ShowRegistrierenAreaCommand)}"));
			return button;
		}
	}
}
