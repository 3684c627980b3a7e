/*
 * Acts as a static hub that connects header and menu controls to whatever code assigns its
 * delegate properties. Each Throw method invokes the matching delegate and does nothing while it
 * is unset. GetCurrentView supplies the active view, from which the header content is read on
 * demand. OpenThemaView switches the active topic and then navigates to the learning view.
 */
using Bueffeln.Connectoren;
using Bueffeln.Dtos.Gui;
using Bueffeln.Logic;
using Bueffeln.Views;
using System;

namespace Bueffeln.Menu
{
    public static class MenuHelper
    {
        public static Func<ViewBase> GetCurrentView { get; set; }
        public static MenuHeaderContent GetHeaderContent()
        {
            // Returns null when GetCurrentView is unset or yields no view.
            return MenuHelper.GetCurrentView?.Invoke()?.GetMenuHeaderContent();
        }

        public static Action ReloadMenu { get; set; }
        public static Action MenuButtonCalled { get; set; }
        public static void ThrowMenuButtonCalledEvent()
        {
            // Menu-button taps are dropped when the current view's header has type None. This
            // dereferences GetHeaderContent's result, so a current view must be available.
            if(GetHeaderContent().MenuType != MenuType.None)
            {
                MenuHelper.MenuButtonCalled?.Invoke();
            }
        }

        public static Action<string, string, bool> MenuItemCalled { get; set; }
        public static void ThrowMenuItemCalledEvent(string viewKey, string headerText = "", bool reloadIfCurrent = false)
        {
            // The arguments are the target view key, the header text (empty by default) and
            // whether to reload a view that is already shown.
            MenuHelper.MenuItemCalled?.Invoke(viewKey, headerText, reloadIfCurrent);
        }

        public static Action HideMenuCalled { get; set; }
        public static void ThrowHideMenuCalledEvent()
        {
            MenuHelper.HideMenuCalled?.Invoke();
        }

        public static Action BackButtonCalled { get; set; }
        public static void ThrowBackButtonCalledEvent()
        {
            MenuHelper.BackButtonCalled?.Invoke();
        }
        public static Action ReturnButtonCalled { get; set; }
        public static void ThrowReturnButtonCalledEvent()
        {
            MenuHelper.ReturnButtonCalled?.Invoke();
        }

        /// <summary>
        /// Order matters: the active topic, its config and daily values and the topic id are set
        /// before the navigation event so the learning view loads the right topic.
        /// </summary>
        public static void OpenThemaView(string themaId, string bezeichnung)
        {
            // Config auf Thema setzen
            BueffelnHelper.GetSettings().AktivesThemaId = themaId;
            BueffelnHelper.GetService<IConfigurationHandler>(true).ChangeConfigurationThema(themaId);
            // Runs after the configuration switch, so the daily values are computed for the newly
            // selected topic.
            BueffelnHelper.GetService<IScoreHandler>(true).RecalculateTageswerte();

            ThemaViewConnector.ThemaId = themaId;
            CalledFromConnector.SetCalledFrom("LernenView", CalledFrom.Themenuebersicht);
            // The topic name becomes the header text, and reloadIfCurrent stays false.
            ThrowMenuItemCalledEvent("LernenView", bezeichnung);
        }
    }
}
