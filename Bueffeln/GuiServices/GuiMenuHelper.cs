/*
 * Builds the data for the app's menu: a header of four fixed slots and an ordered list of
 * side-menu entries, both chosen from the current view, the topic's exam support, purchase state
 * and configuration flags. GetMenuHeaderData creates the header and keeps it in a field, and
 * UpdateViewStatus later rewrites only its first slot, so it does nothing until a header has been
 * built. Each entry either carries an Action that runs when tapped or only a ViewKey, which
 * MenuListView turns into a navigation event.
 */
using System;
using System.Collections.Generic;
using Bueffeln.Dtos.Gui;
using Bueffeln.Connectoren;
using Bueffeln.Controls;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Model;
using Bueffeln.ViewModel;
using Bueffeln.Menu;
using Xamarin.Forms;
using MenuItem = Bueffeln.Dtos.Gui.MenuItem;

namespace Bueffeln.GuiServices
{
    public class GuiMenuHelper: IGuiMenuHelper
    {
        //----------------------------------------------------------------------------------------
        #region Members

        private MenuHeaderItems menuHeaderItems;

        #endregion

        //----------------------------------------------------------------------------------------
        #region Helper-Methoden

        public void UpdateViewStatus()
        {
            // Without a header built by GetMenuHeaderData there is nothing to rewrite, so the call
            // is a no-op.
            if (menuHeaderItems != null)
            {
                // The first slot switches between two roles. It is "Weiterlernen", which returns
                // to FrageView, while an unfinished single question is waiting. Otherwise it is
                // "Lernen", which opens LernenView.
                if (IsFrageViewAktiv())
                {
                    menuHeaderItems.Item1.IconSource = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.btn_lernen.png");
                    menuHeaderItems.Item1.Title = BueffelnHelper.Translate("Weiterlernen");
                    // The Action is replaced together with the title and icon, so a tap always
                    // matches what the slot shows.
                    menuHeaderItems.Item1.Action = () =>
                    {
                        MenuHelper.ThrowMenuItemCalledEvent("FrageView");
                    };
                }
                else
                {
                    menuHeaderItems.Item1.IconSource = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.btn_kapiteluebersicht.png");
                    menuHeaderItems.Item1.Title = BueffelnHelper.Translate("Lernen");
                    menuHeaderItems.Item1.Action = () =>
                    {
                        MenuHelper.ThrowMenuItemCalledEvent("LernenView");
                    };
                }
            }
        }

        /// <summary>
        /// True only when all three hold: a current question model exists, the main page is not
        /// already showing FrageView, and the question handler is in single mode (Einzeln). For
        /// example, leaving a single question for the settings view gives true, while returning to
        /// FrageView gives false again.
        /// </summary>
        private bool IsFrageViewAktiv()
        {
            return FrageModel.CurrentFrageModel != null &&
                    App.MainPageModel.ViewKey != "FrageView"
                    && BueffelnHelper.GetService<IFrageHandler>().Modus == AbfrageModus.Einzeln;
        }

        #endregion

        //----------------------------------------------------------------------------------------
        #region Methoden

        public MenuHeaderItems GetMenuHeaderData()
        {
            // A new instance on every call replaces the stored one, so only the most recently
            // returned header receives later UpdateViewStatus changes.
            menuHeaderItems = new MenuHeaderItems();

            // Slot 1 starts as the learning entry and uses the "LernenView" translation key, not
            // the "Lernen" key that UpdateViewStatus sets.
            menuHeaderItems.Item1 = new MenuItem() { Title = BueffelnHelper.Translate("LernenView"), IconSource = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.btn_lernen.png"), Action = () =>
            {
                MenuHelper.ThrowMenuItemCalledEvent("LernenView");
            } };
            // Slot 2 shows the exam mode only outside ThemenAuswahlView and only when the active
            // topic has an exam. In every other case it holds settings.
            if (App.MainPageModel.ViewKey != "ThemenAuswahlView" && BueffelnHelper.GetService<IPruefungsModusHandler>().ThemaHatPruefung())
            {
                // Without the full version, the exam slot shows a cart icon and leads to the topic
                // page instead of the exam.
                if (!BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().IsVollversion())
                {
                    menuHeaderItems.Item2 = new MenuItem()
                    {
                        Title = BueffelnHelper.Translate("PruefungsModusView"),
                        IconSource = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.btn_warenkorb.png"),
                        Action = () =>
                        {
                            // The caller is recorded as the menu before the navigation event
                            // fires, so ThemaView can read it when it opens.
                            CalledFromConnector.SetCalledFrom("ThemaView", CalledFrom.MenuView);
                            MenuHelper.ThrowMenuItemCalledEvent("ThemaView",
                                                              BueffelnHelper.GetService<IThemaAccess>().GetThema(false).Bezeichnung);
                        }
                    };
                }
                else
                {
                    menuHeaderItems.Item2 = new MenuItem() { Title = BueffelnHelper.Translate("PruefungsModusView"), IconSource = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.btn_pruefungsmodus.png"), Action = () =>
                    {
                        MenuHelper.ThrowMenuItemCalledEvent("PruefungsModusView");
                    } };
                }
            }
            else
            {
                // Settings appears here under exactly the opposite condition to the one
                // GetMenuListData uses to add it to the list. Built under the same state, settings
                // therefore appears in one place only.
                menuHeaderItems.Item2 = new MenuItem() { Title = BueffelnHelper.Translate("SettingsView"), IconSource = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.btn_optionen.png"), Action = () =>
                {
                    MenuHelper.ThrowMenuItemCalledEvent("SettingsView");
                } };
            }

            menuHeaderItems.Item3 = new MenuItem() { Title = BueffelnHelper.Translate("StatistikView"), IconSource = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.btn_statistik.png"), Action = () =>
            {
                // Statistics data is prepared before the navigation event, so the view finds it
                // already set when it opens.
                StatistikViewConnector.SetData();
                MenuHelper.ThrowMenuItemCalledEvent("StatistikView");
            } };
            menuHeaderItems.Item4 = new MenuItem() { Title = BueffelnHelper.Translate("SucheView"), IconSource = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.btn_suche.png"), Action = () =>
            {
                MenuHelper.ThrowMenuItemCalledEvent("SucheView");
            } };
            return menuHeaderItems;
        }

