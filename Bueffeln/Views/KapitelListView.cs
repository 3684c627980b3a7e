/*
 * Builds a vertical stack with buttons from SetButtons on top and a chapter list below. The list
 * takes its height ("Model.ListViewHeight"), items ("Model.KapitelCellList") and tap command
 * ("KapitelTappedCommand") by binding from a new KapitelListViewModel. SetButtons is virtual and
 * runs from the constructor. Because of that, an override runs before any derived constructor
 * body. It may add other buttons or none, and whatever it adds always appears above the list.
 */
using Xamarin.Forms;
using Bueffeln.ViewModel;
using Bueffeln.Connectoren;
using Bueffeln.Controls;


namespace Bueffeln.Views
{
    public class KapitelListView : ViewBase
    {
        public KapitelListView()
        {
            BindingContext = new KapitelListViewModel();

            StackLayout mainLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
            };

            // Called before the list is added, which fixes the buttons' position above it.
            SetButtons(mainLayout);

            KapitelList kapitelList = new KapitelList()
            {
            };

            // The list height comes from the view model instead of the list's own measurement.
            kapitelList.SetBinding(KapitelList.HeightRequestProperty, new Binding("Model.ListViewHeight"));
            kapitelList.SetBinding(KapitelList.ItemsSourceProperty, new Binding("Model.KapitelCellList"));
            kapitelList.SetBinding(KapitelList.TappedCommandProperty, new Binding("KapitelTappedCommand"));


            mainLayout.Children.Add(kapitelList);

            this.Content = mainLayout;
        }

        public virtual void SetButtons(StackLayout mainLayout)
        {
            // Starts every question; bound to AlleFragenLernenCommand.
            RoundedButton lernenButton = new RoundedButton
            {
                Text = BueffelnHelper.Translate("allesLernen"),
                Margin = new Thickness(40,25,40,5)
            };
            lernenButton.SetBinding(RoundedButton.CommandProperty, new Binding("AlleFragenLernenCommand"));
            mainLayout.Children.Add(lernenButton);

            // Shows a bookmark icon beside its text, with the Reset press type.
            RoundedButton selectiveButton = new RoundedButton
            {
                PressType = RoundedButton.ButtonPress.Reset,
                LayoutType = RoundedButton.ButtonLayout.ImageAndText,
                Margin = new Thickness(40, 5, 40, 15),
                Text = BueffelnHelper.Translate("GemerkteFragen"),
                ImageSource = BueffelnHelper
                    .GetService<IEmbeddedResourceHandler>()
                    .LoadImageSourceFromConfig("Controls.icn_lesezeichen_white.png")
            };
            // The string path overload creates the same kind of binding as new Binding on the
            // other buttons.
            selectiveButton.SetBinding(RoundedButton.CommandProperty, "GemerkteFragenLernenCommand");
            mainLayout.Children.Add(selectiveButton);
        }
    }
}
