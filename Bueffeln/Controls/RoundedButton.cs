using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// The app's rounded button. It shows the Default colours, and the Pressed colours while it is
    /// locked or while a press is in progress. A locked button does not run its command, so a
    /// command that locks it through IsLocked cannot be started twice. The command is its own
    /// property, run from Clicked, so the lock can hold it back.
    /// </summary>
    public class RoundedButton : Button
    {
        public enum ButtonPress
        {
            /// <summary>The look follows IsLocked only.</summary>
            Normal,
            /// <summary>Pressed look while the command runs, default look right after.</summary>
            Reset,
            /// <summary>Pressed look and no further taps for a second after a tap.</summary>
            Timer,
            /// <summary>Transparent background with a border in the button colour.</summary>
            Transparent,
        }

        public enum ButtonLayout
        {
            Text,
            ImageAndText,
        }

        public static new readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(RoundedButton), null);

        public static readonly BindableProperty IsLockedProperty = BindableProperty.Create(nameof(IsLocked), typeof(bool), typeof(RoundedButton), false, propertyChanged: IsLockedProperty_Changed);

        public static readonly BindableProperty TextColorDefaultProperty = BindableProperty.Create(nameof(TextColorDefault), typeof(Color), typeof(RoundedButton), Color.White, propertyChanged: ColorProperty_Changed);

        private Color backgroundColorDefault;
        private Color backgroundColorPressed;
        private Color borderColorDefault;
        private Color borderColorPressed;
        private Color textColorPressed = Color.White;
        private ButtonPress pressType;
        private ButtonLayout layoutType;

        private bool isPressed;
        private bool isSettingColors;

        public RoundedButton()
        {
            backgroundColorDefault = BueffelnHelper.GetStyle().RoundedButtonBackgroundColor;
            borderColorDefault = backgroundColorDefault;
            backgroundColorPressed = BueffelnHelper.GetStyle().DefaultButtonPressedBackground;
            borderColorPressed = backgroundColorPressed;

            CornerRadius = 20;
            BorderWidth = 1;
            HeightRequest = 44;
            FontSize = Fonts.DefaultFontSize;

            Clicked += RoundedButton_Clicked;
            SetColors();
        }

        private static void IsLockedProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            ((RoundedButton)bindable).SetColors();
        }

        private static void ColorProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            ((RoundedButton)bindable).SetColors();
        }

        public new ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public bool IsLocked
        {
            get => (bool)GetValue(IsLockedProperty);
            set => SetValue(IsLockedProperty, value);
        }

        public Color TextColorDefault
        {
            get => (Color)GetValue(TextColorDefaultProperty);
            set => SetValue(TextColorDefaultProperty, value);
        }

        public Color BackgroundColorDefault
        {
            get => backgroundColorDefault;
            set { backgroundColorDefault = value; SetColors(); }
        }

        public Color BackgroundColorPressed
        {
            get => backgroundColorPressed;
            set { backgroundColorPressed = value; SetColors(); }
        }

        public Color BorderColorDefault
        {
            get => borderColorDefault;
            set { borderColorDefault = value; SetColors(); }
        }

        public Color BorderColorPressed
        {
            get => borderColorPressed;
            set { borderColorPressed = value; SetColors(); }
        }

        public Color TextColorPressed
        {
            get => textColorPressed;
            set { textColorPressed = value; SetColors(); }
        }

        public ButtonPress PressType
        {
            get => pressType;
            set { pressType = value; SetColors(); }
        }

        public ButtonLayout LayoutType
        {
            get => layoutType;
            set
            {
                layoutType = value;
                // The image stands left of the text; with Text only the image is not shown.
                ContentLayout = new ButtonContentLayout(ButtonContentLayout.ImagePosition.Left, value == ButtonLayout.ImageAndText ? 10 : 0);
            }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // A background colour set from outside becomes the default colour, so it survives the
            // next change between pressed and default look.
            if (propertyName == BackgroundColorProperty.PropertyName && !isSettingColors)
            {
                backgroundColorDefault = BackgroundColor;
                borderColorDefault = BackgroundColor;
                SetColors();
            }
        }

        /// <summary>
        /// A locked button, and a Timer button within its second, ignores the tap.
        /// </summary>
        private void RoundedButton_Clicked(object sender, System.EventArgs e)
        {
            if (IsLocked || isPressed || Command?.CanExecute(CommandParameter) != true)
            {
                return;
            }

            isPressed = true;
            SetColors();

            Command.Execute(CommandParameter);

            if (pressType == ButtonPress.Timer)
            {
                Device.StartTimer(System.TimeSpan.FromSeconds(1), () =>
                {
                    isPressed = false;
                    SetColors();
                    return false;
                });
            }
            else
            {
                isPressed = false;
                SetColors();
            }
        }

        private void SetColors()
        {
            isSettingColors = true;
            bool pressed = IsLocked || isPressed;
            if (pressType == ButtonPress.Transparent)
            {
                BackgroundColor = Color.Transparent;
                BorderColor = pressed ? borderColorPressed : borderColorDefault;
                TextColor = pressed ? borderColorPressed : borderColorDefault;
            }
            else
            {
                BackgroundColor = pressed ? backgroundColorPressed : backgroundColorDefault;
                BorderColor = pressed ? borderColorPressed : borderColorDefault;
                TextColor = pressed ? textColorPressed : TextColorDefault;
            }
            isSettingColors = false;
        }
    }
}
