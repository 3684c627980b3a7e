/*
 * Runs the topic start screen. The constructor picks the current topic, sets placeholder texts and
 * starts an asynchronous purchase check that fills in the price label and the main button text.
 * The main button runs StartEvent, which opens the topic when its database is present; otherwise
 * it fetches file info, asks for confirmation and hands over to DownloadAction, and a finished
 * download is checked for consistency before the purchase state is refreshed. KaufenEvent and
 * RestoreEvent buy or restore the full version, and a successful result from either ends in
 * SetProductPurchased. The fields isPurchased, dbDownloaded and dbDownloadRunning are shared by
 * all these paths, and named locks keep each flow from running twice at once.
 */
using System;
using Bueffeln.Views;
using PropertyChanged;
using System.Windows.Input;
using Xamarin.Forms;
using System.Threading.Tasks;
using Bueffeln.Dtos.Enums;
using System.Net;
using Bueffeln.Connectoren;
using Bueffeln.Model;
using Bueffeln.Menu;
using Bueffeln.Shared;

namespace Bueffeln.ViewModel
{
    /// <summary>
    /// Themen ViewModel der Hauptklasse.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class ThemaViewModel
    {
        #region Member        

        // Die zugehörige View
        private readonly ThemaView view;

        /// <summary>
        /// Hat die Vollversions purchase
        /// </summary>        
        protected bool isPurchased;

        /// <summary>
        /// Ist die DB schon heruntergeladen        
        /// </summary>
        private bool dbDownloaded;

        //Gibt an ob der Download gerade läuft
        private bool dbDownloadRunning;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the model.
        /// </summary>
        /// <value>
        /// The model.
        /// </value>
        public ThemaModel Model { get; private set; }

        /// <summary>
        /// Assigned once in the constructor and read by every later step for its obj_id, InAppId,
        /// Bezeichnung and texts, so those steps assume the lookup returned a topic.
        /// </summary>
        public Dtos.Database.Thema CurrentThema { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ThemaViewModel" /> class.
        /// </summary>
        public ThemaViewModel(ThemaView view)
        {
            this.view = view;

            // In screenshot mode, an external caller can start the download flow and wait for it.
            // The action opens the start flow on the main thread and then polls dbDownloaded every
            // 500 ms, so it finishes once DownloadAction has set the flag.
            if (BueffelnHelper.GetService<IGuiDebugHelper>().IsScreenshotMode)
            {
                ThemaViewConnector.ScreenshotMode_DownloadDbAction = async () =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        StartEvent(null);
                    });

                    while (!dbDownloaded)
                    {
                        await Task.Delay(500);
                    }
                };
            }

            var infoButtonImag = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.ImpressumButton.png");
            // Registers this view as the caller of the legal overlay before the button can open
            // it, so that overlay knows where it was opened from.
            CalledFromConnector.SetCalledFrom("RechtlichesView", CalledFrom.ThemaView);
            view.SetInfoButtonAction(() =>
                {
                    OverlayHelper.ThrowShowOverlayCalledEvent( "RechtlichesView");
                },
                infoButtonImag, 200);

            // Commands are created before Model and CurrentThema are assigned, so an override of
            // InitCommands must not use either of them.
            InitCommands();

            Model = new ThemaModel();

            // A topic id passed through the connector is used only when the view was reached from
            // one of these two callers and the id is non-empty. Every other case falls back to the
            // parameterless GetThema lookup.
            if (CalledFromConnector.GetCalledFrom("ThemaView") == CalledFrom.OhneThemaModel || CalledFromConnector.GetCalledFrom("ThemaView") == CalledFrom.AdminView)
            {
                if (!string.IsNullOrEmpty(ThemaViewConnector.ThemaId))
                {
                    CurrentThema = BueffelnHelper.GetService<IThemaAccess>().GetThema(ThemaViewConnector.ThemaId);
                }
                else
                {
                    CurrentThema = BueffelnHelper.GetService<IThemaAccess>().GetThema();
                }
            }
            else
            {
                CurrentThema = BueffelnHelper.GetService<IThemaAccess>().GetThema();
            }

