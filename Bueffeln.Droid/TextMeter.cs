/*
 * Measures text with an off-screen TextView that uses the bundled BueffelnFont.ttf and a pixel
 * font size. It gives the height for a given wrap width, and the width on one unbounded line for
 * truncation.
 */
using Android.Graphics;
using Android.Widget;
using Android.Views;

namespace Bueffeln.Droid
{
    public class TextMeter : ITextMeter
    {
        public double MeasureTextSize(string text, double width, double fontSize)
        {
            if (text == null)
                return 0;

            TextView view = new TextView(Android.App.Application.Context);
            Typeface fontface = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "BueffelnFont.ttf");
            view.Typeface = fontface;
            view.SetText(text, TextView.BufferType.Normal);
            view.SetTextSize(Android.Util.ComplexUnitType.Px, (float)fontSize);
            int widthMeasure = View.MeasureSpec.MakeMeasureSpec((int)width, MeasureSpecMode.AtMost);
            int heightMeasure = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            view.Measure(widthMeasure, heightMeasure);
            // Height is wrapped to at most width, then padded by fontSize + 4: a 40 px measured
            // height at fontSize 16 returns 60.
            return view.MeasuredHeight + fontSize + 4;
        }
        public string TruncateTextToSize(string text, double width, double fontSize)
        {
            if (text == null)
                return "";

            string s = text;
            // Drops one character per step and appends '...' until the text fits. 'Hello' that is
            // too wide tries 'Hell...' and 'Hel...', and stops at 'H...' at the latest, even if
            // that is still too wide. Text of one character is returned as is.
            for (int i = text.Length; GetTextWidth(s, fontSize) > width && i > 1; i--, s = text.Substring(0, i) + "...") ;
            return s;
        }

        private double GetTextWidth(string text, double fontSize)
        {
            if (text == null)
                return 0;

            TextView view = new TextView(Android.App.Application.Context);
            Typeface fontface = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "BueffelnFont.ttf");
            view.Typeface = fontface;
            view.SetText(text, TextView.BufferType.Normal);
            view.SetTextSize(Android.Util.ComplexUnitType.Px, (float)fontSize);
            int widthMeasure = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            int heightMeasure = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            view.Measure(widthMeasure, heightMeasure);
            return view.MeasuredWidth;
        }
    }
}
