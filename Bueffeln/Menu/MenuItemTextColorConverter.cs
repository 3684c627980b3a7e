/*
 * Maps a menu item's integer selection state to a text colour (1 gives white, any other integer
 * black); converting back is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Bueffeln.Menu
{
	public class MenuItemTextColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{		
			return (int)value == 1 ? Color.White : Color.Black;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
