/*
 * Fallback page shown without a database: a white page with the translated NoDbText whose creation
 * is reported as a background exception; a failing report is ignored so the page still builds.
 */
using System;
using Xamarin.Forms;

namespace Bueffeln
{
    public class NoDbPage : ContentPage
    {
        public NoDbPage()
        {
            this.BackgroundColor = Color.White;

            var lb = new Label() { Text = BueffelnHelper.Translate("NoDbText"), Margin = 10, FontSize = Fonts.DefaultFontSize };

            this.Content = lb;

            try
            {
                ExceptionHandler.ReportBackgroundException(new Exception("NoDbPage wurde aufgerufen!"), "");
            }
            catch (Exception) { }
        }
    }
}
