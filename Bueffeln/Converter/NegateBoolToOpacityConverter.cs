/*
 * Turns a bool into an opacity number for one-way bindings; converting back throws
 * NotImplementedException.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Bueffeln.Converter
{
    public class NegateBoolToOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The opposite of BoolToOpacityConverter: true hides, false shows fully.
            return (bool)value ? 0 : 1;
        }

        /// <summary>
        /// Throws, so a binding that writes back through this converter fails.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
