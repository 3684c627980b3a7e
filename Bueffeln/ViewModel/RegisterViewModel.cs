/*
 * Drives the registration form: the send command validates the form, trims the name and email, and
 * submits them through the web service on a background task. On success it hands the name to the
 * login view, clears the form and returns to the login area. Every exit from the registration path
 * unlocks the register button through the model. Opening the login area and the legal overlay are
 * guarded, so any failure shows a retry message box and is reported.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Bueffeln.Model;
using Bueffeln.Connectoren;
using Bueffeln.Dtos.Enums;
using System.Threading.Tasks;

namespace Bueffeln.ViewModel
{
    public class RegisterViewModel
    {
        public ICommand ShowLoginAreaCommand { get; set; }
        public ICommand SendenCommand { get; set; }
        public ICommand ShowRechtlichesCommand { get; set; }

        public RegisterModel Model { get; private set; }

        public Action CloseViewAction { get; set; }

        public RegisterViewModel()
        {
            Model = new RegisterModel();

            this.ShowLoginAreaCommand = new Command(ShowLoginAreaEvent);
            // Registration is started through Task.Run, so the command returns at once and the
            // validation, service call and model updates all run off the calling thread.
            this.SendenCommand = new Command(()=> {
                Task.Run(() => 
                {
                    DoRegisterUser();
                });
            });
            this.ShowRechtlichesCommand = new Command(ShowRechtliches);
        }

        /// <summary>
        /// Picks how to show the login area from the current view: inside the game view it raises
        /// the login overlay, anywhere else it switches the start view's area through its static
        /// action.
        /// </summary>
        protected void ShowLoginAreaEvent(object obj = null)
        {
            try
            {
                if (CalledFrom.Game.ToString() == App.MainPageModel.ViewKey)
                {
                    OverlayHelper.ThrowShowOverlayCalledEvent("LoginViewOverlay");
                }
                else
                {
                    StartViewModel.ShowLoginAreaAction?.Invoke();
                    return;
                }
            }
            catch(Exception ex)
            {
                // The message box is wrapped on its own so that a failure while showing it cannot
                // stop the exception report below.
                try
                {
                    OverlayHelper.ShowMessagebox(MessageBoxType.Ok, BueffelnHelper.Translate("Fehler"), BueffelnHelper.Translate("ErneutVersuchen"));
                }
                catch
                {
                }

                ExceptionHandler.ReportBackgroundException(ex, "Error on ShowLoginAreaEvent!");
            }
        }

        void ShowRechtliches()
        {
            try
            {
                OverlayHelper.ThrowShowOverlayCalledEvent("RechtlichesViewOverlay");
            }
            catch(Exception ex)
            {
                try
                {
                    OverlayHelper.ShowMessagebox(MessageBoxType.Ok, BueffelnHelper.Translate("Fehler"), BueffelnHelper.Translate("ErneutVersuchen"));
                }
                catch
                {
                }

                ExceptionHandler.ReportBackgroundException(ex, "Error on ShowRechtliches!");
            }
        }

        /// <summary>
        /// Resets Model.RegisterButtonLocked on each of its three return paths: a failed check, no
        /// connection, or after the service has answered.
        /// </summary>
        private async void DoRegisterUser()
        {
            var check = CheckParameter();
            if (!check)
            {
                Model.RegisterButtonLocked = false;
                return;
            }

            if (!CurrentStateHandler.CurrentState.IsConnected)
            {
                RootPage.ShowToast("Kein Internet verfügbar!", 4);

                Model.RegisterButtonLocked = false;
                return;
            }

            // Trimming happens after CheckParameter, so the length limits checked there count any
            // surrounding whitespace.
            Model.Benutzername = Model.Benutzername.Trim();
            Model.Email = Model.Email.Trim();

            var api = BueffelnHelper.GetService<IWebServiceAccess>(true);
            // The newsletter flag is sent as the string "1" or "0".
            var result = await api.RegisterUser(Model.Benutzername, Model.Email, Model.Kennwort, ConvertBoolToString(Model.Newsletter));

            // The reply is compared to "ok" case-insensitively; any other reply text is shown to
            // the user as a toast.
            if(result.ToLower() == "ok")
            {
                // The name is handed to the login view before the fields are cleared, because the
                // clearing also empties Benutzername.
                LoginViewConnector.SetLoginName?.Invoke(this, Model.Benutzername);

                Model.Benutzername = string.Empty;
                Model.Email = string.Empty;
                Model.Kennwort = string.Empty;
                Model.KennwortWiederholen = string.Empty;
                Model.Newsletter = false;
                Model.AgbAkzeptiert = false;

                // Confirming the message box runs ShowLoginAreaEvent, so the user lands in the
                // login area.
                OverlayHelper.ShowMessagebox(MessageBoxType.Ok, BueffelnHelper.Translate("RegisterView_NachRegistrierungTitel"), BueffelnHelper.Translate("RegisterView_NachRegistrierungMeldung"), () =>
                {
                    ShowLoginAreaEvent();
                }, null, null, true);
            }
            else
            {
                RootPage.ShowToast(result, 4);
            }

            Model.RegisterButtonLocked = false;
        }

        private string ConvertBoolToString(bool newsletter)
        {
            return newsletter ? "1" : "0";
        }

        /// <summary>
        /// Checks the fields in a fixed order (name, email, password, terms) and stops at the first
        /// failure, showing one toast and returning false.
        /// </summary>
        private bool CheckParameter()
        {
            //BENUTZERNAME
            if (!string.IsNullOrWhiteSpace(Model.Benutzername))
            {
                // The name must be 5 to 48 characters long. For example, a 3-character name
                // reports "2 Zeichen zu kurz", and a 50-character name reports "2 Zeichen zu
                // lang".
                if (Model.Benutzername.Length >= 5)
                {
                    if (Model.Benutzername.Length <= 48)
                    {
                        if(!RegexHelper.IsBenutzernameValid(Model.Benutzername))
                        {
                            RootPage.ShowToast("Der Benutzername darf keine der folgenden Zeichen enthalten: A-Z a-z 0-9 wäöüÄÖÜß", 4);
                            return false;
                        }
                    }
                    else
                    {
                        RootPage.ShowToast($"Dieser Benutzername ist {Model.Benutzername.Length - 48} Zeichen zu lang!", 4);
                        return false;
                    }
                }
                else
                {
                    RootPage.ShowToast($"Dieser Benutzername ist {5 - Model.Benutzername.Length} Zeichen zu kurz!", 4);
                    return false;
                }
            }
            else
            {
                RootPage.ShowToast("Kein Benutzername angegeben!", 4);
                return false;
            }

            //EMAIL
            if (!string.IsNullOrWhiteSpace(Model.Email))
            {
                var emailChecked = RegexHelper.IsEMailValid(Model.Email);
                if (!emailChecked)
                {
                    RootPage.ShowToast("Diese E-Mail ist ungültig!", 1);
                    return false;
                }
            }
            else
            {
                RootPage.ShowToast("Keine E-Mail angegeben!", 4);
                return false;
            }

            //PASSWORT
            if (!string.IsNullOrWhiteSpace(Model.Kennwort))
            {
                // Both password fields must be non-blank and equal before the 5 to 30 length range
                // and the allowed characters are checked.
                if (!string.IsNullOrWhiteSpace(Model.KennwortWiederholen))
                {
                    if (Model.Kennwort == Model.KennwortWiederholen)
                    {
                        if (Model.Kennwort.Length >= 5)
                        {
                            if (Model.Kennwort.Length <= 30)
                            {
                                if (!RegexHelper.IsPasswortValid(Model.Kennwort))
                                {
                                    RootPage.ShowToast("Das Passwort darf nur folgende Zeichen enthalten: A-Z a-z 0-9 wäöüÄÖÜß#§$%^+=^?*!", 4);
                                    return false;
                                }
                            }
                            else
                            {
                                RootPage.ShowToast($"Dieses Passwort ist {Model.Kennwort.Length - 30} Zeichen zu lang!", 4);
                                return false;
                            }
                        }
                        else
                        {
                            RootPage.ShowToast($"Dieses Passwort ist {5 - Model.Kennwort.Length} Zeichen zu kurz!", 4);
                            return false;
                        }
                    }
                    else
                    {
                        RootPage.ShowToast("Die eingegebenen Passwörter stimmen nicht überein!", 4);
                        return false;
                    }
                }
                else
                {
                    RootPage.ShowToast("Passwort wiederholen fehlt!", 4);
                    return false;
                }
            }
            else
            {
                RootPage.ShowToast("Kein Passwort angegeben!", 4);
                return false;
            }

            //AGB
            if (!Model.AgbAkzeptiert)
            {
                RootPage.ShowToast("Bitte AGB´s akzeptieren!", 4);
                return false;
            }
            return true;
        }
    }
}
