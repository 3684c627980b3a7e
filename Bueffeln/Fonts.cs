/*
 * Exposes the current style's six font sizes as static properties. Each getter calls
 * BueffelnHelper.GetStyle, which resolves IStyleHandler through the service registry. If that
 * service fails, the exception reaches the caller.
 */
using Bueffeln;
using Xamarin.Forms;

namespace Bueffeln
{
    /// <summary>
    /// Font sizes are read from the current style on every access and are not cached.
    /// </summary>
    public static class Fonts
    {
        public static double TinyFontSize
        {
            get
            {
                // Every read records Bueffeln.IStyleHandler as the last service call. That name is
                // on the skip list, so font lookups never fill the service history.
                return BueffelnHelper.GetStyle().TinyFontSize;
            }
        }

        public static double SmallFontSize
        {
            get
            {
                return BueffelnHelper.GetStyle().SmallFontSize;
            }
        }

        public static double DefaultFontSize
        {
            get
            {
                return BueffelnHelper.GetStyle().DefaultFontSize;
            }
        }

        public static double ButtonFontSize
        {
            get
            {
                return BueffelnHelper.GetStyle().ButtonFontSize;
            }
        }

        public static double TitleFontSize
        {
            get
            {
                return BueffelnHelper.GetStyle().TitleFontSize;
            }
        }

        public static double HeaderFontSize
        {
            get
            {
                return BueffelnHelper.GetStyle().HeaderFontSize;
            }
        }
    }
}