        /// <summary>
        /// Empty hook for subclasses. It runs first in GetMenuListData, so anything it adds appears
        /// at the top of the list.
        /// </summary>
        public virtual void AddMenuItemFragenUebersicht(List<MenuItem> menuListData)
        {            
        }

        /// <summary>
        /// Builds a fresh list on each call. The order of the Add calls is the order shown in the
        /// menu.
        /// </summary>
        public virtual List<MenuItem> GetMenuListData()
        {
            List<MenuItem> menuListData = new List<MenuItem>();

            AddMenuItemFragenUebersicht(menuListData);

            // Uses the same condition as header slot 2: settings belongs in the list only when the
            // header slot is taken by the exam mode.
            if (App.MainPageModel.ViewKey != "ThemenAuswahlView" && BueffelnHelper.GetService<IPruefungsModusHandler>().ThemaHatPruefung())
            {
                menuListData.Add(new MenuItem()
                {
                    Title = BueffelnHelper.Translate("SettingsView"),
                    ViewKey = "SettingsView",
                    IconSource = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_options.png")
                });
            }

            // Optional entries like this one depend on configuration flags. When a flag is off,
            // the entry is left out and the later entries move up.
            if (BueffelnHelper.Config().ShowLernstandSync())
            {
                menuListData.Add(new MenuItem()
                {
                    Title = BueffelnHelper.Translate("WebSyncView"),
                    ViewKey = "WebSyncView",
                    IconSource = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_lernstandsynchronisation.png")
                });
            }

            menuListData.Add(new MenuItem()
            {
                Title = BueffelnHelper.Translate("FragenkatalogAktualisierenView"),
                ViewKey = "FragenkatalogAktualisierenView",
                IconSource = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_fragenkatalogaktualisierung.png")
            });

            // Exactly one of two entries is added here: topic selection when that view is enabled,
            // or else a ThemaView entry.
            if (BueffelnHelper.GetService<IThemaAccess>().ShowThemenAuswahlView())
            {
                menuListData.Add(new MenuItem()
                {
                    Title = BueffelnHelper.Translate("ThemenAuswahlView"),
                    ViewKey = "ThemenAuswahlView",
                    IconSource = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_logout.png")
                });
            }
            else
            {
                string title = "";
                // The ThemaView entry keeps the same target, but its title depends on purchase
                // state: a buy prompt without the full version, otherwise a description.
                if (!BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().IsVollversion())
                {
                    title = BueffelnHelper.Translate("VollversionKaufen");
                }
                else
                {
                    title = BueffelnHelper.Translate("Beschreibung");
                }

                menuListData.Add(new MenuItem()
                {
                    Title = title,
                    ViewKey = "ThemaView",
                    IconSource = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_info.png")
                });
            }	

            menuListData.Add(new MenuItem()
            {
                Title = BueffelnHelper.Translate("BedienungshilfeView"),
                ViewKey = "BedienungshilfeView",
                IconSource = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_bedienungshilfe.png")
            });

            if (BueffelnHelper.Config().ShowGutschein())
            {
                menuListData.Add(new MenuItem()
                {
                    Title = BueffelnHelper.Translate("GutscheinView"),
                    ViewKey = "GutscheinView",
                    IconSource = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_euro.png")
                });
            }

			if (BueffelnHelper.Config().ShowHighscore())
			{
				menuListData.Add(new MenuItem()
				{
					Title = BueffelnHelper.Translate("HighscoreView"),
					ViewKey = "HighscoreView",
					IconSource = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_euro.png")
				});
			}

			// The feedback entry has no ViewKey, only an Action. MenuListView therefore runs it
			// directly and opens the configured feedback address outside the app instead of
			// navigating.
			if (BueffelnHelper.GetService<IConfigurationHandler>().IsFeedbackEnabled())
            {
                menuListData.Add(new MenuItem()
                {
                    Title = BueffelnHelper.Translate("FeedbackView"),
                    IconSource = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_feedback.png"),
                    Action = () => { Device.OpenUri(new Uri(BueffelnHelper.GetService<IConfigurationHandler>().GetFeedBackUri())); }
                });
            }

            // Legal information is added unconditionally, so it is always the last entry.
            menuListData.Add(new MenuItem()
            {
                Title = BueffelnHelper.Translate("RechtlichesView"),
                ViewKey = "RechtlichesView",
                IconSource = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.icn_impressum.png")
            });

            return menuListData;
        }

        #endregion
    }
}
