/*
 * Lists the question keys from the order handler in a list view, marks the current question in
 * blue and scrolls it into view. Tapping a row switches to that question and closes both the menu
 * and the overlay. Row backgrounds are bound to each Frage_Key's ListViewItemBackgroundColor, so
 * the constructor resets every key to its active color before coloring the current one. Built-in
 * selection is turned off, so the blue background is the only marker of the current question.
 */
using System.Collections.ObjectModel;
using Bueffeln.Connectoren;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Menu;
using Xamarin.Forms;

namespace Bueffeln.Overlays
{
    public class FragenListViewOverlay : OverlayBase
    {
        /// <summary>
        /// Data is a public property because the list view binds its ItemsSource to "Data", with
        /// this overlay as the binding source.
        /// </summary>
        public ObservableCollection<Frage_Key> Data { get; set; }

        ListView listView = new ListView();
        public FragenListViewOverlay()
        {
            Data = new ObservableCollection<Frage_Key>(BueffelnHelper.GetService<IFrageReihenfolgeHandler>(true).GetFragenKeys());

            //Set Selected Item
            Frage_Key selectedFrage = BueffelnHelper.GetService<IFrageReihenfolgeHandler>(true).GetFrageKey(Model.FrageModel.CurrentFrageModel.FrageState, "FragenListViewOverlay");


            //Set Item Background Color, assign active color
            foreach (Frage_Key frage in Data)
                frage.ListViewItemBackgroundColor = frage.ActiveListViewItemBackgroundColor;
            // Every key is reset before the current one is colored, so only one row is blue even
            // when the handler returns key objects colored by an earlier opening.
            selectedFrage.ListViewItemBackgroundColor = BueffelnHelper.GetStyle().Blue;

            // Each cell is 60 units high, while the template's grid row is fixed at 40.
            var listView = new ListView
            {
                RowHeight = 60,
                BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor,
                HasUnevenRows = false,
                SeparatorVisibility = SeparatorVisibility.None,
                IsPullToRefreshEnabled = false,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                SelectedItem = selectedFrage,
                SelectionMode = ListViewSelectionMode.None,
                ItemTemplate = new DataTemplate(() =>
                {
                    var layout = new Grid
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        RowDefinitions =
                        {
                            new RowDefinition { Height = 40 }
                        },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = GridLength.Auto }
                        }
                    };
                    // Binding the background lets each row show the color stored on its key, which
                    // the constructor sets before display.
                    layout.SetBinding(VisualElement.BackgroundColorProperty, "ListViewItemBackgroundColor");

                    Grid subLayout = layout;

                    var label = new Label
                    {
                        Margin = new Thickness(12, 0, 0, 0),
                        VerticalOptions = LayoutOptions.Center,
                        FontSize = Fonts.SmallFontSize,
                    };
                    label.SetBinding(Label.TextProperty, "AusgabeText");
                    layout.AddChild(label, 0, 0);

                    return new ViewCell
                    {
                        View = subLayout
                    };
                })
            };
            listView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding("Data", source: this));
            // Scrolling without animation makes the list open already positioned at the current
            // question.
            listView.ScrollTo(selectedFrage, ScrollToPosition.MakeVisible, false);
            listView.ItemTapped += MenuListView_ItemTapped;

            Content = listView;
        }

        private void MenuListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The order is: play the sound, switch the question through the connector action if
            // one is set, then close the menu and the overlay.
            BueffelnHelper.GetService<ISoundHelper>(true).Play(SoundType.LaserSchuss);

            Frage_Key item = (Frage_Key)e.Item;
            FrageViewModelConnector.ChangeToFrageAction?.Invoke(item);

            MenuHelper.ThrowHideMenuCalledEvent();
            OverlayHelper.ThrowHideOverlayCalledEvent(null);
            listView.SelectedItem = null;
        }
    }
}
