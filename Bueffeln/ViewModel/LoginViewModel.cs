/*
 * Runs the login form: checks the typed username, password and network state, then verifies the
 * credentials with the web service under a named lock. On success it stores the account data and
 * the tester flag, downloads subscribed topics and syncs purchases, and the host's CloseViewAction
 * closes the view only after that sync. A failure reply leads to the password-change overlay, a
 * not-activated message or a wrong-credentials message. The other commands close the view, open
 * the legal overlay or switch to the forgotten-password or registration area.
 */
using Bueffeln.Connectoren;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Menu;
using Bueffeln.Overlays;
using Bueffeln.Views;
using Bueffeln.Model;
using System;
using System.Net.Http;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Bueffeln.ViewModel
{
    public class LoginViewModel
    {
        /// <summary>
        /// Set by the hosting view. It is invoked null-safely on cancel and after the purchase
        /// sync, so with no handler set, neither closes anything.
        /// </summary>
        public Action CloseViewAction { get; set; }

        public LoginViewModel()
        {
            Model = new LoginModel();

            // The handler is never removed, so every instance stays subscribed to SetLoginName.
            LoginViewConnector.SetLoginName += (sender, e) => Model.Benutzername = e;

            // The class has no property-change notification, so the commands must exist before the
            // view binds to them.
            InitCommands();
        }

        public LoginModel Model { get; private set; }

        public ICommand LoginCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public ICommand ShowKennwortVergessenAreaCommand { get; set; }

        public ICommand ShowRegistrierenAreaCommand { get; set; }

        public ICommand ShowRechtlichesCommand { get; set; }

        private void InitCommands()
        {
            LoginCommand = new Command(LoginEvent);

            ShowKennwortVergessenAreaCommand = new Command(ShowKennwortVergessenAreaEvent);

            ShowRegistrierenAreaCommand = new Command(ShowRegistrierenAreaEvent);

            CancelCommand = new Command(CancelEvent);

            // ShowRechtliches takes no parameter, so the parameterless Command overload is used
            // and any command parameter is dropped.
            ShowRechtlichesCommand = new Command(ShowRechtliches);
        }

        private void CancelEvent(object obj)
        {
            CloseViewAction?.Invoke();
        }

        /// <summary>
        /// Overlay errors are reported rather than thrown; the message box is attempted first and
        /// its own failure ignored so reporting still happens.
        /// </summary>
        private void ShowRechtliches()
        {
            try
            {
                OverlayHelper.ThrowShowOverlayCalledEvent(nameof(RechtlichesViewOverlay));
            }
            catch (Exception ex)
            {
                try
                {
                    OverlayHelper.ShowMessagebox(MessageBoxType.Error, BueffelnHelper.Translate("Fehler"), BueffelnHelper.Translate("ErneutVersuchen"));
                }
                catch { }

                ExceptionHandler.ReportBackgroundException(ex, "Error on ShowRechtliches!");
            }
        }

        protected virtual void ShowKennwortVergessenAreaEvent(object obj)
        {
            // Delegates to a static action on StartViewModel; nothing happens if the start view
            // has not set it.
            StartViewModel.ShowPwVergessenAreaAction?.Invoke();
        }

        protected virtual void ShowRegistrierenAreaEvent(object obj)
        {
            try
            {
                // If the login view is hosted in the register view, registration opens as an
                // overlay; otherwise the start view switches area.
                if (CalledFrom.RegisterView.ToString() == App.MainPageModel.ViewKey)
                {
                    OverlayHelper.ThrowShowOverlayCalledEvent(nameof(RegisterViewOverlay));
                }
                else
                {
                    StartViewModel.ShowRegisterAreaAction?.Invoke();
                }
            }
            catch (Exception ex)
            {
                try
                {
                    OverlayHelper.ShowMessagebox(MessageBoxType.Error, BueffelnHelper.Translate("Fehler"), BueffelnHelper.Translate("ErneutVersuchen"));
                }
                catch { }

                ExceptionHandler.ReportBackgroundException(ex, "Error on ShowRegistrierenAreaEvent!");
            }
        }

        /// <summary>
        /// Each early return unlocks the login button, since the view locks it on tap.
        /// </summary>
        protected virtual void LoginEvent(object obj)
        {
            try
            {
                // The null check must come first because Trim on null would throw. A
                // whitespace-only name such as "   " trims to "" and counts as missing.
                if (Model.Benutzername == null || string.IsNullOrEmpty(Model.Benutzername.Trim()))
                {
                    RootPage.ShowToast("Kein Benutzername angegeben!");
                    Model.LoginButtonLocked = false;
                    return;
                }
                // The password is not trimmed, so a password of only spaces passes this check.
                if (string.IsNullOrEmpty(Model.Kennwort))
                {
                    RootPage.ShowToast("Kein Kennwort angegeben!");
                    Model.LoginButtonLocked = false;
                    return;
                }

                // Only Internet and ConstrainedInternet get past the following check.
                var networkCurrent = Connectivity.NetworkAccess;
                // Local-only or unknown access counts as offline, because the check needs the web
                // service.
                if (networkCurrent == NetworkAccess.Local || networkCurrent == NetworkAccess.None || networkCurrent == NetworkAccess.Unknown)
                {
                    RootPage.ShowToast("Kein Internet verfügbar!");
                    Model.LoginButtonLocked = false;
                    return;
                }

                var lockKey = "LoginEvent";
                // If another login is running GetLock fails and nothing happens; the button lock
                // is then not released here.
                if (BueffelnHelper.GetService<ILockHandler>().GetLock(lockKey))
                {
                    // The finally block below always releases the lock and unlocks the button,
                    // whatever the reply and even if a call throws.
                    OverlayHelper.LoadAsync(async () =>
                     {
                         try
                         {
                             var result = await BueffelnHelper.GetService<IWebServiceAccess>().IsLoginCorrect(Model.Benutzername, Model.Kennwort);

                             // The service signals failure by a reply starting "Error: "; any
                             // other reply is treated as account data for SetAccountData.
                             if (!result.Trim().StartsWith("Error: "))
                             {
                                 // Account data is stored first; the tester query and the topic
                                 // download run after it, in sequence.
                                 BueffelnHelper.GetService<IAccountHelper>().SetAccountData(Model.Benutzername, result);

                                 string resultIstTester = await BueffelnHelper.GetService<IWebServiceAccess>().IsTester();
                                 // The comparison ignores case, so "True" or "true" makes the user
                                 // a tester; any other reply, such as "1", clears the flag.
                                 BueffelnHelper.GetSettings().IsTester = resultIstTester.ToUpper() == "TRUE";

                                 await BueffelnHelper.GetService<IThemenHinzufuegenViewHelper>().DownloadSubscribedThemen();
                                 // RestoreWebPurchase starts its own loading task and returns at
                                 // once. The lock is therefore released before the purchase sync
                                 // ends.
                                 RestoreWebPurchase();
                             }
                             else
                             {
                                 // "Error: Change" means the password must be changed; login
                                 // continues with topic download and purchase sync once that
                                 // succeeds.
                                 if (result == "Error: Change")
                                 {
                                     // "Error: Change" is matched exactly, without trimming or
                                     // case folding, unlike the activation check below. The static
                                     // connector fields carry the name and old password to the
                                     // password-change view.
                                     PasswortAendernConnector.Benutzername = Model.Benutzername;
                                     PasswortAendernConnector.PasswordOld = Model.Kennwort;
                                     // Repeats only the download-and-sync part of the success
                                     // path. Account data and the tester flag are not set here
                                     // after the password change.
                                     PasswortAendernConnector.ActionAfterPasswortGeaendert = async () =>
                                     {
                                         await BueffelnHelper.GetService<IThemenHinzufuegenViewHelper>().DownloadSubscribedThemen();
                                         RestoreWebPurchase();
                                     };

                                     // The loading overlay is hidden first. The caller is recorded
                                     // before the password view is shown, so that view can tell it
                                     // was opened from login.
                                     OverlayHelper.ThrowHideOverlayCalledEvent();
                                     CalledFromConnector.SetCalledFrom(nameof(PasswortAendernView), CalledFrom.LoginView);
                                     OverlayHelper.ThrowShowOverlayCalledEvent(nameof(PasswortAendernView));
                                 }
                                 else
                                 {
                                     // The loading overlay is hidden so the message box that
                                     // follows is not covered.
                                     OverlayHelper.ThrowHideOverlayCalledEvent();

                                     // Compared without case after trimming, so only this exact
                                     // text shows the not-yet-activated message.
                                     if (result.Trim().ToLower() == "Error: Der Benutzer ist noch nicht aktiviert!".ToLower())
                                     {
                                         OverlayHelper.ShowMessagebox(MessageBoxType.Error, "Büffeln-Login", BueffelnHelper.Translate("LoginView_NochnichtFreigeschaltet"), null, null, null, true);
                                     }
                                     else
                                     {
                                         // The password is cleared only for wrong credentials, not
                                         // for the not-activated case.
                                         Model.Kennwort = string.Empty;
                                         OverlayHelper.ShowMessagebox(MessageBoxType.Error, "Büffeln.Net Login", "Ein Login ist nicht möglich. Der Benutzername oder das Kennwort ist falsch.", null, null, null, true);
                                     }
                                 }
                             }
                         }
                         finally
                         {
                             BueffelnHelper.GetService<ILockHandler>().ReleaseLock(lockKey);
                             Model.LoginButtonLocked = false;
                         }
                     });
                }
            }
            catch (Exception ex)
            {
                // This catch covers only what runs before the async block is handed to LoadAsync.
                // The username is added to the report when one was entered.
                var user = Model.Benutzername;
                if (user != null) {
                    ExceptionHandler.ReportBackgroundException(ex, "Error on LoginEvent! User: " + user);
                }
                else
                {
                    ExceptionHandler.ReportBackgroundException(ex, "Error on LoginEvent!");
                }
            }
        }

        /// <summary>
        /// The view closes only after the purchase sync completes.
        /// </summary>
        protected void RestoreWebPurchase()
        {
            // If SyncPurchasesAsync throws, CloseViewAction is never reached and the view stays
            // open.
            OverlayHelper.LoadAsync(async () =>
            {
                await BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().SyncPurchasesAsync();
                CloseViewAction?.Invoke();
            });
        }
    }
}
