/*
 * Builds the navigation menu as a fresh ObservableCollection of MenuItemModel entries in a fixed
 * order. Each entry gets a translated caption, an unselected and a selected icon loaded through
 * IEmbeddedResourceHandler, and the ViewKey of its target view. Every call creates new items and
 * reloads every icon, so calls share no state. The list holds nine entries, or ten when the
 * configuration enables GutscheinView.
 */
using System.Collections.ObjectModel;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Gui;
using Bueffeln.Dtos.Menu;
using Bueffeln.Dtos.Webservice;
using Xamarin.Forms;

namespace Bueffeln.Logic
{
    public class MenuHelperService : IMenuHelperService
    {
        public ObservableCollection<MenuItemModel> GetAllMenuItems()
        {
            // Left inset of 50 for the grouped entries from LernenView to SucheView; the grouped
            // entries from SettingsView on are built without it.
            var margin = new Thickness(50, 0, 0, 0);

            var viewsList = new ObservableCollection<MenuItemModel>();

            // Each entry uses one string as both translation key and ViewKey, so a new entry needs
            // a translation under that key. This is the first of two entries built with IsSelected
            // = 1; the other is ThemenAuswahlView, and all other entries leave it unset.
            viewsList.Add(new MenuItemModel()
            {
                Name = BueffelnHelper.Translate("MeineGebieteView"),
                UnselectedIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_home.png"),
                SelectedIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_home_selected.png"),
                IsSelected = 1,
                ViewKey = "MeineGebieteView",
                MenuItemType = MenuItemType.IndependentMenuItem,
            });
            // Starts a run of four MenuItemInsideGroup entries that share the 50-unit margin; the
            // collection keeps them in this order.
            viewsList.Add(new MenuItemModel()
            {
                Name = BueffelnHelper.Translate("LernenView"),
                UnselectedIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_weiterlernen.png"),
                SelectedIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_weiterlernen_selected.png"),
                ViewKey = "LernenView",
                MenuItemType = MenuItemType.MenuItemInsideGroup,
                Margin = margin
            });
            viewsList.Add(new MenuItemModel()
            {
                Name = BueffelnHelper.Translate("PruefungsModusView"),
                UnselectedIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_pruefung.png"),
                SelectedIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_pruefung_selected.png"),
                ViewKey = "PruefungsModusView",
                MenuItemType = MenuItemType.MenuItemInsideGroup,
                Margin = margin
            });
            viewsList.Add(new MenuItemModel()
            {
                Name = BueffelnHelper.Translate("StatistikView"),
                UnselectedIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_statistik.png"),
                SelectedIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_statistik_selected.png"),
                ViewKey = "StatistikView",
                MenuItemType = MenuItemType.MenuItemInsideGroup,
                Margin = margin
            });
            // Only entry with an AlternativeAction: the lambda resolves IGuiLogicHelper when it is
            // invoked, not when the menu is built, and calls MenuSucheViewCall.
            viewsList.Add(new MenuItemModel()
            {
                Name = BueffelnHelper.Translate("SucheView"),
                UnselectedIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_search.png"),
                SelectedIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_search_selected.png"),
                ViewKey = "SucheView",
                MenuItemType = MenuItemType.MenuItemInsideGroup,
                Margin = margin,
                AlternativeAction = () => { BueffelnHelper.GetService<IGuiLogicHelper>().MenuSucheViewCall(); }
            });
            // Second entry with IsSelected = 1; it and ProfilView are IndependentMenuItem entries,
            // like the first entry.
            viewsList.Add(new MenuItemModel()
            {
                Name = BueffelnHelper.Translate("ThemenAuswahlView"),
                UnselectedIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_warenkorb.png"),
                SelectedIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_warenkorb_selected.png"),
                IsSelected = 1,
                ViewKey = "ThemenAuswahlView",
                MenuItemType = MenuItemType.IndependentMenuItem,
            });
            viewsList.Add(new MenuItemModel()
            {
                Name = BueffelnHelper.Translate("ProfilView"),
                UnselectedIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_profil.png"),
                SelectedIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_profil_selected.png"),
                ViewKey = "ProfilView",
                MenuItemType = MenuItemType.IndependentMenuItem
            });
            // From here on the grouped entries carry no Margin, unlike LernenView to SucheView.
            viewsList.Add(new MenuItemModel()
            {
                Name = BueffelnHelper.Translate("SettingsView"),
                UnselectedIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_options.png"),
                SelectedIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_options_selected.png"),
                ViewKey = "SettingsView",
                MenuItemType = MenuItemType.MenuItemInsideGroup
            });
            // GutscheinView is added only when the configuration's ShowGutschein returns true, and
            // BedienungshilfeView stays last either way.
            if (BueffelnHelper.Config().ShowGutschein())
            {
                viewsList.Add(new MenuItemModel()
                {
                    Name = BueffelnHelper.Translate("GutscheinView"),
                    UnselectedIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_euro.png"),
                    SelectedIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_euro_selected.png"),
                    ViewKey = "GutscheinView",
                    MenuItemType = MenuItemType.MenuItemInsideGroup
                });
            }
            viewsList.Add(new MenuItemModel()
            {
                Name = BueffelnHelper.Translate("BedienungshilfeView"),
                UnselectedIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_bedienungshilfe.png"),
                SelectedIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_bedienungshilfe_selected.png"),
                ViewKey = "BedienungshilfeView",
                MenuItemType = MenuItemType.MenuItemInsideGroup
            });

            // The caller gets a new collection; this class keeps no reference to it.
            return viewsList;

        }
    }
}
