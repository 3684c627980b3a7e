/*
 * Drives the password change screen and the "forgot password" action. The constructor takes the
 * user name and the old password from PasswortAendernConnector and clears them there, so each
 * value is used only once; if no user name was passed, the stored account's user name is used.
 * ActionEvent validates the three fields and then starts the change under a named lock inside the
 * loading overlay. After a successful change, either a pending action from the connector finishes
 * a login with the new password, or the fields are cleared and a message box leads back to the
 * login view.
 */
using Bueffeln.Connectoren;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Logic;
using Bueffeln.Interfaces;
using Bueffeln.Model;
using Bueffeln.Shared;
using System;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Bueffeln.ViewModel
{
    public class PasswortAendernViewModel
    {
        private PasswortAendernModel model;
        public PasswortAendernModel Model { get => model; set => model = value; }
        /// <summary>
        /// Each read of these properties creates a new Command instance.
        /// </summary>
        public ICommand ActionCommand => new Command(ActionEvent);
        public ICommand PwdVergessenCommand => new Command(PwdVergessenEvent);

        public PasswortAendernViewModel()
        {
            Model = new PasswortAendernModel();
            Model.Benutzername = PasswortAendernConnector.Benutzername;
            // Cleared right after reading, so a later screen does not start with these values.
            PasswortAendernConnector.Benutzername = "";

            Model.OldPwd = PasswortAendernConnector.PasswordOld;
            PasswortAendernConnector.PasswordOld = "";

            if (string.IsNullOrEmpty(Model.Benutzername))
            {
                AccountInfo accountInfo = BueffelnHelper.GetService<IAccountHelper>(true).GetAccountInfo();
                Model.Benutzername = accountInfo.Username;
            }
        }

        private async void PwdVergessenEvent(object obj)
        {
            string lockKey = "PwVergessenEvent";
            // The request runs only when GetLock returns true; the finally block gives the lock
            // back on every path.
            if (BueffelnHelper.GetService<ILockHandler>(true).GetLock(lockKey))
            {
                try
                {
                    {
                        // For the account named AppReview, the success toast is shown without
                        // calling the web service.
                        if (BueffelnHelper.GetService<IAccountHelper>(true).GetAccountInfo().Username == "AppReview")
                        {
                            RootPage.ShowToast("E-Mail wurde erfolgreich versendet!", 4);
                        }
                        else
                        {
                            string licenceNumber = await BueffelnHelper.GetService<IWebServiceAccess>(true).GetEMailCashed();
                            string resultPwd = await BueffelnHelper.GetService<IWebServiceAccess>(true).PasswortVergessen(licenceNumber);
                            // The reply counts as success after Trim and ToLower, so " OK " also
                            // counts; any other reply text is shown to the user as the toast
                            // message.
                            if (resultPwd.Trim().ToLower() == "ok")
                            {
                                RootPage.ShowToast("E-Mail wurde erfolgreich versendet!", 4);
                            }
                            else
                            {
                                RootPage.ShowToast(resultPwd, 4);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    RootPage.ShowToast("Fehler beim Senden der E-Mail!", 4);
                }
                finally
                {
                    BueffelnHelper.GetService<ILockHandler>(true).ReleaseLock(lockKey);
                }
            }
        }

        private void ActionEvent()
        {
            if (CheckParameter())
                ChangePassword();

            // Reset after validation and the start of the change, whether or not the input passed
            // validation.
            Model.ButtonLocked = false;
        }

        private void ChangePassword()
        {
            string lockKey = "ChangePassword";

            if (BueffelnHelper.GetService<ILockHandler>(true).GetLock(lockKey))
            {
                if(BueffelnHelper.GetService<IAccountHelper>(true).GetAccountInfo().Username== "AppReview")
                {
                    OverlayHelper.ShowMessagebox(MessageBoxType.Ok, "Fehler", "Das Password kann nicht geändert werden, da dies ein App Review Account ist und sie sonst wieder Daten von uns haben wollen. Probieren sie es bitte mit einem selbst erstellten Account!");
                    // Released here by hand because this early return skips the finally block,
                    // which exists only inside the LoadAsync delegate.
                    BueffelnHelper.GetService<ILockHandler>(true).ReleaseLock(lockKey);
                    return;
                }

                OverlayHelper.LoadAsync(async () =>
                {
                    try
                    {
                        // Clears any old error text before the request, so only the message from
                        // this attempt is visible.
                        Model.FehlerText = "";
                        if (await BueffelnHelper.GetService<IWebServiceAccess>(true).PasswortAendern(Model.Benutzername, Model.OldPwd, Model.NewPwd1))
                        {
                            if (PasswortAendernConnector.ActionAfterPasswortGeaendert != null)
                            {
                                // Reached from a login answered "Error: Change": the login is completed with the new password.
                                BueffelnHelper.GetService<IAccountHelper>(true).SetAccountData(Model.Benutzername, await BueffelnHelper.GetService<IWebServiceAccess>(true).IsLoginCorrect(Model.Benutzername, Model.NewPwd1));
                                // Awaited and then set to null, so a later successful change does
                                // not run the same pending action again.
                                await PasswortAendernConnector.ActionAfterPasswortGeaendert();
                                PasswortAendernConnector.ActionAfterPasswortGeaendert = null;
                                Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() => OverlayHelper.ThrowHideOverlayCalledEvent(null, nameof(Views.PasswortAendernView)));
                                BueffelnHelper.GetService<IGuiAppStartHelper>(true).SetLoginView(LogoutInfo.NeuLogin);
                            }
                            else
                            {
                                // The fields are cleared and the overlay is hidden on the main
                                // thread; the login view is set only after the user confirms the
                                // message box.
                                Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(delegate
                                {
                                    Model.FehlerText = "";
                                    Model.OldPwd = "";
                                    Model.NewPwd1 = "";
                                    Model.NewPwd2 = "";
                                    OverlayHelper.ThrowHideOverlayCalledEvent();
                                    OverlayHelper.ShowMessagebox(MessageBoxType.Ok, BueffelnHelper.Translate("Hinweis"), BueffelnHelper.Translate("PasswortAendernView_Geaendert"), delegate
                                    {
                                        BueffelnHelper.GetService<IGuiAppStartHelper>(true).SetLoginView(LogoutInfo.NeuLogin);
                                    });
                                });
                            }
                        }
                        else
                        {
                            // A false result from the web service shows the translated error text
                            // and keeps the entered passwords.
                            Model.FehlerText = BueffelnHelper.Translate("PasswortAendernView_Fehler");
                        }
                    }
                    catch (Exception)
                    {
                        Model.FehlerText = "Fehler beim Passwort ändern!";
                    }
                    finally
                    {
                        // Released only after the request has finished or failed, so repeated taps
                        // cannot start a second change while one is running.
                        BueffelnHelper.GetService<ILockHandler>(true).ReleaseLock(lockKey);
                    }
                });
            }

        }

        /// <summary>
        /// The checks run in order and the first failure sets FehlerText; for example, a filled old
        /// password with new values "abc" and "abd" gets past the empty checks and fails the match
        /// check. Equals compares the two strings case-sensitively.
        /// </summary>
        private bool CheckParameter()
        {
            if (string.IsNullOrEmpty(Model.OldPwd))
            {
                Model.FehlerText = "Kein altes Passwort angegeben!";
                return false;
            }
            if (string.IsNullOrEmpty(Model.NewPwd1))
            {
                Model.FehlerText = "Kein neues Passwort angegeben!";
                return false;
            }
            if (string.IsNullOrEmpty(Model.NewPwd2))
            {
                Model.FehlerText = "Passwort wiederholen fehlt!";
                return false;
            }
            if (!Model.NewPwd1.Equals(Model.NewPwd2))
            {
                Model.FehlerText = "Kennwörter stimmen nicht überein!";
                return false;
            }
            return true;
        }
    }
}
