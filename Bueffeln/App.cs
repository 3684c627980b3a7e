/*
 * Builds the application shell: the constructor installs implicit text-colour styles, loads saved
 * state and shows RootPage if a database file exists, else NoDbPage. Initialize registers services
 * once, then creates and updates the database on every call. OnStart and OnSleep act only when the
 * database exists. Web sync runs behind the progress overlay once RootPage has loaded, and
 * otherwise blocks the caller until it is done.
 */
using System;
using System.Resources;
using System.Threading.Tasks;
using Xamarin.Forms;

using Bueffeln.Model;
using Bueffeln.Views;
using Bueffeln.Overlays;
using Bueffeln.Controls;

namespace Bueffeln
{
    public class App : Application
    {
        /// <summary>
        /// Guards the one-time part of Initialize, so later calls skip the error-prompt hookup and
        /// service registration but still run database initialization.
        /// </summary>
        public static bool isInitialized = false;

        public App()
        {
            // Replaces the whole resource dictionary. Each style is added without a key, so it
            // acts as the implicit style for its target type.
            Current.Resources = new ResourceDictionary();
            Current.Resources.Add(CreateStyle(typeof(Label), Label.TextColorProperty, BueffelnHelper.GetStyle().DefaultText));
            // Implicit styles match only their exact TargetType, so the Label subclass
            // PercentageFontLabel needs its own entry to get the default text colour.
            Current.Resources.Add(CreateStyle(typeof(PercentageFontLabel), Label.TextColorProperty, BueffelnHelper.GetStyle().DefaultText));
            Current.Resources.Add(CreateStyle(typeof(Button), Button.TextColorProperty, BueffelnHelper.GetStyle().DefaultText));

            CurrentStateHandler.SetNetworkValues();
            BueffelnHelper.GetService<IFrageReihenfolgeHandler>().StatusLaden();

            if (BueffelnHelper.GetService<IDbFileHandler>().DatabaseExists())
            {
                // In-app purchases are initialized from the topics in the database, before the main
                // page is built.
                BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().Initialize();
                MainPage = new RootPage();
            }
            else
            {
                MainPage = new NoDbPage();
            }
        }

        Style CreateStyle(Type targetType, BindableProperty property, object value)
        {
            var style = new Style(targetType);
            style.Setters.Add(property, value);
            return style;
        }

        public static Bueffeln.Views.MainPage CurrentMainPage { get; set; }
        /// <summary>
        /// OnSleep reads MainPageModel.ViewKey whenever the database exists, so this must be
        /// assigned before the app first goes to sleep.
        /// </summary>
        public static MainPageModel MainPageModel { get; set; }

        /// <summary>
        /// Every call runs InitDatabase; only the first also wires the error prompt and registers
        /// services. The callback receives the database copy result after RunDbUpdates has
        /// finished, and it may be null.
        /// </summary>
        public static void Initialize(Action<Dtos.Enums.CopyDatabaseForMergeResult> actionAfterInitialize)
        {
            if (!isInitialized)
            {
                isInitialized = true;

                ExceptionHandler.AskUserToSendError = UnhandledExceptionHelper.ExceptionHandler_AskUserToSendError;

                Bueffeln.Logic.RegisterServices.Register();
            }

            // Db erstellen falls nicht vorhanden
            BueffelnHelper.GetService<IDbFileHandler>().InitDatabase((result) =>
            {
                // Datenbank Updates vornehmen
                BueffelnHelper.GetService<IUpdateHandler>().RunDbUpdates();

                actionAfterInitialize?.Invoke(result);
            });
        }

        protected override void OnStart()
        {
            // A text-to-speech failure is reported in the background and does not stop the rest of
            // the start sequence.
            try
            {
                BueffelnHelper.GetService<ITextToSpeech>().Init();
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReportBackgroundException(ex, "OnStart => ITextToSpeech failed");
            }

            if (BueffelnHelper.GetService<IDbFileHandler>().DatabaseExists())
            {
                if(!BueffelnHelper.Config().IsContainerApp())
                {
                    BueffelnHelper.GetService<ILicenseHandler>().CheckLicenseValid();
                }

                Bueffeln.Dtos.Logic.AccountInfo accountInfo = BueffelnHelper.GetService<IAccountHelper>().GetAccountInfo(true);

                // With a username but no token, the encrypted WebSyncPassword setting is decrypted
                // and used for one login. A reply starting with "Error: " stores no account data.
                // On either outcome the stored password is blanked, so the attempt is not repeated
                // on the next start. Wait blocks OnStart until the login returns.
                if (!string.IsNullOrEmpty(accountInfo.Username) && string.IsNullOrEmpty(accountInfo.Token))
                {
                    string pw = BueffelnHelper.GetService<ICryptoHandler>().Decrypt((string)BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue("WebSyncPassword", ""));
                    if (!string.IsNullOrEmpty(pw))
                    {
                        Task.Run(async () =>
                        {
                            string token = await BueffelnHelper.GetService<IWebServiceAccess>().IsLoginCorrect(accountInfo.Username, pw);
                            if (!token.Trim().StartsWith("Error: "))
                            {
                                BueffelnHelper.GetService<IAccountHelper>().SetAccountData(accountInfo.Username, token);
                            }
                            if (!string.IsNullOrEmpty(pw))
                            {
                                BueffelnHelper.GetService<ISettingsHandler>().SetAppPropertyValue("WebSyncPassword", "");
                            }
                        }).Wait();
                    }
                }

                var appVersion = BueffelnHelper.GetService<IAppVersionHandler>().GetVersionFromConfig();

                var settings = BueffelnHelper.GetSettings();
                settings.AnzahlStarts += 1;
                settings.LastAppStart = DateTime.Now;
                settings.LastAppVersion = appVersion;

                // Daten Updates
                BueffelnHelper.GetService<IUpdateHandler>().RunDataUpdates();

                if (!string.IsNullOrWhiteSpace(BueffelnHelper.GetSettings().WebSyncToken))
                {
                    DoWebSync();
                }
            }
        }

