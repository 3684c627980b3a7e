/*
 * A spinner that takes its color from the app style's Search entry, fills the available width,
 * centres vertically and starts enabled and visible.
 */
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    public class BueffelnActivityIndicator : ActivityIndicator
    {
        public BueffelnActivityIndicator()
        {
            Color = BueffelnHelper.GetStyle().Search;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.Center;
            IsEnabled = true;
            IsVisible = true;
        }
    }
}
