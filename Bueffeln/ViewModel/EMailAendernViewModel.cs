/*
 * Checks a password and a new e-mail address entered in the model and, if both pass, asks the web
 * service to change the e-mail behind a loading overlay. The command calls ActionEvent, which runs
 * the checks, starts the change and then clears the model's button lock. A named lock is taken
 * before the request and released afterwards. If the lock cannot be taken, nothing is sent.
 * Success ends in a message box, and a false result or an exception ends in a toast.
 */
using System;
using System.Windows.Input;
using Bueffeln.Connectoren;
using Bueffeln.Dtos.Enums;
using Bueffeln.Model;
using Bueffeln.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Bueffeln.ViewModel
{
    public class EMailAendernViewModel
    {
        private EMailAendernModel model;

        public EMailAendernModel Model { get => model; set => model = value; }

        public ICommand ActionCommand
        {
            get
            {
                // Each read of the property builds a new Command around ActionEvent.
                return new Command(this.ActionEvent);
            }
        }

        public EMailAendernViewModel()
        {
            this.Model = new EMailAendernModel();
        }

        private void ActionEvent()
        {
            if (this.CheckParameter())
            {
                this.EMailAendern();
            }
            // Runs both when a check failed and when the change was started, so the button is
            // unlocked in either case.
            this.Model.ButtonLocked = false;
        }

        private void EMailAendern()
        {
            var lockKey = "EMailAendern";
            // If GetLock returns false, the method returns without sending anything.
            if (BueffelnHelper.GetService<ILockHandler>(true).GetLock(lockKey))
            {
                OverlayHelper.LoadAsync(async () =>
                {
                    try
                    {
                        var result = await BueffelnHelper.GetService<IWebServiceAccess>(true).EMailAendern(this.Model.Pwd, this.Model.EMail);
                        if (result)
                        {
                            // The error text, the overlay and the message box are updated on the
                            // main thread, because the code after the await may not be running
                            // there.
                            MainThread.BeginInvokeOnMainThread(() => {
                                this.model.EMailFehler = "";
                                OverlayHelper.ThrowHideOverlayCalledEvent();
                                OverlayHelper.ShowMessagebox(MessageBoxType.Information, BueffelnHelper.Translate("Hinweis"), BueffelnHelper.Translate("EMailAendernView_Geaendert"));
                            });
                        }
                        else
                        {
                            RootPage.ShowToast(BueffelnHelper.Translate("EMailAendernView_Fehler"), 4);
                        }
                    }
                    catch (Exception)
                    {
                        RootPage.ShowToast("Fehler beim Passwort ändern!", 4);
                    }
                    finally
                    {
                        // Placed in finally so the lock is freed after success, after a false
                        // result and after an exception alike.
                        BueffelnHelper.GetService<ILockHandler>(true).ReleaseLock(lockKey);
                    }
                }, false);
            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, writing only that message to
        /// EMailFehler. With both fields empty, only the password message appears.
        /// </summary>
        private bool CheckParameter()
        {
            if (string.IsNullOrEmpty(this.Model.Pwd))
            {
                this.model.EMailFehler = "Bitte ein Passwort eingeben!";
                return false;
            }
            if (string.IsNullOrEmpty(this.Model.EMail))
            {
                this.model.EMailFehler = "Bitte E-Mail eingeben!";
                return false;
            }
            if (!RegexHelper.IsEMailValid(this.Model.EMail))
            {
                this.model.EMailFehler = "Diese E-Mail ist ungültig!";
                return false;
            }
            return true;
        }
    }
}
