/*
 * Converts a byte array into an ImageSource through the ToImageSource extension for image
 * bindings. A null array yields null, so no image is shown, and ConvertBack always returns null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Bueffeln.Converter
{
    public class ByteArrayToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var valueIn = (byte[])value;
            if (valueIn == null)
            {
                return null;
            }

            return valueIn.ToImageSource();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