        protected override void OnSleep()
        {
            // State is saved and the connection closed only while the question view is showing; on
            // any other view, sleep leaves both untouched.
            if (BueffelnHelper.GetService<IDbFileHandler>().DatabaseExists()
                && MainPageModel.ViewKey == "FrageView")
            {
                BueffelnHelper.GetService<IFrageReihenfolgeHandler>().StatusSpeichern();
                BueffelnHelper.GetService<IDatabaseAccess>().CloseDbConnection();
            }
        }

        protected override void OnResume()
        {
            if (BueffelnHelper.GetService<IDbFileHandler>().DatabaseExists())
            {
                BueffelnHelper.GetService<IFrageReihenfolgeHandler>().StatusZuruecksetzen();
            }

            if (!string.IsNullOrWhiteSpace(BueffelnHelper.GetSettings().WebSyncToken))
            {
                DoWebSync();
                CheckFragenkatalogUpdate();
            }

            System.Threading.Thread.Sleep(80);
        }

        /// <summary>
        /// After RootPage has loaded, the sync is handed to the progress overlay and this method
        /// returns at once. Before that, the calling thread is blocked until the sync completes on
        /// the thread pool.
        /// </summary>
        void DoWebSync()
        {
            if(RootPage.PageLoaded)
            {
                OverlayHelper.LoadAsync(async () =>
                {
                    await DoWebSyncAsync();
                });
            }
            else
            {
                Task.Run(async () =>
                {
                    await DoWebSyncAsync();
                }).Wait();
            }
        }

        /// <summary>
        /// Requests server time without awaiting it, then syncs the active topic when one is set.
        /// Any exception thrown here is caught and dropped, so a failed sync does not propagate to
        /// OnStart or OnResume.
        /// </summary>
        async Task DoWebSyncAsync()
        {
            try
            {
                BueffelnHelper.GetService<IWebServiceAccess>().GetServerTimeAsync();
                var settings = BueffelnHelper.GetSettings();
                if (!string.IsNullOrEmpty(settings.AktivesThemaId))
                {
                    await BueffelnHelper.GetService<IWebSyncHandler>().DoAutomWebSyncAsync(settings.AktivesThemaId, false);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// A non-zero LetzteException code with a translation (e.g. 5 looks up "Error_Code_5")
        /// shows an error box, and only its yes action clears the code and runs the update check.
        /// Without a translation, the code is cleared and the check runs at once. A zero code goes
        /// straight to the check.
        /// </summary>
        public static void CheckFragenkatalogUpdate()
        {
            int ex = BueffelnHelper.GetSettings().LetzteException;
            if (ex != 0)
            {
                if (BueffelnHelper.GetService<ILanguageHandler>().TranslationExists("Error_Code_" + ex))
                {
                    OverlayHelper.ShowMessagebox(Dtos.Enums.MessageBoxType.ErrorMessage,
                            BueffelnHelper.Translate("Error_Title"), BueffelnHelper.Translate("Error_Code_" + ex),
                            () => { BueffelnHelper.GetSettings().LetzteException = 0; BueffelnHelper.GetService<IGuiFragenkatalogAktualisierenHandler>().CheckFragenkatalogUpdate(); }, null, null);
                }
                else
                {
                    BueffelnHelper.GetSettings().LetzteException = 0;
                    BueffelnHelper.GetService<IGuiFragenkatalogAktualisierenHandler>().CheckFragenkatalogUpdate();
                }
            }
            else
            {
                BueffelnHelper.GetService<IGuiFragenkatalogAktualisierenHandler>().CheckFragenkatalogUpdate();
            }
        }
    }
}
