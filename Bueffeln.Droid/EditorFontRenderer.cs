/*
 * Gives native multi-line editors the app's bundled font each time the element changes. It picks
 * the second font asset when the element's FontFamily equals the configured second font name and
 * the default asset otherwise, and it removes the native background.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Bueffeln.Controls;

namespace Bueffeln.Droid
{
    public class EditorFontRenderer : EditorRenderer
    {
        public EditorFontRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Editor> e)
        {
            base.OnElementChanged(e);

            Typeface font = null;

            var fontName2 = BueffelnHelper.GetService<IConfigurationHandler>(true).GetFontName2();

            if (Element != null && Element.FontFamily == fontName2)
            {
                font = Typeface.CreateFromAsset(Context.ApplicationContext.Assets, ("BueffelnFont2.ttf"));
            }
            else
            {
                font = Typeface.CreateFromAsset(Context.ApplicationContext.Assets, ("BueffelnFont.ttf"));
            }

            Control.Typeface = font;
            // Clearing the background drops the platform's default underline drawable, leaving
            // only the text.
            Control.Background = null;
        }
    }
}
