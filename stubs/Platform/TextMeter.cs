// Stands in for Bueffeln.Droid's TextMeter, which measures with the app font on an Android TextView:
// here a text's size is estimated from its font size and length.
using System;
using Xamarin.Forms;

namespace Bueffeln.Platform
{
    public class TextMeter : ITextMeter
    {
        const double CharWidth = 0.55;
        const double LineHeight = 1.2;

        /// <summary>Width and height of the text wrapped at the given width (no wrap when it is not a positive finite number).</summary>
        public static Size Estimate(string text, double width, double fontSize)
        {
            if (string.IsNullOrEmpty(text))
                return new Size(0, 0);

            double charWidth = fontSize * CharWidth;
            double widest = 0;
            int lines = 0;
            foreach (var line in text.Split('\n'))
            {
                double lineWidth = line.Length * charWidth;
                int wrapped = width > 0 && !double.IsInfinity(width) ? Math.Max(1, (int)Math.Ceiling(lineWidth / width)) : 1;
                lines += wrapped;
                widest = Math.Max(widest, wrapped > 1 ? width : lineWidth);
            }
            return new Size(widest, lines * fontSize * LineHeight);
        }

        public double MeasureTextSize(string text, double width, double fontSize)
        {
            if (text == null)
                return 0;

            // Adds the font size plus 4 px on top of the measured height as spare room, as the phone does.
            return Estimate(text, width, fontSize).Height + fontSize + 4;
        }

        public string TruncateTextToSize(string text, double width, double fontSize)
        {
            if (text == null)
                return "";

            string s = text;
            for (int i = text.Length; Estimate(s, double.PositiveInfinity, fontSize).Width > width && i > 1; i--, s = text.Substring(0, i) + "...") ;
            return s;
        }
    }
}
