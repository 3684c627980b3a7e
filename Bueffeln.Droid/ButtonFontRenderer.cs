/*
 * Applies the app's bundled font to native buttons each time the Forms element changes. It uses
 * the second font asset when the element's FontFamily equals the configured second font name, and
 * the default asset otherwise. It also turns off automatic capitals and extra font padding, and
 * sets equal padding on all sides from the button's content spacing.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Bueffeln.Controls;

namespace Bueffeln.Droid
{
    public class ButtonFontRenderer : ButtonRenderer
    {
        public ButtonFontRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            Typeface font = null;

            var fontName2 = BueffelnHelper.GetService<IConfigurationHandler>(true).GetFontName2();

            if (Element != null && Element.FontFamily == fontName2)
            {
                font = Typeface.CreateFromAsset(Context.ApplicationContext.Assets, "BueffelnFont2.ttf");
            }
            else
            {
                font = Typeface.CreateFromAsset(Context.ApplicationContext.Assets, "BueffelnFont.ttf");
            }

            Control.SetAllCaps(false);
            Control.Typeface = font;
            Control.SetIncludeFontPadding(false);
            // Spacing is cast to int, so a spacing of 8.7 becomes 8 pixels on every side.
            if (e.NewElement != null)
            Control.SetPadding((int) e.NewElement.ContentLayout.Spacing,
                (int) e.NewElement.ContentLayout.Spacing,
                (int) e.NewElement.ContentLayout.Spacing,
                (int) e.NewElement.ContentLayout.Spacing);
        }
    }
}
