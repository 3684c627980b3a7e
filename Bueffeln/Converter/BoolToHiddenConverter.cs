using System;
using System.Globalization;
using Xamarin.Forms;

namespace Bueffeln.Converter
{
    /// <summary>
    /// For IsVisible bindings: a true value hides the element.
    /// </summary>
    public class BoolToHiddenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