            // The download state is read once here and afterwards changed only by DownloadAction
            // and KonsistenzCheck. It decides between the open, test and download button texts.
            dbDownloaded = BueffelnHelper.GetService<IThemaAccess>().IsDbDownloaded(CurrentThema.obj_id);
            // Both texts show the loading placeholder until SetProductInfos finishes in the
            // background and replaces them on the main thread.
            Model.ButtonText = BueffelnHelper.Translate("ThemaView_Loading");
            Model.KaufenLabelText = BueffelnHelper.Translate("ThemaView_Loading");
            Model.KaufenLabelTextColor = BueffelnHelper.LoadColorFromStyle("DefaultTextColor");            

            SetProductInfos();
            LoadBeschreibung();

            BueffelnHelper.GetService<IKapitelAccess>().GetAllInAppIds();

            // With a single topic installed, the header switches to the one-topic menu type.
            // DownloadAction also sets this type temporarily and restores the previous one
            // afterwards.
            if (BueffelnHelper.GetService<IThemaAccess>().HasOneThema())
            {
                view.GetMenuHeaderContent().MenuType = MenuType.OneThema;
            }
        }

        #endregion

        #region Private Methods

        private void LoadBeschreibung()
        {
            var result = BueffelnHelper.GetService<IBbCodeConverter>().ToPlainText(CurrentThema.Beschreibung, false);
            result += "\n\n" + BueffelnHelper.GetService<IBbCodeConverter>().ToPlainText(CurrentThema.Copyright, false);
            result += "\n" + $"v.{BueffelnHelper.GetService<IAppVersionHandler>().GetVersionFromConfig()}";
            Model.Beschreibung = result;
        }        

        #endregion        

        #region Protected Methods                

        /// <summary>
        /// Decides whether the full version is owned and sets the price label and button text to
        /// match. It is called from the constructor, from the connection-error retry dialogs and
        /// after a consistent download. Model changes are posted to the main thread because the
        /// body runs inside LoadAsync.
        /// </summary>
        protected void SetProductInfos()
        {
            OverlayHelper.LoadAsync(async () =>
            {
                try
                {
                    var iapKey = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().CreateIAPKey(CurrentThema.InAppId);

                   // The local full-version check comes first, so an owned topic needs no network.
                   // Only when it fails is the store queried, which requires internet.
                   if (BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().IsVollversion(CurrentThema))
                    {                            
                        isPurchased = true;
                    }
                    else
                    {
                        // Without internet the method stops early. The price label keeps its
                        // loading text and the button asks for a retry; pressing it runs
                        // StartEvent, not this method.
                        if (!BueffelnHelper.GetService<INetworkHandler>().IsInternetAvailable())
                        {
                            OverlayHelper.ShowMessagebox(MessageBoxType.Ok, CurrentThema.Bezeichnung, BueffelnHelper.Translate("ThemaView_MsgNoInternet"));
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Model.ButtonText = BueffelnHelper.Translate("ThemaView_Retry");
                            });
                            return;
                        }

                        isPurchased = await BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().IsProductPurchasedAsync(iapKey);
                    }

                    // A negative store answer is not final yet. After the purchase sync, the local
                    // full-version list is read again, so a purchase known only to the sync can
                    // still count.
                    if (!isPurchased)
                    {
                        // Kauf-Infos neu synchronisieren
                        await BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().SyncPurchasesAsync();
                        isPurchased = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().IsVollversion(CurrentThema);
                    }

                    if (isPurchased)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {

                            Model.KaufenLabelText = BueffelnHelper.Translate("ThemaView_KaufenLabel_Gekauft");
                            Model.KaufenLabelTextColor = BueffelnHelper.LoadColorFromStyle("Frage_RichtigBeantwortet");
                            if (dbDownloaded)
                            {
                                Model.ButtonText = BueffelnHelper.Translate("ThemaView_Lernen");
                            }
                            else
                            {
                                Model.ButtonText = BueffelnHelper.Translate("ThemaView_KostenlosHerunterladen");
                            }
                        });
                    }
                    else
                    {
                        // "N/A" stays as the price when loading fails. The error dialog lets the
                        // user retry, and the label is still filled with "N/A". KaufenEvent later
                        // compares the label against this exact formatted text to detect the
                        // failed load.
                        var preis = "N/A";
                        try
                        {
                            preis = await BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().LoadPriceAsync(iapKey);

                        }
                        catch (Exception)
                        {
                            OverlayHelper.ShowMessagebox(MessageBoxType.YesNo, BueffelnHelper.Translate("ThemaView_VerbindungsFehlerHeader"), BueffelnHelper.Translate("ThemaView_VerbindungsFehler"),
                                () =>
                                {
                                    SetProductInfos();
                                });
                        }

                        Device.BeginInvokeOnMainThread(() =>
                        {

                            Model.KaufenLabelText = string.Format(BueffelnHelper.Translate("ThemaView_KaufenLabel_Preis"), preis);
                            Model.KaufenLabelTextColor = BueffelnHelper.LoadColorFromStyle("RoundedButtonBackgroundColor");
                            // For a topic that is not bought, an existing database opens directly
                            // when the topic is free and in test mode otherwise. A missing
                            // database always offers the download.
                            if (dbDownloaded)
                            {
                                if (BueffelnHelper.GetService<IThemaAccess>().ThemaKostenlos(CurrentThema))
                                {
                                    Model.ButtonText = BueffelnHelper.Translate("ThemaView_Lernen");
                                }
                                else
                                {
                                    Model.ButtonText = BueffelnHelper.Translate("ThemaView_Testen");
                                }
                            }
                            else
                            {
                                Model.ButtonText = BueffelnHelper.Translate("ThemaView_KostenlosHerunterladen");
                            }
                        });
                    }
                }
                catch (Exception e)
                {
                    // On any failure the price label is left unchanged, and only the button text
                    // is derived from the download state and the free flag, as in the unpurchased
                    // branch.
                    ExceptionHandler.HandleException(e, BueffelnHelper.Translate("ThemaView_ErrorOnLoading"));

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (dbDownloaded)
                        {
                            if (BueffelnHelper.GetService<IThemaAccess>().ThemaKostenlos(CurrentThema))
                            {
                                Model.ButtonText = BueffelnHelper.Translate("ThemaView_Lernen");
                            }
                            else
                            {
                                Model.ButtonText = BueffelnHelper.Translate("ThemaView_Testen");
                            }
                        }
                        else
                        {
                            Model.ButtonText = BueffelnHelper.Translate("ThemaView_KostenlosHerunterladen");
                        }
                    });
                }
            });
        }

        #endregion

        #region StartCommand

        /// <summary>
        /// Bound to the main button and handled by StartEvent, whose outcome depends on
        /// dbDownloaded and dbDownloadRunning.
        /// </summary>
        public ICommand StartCommand { get; set; }

        #endregion

        #region KaufenCommand
        public ICommand KaufenCommand { get; set; }
        #endregion

        #region RestoreCommand
        public ICommand RestoreCommand { get; set; }
        #endregion

        #region InitCommand

        /// <summary>
        /// Sets the commands.
        /// </summary>
        protected virtual void InitCommands()
        {
            // Each command is a parameterless Command wrapper around one of the event methods
            // below; the command parameter is passed through as obj.
            StartCommand = new Command(StartEvent);
            KaufenCommand = new Command(KaufenEvent);
            RestoreCommand = new Command(RestoreEvent);
        }

        /// <summary>
        /// Restores earlier purchases from the store. It does nothing beyond a message when the
        /// topic is already bought or there is no internet. The "RestoreEvent" lock drops a second
        /// tap while a restore is running.
        /// </summary>
        private void RestoreEvent(object obj)
        {
            if (isPurchased)
            {
                OverlayHelper.ShowMessagebox(MessageBoxType.Ok, BueffelnHelper.Translate("ThemaView_Kauf_wiederherstellen"), BueffelnHelper.Translate("ThemaView_KaufWiederherstellenNichtNotwendig"));
                return;
            }

            if (!BueffelnHelper.GetService<INetworkHandler>().IsInternetAvailable())
            {
                OverlayHelper.ShowMessagebox(MessageBoxType.Ok, BueffelnHelper.Translate("ThemaView_Kauf_wiederherstellen"), BueffelnHelper.Translate("ThemaView_KeinInternet"));
                return;
            }

            string lockKey = "RestoreEvent";
            if (BueffelnHelper.GetService<ILockHandler>().GetLock(lockKey))
            {
                OverlayHelper.LoadAsync(async () =>
                {
                    try
                    {
                        // The completion source is finished by whichever comes first: the cancel
                        // button (false) or the restore result. The canceled flag stops a late
                        // restore from setting a result a second time, which would throw on an
                        // already completed source.
                        var tcsResult = new TaskCompletionSource<bool>();
                        var canceled = false;
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            OverlayHelper.ShowMessagebox(MessageBoxType.Cancel, BueffelnHelper.Translate("ThemaView_Kauf_wiederherstellen"), BueffelnHelper.Translate("ThemaView_KaufWiederherstellenLaeuft"), null,
                                () =>
                                {
                                    canceled = true;
                                    tcsResult.SetResult(false);
                                });
                            var iap = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>();
                            await iap.RestorePurchases();
                            var result = await iap.IsProductPurchasedAsync(iap.CreateIAPKey(CurrentThema.InAppId));
                            if (!canceled)
                            {
                                tcsResult.SetResult(result);
                            }
                        });

                        // The overlay is hidden only after the dialog result or the restore answer
                        // arrives. A cancel leaves canceled true, so no follow-up dialog appears.
                        await tcsResult.Task;
                        OverlayHelper.ThrowHideOverlayCalledEvent(null);

                        if (tcsResult.Task.Result)
                        {
                            SetProductPurchased();
                        }
                        else
                        {
                            if (!canceled)
                            {
                                // Choosing yes calls RestoreEvent again, which repeats the
                                // purchased and internet checks and takes the lock anew.
                                OverlayHelper.ShowMessagebox(MessageBoxType.YesNo, BueffelnHelper.Translate("ThemaView_Kauf_wiederherstellen"), BueffelnHelper.Translate("ThemaView_KaufKeineWiederherstellung"), () =>
                                {
                                    RestoreEvent(obj);
                                });
                            }
                        }
                    }
                    finally
                    {
                        BueffelnHelper.GetService<ILockHandler>().ReleaseLock(lockKey);
                    }
                });
            }
        }

        /// <summary>
        /// Buys the full version. Already owned topics and missing internet end early. A price
        /// label holding the "N/A" fallback from SetProductInfos means the store was not reachable,
        /// so the user is offered a reload of the product info instead of a purchase.
        /// </summary>
        private void KaufenEvent(object obj)
        {
            if (isPurchased)
            {
                return;
            }

            if (!BueffelnHelper.GetService<INetworkHandler>().IsInternetAvailable())
            {
                OverlayHelper.ShowMessagebox(MessageBoxType.Ok, CurrentThema.Bezeichnung, BueffelnHelper.Translate("ThemaView_MsgNoInternet"));
                return;
            }

            if (Model.KaufenLabelText == string.Format(BueffelnHelper.Translate("ThemaView_KaufenLabel_Preis"), "N/A"))
            {
                OverlayHelper.ShowMessagebox(MessageBoxType.YesNo, BueffelnHelper.Translate("ThemaView_VerbindungsFehlerHeader"), BueffelnHelper.Translate("ThemaView_VerbindungsFehler"),
                    () =>
                    {
                        SetProductInfos();
                    });
                return;
            }

            // The "KaufenEvent" lock drops repeated taps while a purchase is in progress, and it
            // is released in finally on every path.
            string lockKey = "KaufenEvent";
            if (BueffelnHelper.GetService<ILockHandler>().GetLock(lockKey))
            {
                OverlayHelper.LoadAsync(async () =>
                {
                    try
                    {
                        var tcsResult = new TaskCompletionSource<bool>();
                        var iap = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>();
                        var iapKey = iap.CreateIAPKey(CurrentThema.InAppId);

                        Dtos.Logic.InAppPurchaseResult result = null;
                        // The purchase runs on the main thread and only signals completion; result
                        // is read after the await. If BuyAsync throws, the exception is passed on
                        // to this await.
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
                        await tcsResult.Task;

                        // A successful purchase updates the state first. When the store reports
                        // that exact message text, the message is shown as well. StartEvent then
                        // opens the topic or starts the download confirmation.
                        if (result.Purchased)
                        {
                            SetProductPurchased();
                            if (result.Message == "Das Produkt wurde bereits gekauft")
                            {
                                OverlayHelper.ShowMessagebox(MessageBoxType.Ok, BueffelnHelper.Translate("ThemaView_InAppKauf"), result.Message);
                            }
                            StartEvent(new object());
                        }
                        else
                        {
                            // A failed or cancelled purchase only shows the store's message, and
                            // isPurchased stays false.
                            OverlayHelper.ShowMessagebox(MessageBoxType.Ok, BueffelnHelper.Translate("ThemaView_InAppKauf"), result.Message);
                        }
                    }
                    catch (Exception e)
                    {
                        // Exceptions from BuyAsync reach this handler through the completion
                        // source's SetException in the main-thread block.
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
        /// Marks the topic as bought and updates the menu and labels right away. The purchase key
        /// and the full-version entry are stored locally, so the local IsVollversion check in
        /// SetProductInfos succeeds next time. Called after a successful purchase or restore.
        /// </summary>
        protected void SetProductPurchased()
        {
            isPurchased = true;
            MenuHelper.ReloadMenu?.Invoke();

            Model.KaufenLabelText = BueffelnHelper.Translate("ThemaView_KaufenLabel_Gekauft");
            Model.KaufenLabelTextColor = BueffelnHelper.LoadColorFromStyle("Frage_RichtigBeantwortet");
            if (dbDownloaded)
            {
                Model.ButtonText = BueffelnHelper.Translate("ThemaView_Lernen");
            }
            else
            {
                Model.ButtonText = BueffelnHelper.Translate("ThemaView_KostenlosHerunterladen");
            }

            var iapKey = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().CreateIAPKey(CurrentThema.InAppId);
            BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().AddIAPKeyToSettings(iapKey);
            BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().AddThemaToVollversionen(CurrentThema);
            // The purchase sync runs in the background and is not awaited, so this method returns
            // without waiting for the server.
            Task.Run(async () =>
            {
                //Den neuen Kauf auch über das Backup auf den Server speichern
                await BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().SyncPurchasesAsync();
            });

            // The web sync call is not awaited. The catch only reports exceptions that surface
            // while the call is made, and reports them as a background error instead of showing
            // them to the user.
            try
            {
                //Lokalen Datenstand möglichst zeitnah synchronisieren
                BueffelnHelper.GetService<IWebSyncHandler>().DoAutomWebSyncAsync(CurrentThema.obj_id, true);
            }
            catch (Exception e)
            {
                ExceptionHandler.ReportBackgroundException(e, "SetProductPurchased => DoAutomWebSync failed");
            }
        }


        /// <summary>
        /// Entry point for the main button and for the follow-ups after a purchase, the screenshot
        /// action and a failed consistency check. While DownloadAction runs, taps are ignored. An
        /// existing database opens the topic; otherwise the file info is fetched and the download
        /// is offered.
        /// </summary>
        protected void StartEvent(object obj)
        {
            if (dbDownloadRunning)
            {
                return;
            }

            if (dbDownloaded)
            {
                MenuHelper.OpenThemaView(CurrentThema.obj_id, CurrentThema.Bezeichnung);
            }
            else if (!BueffelnHelper.GetService<INetworkHandler>().IsInternetAvailable())
            {
                OverlayHelper.ShowMessagebox(MessageBoxType.Ok, CurrentThema.Bezeichnung, BueffelnHelper.Translate("ThemaView_MsgNoInternet"));
            }
            else
            {
                // The "DbDownloadStartEvent" lock covers only the file-info request and the
                // dialog. The download itself takes its own lock in DownloadAction.
                string lockKey = "DbDownloadStartEvent";
                if (BueffelnHelper.GetService<ILockHandler>().GetLock(lockKey))
                {
                    OverlayHelper.LoadAsync(async () =>
                    {
                        try
                        {
                            //Kommt vor dass dbinfo leer ist. Hier ein poor man retry bis der Wert ankommt.
                            Dtos.Webservice.WebServiceDbFileInfoResult dbinfo = null;
                            int counter = 0;
                            // Up to five requests are made until one returns a non-empty FilePath.
                            // For example, if the first two return empty paths and the third a
                            // path, the loop stops after three calls. If all five return empty
                            // paths, the no-internet message is shown and nothing is downloaded.
                            while (string.IsNullOrEmpty(dbinfo?.FilePath) && counter < 5)
                            {
                                counter++;
                                dbinfo = await BueffelnHelper.GetService<IWebServiceAccess>().GetDbFileInfoAsync(CurrentThema.obj_id);
                            }

                            if (string.IsNullOrEmpty(dbinfo?.FilePath))
                            {
                                OverlayHelper.ShowMessagebox(MessageBoxType.Ok, CurrentThema.Bezeichnung, BueffelnHelper.Translate("ThemaView_MsgNoInternet"));
                                return;
                            }

                            // A reported error message is passed to the exception handler, but
                            // with a valid path the flow still continues to the download dialog.
                            if (!string.IsNullOrEmpty(dbinfo.ErrorMessage))
                            {
                                ExceptionHandler.HandleException(new Exception(dbinfo.ErrorMessage));
                            }

                            // These values are kept in the Model because DownloadAction reads them
                            // later, after the user confirms.
                            Model.FileSize = dbinfo.FileSize;
                            Model.FilePath = dbinfo.FilePath;
                            Model.CreationFileDate = dbinfo.CreationFileDate;

                            // The size is shown in megabytes with two decimals: a FileSize of
                            // 12,345,678 gives 12.345678, shown as "12.35" with the current
                            // culture's separators.
                            var info = string.Format(BueffelnHelper.Translate("ThemaView_MsgDownload"), (Model.FileSize / 1000000.0).ToString("N2"));
                            if (!BueffelnHelper.GetService<INetworkHandler>().IsWiFiEnabled())
                            {
                                info += $"\n\n{BueffelnHelper.Translate("ThemaView_MsgNoInternet")}";
                            }

                            // Only a yes answer starts DownloadAction; a no answer leaves
                            // everything unchanged.
                            OverlayHelper.ShowMessagebox(MessageBoxType.YesNo, CurrentThema.Bezeichnung, info, DownloadAction);
                        }
                        finally
                        {
                            BueffelnHelper.GetService<ILockHandler>().ReleaseLock(lockKey);
                        }

                    });
                }
            }
        }

        /// <summary>
        /// Downloads the topic database after confirmation. It proceeds when either internet or
        /// WiFi is reported. As an async void method, its own catch blocks are the only handling
        /// for failures. The "DbDownloadAction" lock drops a second start.
        /// </summary>
        private async void DownloadAction()
        {
            if (!BueffelnHelper.GetService<INetworkHandler>().IsInternetAvailable() && !BueffelnHelper.GetService<INetworkHandler>().IsWiFiEnabled())
            {
                OverlayHelper.ShowMessagebox(MessageBoxType.Ok, CurrentThema.Bezeichnung, BueffelnHelper.Translate("Msg_KeinInternet"));
                return;
            }

            string lockKey = "DbDownloadAction";
            if (BueffelnHelper.GetService<ILockHandler>().GetLock(lockKey))
            {
                // The current menu type is saved so finally can restore it after the header was
                // forced to the one-topic type during the download.
                var startMenuType = view.GetMenuHeaderContent().MenuType;

                try
                {
                    Model.DownloadFinished = false;
                    view.GetMenuHeaderContent().MenuType = MenuType.OneThema;                    
                    // Set before the first await and cleared in finally, so StartEvent ignores
                    // button taps for the whole download, including a failed one.
                    dbDownloadRunning = true;
                    Model.IsStartCommandButtonEnabled = false;
                    // Progress can arrive off the main thread, so each update is posted to it. The
                    // call with 0 and an empty text resets any values left from an earlier
                    // download before the bar is shown.
                    Action<double, string> action = (percent, info) =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Model.PercentProgress = percent;
                            Model.ProgressText = info;
                        });
                    };
                    action.Invoke(0, string.Empty);
                    Model.ProgressBarVisible = true;
                    await BueffelnHelper.GetService<IFragenkatalogAktualisierenHandler>().DownloadDatabaseAsync(CurrentThema.obj_id, Model.FilePath, Model.FileSize, Model.CreationFileDate, action);
                    // The flag is set before the consistency check, which ends the screenshot-mode
                    // wait. KonsistenzCheck may reset it to false if the data fails the check.
                    dbDownloaded = true;
                    Model.DownloadFinished = true;
                    OverlayHelper.LoadAsync(async () =>
                    {
                        // Only a consistent database refreshes the purchase state and button
                        // texts. An inconsistent one is handled by the dialog inside
                        // KonsistenzCheck.
                        if (await KonsistenzCheck())
                        {
                            dbDownloaded = true;
                            SetProductInfos();
                        }
                    });
                }
                catch (ReadException)
                {
                    Model.ProgressBarVisible = false;
                    OverlayHelper.ShowMessagebox(MessageBoxType.Ok, CurrentThema.Bezeichnung, BueffelnHelper.Translate("ThemaView_DownloadingDbNoInternet"));
                }
                catch (WebException e)
                {
                    Model.ProgressBarVisible = false;
                    // WebExceptions get a platform-specific message text, with iOS handled
                    // separately from all other platforms.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        ExceptionHandler.HandleException(e, BueffelnHelper.Translate("MsgDbDownload_WebException_IOS"));
                    }
                    else
                    {
                        ExceptionHandler.HandleException(e, BueffelnHelper.Translate("MsgDbDownload_WebException"));
                    }
                }
                catch (Exception e)
                {
                    Model.ProgressBarVisible = false;

                    // Two known disk-full message texts produce a dedicated message instead of the
                    // generic error handling; every other exception goes to the exception handler.
                    if (e.Message.Contains("Disk full") || e.Message == "Es steht nicht genug Speicherplatz auf dem Datenträger zur Verfügung")
                    {
                        OverlayHelper.ShowMessagebox(MessageBoxType.Ok, CurrentThema.Bezeichnung, BueffelnHelper.Translate("MsgDbDownload_FehlerDiskFull"));
                    }
                    else
                    {
                        ExceptionHandler.HandleException(e, BueffelnHelper.Translate("MsgDbDownload_Fehler"));
                    }
                }
                finally
                {
                    // Runs on success and on every failure: releases the lock, re-enables the
                    // start button, allows StartEvent again and restores the saved menu type.
                    BueffelnHelper.GetService<ILockHandler>().ReleaseLock(lockKey);
                    Model.IsStartCommandButtonEnabled = true;
                    dbDownloadRunning = false;
                    view.GetMenuHeaderContent().MenuType = startMenuType;
                }
            }
        }

        /// <summary>
        /// Returns whether the downloaded database is consistent. When it is not, the method
        /// returns false immediately. Deleting the data, resetting dbDownloaded and restarting
        /// StartEvent happen only when the user confirms the message, which leads back to the
        /// download confirmation.
        /// </summary>
        private async Task<bool> KonsistenzCheck()
        {
            if (!await BueffelnHelper.GetService<IKonsistenzCheckHandler>().IsKonsistentAsync(CurrentThema.obj_id, null))
            {
                OverlayHelper.ShowMessagebox(MessageBoxType.Ok, CurrentThema.Bezeichnung, BueffelnHelper.Translate("MsgDbDownload_DbInkonsistent"),
                () =>
                {
                    BueffelnHelper.GetService<IThemaAccess>().DeleteFragenkatalog(CurrentThema.obj_id, false);
                    dbDownloaded = false;
                    StartEvent(null);
                });
                return false;
            }
            return true;
        }
        #endregion
    }
}
