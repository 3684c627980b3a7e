/*
 * Decides which view the app shows at start or after logout. It does this by setting
 * App.MainPageModel.ViewKey and recording in CalledFromConnector how each view was entered.
 * SetStartView checks the configured login and start screens first. It then falls back to the
 * theme picker when no downloaded theme is active, and otherwise opens the active theme in the
 * learning view or the question view. SetLoginView instead clears the shared current question and
 * raises a menu event for the start view.
 */
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Gui;
using Bueffeln.Menu;
using Bueffeln.Model;
using Bueffeln.ViewModel;
using Xamarin.Forms;
using Bueffeln.Connectoren;

namespace Bueffeln.GuiServices
{
    public class GuiAppStartHelper : IGuiAppStartHelper
    {
        /// <summary>
        /// The static question model and logout status are set before the menu event is raised, so
        /// they are already in place when the start view is requested.
        /// </summary>
        public void SetLoginView(LogoutInfo logoutInfo)
        {
            FrageModel.CurrentFrageModel = null;
            StartViewModel.LogoutStatus = logoutInfo;
            CalledFromConnector.SetCalledFrom("StartView", CalledFrom.MenuItemCalled);
            MenuHelper.ThrowMenuItemCalledEvent("StartView");
        }

        public virtual void SetStartView()
        {
            var activeThemaId = BueffelnHelper.GetSettings().AktivesThemaId;
            // A stored theme id whose theme no longer loads is dropped, both in the local variable
            // and in settings, so the later checks treat it as no active theme.
            if (!string.IsNullOrEmpty(activeThemaId) && BueffelnHelper.GetService<IThemaAccess>().GetThema(false) == null)
            {
                activeThemaId = null;
                BueffelnHelper.GetSettings().AktivesThemaId = null;
            }

            // The login screen takes priority over every other choice and is shown only when
            // configured and no web sync user name is stored. Note that the called-from entry is
            // recorded for ThemenAuswahlView, not for LoginView.
            if (CheckShowAltaroLoginView())
            {
                CalledFromConnector.SetCalledFrom("ThemenAuswahlView", CalledFrom.MenuItemCalled);
                App.MainPageModel.ViewKey = "LoginView";
                return;
            }
            if (CheckShowStartView())
            {
                CalledFromConnector.SetCalledFrom("StartView", CalledFrom.MenuItemCalled);
                App.MainPageModel.ViewKey = "StartView";
                return;
            }

            bool showThemenAuswahl = BueffelnHelper.GetService<IThemaAccess>().ShowThemenAuswahlView();

            // Example: the picker is enabled and the active id is empty, or its database is not
            // downloaded, so ThemenAuswahlView opens. In every other case the theme is loaded
            // below.
            if (showThemenAuswahl && (string.IsNullOrEmpty(activeThemaId) || !BueffelnHelper.GetService<IThemaAccess>().IsDbDownloaded(activeThemaId)))
            {
                CalledFromConnector.SetCalledFrom("ThemenAuswahlView", CalledFrom.MenuItemCalled);
                App.MainPageModel.ViewKey = "ThemenAuswahlView";
            }
            else
            {
                // Uses GetThema(true), unlike the GetThema(false) check above; a null result falls
                // back to the start view.
                var themaModel = BueffelnHelper.GetService<IThemaAccess>().GetThema(true);
                if (themaModel == null)
                {
                    CalledFromConnector.SetCalledFrom("StartView", CalledFrom.MenuItemCalled);
                    App.MainPageModel.ViewKey = "StartView";
                }
                else
                {
                    // The id is taken from the loaded theme, while ChangeConfigurationThema below
                    // receives the id stored in settings.
                    activeThemaId = themaModel.obj_id;

                    ThemaViewConnector.ThemaId = activeThemaId;
                    BueffelnHelper.GetService<IConfigurationHandler>().ChangeConfigurationThema(BueffelnHelper.GetSettings().AktivesThemaId);
                    // When the learning view is needed, it is marked as entered by ChooseThema if
                    // the theme picker is in use, and as menu-called otherwise.
                    if (CheckShowThemaView(activeThemaId))
                    {
                        if (showThemenAuswahl)
                        {
                            CalledFromConnector.SetCalledFrom("ThemenAuswahlView", CalledFrom.MenuItemCalled);
                            CalledFromConnector.SetCalledFrom("LernenView", CalledFrom.ChooseThema);
                        }
                        else
                        {
                            CalledFromConnector.SetCalledFrom("LernenView", CalledFrom.MenuItemCalled);
                        }
                        App.MainPageModel.ViewKey = "LernenView";
                    }
                    else if (BueffelnHelper.GetService<IFrageReihenfolgeHandler>().HasInitData)
                    {
                        App.MainPageModel.ViewKey = "FrageView";
                    }
                    else
                    {
                        App.MainPageModel.ViewKey = "LernenView";
                    }
                }
            }
        }

        /// <summary>
        /// True on the first start (zero starts), for a non-full version, or when the theme's
        /// database is missing. Any one of these sends the user to LernenView instead of resuming
        /// questions.
        /// </summary>
        private bool CheckShowThemaView(string activeThemaId)
        {
            return BueffelnHelper.GetSettings().AnzahlStarts == 0 ||
                   !BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().IsVollversion(null) ||
                   !BueffelnHelper.GetService<IThemaAccess>().IsDbDownloaded(activeThemaId);
        }

        /// <summary>
        /// Both screen checks also require that no web sync user name is stored, so a user with one
        /// set skips these screens.
        /// </summary>
        private bool CheckShowStartView()
        {
            return BueffelnHelper.Config().ShowStartView() &&
                   string.IsNullOrEmpty(BueffelnHelper.GetSettings().WebSyncUserName);
        }

        private bool CheckShowAltaroLoginView()
        {
            return BueffelnHelper.Config().ShowAltaroStartView() &&
                   string.IsNullOrEmpty(BueffelnHelper.GetSettings().WebSyncUserName);
        }
    }
}
