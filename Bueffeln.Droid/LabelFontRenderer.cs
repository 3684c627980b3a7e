/*
 * Replaces the typeface of every Xamarin.Forms Label with fonts bundled as app assets, and
 * rebuilds formatted text as Android spans. OnElementChanged picks the font file, applies
 * formatted text and subscribes to the new element's property changes. SetFormattedText runs again
 * whenever FormattedText changes. Errors in the base renderer and in span building are swallowed,
 * so the label keeps whatever the control already shows.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Widget;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Label), typeof(Bueffeln.Droid.LabelFontRenderer))]
namespace Bueffeln.Droid
{
    public class LabelFontRenderer : LabelRenderer
    {
        public LabelFontRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            try
            {
                base.OnElementChanged(e);
            }
            catch { }

            Typeface font = null;
            // A FontFamily equal to the configured second font name wins over bold; bold labels
            // get the bold file, and all others get the regular one.
            string fontName = BueffelnHelper.GetService<IConfigurationHandler>().GetFontName2();

            if (Element != null && Element.FontFamily == fontName)
            {
                font = Android.Graphics.Typeface.CreateFromAsset(Context.ApplicationContext.Assets, "BueffelnFont2.ttf");
            }
            else if (Element != null && Element.FontAttributes == Xamarin.Forms.FontAttributes.Bold)
            {
                font = Android.Graphics.Typeface.CreateFromAsset(Context.ApplicationContext.Assets, "BueffelnFont-Bold.ttf");
            }
            else
            {
                font = Android.Graphics.Typeface.CreateFromAsset(Context.ApplicationContext.Assets, "BueffelnFont.ttf");
            }

            // Formatted text is applied before the typeface is set on the control; labels without
            // FormattedText keep the base renderer's text.
            SetFormattedText();
            Control.Typeface = font;

            if (e.OldElement != null)
            {
                e.OldElement.PropertyChanged -= Element_PropertyChanged;
            }
            if (e.NewElement != null)
            {
                e.NewElement.PropertyChanged += Element_PropertyChanged;
            }
        }

        private void Element_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "FormattedText")
            {
                SetFormattedText();
            }
        }

        private void SetFormattedText()
        {
            try
            {
                if (Element != null && Element.FormattedText != null && Control != null)
                {
                    Typeface font = null;
                    string fontName = BueffelnHelper.GetService<IConfigurationHandler>().GetFontName2();

                    // There is no bold file here, because bold parts of formatted text are marked
                    // with StyleSpan below instead.
                    if (Element != null && Element.FontFamily == fontName)
                    {
                        font = Android.Graphics.Typeface.CreateFromAsset(Context.ApplicationContext.Assets, "BueffelnFont2.ttf");
                    }
                    else
                    {
                        font = Android.Graphics.Typeface.CreateFromAsset(Context.ApplicationContext.Assets, "BueffelnFont.ttf");
                    }
                    
                    var formatted = new SpannableStringBuilder(Element.FormattedText.ToString());
                    formatted.SetSpan(font, 0, Element.FormattedText.ToString().Length, SpanTypes.InclusiveInclusive);
                    formatted.SetSpan(new ForegroundColorSpan(Element.TextColor.ToAndroid()), 0, Element.FormattedText.ToString().Length, SpanTypes.InclusiveInclusive);
                    // Size is in pixels, so Forms units are scaled by screen density: FontSize 14
                    // at density 2.0 gives a 28 px span.
                    formatted.SetSpan(new AbsoluteSizeSpan((int)(Element.FontSize * Resources.DisplayMetrics.Density)), 0, Element.FormattedText.ToString().Length, SpanTypes.InclusiveInclusive);
                    foreach (var span in Element.FormattedText.Spans)
                    {
                        // Each span is located by the first occurrence of its text, so two spans
                        // with the same text, such as 'ok' twice, both style the first 'ok'.
                        int start = Element.FormattedText.ToString().IndexOf(span.Text);
                        formatted.SetSpan(new StyleSpan(span.FontAttributes == Xamarin.Forms.FontAttributes.Bold ? TypefaceStyle.Bold : TypefaceStyle.Normal), start, start + span.Text.Length, SpanTypes.ExclusiveExclusive);
                        if (span.TextDecorations == Xamarin.Forms.TextDecorations.Underline)
                        {
                            formatted.SetSpan(new UnderlineSpan(), start, start + span.Text.Length, SpanTypes.ExclusiveExclusive);
                        }
                        // A color with zero alpha gets no color span and keeps the whole-label
                        // TextColor applied above.
                        if (span.ForegroundColor.A != 0)
                        {
                            formatted.SetSpan(new ForegroundColorSpan(span.ForegroundColor.ToAndroid()), start, start + span.Text.Length, SpanTypes.ExclusiveExclusive);
                        }
                    }
                    Control.SetText(formatted, TextView.BufferType.Spannable);
                }
            }
            catch (Exception) { }
        }
    }
}
