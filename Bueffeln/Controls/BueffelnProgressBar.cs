/*
 * Stacks a ProgressBar over a small centred label, both bound to this control's own properties.
 * PercentProgress reaches the bar through PercentToProgressConverter, which turns the percent into
 * the 0 to 1 fraction that ProgressBar works with, while ProgressText goes to the label unchanged.
 */
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// Progress bar with a line of text under it. PercentProgress runs from 0 to 100.
    /// </summary>
    public class BueffelnProgressBar : StackLayout
    {
        /// <summary>
        /// The default 0.0 has to be a double literal, since the property is typed double and an
        /// int default would not match that type.
        /// </summary>
        public static readonly BindableProperty PercentProgressProperty = BindableProperty.Create(nameof(PercentProgress), typeof(double), typeof(BueffelnProgressBar), 0.0);
        public static readonly BindableProperty ProgressTextProperty = BindableProperty.Create(nameof(ProgressText), typeof(string), typeof(BueffelnProgressBar), string.Empty);

        public BueffelnProgressBar()
        {
            // 5 units between the bar and the text.
            Spacing = 5;

            var progressBar = new ProgressBar
            {
                Margin = new Thickness(20, 0),
                ProgressColor = BueffelnHelper.GetStyle().ProgressBar,
            };
            // The binding runs one way, from the control to the bar, so only Convert is called.
            progressBar.SetBinding(ProgressBar.ProgressProperty, new Binding(nameof(PercentProgress), source: this, converter: new PercentToProgressConverter()));
            Children.Add(progressBar);

            var label = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Fonts.SmallFontSize,
            };
            label.SetBinding(Label.TextProperty, new Binding(nameof(ProgressText), source: this));
            Children.Add(label);
        }

        public double PercentProgress
        {
            get => (double)GetValue(PercentProgressProperty);
            set => SetValue(PercentProgressProperty, value);
        }

        public string ProgressText
        {
            get => (string)GetValue(ProgressTextProperty);
            set => SetValue(ProgressTextProperty, value);
        }

        /// <summary>
        /// 45 percent is a progress of 0.45.
        /// </summary>
        private class PercentToProgressConverter : IValueConverter
        {
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // The value arrives boxed as a double, the type of PercentProgressProperty; for
                // example 100 gives 1, a full bar.
                return (double)value / 100;
            }

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new System.NotImplementedException();
            }
        }
    }
}
