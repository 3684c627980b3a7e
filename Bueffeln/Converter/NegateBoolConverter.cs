/*
 * Inverts a bool in both directions, so a two-way binding can show the opposite value and write it
 * back.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Bueffeln.Converter
{
    public class NegateBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-bool value throws, like BoolToOpacityConverter.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Negation is its own inverse, so writing back uses the same step.
            return !(bool)value;
        }
    }
}
