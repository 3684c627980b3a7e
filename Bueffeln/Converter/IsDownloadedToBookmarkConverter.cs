using System;
using System.Globalization;
using Bueffeln.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Bueffeln.Converter
{
    /// <summary>
    /// Gives the outline of the BookmarkView ribbon: 40 wide with a notch at the bottom. A
    /// downloaded topic gets the ribbon BookmarkExpandLength longer than one that is not.
    /// </summary>
    public class IsDownloadedToBookmarkConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The full 75 units when downloaded, 59 otherwise; the notch is 12 deep.
            double length = (bool)value ? 75 : 75 - BookmarkView.BookmarkExpandLength;

            return new PointCollection
            {
                new Point(0, 0),
                new Point(40, 0),
                new Point(40, length),
                new Point(20, length - 12),
                new Point(0, length),
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
