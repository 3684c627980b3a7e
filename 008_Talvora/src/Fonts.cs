using Talvora;
using Xamarin.Forms;

namespace Talvora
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
                return TalvoraHelper.GetStyle().TinyFontSize;
            }
        }

        public static double SmallFontSize
        {
            get
            {
                return TalvoraHelper.GetStyle().SmallFontSize;
            }
        }

        public static double DefaultFontSize
        {
            get
            {
                return TalvoraHelper.GetStyle().DefaultFontSize;
            }
        }

        public static double ButtonFontSize
        {
            get
            {
                return TalvoraHelper.GetStyle().ButtonFontSize;
            }
        }

        public static double TitleFontSize
        {
            get
            {
                return TalvoraHelper.GetStyle().TitleFontSize;
            }
        }

        public static double HeaderFontSize
        {
            get
            {
                return TalvoraHelper.GetStyle().HeaderFontSize;
            }
        }
    }
}
