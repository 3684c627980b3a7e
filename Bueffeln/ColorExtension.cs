/*
 * Formats a Color as a hex string, either #RRGGBB or #AARRGGBB, scaling each 0–1 channel to 0–255.
 */
using Xamarin.Forms;

namespace Bueffeln
{
    public static class ColorExtension
    {
        public static string ToHexString(this Color color)
        {
            // Each channel is multiplied by 255 and truncated. For example, R of 0.5 gives 127.5,
            // which becomes 127, and "X2" writes 7F.
            return "#" + ((int)(color.R * 255d)).ToString("X2")
                     + ((int)(color.G * 255d)).ToString("X2")
                     + ((int)(color.B * 255d)).ToString("X2");
        }

        public static string ToHexWithAlpha(this Color color)
        {
            return "#" + ((int)(color.A * 255d)).ToString("X2")
                     + ((int)(color.R * 255d)).ToString("X2")
                     + ((int)(color.G * 255d)).ToString("X2")
                     + ((int)(color.B * 255d)).ToString("X2");
        }
    }
}
