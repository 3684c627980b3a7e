/*
 * Builds a tappable settings row whose check box mirrors the bindable Checked value. The whole
 * grid carries one tap recognizer and the box itself ignores input, so every tap goes through the
 * same handler. That handler toggles Checked when AutoCheck is on and then runs TappedCommand with
 * CommandParameter. Text and Description write straight into their labels, while Checked, Icon and
 * TappedCommand are bindable.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// A settings row: icon, title, description and a check box. A tap on the row flips Checked
    /// (unless AutoCheck is off, then the command decides) and then runs TappedCommand with
    /// CommandParameter.
    /// </summary>
    public class SettingsItem_CheckBox : Grid
    {
        /// <summary>
        /// Binds two-way by default, so the flip done in the tap handler flows back to a bound
        /// source without Mode being set in the binding.
        /// </summary>
        public static readonly BindableProperty CheckedProperty = BindableProperty.Create(nameof(Checked), typeof(bool), typeof(SettingsItem_CheckBox), false, BindingMode.TwoWay);
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(SettingsItem_CheckBox), null);
        public static readonly BindableProperty TappedCommandProperty = BindableProperty.Create(nameof(TappedCommand), typeof(ICommand), typeof(SettingsItem_CheckBox), null);

        private readonly Label textLabel;
        private readonly Label descriptionLabel;

        public SettingsItem_CheckBox()
        {
            Padding = new Thickness(15, 8);
            ColumnSpacing = 10;
            RowSpacing = 0;
            // The 30 and 40 columns fix the outer widths, and the star column in between takes
            // what remains for the title and description, which sit in the two Auto rows.
            ColumnDefinitions.Add(new ColumnDefinition { Width = 30 });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var icon = new BueffelnImage { VerticalOptions = LayoutOptions.Center };
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(Icon), source: this));
            GridExtension.AddChild(this, icon, 0, 0, 2, 1);

            textLabel = new Label { FontSize = Fonts.DefaultFontSize, FontAttributes = FontAttributes.Bold };
            Children.Add(textLabel, 1, 0);

            descriptionLabel = new Label { FontSize = Fonts.SmallFontSize };
            Children.Add(descriptionLabel, 1, 1);

            // The box only shows the state; taps are handled by the whole row.
            var checkBox = new CheckBox { InputTransparent = true, VerticalOptions = LayoutOptions.Center };
            checkBox.SetBinding(CheckBox.CheckedProperty, new Binding(nameof(Checked), source: this));
            GridExtension.AddChild(this, checkBox, 0, 2, 2, 1);

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                if (AutoCheck)
                {
                    // Toggled before the command runs, so the command already sees the new value.
                    Checked = !Checked;
                }
                // With AutoCheck off, only the command can change Checked; with no command set
                // either, a tap then does nothing.
                TappedCommand?.Execute(CommandParameter);
            };
            GestureRecognizers.Add(tap);
        }

        public bool Checked
        {
            get => (bool)GetValue(CheckedProperty);
            set => SetValue(CheckedProperty, value);
        }

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public ICommand TappedCommand
        {
            get => (ICommand)GetValue(TappedCommandProperty);
            set => SetValue(TappedCommandProperty, value);
        }

        /// <summary>
        /// A plain property, not a bindable one, so it cannot be the target of a binding and is set
        /// directly.
        /// </summary>
        public object CommandParameter { get; set; }

        public bool AutoCheck { get; set; } = true;

        /// <summary>
        /// Not bindable: reads and writes go straight to the title label.
        /// </summary>
        public string Text
        {
            get => textLabel.Text;
            set => textLabel.Text = value;
        }

        public string Description
        {
            get => descriptionLabel.Text;
            set => descriptionLabel.Text = value;
        }
    }
}
