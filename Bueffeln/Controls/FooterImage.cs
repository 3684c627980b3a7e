/*
 * Footer picture that fills the width, sits at the bottom with a 10-unit bottom margin, is 50 high
 * and loads a configured image.
 */
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    public class FooterImage : BueffelnImage
    {
        public FooterImage()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.End;
            HeightRequest = 50;
            Source = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.bueffel_dunkelgrau.png");
            Margin = new Thickness(0, 0, 0, 10);
        }
    }
}
