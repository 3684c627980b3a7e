/*
 * Maps a bound bool to an opacity: true gives 1 (fully visible) and false gives 0 (invisible). The
 * value must be a bool, and converting back is unsupported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Bueffeln.Converter
{
    public class BoolToOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? 1 : 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
