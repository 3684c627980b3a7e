/*
 * Sends a forgotten-password request. The send command runs the web call on a background task,
 * which shows a toast with the outcome, clears the email and returns to the login area, while a
 * named lock keeps requests from overlapping.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using Bueffeln.Model;
using Xamarin.Forms;



namespace Bueffeln.ViewModel
{
    public class PwVergessenViewModel
    {
        public ICommand ShowLoginAreaCommand { get; set; }
        public ICommand SendenCommand { get; set; }
        public PwVergessenModel Model { get; private set; }


        public PwVergessenViewModel()
        {
            Model = new PwVergessenModel();
            
            //Commands
            this.ShowLoginAreaCommand = new Command(this.ShowLoginAreaEvent);
            this.SendenCommand = new Command(this.PwVergessenEvent);
        }
        protected async Task DoPwVergessen()
        {
            // An empty or null email stops here, before any lock is taken.
            if(String.IsNullOrEmpty(Model.Email))
            {
                RootPage.ShowToast("Kein Benutzername oder E-Mail eingegeben!");
                return;
            }
            string lockKey = "PwVergessenEvent";
            var lockHandler = BueffelnHelper.GetService<ILockHandler>();
            // If another request already holds this key, nothing happens and no message is shown.
            bool gotLock = lockHandler.GetLock(lockKey);
            if (gotLock)
            {
                try
                {
                    var webService = BueffelnHelper.GetService<IWebServiceAccess>();
                    var result = await webService.PasswortVergessen(Model.Email.Trim());
                    // Trimming and lowercasing mean a reply such as " OK " counts as success.
                    if (result.Trim().ToLower() == "ok")
                    {
                        RootPage.ShowToast("Wurde versendet");
                    }
                    else
                    {
                        RootPage.ShowToast("Senden nicht möglich, später noch ein Mal probieren");
                    }
                    // Reached on both outcomes, so the field clears either way.
                    this.Model.Email = "";
                    StartViewModel.ShowLoginAreaAction();

                }
                finally
                {
                    // Runs even if the web call throws, so later requests can take the lock again.
                    lockHandler.ReleaseLock(lockKey);
                }

            }

        }

        protected void PwVergessenEvent()
        {
            // The returned task is not awaited.
            Task.Run(() => DoPwVergessen());


        }

        protected void ShowLoginAreaEvent(object obj)
        {
            StartViewModel.ShowLoginAreaAction?.Invoke();
        }
    }
}
