/*
 * Menu list that sizes itself to its rows and, on tap, either runs an entry's own Action or sends
 * a navigation event built from its ViewKey and Title.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Bueffeln.Dtos.Gui;
using Bueffeln.Connectoren;
using Xamarin.Forms;
using MenuItem = Bueffeln.Dtos.Gui.MenuItem;

namespace Bueffeln.Menu
{
    public class MenuListView: ListView
    {
        //----------------------------------------------------------------------------------------
        #region Constructor

        public MenuListView(List<MenuItem> data)
        {
            RowHeight = 40;
            SeparatorVisibility = SeparatorVisibility.None;
            BackgroundColor = BueffelnHelper.LoadColorFromStyle("DefaultBackgroundColor");
            ItemsSource = data;
            VerticalOptions = LayoutOptions.FillAndExpand;
            HorizontalOptions = LayoutOptions.FillAndExpand;

            ItemTapped += MenuListView_ItemTapped;
            var cell = new DataTemplate(typeof(MenuCell));
            // Each row is created from MenuCell, which binds Title and IconSource.
            ItemTemplate = cell;
            SizeChanged += MenuListView_SizeChanged;
        }
        #endregion

        //----------------------------------------------------------------------------------------
        #region EventHandler

        private void MenuListView_SizeChanged(object sender, EventArgs e)
        {
            // The height is sized to fit every row. For example, 9 items at RowHeight 40 give 361.
            // The cast requires an ItemsSource that implements ICollection, which the List passed
            // to the constructor does.
            HeightRequest = ((ICollection)ItemsSource).Count * RowHeight + 1;
        }

        private void MenuListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            MenuItem mi = (MenuItem)e.Item;

            // Entries with an Action close the menu first and then run the Action. The ViewKey is
            // ignored in this branch.
            if (mi.Action != null)
            {
                MenuHelper.ThrowHideMenuCalledEvent();
                mi.Action();
            }
            else
            {
                // The caller is recorded as the menu before navigation. Title goes along as the
                // view's caption.
                CalledFromConnector.SetCalledFrom(mi.ViewKey, CalledFrom.MenuView);
                MenuHelper.ThrowMenuItemCalledEvent(mi.ViewKey,
                                                    mi.Title,
                                                    false);

                // Clearing the selection removes the highlight from the tapped row.
                SelectedItem = null;
            }
        }
        #endregion
    }
}
