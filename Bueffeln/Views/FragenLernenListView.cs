/*
 * Lays out a learning menu in a vertical stack: two rounded buttons bound to commands for learning
 * all questions or only bookmarked ones, followed by a list of question cells. Every binding
 * resolves against a FragenLernenListViewModel created in the constructor. The list takes its
 * height, items and selection from that view model's Model property. Selection is two-way, so a
 * tapped row is written back to Model.SelectedFragenCell.
 */
using Bueffeln.Controls;
using Bueffeln.Dtos;

using Xamarin.Forms;
namespace Bueffeln.Views
{
    public class FragenLernenListView : ViewBase
    {
        public FragenLernenListView()
        {

            BindingContext = new ViewModel.FragenLernenListViewModel();

            var mainStackLayout = new StackLayout { Orientation = StackOrientation.Vertical };

            mainStackLayout.Children.Add(new RoundedButton
            {
                Text = BueffelnHelper.Translate("allesLernen"),
                Margin = new Thickness(40, 15, 40, 5)
            }
                .Bind(RoundedButton.CommandProperty, "AlleFragenLernenCommand"));
            // The Reset press type and the image-and-text layout set this button apart from the
            // first one, and its bookmark icon is loaded through the embedded resource handler
            // service.
            mainStackLayout.Children.Add(new RoundedButton
            {
                PressType = RoundedButton.ButtonPress.Reset,
                LayoutType = RoundedButton.ButtonLayout.ImageAndText,
                Margin = new Thickness(40, 5, 40, 15),
                Text = BueffelnHelper.Translate("GemerkteFragen"),
                ImageSource  = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadImageSourceFromConfig("Controls.icn_lesezeichen_white.png")
            }
                .Bind(RoundedButton.CommandProperty, "GemerkteFragenLernenCommand"));
            mainStackLayout.Children.Add(new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor,

                ItemTemplate = new DataTemplate(() =>
                {
                    // Each cell takes its text, object id and row height from the item, and
                    // HasUnevenRows lets those bound heights differ from row to row.
                    var cell = new ObjectViewCell();
                    cell.SetBinding(ObjectViewCell.TextProperty, "Text");
                    cell.SetBinding(ObjectViewCell.ObjectIdProperty, "ObjectId");
                    cell.SetBinding(ObjectViewCell.RowHeightProperty, "RowHeight");
                    return cell;
                })
            }
            .Bind(VisualElement.HeightRequestProperty, "Model.ListViewHeight")
            .Bind(ItemsView<Cell>.ItemsSourceProperty, "Model.FragenCellList")
            .Bind(ListView.SelectedItemProperty, "Model.SelectedFragenCell", BindingMode.TwoWay));

            Content = mainStackLayout;
        }
    }
}
