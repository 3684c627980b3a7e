/*
 * Turns a BB-code string into an HtmlWebViewSource for binding to a web view. The conversion is
 * handed to the registered IBbCodeConverter service, and only the forward direction is supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Bueffeln.Converter
{
    public class BbCodeToHtmlConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = (string)value;

            var html = BueffelnHelper.GetService<IBbCodeConverter>().ConvertBBCodeToHtml(text, null, null, true, false);

            return new HtmlWebViewSource() { Html = html };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
