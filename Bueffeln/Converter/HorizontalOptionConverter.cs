/*
 * Maps a bool to a horizontal layout option: true gives CenterAndExpand and false gives Start.
 * ConvertBack also reads a bool, returning Start for true and CenterAndExpand for false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Bueffeln.Converter
{
    public class HorizontalOptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? LayoutOptions.CenterAndExpand : LayoutOptions.Start;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? LayoutOptions.Start : LayoutOptions.CenterAndExpand;
        }
    }
}
