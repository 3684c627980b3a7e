/*
 * Maps an int state to a menu item background: 1 gives the selected color, 2 light green, anything
 * else transparent.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Bueffeln.Menu
{
    public class MenuItemBackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed int; any other type fails the cast.
            return (int)value == 1 ? BueffelnHelper.GetStyle().SelectedItemColor : (int)value == 2 ? BueffelnHelper.GetStyle().LightGreen : Color.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
