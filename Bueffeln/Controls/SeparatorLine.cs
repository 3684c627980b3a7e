using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// A thin line in the separator colour. It lies at the top of its cell (separatorOben) or at
    /// the bottom; without noPadding it keeps 5 units of space above and below. With a
    /// WidthRequest of 1 and a filling VerticalOptions it becomes a vertical divider.
    /// </summary>
    public class SeparatorLine : ContentView
    {
        public SeparatorLine(bool noPadding = true, bool separatorOben = true)
        {
            Padding = noPadding ? new Thickness(0) : new Thickness(0, 5);
            HeightRequest = 1 + Padding.VerticalThickness;
            VerticalOptions = separatorOben ? LayoutOptions.Start : LayoutOptions.End;

            Content = new BoxView
            {
                Color = BueffelnHelper.GetStyle().DefaultSeperatorLineColor,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
            };
        }
    }
}
