/*
 * Strip 16 high, hidden at first and placed at the start of its slot, that tiles a configured
 * border image with one vertical repeat.
 */
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    public class FooterSchatten : TiledBackgroundImageView
    {
        public FooterSchatten()
        {
            VerticalOptions = LayoutOptions.Start;
            HeightRequest = 16;
            IsVisible = false;

            RepeatCountY = 1;

            Image = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageFromConfig("Rahmen.bottom_mid_def.png").ToByteArray();
        }
    }
}
