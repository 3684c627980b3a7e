/*
 * Holds the side-menu items and their selection state. LoadMenuItems fetches all items from the
 * menu helper service and shows the Home items. In-theme items are added only while the active
 * theme's database is downloaded. UpdateMenuItems repeats that check and marks the item for the
 * current view. OpenItemEvent highlights a tapped item, then raises the navigation event or runs
 * the item's own action and hides the menu. LoadMenuItems must run before UpdateMenuItems, since
 * UpdateMenuItems uses the legal item it creates.
 */
using Bueffeln.Dtos;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Menu;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Bueffeln.Menu
{
    public class MenuViewModel : DtoBase
    {
        MenuItemModel selectedMenuItem;

        public ObservableCollection<MenuItemModel> MenuItems { get; private set; }

        /// <summary>
        /// Full item set from the service; MenuItems shows a subset of it.
        /// </summary>
        ObservableCollection<MenuItemModel> AllMenuItems { get; set; }
        public MenuItemModel ImpressumItem { get; set; }

        /// <summary>
        /// A new Command is created each time the property is read.
        /// </summary>
        public ICommand OpenItemCommand => new Command<string>((key) => { OpenItemEvent(key); });

        public MenuItemModel SelectedMenuItem
        {
            get { return selectedMenuItem; }
            set { RaisePropertyChanged(value, ref selectedMenuItem); }
        }

        public MenuViewModel()
        {
            MenuItems = new ObservableCollection<MenuItemModel>();
            AllMenuItems = new ObservableCollection<MenuItemModel>();
        }

        public void LoadMenuItems()
        {
            AllMenuItems = BueffelnHelper.GetService<IMenuHelperService>().GetAllMenuItems();

            // Only Home items are added here; MenuItems is appended to, not cleared first.
            var MainMenuItem = AllMenuItems.Where(item => item.MenuItemType == MenuItemType.Home);
            if (MainMenuItem.Any())
            {
                foreach (var item in MainMenuItem)
                {
                    MenuItems.Add(item);
                }
            }

            CheckThemaDownloaded();
            CreateImpressumItem();
        }

        public virtual void UpdateMenuItems(String selectedViewKey)
        {
            CheckThemaDownloaded();
            foreach (var item in this.MenuItems)
            {
                // IsSelected is an int: 1 for the current view and 0 otherwise, while
                // OpenItemEvent uses 2 for a tapped item.
                item.IsSelected = (selectedViewKey == item.ViewKey) ? 1 : 0;
            }
            ImpressumItem.IsSelected = (selectedViewKey == ImpressumItem.ViewKey) ? 1 : 0;
        }

        protected void CheckThemaDownloaded()
        {
            var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema(false)?.obj_id;
            var isDbDownloaded = thema != null && BueffelnHelper.GetService<IThemaAccess>().IsDbDownloaded(thema);

            if (thema != null && isDbDownloaded)
            {
                // In-theme items are added only while MenuItems holds fewer items than
                // AllMenuItems.
                if (MenuItems.Count != AllMenuItems.Count)
                {
                    foreach (var item in AllMenuItems.Where(x => x.MenuItemType == MenuItemType.Innerhalb_Thema).ToList())
                    {
                        MenuItems.Add(item);
                    }
                }
            } else
            {
                // Without a downloaded theme, every non-Home item is removed. ToList copies the
                // matches first because the collection changes inside the loop.
                foreach (var item in MenuItems.Where(x => x.MenuItemType != MenuItemType.Home).ToList())
                {
                    MenuItems.Remove(item);
                }
            }
            
        }

        private void CreateImpressumItem()
        {
            ImpressumItem = new MenuItemModel()
            {
                Name = BueffelnHelper.Translate("LoginView_AGB"),
                UnselectedIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_impressum.png"),
                SelectedIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_impressum_selected.png"),
                ViewKey = $"RechtlichesView"
            };
        }

        public async void OpenItemEvent(string viewkey)
        {
            MenuItemModel menuItem = MenuItems.FirstOrDefault(a => a.ViewKey == viewkey);
            if (menuItem != null)
            {
                // Sets the highlight on the UI thread and waits 50 ms so it can appear before
                // navigation.
                Device.BeginInvokeOnMainThread(() => menuItem.IsSelected = 2);
                await Task.Delay(50);
            }

            // Keys not found in MenuItems, such as the legal item's, still navigate through the
            // menu event.
            if (menuItem == null || menuItem.AlternativeAction == null)
            {
                MenuHelper.ThrowMenuItemCalledEvent(viewkey);
            }
            else
            {
                menuItem.AlternativeAction();
                MenuHelper.ThrowHideMenuCalledEvent();
            }
        }
    }
}
