/*
 * Drives the detail panel for one topic. It loads the topic locally by id, from the webservice, or
 * from the navigation source, and fills the bound model with the description, banner, price and
 * purchase state. It also handles the start and buy buttons. Init starts SetCurrentThemaAsync in
 * the background, which calls SetProductInfos, LoadBeschreibung and SetBanner in turn. StartEvent
 * either activates a downloaded topic or fetches file info and hands over to DownloadAction, while
 * KaufenEvent buys and calls SetProductPurchased. The fields isPurchased, dbDownloaded and
 * dbDownloadRunning are shared state that choose button texts and which path StartEvent takes.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using Bueffeln.Controls;
using Bueffeln.Menu;
using Xamarin.Forms;
using Bueffeln.Views;
using Bueffeln.Connectoren;
using Bueffeln.Dtos.Webservice;
using Bueffeln.Dtos.Exceptions;
using Bueffeln.Shared;
using System.Net;

namespace Bueffeln.ViewModel
{
    public class ThemaInfoViewModel
    {
        /// <summary>
        /// Set by SetProductInfos and SetProductPurchased. KaufenEvent returns early while it is
        /// true, and the timer at the end of DownloadAction uses it to choose between the test and
        /// learn texts.
        /// </summary>
        protected bool isPurchased = false;
        /// <summary>
        /// Whether the topic database is on the device. It is read from IThemaAccess in
        /// SetCurrentThemaAsync and set to true after a successful DownloadAction. While true,
        /// StartEvent opens the topic instead of downloading it.
        /// </summary>
        private bool dbDownloaded = false;
        /// <summary>
        /// True from the start of a download until its finally block. While set, Init only locks
        /// the button and StartEvent ignores taps.
        /// </summary>
        private bool dbDownloadRunning = false;
        private ThemaInfoView view;
        /// <summary>
        /// Topic id to show. When non-empty, SetCurrentThemaAsync loads exactly this topic and then
        /// clears it, so the next load falls back to the navigation source.
        /// </summary>
        public string CurrentThemaId { get; set; }
        /// <summary>
        /// Static one-shot callback that runs on the main thread after a topic has loaded and is
        /// then cleared. ThemenAuswahlViewModel assigns it to scroll to the tapped element.
        /// </summary>
        public static Action ActionAfterLoadView { get; set; }

        public Bueffeln.Model.ThemaInfoModel Model { get; private set; }

        public Action CloseViewAction { get; set; }
        /// <summary>
        /// Invoked with true when a download starts and with false after it completes successfully.
        /// </summary>
        public Action<bool> DownloadStateChangingAction { get; set; }

        /// <summary>
        /// Topic last loaded by SetCurrentThemaAsync. The command handlers read it, so they rely on
        /// a load having finished first.
        /// </summary>
        public Bueffeln.Dtos.Database.Thema CurrentThema { get; private set; }

        /// <summary>
        /// Keeps the view so loads and downloads can call SetKapitelAuswahlContent, then creates a
        /// fresh model and wires the commands. No data is loaded until Init runs.
        /// </summary>
        public ThemaInfoViewModel(ThemaInfoView view)
        {
            this.view = view;
            this.Model = new Model.ThemaInfoModel();
            InitCommands();
        }

        public void Init()
        {
            // A running download keeps its state. Instead of reloading, the button is locked and
            // shows the learn text.
            if (!dbDownloadRunning)
            {
                // The load runs off the UI thread. SetCurrentThemaAsync is async void, so this
                // task ends at the method's first await, and the method catches its own failures
                // inside its try block.
                Task.Run(() =>
                {
                    SetCurrentThemaAsync();
                });
            }
            else
            {
                if (this.Model != null)
                {
                    this.Model.ButtonLock = true;
                    this.Model.ButtonText = BueffelnHelper.Translate("ThemaView_Lernen");
                }
            }
        }

        private void LoadBeschreibung(Dtos.Database.Thema currentThema)
        {
            var fullDescription = $"{currentThema.Beschreibung}" +
                Environment.NewLine + Environment.NewLine +
                $"{currentThema.Copyright}" +
                Environment.NewLine +
                $"v.{BueffelnHelper.GetService<IAppVersionHandler>().GetVersionFromConfig()}";
            this.Model.Beschreibung = BueffelnHelper.GetService<IBbCodeConverter>().ConvertBBCodeToText(
                fullDescription, null, false);
        }

        /// <summary>
        /// Model.SetCurrentThema acts as a reentrancy flag. A second call while a load is running
        /// returns at once, and finally clears the flag even when loading fails.
        /// </summary>
        private async void SetCurrentThemaAsync()
        {
            if (this.Model.SetCurrentThema)
            {
                return;
            }
            this.Model.SetCurrentThema = true;
            // Both buttons are hidden while loading. Finally shows the main button again, and only
            // SetProductInfos shows the buy button, for topics that are not purchased.
            this.Model.ButtonVisible = false;
            this.Model.KaufenButtonVisible = false;

            Dtos.Database.Thema currentThema = null;
            try
            {
                this.Model.ButtonLock = true;
                // With an explicit id, the local database is tried first, and the webservice is
                // the fallback for topics not on the device.
                if (!string.IsNullOrEmpty(this.CurrentThemaId))
                {
                    currentThema = BueffelnHelper.GetService<IThemaAccess>().GetThema(this.CurrentThemaId);
                    if (currentThema == null)
                    {
                        currentThema = await BueffelnHelper.GetService<IThemenHinzufuegenViewHelper>().GetThemaInfoFromWebservice(this.CurrentThemaId);
                        this.view.SetKapitelAuswahlContent();
                    }
                }
                else
                {
                    // Without an id, ThemaViewConnector.ThemaId is used only when the learn view
                    // was reached from the topic list or a topic download. If that case does not
                    // apply or finds nothing, the parameterless GetThema supplies the topic.
                    if (CalledFromConnector.GetCalledFrom(nameof(LernenView)) == CalledFrom.FromThemenAuswahlView ||
                        CalledFromConnector.GetCalledFrom(nameof(LernenView)) == CalledFrom.FromThemaDownload)
                    {
                        if (!string.IsNullOrEmpty(ThemaViewConnector.ThemaId))
                        {
                            currentThema =
                                BueffelnHelper.GetService<IThemaAccess>().GetThema(ThemaViewConnector.ThemaId);
                        }
                    }
                    if (currentThema == null)
                    {
                        currentThema = BueffelnHelper.GetService<IThemaAccess>().GetThema();
                    }
                    this.view.SetKapitelAuswahlContent();
                }

                // If no lookup found a topic, reading obj_id throws here, and the general catch
                // reports it before CurrentThema is replaced.
                this.dbDownloaded = BueffelnHelper.GetService<IThemaAccess>().IsDbDownloaded(currentThema.obj_id);

                CurrentThema = currentThema;
                // Placeholder texts that SetProductInfos replaces once the purchase state and
                // price are known.
                this.Model.ButtonText = BueffelnHelper.Translate("ThemaView_Loading");
                this.Model.KaufenLabelText = BueffelnHelper.Translate("ThemaView_Loading");

                // SetProductInfos is async void and is not awaited, so the description and banner
                // are set while the price and purchase checks are still running.
                SetProductInfos(currentThema);
                
                LoadBeschreibung(currentThema);
                
                SetBanner(currentThema);

                // Cleared after SetBanner, so SetBanner still sees the id of this load.
                this.CurrentThemaId = null;
                
                // The callback is consumed once on the UI thread, so a later reload does not run
                // it again.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ActionAfterLoadView?.Invoke();
                    ActionAfterLoadView = null;
                });
            }
            catch (ConnectionNotPossibleException)
            {
                // A failed webservice connection is shown to the user. Any other exception is only
                // reported as a background exception.
                OverlayHelper.ShowMessagebox(
                    Dtos.Enums.MessageBoxType.CancelOk,
                    BueffelnHelper.Translate("PO_Verbindungsfehler" ),
                    BueffelnHelper.Translate("PO_VerbindungsfehlerText"));
            }
            catch (Exception e)
            {
                ExceptionHandler.ReportBackgroundException(e, nameof(ThemaInfoViewModel) + ".SetCurrentThemaAsync");

            }
            finally
            {
                // Runs on success and failure alike, so the main button reappears and the next
                // Init can load again.
                this.Model.ButtonVisible = true;
                this.Model.SetCurrentThema = false;
            }
        }

        /// <summary>
        /// Returns early while CurrentThemaId is non-empty. Because SetCurrentThemaAsync calls this
        /// before clearing the id, the banner is only set for topics loaded without an explicit id.
        /// Container apps show the topic's own banner; other apps show a background image from
        /// config.
        /// </summary>
        private void SetBanner(Dtos.Database.Thema currentThema)
        {
            if (!string.IsNullOrEmpty(this.CurrentThemaId))
            {
                return;
            }
            if (BueffelnHelper.GetService<IConfigurationHandler>().IsContainerApp())
            {
                this.Model.BueffelImage = BueffelnHelper.GetService<IThemaAccess>().LoadThemaBanner1(currentThema.obj_id);
            }
            else
            {
                this.Model.BueffelImage = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("LernometerBackground.jpg");
            }
        }

        /// <summary>
        /// Works out the purchase state and sets the buy label, buy button visibility and main
        /// button text. A locally recorded full version counts as purchased without asking the
        /// store. Otherwise a connection is required, the store is asked, and if the answer is
        /// still not purchased, purchases are synced and the local check is repeated. When the
        /// price cannot be loaded it stays "N/A". Every exit path, including the early return,
        /// unlocks the button in finally.
        /// </summary>
        protected async void SetProductInfos(Dtos.Database.Thema currentThema)
        {
            try
            {
                string iapKey = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().CreateIAPKey(currentThema);
                if (BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().IsVollversion(currentThema))
                {
                    this.isPurchased = true;
                }
                else
                {
                    // Offline and not a local full version: the user is told, and the button shows
                    // the retry text. StartEvent recognizes that text and answers by calling this
                    // method again.
                    if (!CurrentStateHandler.CurrentState.IsConnected)
                    {
                        OverlayHelper.ShowMessagebox(
                            Dtos.Enums.MessageBoxType.CancelOk, 
                            currentThema.Bezeichnung, 
                            BueffelnHelper.Translate("ThemaView_MsgNoInternet"));
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            this.Model.ButtonText = BueffelnHelper.Translate("ThemaView_Retry");
                        });
                        return;
                    }
                    this.isPurchased =
                        await BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().IsProductPurchasedAsync(iapKey);
                }
                // Not purchased so far: purchases are synced, and the local full-version check is
                // asked again afterwards.
                if (!this.isPurchased)
                {
                    await BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().SyncPurchasesAsync();
                    this.isPurchased = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().IsVollversion(currentThema);
                }

                if (this.isPurchased)
                {
                    // Purchased: the buy label shows bought and the buy button is hidden. The main
                    // button reads learn when the database is on the device, otherwise download.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.Model.KaufenLabelText = BueffelnHelper.Translate("ThemaView_KaufenLabel_Gekauft");
                        this.Model.KaufenButtonVisible = false;
                        if (dbDownloaded)
                        {
                            this.Model.ButtonText = dbDownloaded
                                ? BueffelnHelper.Translate("ThemaView_Lernen")
                                : BueffelnHelper.Translate("ThemaView_Herunterladen");
                        }
                        else
                        {
                            this.Model.ButtonText = dbDownloaded
                                ? BueffelnHelper.Translate("ThemaView_Lernen")
                                : BueffelnHelper.Translate("ThemaView_Herunterladen");
                        }
                    });
                }
                else
                {
                    // "N/A" remains the price when loading fails. KaufenEvent compares the label
                    // with this same formatted text to detect a missing price, and the retry
                    // dialog reruns this method.
                    string preis = "N/A";
                    try
                    {
                        preis = await BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().LoadPriceAsync(iapKey);
                    }
                    catch (Exception)
                    {
                        OverlayHelper.ShowMessagebox(
                            Dtos.Enums.MessageBoxType.RetryCancel,
                            BueffelnHelper.Translate("ThemaView_VerbindungsFehlerHeader"),
                            BueffelnHelper.Translate("ThemaView_VerbindungsFehler"), () =>
                            {
                                this.SetProductInfos(currentThema);
                            });
                    }
                    this.Model.KaufenLabelText = 
                        string.Format(BueffelnHelper.Translate("ThemaView_KaufenLabel_Preis"),preis);
                    this.Model.KaufenButtonVisible = true;

                    // If the database is downloaded, a topic that is not free shows the test text
                    // and a free one shows learn. If it is not downloaded, the free-download text
                    // is shown.
                    if (dbDownloaded)
                    {
                        if (!BueffelnHelper.GetService<IThemaAccess>().ThemaKostenlos(currentThema))
                        {
                            this.Model.ButtonText = BueffelnHelper.Translate("ThemaView_Testen");
                        }
                        else
                        {
                            this.Model.ButtonText = BueffelnHelper.Translate("ThemaView_Lernen");
                        }
                    }
                    else
                    {
                        this.Model.ButtonText = BueffelnHelper.Translate("ThemaView_KostenlosHerunterladen");
                    }
                }
            }
            catch (Exception e)
            {
                // After any failure, the button text is still chosen from the download and free
                // state. isPurchased keeps whatever value was set before the error.
                ExceptionHandler.HandleException(e, BueffelnHelper.Translate("ThemaView_ErrorOnLoading"));
                if (dbDownloaded)
                {
                    if (!BueffelnHelper.GetService<IThemaAccess>().ThemaKostenlos(currentThema))
                    {
                        this.Model.ButtonText = BueffelnHelper.Translate("ThemaView_Testen");
                    }
                    else
                    {
                        this.Model.ButtonText = BueffelnHelper.Translate("ThemaView_Lernen");
                    }
                }
                else
                {
                    // Not downloaded: a topic that is neither free nor purchased shows the
                    // free-download text, and any other topic shows plain download.
                    if ((!BueffelnHelper.GetService<IThemaAccess>().ThemaKostenlos(currentThema)) && (!isPurchased))
                    {
                        this.Model.ButtonText = BueffelnHelper.Translate("ThemaView_KostenlosHerunterladen");
                    }
                    else
                    {
                        this.Model.ButtonText = BueffelnHelper.Translate("ThemaView_Herunterladen");
                    }
                }
            }
            finally
            {
                this.Model.ButtonLock = false;
            }
        }

        public ICommand StartCommand { get; set; }
        public ICommand KaufenCommand { get; set; }

        /// <summary>
        /// Virtual so that a derived view model can bind other handlers. It runs from the base
        /// constructor, before any derived constructor body.
        /// </summary>
        protected virtual void InitCommands()
        {
            this.StartCommand = new Command(StartEvent);
            this.KaufenCommand = new Command(KaufenEvent);
        }

        /// <summary>
        /// Buy handler. It leaves if the topic is already purchased, requires a connection, and
        /// refuses to buy while the label still shows the N/A price, offering to reload the product
        /// infos instead. The purchase runs only when the named lock is obtained, and the lock is
        /// released in finally once the purchase ends.
        /// </summary>
        private void KaufenEvent(object obj)
        {
            if (isPurchased)
            {
                return;
            }

            Dtos.Database.Thema currentThema = this.CurrentThema;
            if (!CurrentStateHandler.CurrentState.IsConnected)
            {
                OverlayHelper.ShowMessagebox(
                    Dtos.Enums.MessageBoxType.CancelOk,
                    currentThema.Bezeichnung,
                    BueffelnHelper.Translate("ThemaView_MsgNoInternet"));
                return;

            }

            var kaufenText = this.Model.KaufenLabelText;
            // Rebuilds the label text that SetProductInfos writes when the price lookup failed, so
            // an equal label means no price is known.
            var preisplaceholder = string.Format(
                BueffelnHelper.Translate("ThemaView_KaufenLabel_Preis"), "N/A");
            if (kaufenText == preisplaceholder)
            {
                OverlayHelper.ShowMessagebox(
                    Dtos.Enums.MessageBoxType.RetryCancel,
                    BueffelnHelper.Translate("ThemaView_VerbindungsFehlerHeader"),
                    BueffelnHelper.Translate("ThemaView_VerbindungsFehler"),
                    () =>
                    {
                        this.SetProductInfos(currentThema);
                    });

                return;
            }

            string lockKey = nameof(KaufenEvent);
            
            if (BueffelnHelper.GetService<ILockHandler>().GetLock(lockKey))
            {
                OverlayHelper.LoadAsync(async () =>
                {
                    try
                    {
                        TaskCompletionSource<bool> tcsResult = new TaskCompletionSource<bool>();
                        var iap = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>();
                        string iapKey = iap.CreateIAPKey(currentThema);
                        Dtos.Logic.InAppPurchaseResult result = null;

                        // BuyAsync is started on the main thread. The TaskCompletionSource lets
                        // the background overlay task wait for its result. If BuyAsync throws,
                        // the exception is passed on to the awaiting task.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            try
                            {
                                result = await iap.BuyAsync(iapKey);
                                tcsResult.SetResult(true);
                            }
                            catch (Exception ex)
                            {
                                tcsResult.SetException(ex);
                            }
                        });
                        // Waiting here turns a BuyAsync failure into an exception in this task,
                        // which the catch below handles. The lock is still released in finally.
                        await tcsResult.Task;

                        // result is assigned before SetResult is called, so it is set by the time
                        // the await above resumes.
                        if (result.Purchased)
                        {
                            this.SetProductPurchased(currentThema);
                            // Only a result message equal to this fixed text is shown on the
                            // success path; other success messages stay silent.
                            if (result.Message == "Das Produkt wurde bereits gekauft")
                            {
                                OverlayHelper.ShowMessagebox(
                                    Dtos.Enums.MessageBoxType.CancelOk,
                                    BueffelnHelper.Translate("ThemaView_InAppKauf"),
                                    result.Message);
                            }

                            // After a successful purchase, StartEvent runs right away, so the
                            // topic opens or its download starts.
                            this.StartEvent(new object());
                        }
                        else
                        {
                            OverlayHelper.ShowMessagebox(
                                Dtos.Enums.MessageBoxType.CancelOk,
                                BueffelnHelper.Translate("ThemaView_InAppKauf"),
                                result.Message);
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.HandleException(e, BueffelnHelper.Translate("MsgThemaKaufen_Fehler"));
                    }
                    finally
                    {
                        BueffelnHelper.GetService<ILockHandler>().ReleaseLock(lockKey);
                    }
                });
            }
        }

        /// <summary>
        /// Records the purchase in memory, in the menu, in the labels and in the settings. The key
        /// built from InAppId is stored and the topic is added to the full versions, then a
        /// purchase sync starts in the background. The main button reads learn if the database is
        /// downloaded, otherwise the free-download text.
        /// </summary>
        protected void SetProductPurchased(Dtos.Database.Thema currentThema)
        {
            this.isPurchased = true;
            MenuHelper.ReloadMenu?.Invoke();
            this.Model.KaufenLabelText = BueffelnHelper.Translate("ThemaView_KaufenLabel_Gekauft");
            this.Model.KaufenButtonVisible = false;
            if (dbDownloaded)
            {
                this.Model.ButtonText = dbDownloaded 
                    ? BueffelnHelper.Translate("ThemaView_Lernen")
                    : BueffelnHelper.Translate("ThemaView_KostenlosHerunterladen");
            }
            else
            {
                this.Model.ButtonText = dbDownloaded
                    ? BueffelnHelper.Translate("ThemaView_Lernen")
                    : BueffelnHelper.Translate("ThemaView_KostenlosHerunterladen");
            }
            string key = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().CreateIAPKey(currentThema.InAppId);
            BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().AddIAPKeyToSettings(key);
            BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().AddThemaToVollversionen(currentThema);
            // Not awaited, so errors from the sync do not reach this method.
            Task.Run(async () => {await BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().SyncPurchasesAsync();});
        }

        /// <summary>
        /// Main button handler with paths checked in order. The retry text reruns SetProductInfos.
        /// A downloaded database makes the topic active and opens it. Otherwise, if connected, file
        /// info is fetched and DownloadAction starts. Taps during a running download are ignored.
        /// </summary>
        protected void StartEvent(object obj)
        {
            Dtos.Database.Thema currentThema = this.CurrentThema;

            // Compares against the translated retry label that SetProductInfos sets when offline.
            if (this.Model.ButtonText == BueffelnHelper.Translate("ThemaView_Retry"))
            {
                this.SetProductInfos(currentThema);
                this.Model.ButtonLock = false;
                return;
            }

            if (dbDownloadRunning)
            {
                return;
            }

            if (dbDownloaded)
            {
                // The settings, configuration and daily scores switch to this topic inside the
                // overlay, and errors in that step are ignored. The second callback opens the
                // topic view.
                OverlayHelper.LoadAsync(() =>
                {
                    try
                    {
                        // Written first because ChangeConfigurationThema reads the id back from
                        // the settings.
                        BueffelnHelper.GetSettings().AktivesThemaId = currentThema.obj_id;
                        ThemaViewConnector.ThemaId = currentThema.obj_id;
                        BueffelnHelper.GetService<IConfigurationHandler>().ChangeConfigurationThema(BueffelnHelper.GetSettings().AktivesThemaId);
                        BueffelnHelper.GetService<IScoreHandler>().RecalculateTageswerte();
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        this.Model.ButtonLock = false;
                    }
                },() =>
                {
                    MenuHelper.OpenThemaView(currentThema.obj_id, currentThema.Bezeichnung);
                });
                return;
            }

            if (!CurrentStateHandler.CurrentState.IsConnected)
            {
                // The dialog callback unlocks the button again.
                OverlayHelper.ShowMessagebox(
                    Dtos.Enums.MessageBoxType.CancelOk,
                    currentThema.Bezeichnung,
                    BueffelnHelper.Translate("ThemaView_MsgNoInternet"),
                    () =>
                    {
                        this.Model.ButtonLock = false;
                    });
                return;
            }


            // The named lock keeps repeated taps from starting several file-info requests at once.
            string lockKey = "DbDownloadStartEvent";
            if (BueffelnHelper.GetService<ILockHandler>().GetLock(lockKey))
            {
                Task.Run(async () =>
                {
                    try
                    {
                        WebServiceDbFileInfoResult result = null;
                        int counter = 0;
                        // Asks at most five times, with counter running from 1 to 5, until a file
                        // path comes back. An answer with an error message but no path keeps the
                        // loop going.
                        while (string.IsNullOrEmpty(result?.FilePath) && counter < 5)
                        {
                            counter++;
                            result = await BueffelnHelper.GetService<IWebServiceAccess>().GetDbFileInfoAsync(currentThema.obj_id, true);
                        }

                        // A service error message takes precedence over the missing-path check.
                        if (!string.IsNullOrEmpty(result?.ErrorMessage))
                        {
                            OverlayHelper.ShowMessagebox(
                                Dtos.Enums.MessageBoxType.CancelOk,
                                currentThema.Bezeichnung,
                                result?.ErrorMessage);
                            return;
                        }

                        // Five answers without a path are reported to the user as no connection.
                        if (string.IsNullOrEmpty(result?.FilePath))
                        {
                            OverlayHelper.ShowMessagebox(
                                Dtos.Enums.MessageBoxType.CancelOk,
                                currentThema.Bezeichnung,
                                BueffelnHelper.Translate("ThemaView_MsgNoInternet"));
                            return;
                        }

                        if (!string.IsNullOrEmpty(result.ErrorMessage))
                        {
                            ExceptionHandler.HandleException(new Exception(result.ErrorMessage), "");
                        }

                        // Stored on the model because DownloadAction reads the path, size and date
                        // from there.
                        this.Model.FileSize = result.FileSize;
                        this.Model.FilePath = result.FilePath;
                        this.Model.CreationFileDate = result.CreationFileDate;

                        // FileSize is divided by 1,000,000 and formatted with N2. For example,
                        // 12,345,678 bytes gives 12.35, with separators from the current culture.
                        string message =
                            string.Format(BueffelnHelper.Translate("ThemaView_MsgDownload"),
                                (this.Model.FileSize / (1000.0 * 1000.0)).ToString("N2"));
                        if (!CurrentStateHandler.CurrentState.WifiEnabled)
                        {
                            message += "\n\n" + BueffelnHelper.Translate("ThemaView_MsgNoInternet");
                        }

                        // DownloadAction is async void, so this lock is released once
                        // DownloadAction reaches its first await. DownloadAction holds its own
                        // lock.
                        this.DownloadAction(currentThema);
                    }
                    finally
                    {
                        BueffelnHelper.GetService<ILockHandler>().ReleaseLock(lockKey);
                    }
                });
            }
        }

        /// <summary>
        /// Downloads the topic database with progress reporting. It requires a connection or Wi-Fi
        /// and a named lock. On success it marks the topic downloaded, notifies listeners,
        /// refreshes the product infos and reloads the chapter content. Read errors, web errors and
        /// other errors hide the progress bar and show a message, and a full disk is detected from
        /// the exception message text.
        /// </summary>
        private async void DownloadAction(Bueffeln.Dtos.Database.Thema currentThema)
        {
            // Leaves only when both flags are false.
            if (!CurrentStateHandler.CurrentState.IsConnected && !CurrentStateHandler.CurrentState.WifiEnabled)
            {
                OverlayHelper.ShowMessagebox(
                    Dtos.Enums.MessageBoxType.CancelOk,
                    currentThema.Bezeichnung,
                    BueffelnHelper.Translate("Msg_KeinInternet"));
                return;

            }

            string lockKey = "DbDownloadAction";
            if (BueffelnHelper.GetService<ILockHandler>().GetLock(lockKey))
            {   

                try
                {
                    this.Model.DownloadFinished = false;
                    this.DownloadStateChangingAction?.Invoke(true);
                    // Set after the lock is taken. Init and StartEvent check this flag until
                    // finally resets it.
                    dbDownloadRunning = true;
                    // Progress can arrive off the UI thread, so each update is marshalled to the
                    // main thread.
                    Action<double, string> progressAction = (percent, info) =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            this.Model.PercentProgress = percent;
                            this.Model.ProgressText = info;
                        });
                    };
                    progressAction(0, string.Empty);
                    this.Model.ProgressBarVisible = true;
                    // The path, size and date come from the model values that StartEvent stored.
                    await BueffelnHelper.GetService<IFragenkatalogAktualisierenHandler>()
                        .DownloadDatabaseAsync(
                            currentThema.obj_id, 
                            this.Model.FilePath,
                             this.Model.FileSize,
                            this.Model.CreationFileDate,
                            true,
                            progressAction);
                    this.dbDownloaded = true;
                    this.Model.DownloadFinished = true;
                    this.DownloadStateChangingAction?.Invoke(false);
                    // Recomputes the button texts now that dbDownloaded is true.
                    SetProductInfos(currentThema);
                    this.view.SetKapitelAuswahlContent();
                }
                catch (ReadException)
                {
                    this.Model.ProgressBarVisible = false;
                    OverlayHelper.ShowMessagebox(
                        Dtos.Enums.MessageBoxType.CancelOk,
                        currentThema.Bezeichnung, 
                        BueffelnHelper.Translate("ThemaView_DownloadingDbNoInternet"));
                }
                catch (WebException webEx)
                {
                    this.Model.ProgressBarVisible = false;
                    // iOS gets its own message text for web errors.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        ExceptionHandler.HandleException(
                            webEx, 
                            BueffelnHelper.Translate("MsgDbDownload_WebException_IOS"));
                    }
                    else
                    {
                        ExceptionHandler.HandleException(
                            webEx, 
                            BueffelnHelper.Translate("MsgDbDownload_WebException"));
                    }
                }
                catch (Exception e)
                {
                    this.Model.ProgressBarVisible = false;
                    // Disk full is recognized by an English substring or by this exact German
                    // system message.
                    if (e.Message.Contains("Disk full") ||
                        e.Message == "Es steht nicht genug Speicherplatz auf dem Datenträger zur Verfügung")
                    {
                        OverlayHelper.ShowMessagebox(
                            Dtos.Enums.MessageBoxType.CancelOk,
                            currentThema.Bezeichnung, 
                            BueffelnHelper.Translate("MsgDbDownload_FehlerDiskFull"));
                    }
                    else
                    {
                        ExceptionHandler.HandleException(e, 
                            BueffelnHelper.Translate("MsgDbDownload_Fehler"));
                    }
                }
                finally
                {
                    BueffelnHelper.GetService<ILockHandler>().ReleaseLock(lockKey);
                    // The timer returns false, so it runs once, one second after the download
                    // ends. It changes the button text only while the progress bar is
                    // visible.
                    Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                    {
                        if (this.Model.ProgressBarVisible)
                        {
                            if (!this.isPurchased)
                            {
                                this.Model.ButtonText = BueffelnHelper.Translate("ThemaView_Testen");
                            }
                            else
                            {
                                this.Model.ButtonText = BueffelnHelper.Translate("ThemaView_Lernen");
                            }
                        }
                        return false;
                    });
                    // Runs after the lock release and timer start, whether the download succeeded
                    // or failed.
                    this.Model.ButtonLock = false;
                    dbDownloadRunning = false;
                }
            }
        }
    }
}
