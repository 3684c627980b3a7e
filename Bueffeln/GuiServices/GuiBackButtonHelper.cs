/*
 * Handles the back button. It reads the current view key and, for some views, the called-from
 * entry in CalledFromConnector, then raises a menu event for the target view. The branches are
 * checked in order and the first match wins. Views without a rule go to the theme picker when it
 * is enabled, and to LernenView otherwise. Some branches update the target's called-from entry
 * before navigating, so the next back press from there takes the intended branch.
 * GetPruefungBeendenView returns the fixed key of the exam mode view.
 */
using Bueffeln.Connectoren;
using Bueffeln.Dtos.Enums;
using Bueffeln.Menu;

namespace Bueffeln.GuiServices
{
    public class GuiBackButtonHelper : IGuiBackButtonHelper
    {
        public string GetPruefungBeendenView()
        {
            return "PruefungsModusView";
        }
        public virtual void OnBackButtonPressed()
        {
            if (App.MainPageModel.ViewKey == "LernenView")
            {
                // LernenView is raised again when it was reached from an exam or the theme picker
                // is off. Otherwise back goes up to the theme picker.
                if (CalledFromConnector.GetCalledFrom("LernenView") == CalledFrom.Pruefung || !BueffelnHelper.GetService<IThemaAccess>().ShowThemenAuswahlView())
                {
                    // exit e.g. backbutton for LernenView in Mobile app when it was not called from themenauswahlview
                    MenuHelper.ThrowMenuItemCalledEvent("LernenView");
                }
                else
                {
                    // exit e.g. backbutton for LernenView in Mobile app when it was called from themenauswahlview
                    MenuHelper.ThrowMenuItemCalledEvent("ThemenAuswahlView");
                }
            }
            else if (App.MainPageModel.ViewKey == "PruefungErgebnisView")
            {
                // called from pruefung view, navigate back to pruefung view
                if (CalledFromConnector.GetCalledFrom("PruefungsModusView") == CalledFrom.PruefungCalled)
                {
                    // Changing the entry away from PruefungCalled means a later back press from
                    // the result view takes the LernenView branch below.
                    CalledFromConnector.SetCalledFrom("PruefungsModusView", CalledFrom.PruefungModusLernenButtonCalled);
                    MenuHelper.ThrowMenuItemCalledEvent("PruefungsModusView");
                }
                // called from LernenView
                else
                {
                    CalledFromConnector.SetCalledFrom("LernenView", CalledFrom.PruefungModusLernenButtonCalled);
                    MenuHelper.ThrowMenuItemCalledEvent("LernenView"); // return to startscreen
                }
            }
            else if (App.MainPageModel.ViewKey == "PruefungView")
            {
                // Only when BackAction returns true is the exam mode view marked as exam-called
                // and the registered end action invoked with true. If no action is registered,
                // nothing else happens.
                if (FrageViewModelConnector.BackAction())
                {
                    CalledFromConnector.SetCalledFrom("PruefungsModusView", CalledFrom.PruefungCalled);
                    PruefungViewModelConnector.PruefungBeendenAction?.Invoke(true);
                }
            }
            else if (App.MainPageModel.ViewKey == "FrageView" && BueffelnHelper.GetService<IFrageHandler>().Modus == AbfrageModus.Suche)
            {
                MenuHelper.ThrowMenuItemCalledEvent("SucheView"); // zurück von der Fragenansicht zur Suche
            }
            else if (App.MainPageModel.ViewKey == "FrageView")
            {
                CalledFromConnector.SetCalledFrom("LernenView", CalledFrom.CalledFromFrageView);
                MenuHelper.ThrowMenuItemCalledEvent("LernenView"); // return to startscreen
            }
            else if (App.MainPageModel.ViewKey == "FragenStatistikDetailView")
            {
                // A detail view opened from an exam returns to LernenView; any other origin
                // returns to the statistics list.
                if (CalledFromConnector.GetCalledFrom("FragenStatistikDetailView") == CalledFrom.Pruefung)
                {
                    MenuHelper.ThrowMenuItemCalledEvent("LernenView");
                }
                else
                {
                    MenuHelper.ThrowMenuItemCalledEvent("StatistikView");
                }
            }
            else if (App.MainPageModel.ViewKey == "StatistikView" && StatistikViewConnector.ActivateBackButton)
            {
                MenuHelper.ThrowMenuItemCalledEvent("FrageView");
            }
            else if (App.MainPageModel.ViewKey == "RechtlichesView" && CalledFromConnector.GetCalledFrom("RegisterView") == CalledFrom.PasswordReset)
            {
                MenuHelper.ThrowMenuItemCalledEvent("RegisterView");
            }
            else if (App.MainPageModel.ViewKey == "FragenListView")
            {
                MenuHelper.ThrowMenuItemCalledEvent("LernenView");
            }
            else if (App.MainPageModel.ViewKey == "FragenkatalogAktualisierenView")
            {
                MenuHelper.ThrowMenuItemCalledEvent("ProfilView");
            }
            else if (App.MainPageModel.ViewKey == "EMailAendernView")
            {
                MenuHelper.ThrowMenuItemCalledEvent("ProfilView");
            }
            else if (App.MainPageModel.ViewKey == "ThemaInfoView" && CalledFromConnector.GetCalledFrom("ThemaInfoView") == CalledFrom.NichtCalled)
            {
                MenuHelper.ThrowMenuItemCalledEvent("MeineGebieteView");
            }else if(App.MainPageModel.ViewKey == "PasswortAendernView" && CalledFromConnector.GetCalledFrom("PasswortAendernView") == CalledFrom.CalledFromEMailAendernView)
            {
                MenuHelper.ThrowMenuItemCalledEvent("ProfilView");
            }
            else if (App.MainPageModel.ViewKey == "PasswortAendernView" && CalledFromConnector.GetCalledFrom("PasswortAendernView") == CalledFrom.CalledFromPasswortVergessenView)
            {
                MenuHelper.ThrowMenuItemCalledEvent("LoginView");
            }
            else if (BueffelnHelper.GetService<IThemaAccess>().ShowThemenAuswahlView())
            {
                MenuHelper.ThrowMenuItemCalledEvent("ThemenAuswahlView");
            }
            else
            {
                MenuHelper.ThrowMenuItemCalledEvent("LernenView");
            }
        }
    }
}
