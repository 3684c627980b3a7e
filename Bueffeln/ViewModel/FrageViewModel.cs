/*
 * Drives a card-style question screen. It picks the FrageState to show through
 * IFrageReihenfolgeHandler, renders it with its previous and next neighbours as HTML, and updates
 * the page by sending JavaScript through InvokeJsAction. The page answers through the ICommand
 * properties, mostly with a "frageId_payload" string that CheckFrageStateIsSynchron checks against
 * Model.FrageState. Saving input is a round trip: a callback is parked in
 * actionAfterSaveUserInput, the page is asked to run saveUserInput(), and SaveUserInputEvent runs
 * the callback. InitFrageModel must follow construction, since the first full page needs the
 * WebView height.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bueffeln.Connectoren;
using Bueffeln.Controls;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Exceptions;
using Bueffeln.Dtos.Gui;
using Bueffeln.Interfaces;
using Bueffeln.Logic;
using Bueffeln.Menu;
using Bueffeln.Model;
using Bueffeln.Overlays;
using Bueffeln.Shared;
using Bueffeln.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Bueffeln.ViewModel
{
    /// <summary>
    /// Each instance serves one FrageView. The constructor writes static connector actions, so the
    /// most recently constructed instance is the one that receives connector calls from other
    /// screens.
    /// </summary>
    public class FrageViewModel
    {
        /// <summary>
        /// Holds at most one pending callback. SaveUserInputAndCallAction sets it, and it is run
        /// and cleared either at once or when SaveUserInputEvent arrives from the page. A second
        /// request before the page answers replaces the first callback, so only the later one runs.
        /// </summary>
        protected Action actionAfterSaveUserInput;
        /// <summary>
        /// Set before the next follow-up hint is shown, so that hint appears at most once for this
        /// instance, even when no date is available and nothing is displayed.
        /// </summary>
        private bool offeneFragenHinweisAngezeigt = false;
        /// <summary>
        /// Same once-per-instance rule as above, for the completion message shown when the learning
        /// score reaches 100.
        /// </summary>
        private bool komplettGelerntHinweisAngezeigt = false;
        /// <summary>
        /// Incremented on each InitHtml call and appended to the tag string passed to GetFrageKey.
        /// On the third call the tag is "InitHtml_count3".
        /// </summary>
        private int initCount = 0;//debug info
        /// <summary>
        /// Only assigned in InitHtml when an earlier FrageModel in Lernen mode is resumed.
        /// </summary>
        private Frage_Key frageKey = null;
        /// <summary>
        /// Counts how often the page reported a frage id other than the shown one. It is never
        /// reset, so the report at the fifteenth mismatch happens at most once per instance.
        /// </summary>
        private int frageStateAsyncCounter = 0;

        public FrageModel Model { get; private set; }

        /// <summary>
        /// Kept only so VollbildEvent can tell the view to switch full-screen layout.
        /// </summary>
        private FrageView PageView { get; set; }
        /// <summary>
        /// Starts true and is set to false after NextFrageEvent first shows the "all answered"
        /// prompt during a running exam, so that prompt comes from that path only once per
        /// instance.
        /// </summary>
        bool hasOffeneFragen = true;


        /// <summary>
        /// InitCommands runs first so that ChangeFrageCommand already exists when the connector
        /// lambdas below execute it. The info button and the header tap handler are only set up in
        /// Lernen mode, and the info button's icon and action depend on the configured
        /// Lernalgorithmus.
        /// </summary>
        public FrageViewModel(FrageView view)
        {
            InitCommands();
            Model = new FrageModel();
            PageView = view;

            if (BueffelnHelper.GetService<IFrageHandler>().Modus == AbfrageModus.Lernen)
            {
                // The fast-learning icon needs both the Monk_90_Prozent algorithm and the view's
                // own flag. With either missing, and a different algorithm, the
                // Monk_EinmalueberAlles branch may still apply.
                if ((BueffelnHelper.GetDbSettings().Lernalgorithmus == Lernalgorithmus.Monk_90_Prozent) && view.GetShowSchnellesLernenIconIfActive())
                {
                    ImageSource iconSchnellesLernen = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Frage.icn_schnelles_lernen.png");
                    view.SetInfoButtonAction(() =>
                    {
                        OverlayHelper.ShowMessagebox(messageBoxType: MessageBoxType.Information, message: BueffelnHelper.Translate("MsgSchnellesLernenAktiv"), title: BueffelnHelper.Translate("Info"));
                    }, iconSchnellesLernen, 400);
                }
                else if (BueffelnHelper.GetDbSettings().Lernalgorithmus == Lernalgorithmus.Monk_EinmalueberAlles)
                {
                    // Under Monk_EinmalueberAlles the info button opens the question list overlay
                    // instead of showing a message.
                    ImageSource iconInfo = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Menu.MenuButton_list.png");
                    view.SetInfoButtonAction(() =>
                    {
                        OverlayHelper.ThrowShowOverlayCalledEvent("FragenListViewOverlay");
                    }, iconInfo, 400);
                }
                // The tap shows the header text as a message only when a Kapitel or Unterkapitel
                // filter is active. Without a filter the tap does nothing.
                view.GetMenuHeaderContent().TapLabelAction = new Action(() =>
                {
                    IFrageReihenfolgeHandler flh = BueffelnHelper.GetService<IFrageReihenfolgeHandler>();

                    if ((flh.Kapitel != null) || (flh.Unterkapitel != null))
                    {
                        OverlayHelper.ShowMessagebox(messageBoxType: MessageBoxType.Information, message: MenuHelper.GetHeaderContent().HeaderText, title: BueffelnHelper.Translate("Info"));
                    }
                });
            }

            // These static hooks let other screens trigger a save or a jump to a given Frage_Key.
            // Each lambda captures this instance, and constructing another FrageViewModel replaces
            // them.
            FrageViewModelConnector.SaveUserInputAction = () => { SaveUserInput(); };
            PruefungViewConnector.ChangeToFrageAction = (Frage_Key frageKey) => 
            {
                ChangeFrageCommand?.Execute(frageKey); 
            };
            FrageViewModelConnector.ChangeToFrageAction = (Frage_Key frageKey) =>
            {
                ChangeFrageCommand?.Execute(frageKey);
            };
        }

        /// <summary>
        /// The height must be stored before InitHtml, because LoadHtml builds the page for
        /// Model.WebViewHeight. In Lernen mode the model is then published as
        /// FrageModel.CurrentFrageModel, which a later InitHtml uses to resume at the same
        /// FrageState.
        /// </summary>
        public void InitFrageModel(int height)
        {
            Model.WebViewHeight = height;

            InitHtml();
            if (BueffelnHelper.GetService<IFrageHandler>().Modus == AbfrageModus.Lernen)
            {
                FrageModel.CurrentFrageModel = Model;
            }
        }

        /// <summary>
        /// Chooses the starting FrageState, fills the footer, builds the full page HTML with both
        /// neighbour previews, and finally shows any hint for the status returned with the chosen
        /// state.
        /// </summary>
        private void InitHtml()
        {
            initCount++;//debug
            IFrageReihenfolgeHandler flh = BueffelnHelper.GetService<IFrageReihenfolgeHandler>();
            AbfrageModus modus = BueffelnHelper.GetService<IFrageHandler>().Modus;
            Tuple<FrageState, NextFrageStatus> nextFrage = null;

            // Resuming needs all three conditions: Lernen mode, an earlier published model, and a
            // key that the order handler still knows for that model's FrageState. A resumed state
            // always carries NextFrageStatus.OK, so no hint follows.
            if (modus == AbfrageModus.Lernen && FrageModel.CurrentFrageModel != null && flh.HasFrageKey(FrageModel.CurrentFrageModel.FrageState))
            {
                frageKey = flh.GetFrageKey(FrageModel.CurrentFrageModel.FrageState, "InitHtml_count" + initCount.ToString());
                if (frageKey != null)
                {
                    FrageState currentFrage = flh.GetFrage(frageKey);

                    nextFrage = new Tuple<FrageState, NextFrageStatus>(currentFrage, NextFrageStatus.OK);
                }
            }

            // Without a resumable state, the order handler advances. The status in Item2 is kept
            // for HinweisAnzeigen at the end.
            if (nextFrage == null)
            {//Continue learning
                nextFrage = flh.GetNextFrage();
            }
            FrageState nextFrageState = nextFrage.Item1;

            if (nextFrageState != null)
            {
                // Model.FrageState must be set before LoadFooter and LoadHtml, which both read the
                // current state or its counters.
                Model.FrageState = nextFrageState;

                LoadFooter();
                SetListViewItemBackgroundInPruefungsmodus(BueffelnHelper.GetService<IFrageReihenfolgeHandler>().GetFrageKey(nextFrageState, "InitHtml_2"));
                FrageViewModelConnector.CurrentFrageUpdate?.Invoke(BueffelnHelper.GetService <IFrageReihenfolgeHandler>().GetFrageKey(nextFrageState, "InitHtml_2").Nr);
            }
            else
            {
                // A null state in Lernen mode is reported and the app returns to its start view.
                // The early return keeps this method from building HTML. In other modes execution
                // continues with whatever Model.FrageState already holds.
                if (modus == AbfrageModus.Lernen)
                {//error
                    ExceptionHandler.ReportBackgroundException(new System.Exception("DebugInfo: FrageViewModel => InitHtml => FrageState is null, Lernalgorithmus: " + BueffelnHelper.GetDbSettings().Lernalgorithmus.ToString()));
                    BueffelnHelper.GetService<IGuiAppStartHelper>().SetStartView();
                    return;
                }
            }
            
            // Previews are only requested when the handler says a neighbour exists. Otherwise null
            // is passed and the page builds without that neighbour card.
            FrageState frageStateNext = null;
            if (HasNextFrage())
            {
                frageStateNext = flh.PreviewNextFrage();
            }

            FrageState frageStateBefore = null;
            if (HasFrageBefore())
            {
                frageStateBefore = flh.PreviewFrageBefore();
            }

            // Builds the whole page once. Later navigation never rebuilds it and only replaces
            // single card divs through SetHtml and ChangeDivContent.
            Model.Html = BueffelnHelper.GetService<IFrageStateHandler>().LoadHtml(Model.WebViewHeight, Model.FrageState, frageStateNext, frageStateBefore);
            HinweisAnzeigen(nextFrage.Item2);
        }

        /// <summary>
        /// The rounded score is checked from the highest level down, and only the first matching
        /// branch runs. That branch stores its level in BereitsMotiviert, so each level is shown at
        /// most once per Thema and skipped lower levels are never shown. Example: a score of 84.6
        /// rounds to 85 and BereitsMotiviert is 40. The 100 check fails, and the 80 check passes
        /// because 85 ≥ 80 and 40 &lt; 80. The 80 message is shown and 80 is stored, so the 60
        /// message never appears. Only the 100 level plays a sound.
        /// </summary>
        private void MotivateIfNeeded()
        {
            double score = Math.Round(BueffelnHelper.GetService<IQueryAccess>().GetScore().Score);
            Thema thema = BueffelnHelper.GetService<IThemaAccess>().GetThema();

            if (score >= 100.0 && thema.BereitsMotiviert < 100.0)
            {
                OverlayHelper.ShowBasicFullscreenMessage(MessageBoxType.Information, "Herzlichen Glückwunsch!", "Endlich geschafft! Du bist fit für die Prüfung! Wir drücken dir die Daumen!");
                BueffelnHelper.GetService<ISoundHelper>().Play(SoundType.Motivation);
                BueffelnHelper.GetService<IThemaAccess>().SetBereitsMotiviert(thema, 100.0);
            }
            else if (score >= 80.0 && thema.BereitsMotiviert < 80.0)
            {
                OverlayHelper.ShowBasicFullscreenMessage(MessageBoxType.Information, "Fast geschafft", "Auf der Zielgeraden! Du bist so gut wie prüfungsreif!");
                BueffelnHelper.GetService<IThemaAccess>().SetBereitsMotiviert(thema, 80.0);
            }
            else if (score >= 60.0 && thema.BereitsMotiviert < 60.0)
            {
                OverlayHelper.ShowBasicFullscreenMessage(MessageBoxType.Information, "Gut dabei", "Du kannst jetzt schon mehr als die Hälfte des gesamten Lernstoffs!");
                BueffelnHelper.GetService<IThemaAccess>().SetBereitsMotiviert(thema, 60.0);
            }
            else if (score >= 40.0 && thema.BereitsMotiviert < 40.0)
            {
                OverlayHelper.ShowBasicFullscreenMessage(MessageBoxType.Information, "Prima!", "Fast ist die Hälfte geschafft! Du kennst dich schon ganz gut aus...");
                BueffelnHelper.GetService<IThemaAccess>().SetBereitsMotiviert(thema, 40.0);
            }
            else if (score >= 20.0 && thema.BereitsMotiviert < 20.0)
            {
                OverlayHelper.ShowBasicFullscreenMessage(MessageBoxType.Information, "Es geht los", "Aller Anfang ist schwierig! Du machst gute Fortschritte!");
                BueffelnHelper.GetService<IThemaAccess>().SetBereitsMotiviert(thema, 20.0);
            }
        }

        /// <summary>
        /// Only acts in Pruefung mode. The exam handler is updated on the main thread because it
        /// drives the highlighted item in the exam's list.
        /// </summary>
        private void SetListViewItemBackgroundInPruefungsmodus(Frage_Key frageKey)
        {
            if(BueffelnHelper.GetService<IFrageHandler>().Modus == AbfrageModus.Pruefung) {

                Device.BeginInvokeOnMainThread(() =>
                {
                    BueffelnHelper.GetService<IPruefungsModusHandler>().SetCurrentPruefungsfrage(frageKey);
                });
            }
        }

        /// <summary>
        /// Both neighbour checks just ask the order handler. They are called again after each move,
        /// because moving changes the answer.
        /// </summary>
        public bool HasNextFrage()
        {
            return BueffelnHelper.GetService<IFrageReihenfolgeHandler>().HasNextFrage();
        }

        public bool HasFrageBefore()
        {
            return BueffelnHelper.GetService<IFrageReihenfolgeHandler>().HasFrageBefore();
        }

        /// <summary>
        /// Declared async void because the stored-permission branch awaits, so callers never wait
        /// for it. It reads Model.AnzahlUngelernteFragen, Model.AnzahlWiederholungsfragen and
        /// Model.LernstandPercent, so LoadFooter must have run for the current state first.
        /// NoActiveFragen shows a message whose callback opens LernenView. The two follow-up
        /// statuses only lead to a hint when no new and no repetition questions remain.
        /// </summary>
        private async void HinweisAnzeigen(NextFrageStatus nextFrageStatus)
        {
            if (nextFrageStatus == NextFrageStatus.NoActiveFragen)
            {
                OverlayHelper.ShowMessagebox(MessageBoxType.Information, MenuHelper.GetHeaderContent().HeaderText, BueffelnHelper.Translate("ERRkeineFrageGeladen"), () => { MenuHelper.ThrowMenuItemCalledEvent("LernenView"); });
                return;
            }
            else if (nextFrageStatus == NextFrageStatus.FollowUpIntervall || nextFrageStatus == NextFrageStatus.NoFollowUpAvailable_NotAllFragenLearned)
            {
                IFrageReihenfolgeHandler flh = BueffelnHelper.GetService<IFrageReihenfolgeHandler>();

                if (Model.AnzahlUngelernteFragen == 0 && Model.AnzahlWiederholungsfragen == 0)
                {
                    // Below 100 percent the remaining work is waiting for follow-ups, so the next
                    // follow-up time is shown. At 100 percent the completion message is shown
                    // instead.
                    if (Model.LernstandPercent < 100)
                    {
                        if (offeneFragenHinweisAngezeigt == false)
                        {
                            int pushSetting = 0;

                            offeneFragenHinweisAngezeigt = true;
                            DateTime nextFollowUpDate = flh.GetNextFollowUpDate();
                            // DateTime.MinValue means there is no follow-up date. In that case
                            // nothing is shown, but the flag is already set.
                            if (nextFollowUpDate != DateTime.MinValue)
                            {
                                string nextDateText = "";
                                // Same-day dates give "HeuteUm" plus the time. Other dates give
                                // "AbDem", the date, "Um" and the time. Example: a follow-up
                                // tomorrow at 08:30 produces the translated "AbDem" text, the date
                                // in dd.MM.yyyy form, the "Um" text and "08:30".
                                if (nextFollowUpDate.Date == DateTime.Now.Date)
                                {
                                    nextDateText = BueffelnHelper.Translate("Lernen_Hinweis_HeuteUm") + " ";
                                }
                                else
                                {
                                    nextDateText = BueffelnHelper.Translate("Lernen_Hinweis_AbDem") + " " + nextFollowUpDate.ToFormattedString("dd.MM.yyyy") + " " + BueffelnHelper.Translate("Lernen_Hinweis_Um") + " ";
                                }

                                nextDateText += nextFollowUpDate.ToFormattedString("HH:mm");

                                // The follow-up message and the reminder logic only run without a
                                // Kapitel or Unterkapitel filter.
                                if (flh.Kapitel == null && flh.Unterkapitel == null)
                                {
                                    OverlayHelper.ShowMessagebox(messageBoxType: MessageBoxType.Information, title: MenuHelper.GetHeaderContent().HeaderText, message: string.Format(BueffelnHelper.Translate("Lernen_Hinweis_keineWiederholungsfragen"), nextDateText));
                                    try
                                    {
                                        // RequestPushNotification is a three-state setting that
                                        // defaults to 0 when absent. 0 means the user was never
                                        // asked, 1 means reminders are allowed, and -1 means they
                                        // were declined, in which case nothing more happens.
                                        pushSetting = BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue<int>("RequestPushNotification", 0);
                                        if(pushSetting == 0)
                                        {
                                            // The confirmation box returns at once, and its
                                            // actions run later when the user decides. Yes stores
                                            // 1, checks the storage permission on Android only,
                                            // and schedules the reminder. Cancel stores -1, so the
                                            // question is not asked again.
                                            OverlayHelper.ShowMessagebox(messageBoxType: MessageBoxType.Confirmation, title: "Erinnern ans weiterlernen", message: "Sollen wir dich an das weiterlernen erinnern ?", yesAction: async () => 
                                            {
                                                //User hat Notification erlaubt
                                                pushSetting = 1;
                                                BueffelnHelper.GetService<ISettingsHandler>().SetAppPropertyValue("RequestPushNotification", pushSetting);
                                                //Permission holen, falls nötig.
                                                bool bPermission = true;
                                                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                                                {
                                                    bPermission = await BueffelnHelper.GetService<IPermissionHandler>().CheckExternalStoragePermissionAsync();
                                                }
                                                if (bPermission)
                                                {
                                                    // TotalMinutes takes the whole TimeSpan in
                                                    // minutes, with hours and days. Example: 2 h 15
                                                    // min ahead gives 135.
                                                    BueffelnHelper.GetService<ILocalPushNotification>().SendNotification(string.Format(BueffelnHelper.Translate("Lernen_Hinweis_keineWiederholungsfragen_PushHeader")), string.Format(BueffelnHelper.Translate("Lernen_Hinweis_keineWiederholungsfragen_PushMessage")), (int)nextFollowUpDate.Subtract(DateTime.Now).TotalMinutes);
                                                }
                                            }, cancelAction: () => {
                                                //User hat Notification abgelehnt
                                                pushSetting = -1;
                                                BueffelnHelper.GetService<ISettingsHandler>().SetAppPropertyValue("RequestPushNotification", pushSetting);
                                            });
                                        }
                                        else if (pushSetting == 1)
                                        {
                                            // With consent already stored, the reminder is
                                            // scheduled without asking, once per instance as
                                            // allowed by offeneFragenHinweisAngezeigt. The (int)
                                            // cast drops any fractional minute, and a follow-up
                                            // already in the past gives a negative delay.
                                            bool bPermission = true;
                                            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                                            {
                                                bPermission = await BueffelnHelper.GetService<IPermissionHandler>().CheckExternalStoragePermissionAsync();
                                            }
                                            if (bPermission)
                                            {
                                                BueffelnHelper.GetService<ILocalPushNotification>().SendNotification(string.Format(BueffelnHelper.Translate("Lernen_Hinweis_keineWiederholungsfragen_PushHeader")), string.Format(BueffelnHelper.Translate("Lernen_Hinweis_keineWiederholungsfragen_PushMessage")), (int)nextFollowUpDate.Subtract(DateTime.Now).TotalMinutes);
                                            }
                                        }
                                        //else: pushSetting == -1 => User hat abgelehnt.
                                    }
                                    catch (Exception ex) 
                                    {
                                        // Failures while reading the setting, checking permission
                                        // or scheduling are reported in the background and do not
                                        // interrupt learning. Exceptions thrown inside the
                                        // dialog's actions after the user answers are outside this
                                        // block.
                                        ExceptionHandler.ReportBackgroundException(ex, "Error on sending Notification in FrageViewModel => HinweisAnzeigen!"); 
                                    }
                                }
                            }
                        }
                    }
                    else if (komplettGelerntHinweisAngezeigt == false)
                    {
                        // The flag is set first, so the completion message appears once per
                        // instance. The filtered and unfiltered cases use different texts.
                        komplettGelerntHinweisAngezeigt = true;
                        if (flh.Kapitel != null || flh.Unterkapitel != null)
                        {
                            OverlayHelper.ShowMessagebox(messageBoxType: MessageBoxType.Information, title: MenuHelper.GetHeaderContent().HeaderText, message: BueffelnHelper.Translate("Lernen_Hinweis_fertigGelernt_Kapitel"));
                        }
                        else
                        {
                            OverlayHelper.ShowMessagebox(messageBoxType: MessageBoxType.Information, title: MenuHelper.GetHeaderContent().HeaderText, message: BueffelnHelper.Translate("Lernen_Hinweis_fertigGelernt"));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The most specific filter wins: Unterkapitel over Kapitel over the whole data set. The
        /// counters and the score from that scope feed the footer, the tap popups and
        /// HinweisAnzeigen.
        /// </summary>
        private void LoadFooter()
        {
            IFrageReihenfolgeHandler flh = BueffelnHelper.GetService<IFrageReihenfolgeHandler>();

            int lernstand = 0;

            if (flh.Unterkapitel != null)
            {
                Model.AnzahlUngelernteFragen = BueffelnHelper.GetService<IQueryAccess>().GetAnzahlUngelernteFragen(flh.Unterkapitel);
                Model.AnzahlWiederholungsfragen = BueffelnHelper.GetService<IQueryAccess>().GetAnzahlWiederholungsfragen(flh.Unterkapitel);
                lernstand = BueffelnHelper.GetService<IScoreHandler>().CalculateScore(flh.Unterkapitel);
            }
            else if (flh.Kapitel != null)
            {
                Model.AnzahlUngelernteFragen = BueffelnHelper.GetService<IQueryAccess>().GetAnzahlUngelernteFragen(flh.Kapitel);
                Model.AnzahlWiederholungsfragen = BueffelnHelper.GetService<IQueryAccess>().GetAnzahlWiederholungsfragen(flh.Kapitel);
                lernstand = BueffelnHelper.GetService<IScoreHandler>().CalculateScore(flh.Kapitel);
            }
            else
            {
                Model.AnzahlUngelernteFragen = BueffelnHelper.GetService<IQueryAccess>().GetAnzahlUngelernteFragen();
                Model.AnzahlWiederholungsfragen = BueffelnHelper.GetService<IQueryAccess>().GetAnzahlWiederholungsfragen();
                lernstand = BueffelnHelper.GetService<IScoreHandler>().CalculateScore();

            }

            // The diagram gets exactly one segment, drawn from 0 to the score. Example: a score of
            // 65 draws one arc from 0 to 65 percent in the Frage_RichtigBeantwortet colour.
            ObservableCollection<CircleDiagramPart> diagramParts = new ObservableCollection<CircleDiagramPart>();
            diagramParts.Add(new CircleDiagramPart() { Color = BueffelnHelper.GetStyle().Frage_RichtigBeantwortet, StartPercent = 0, Percent = lernstand });
            Model.LernstandPercent = lernstand;
            Model.LernstandDiagramParts = diagramParts;
        }

        /// <summary>
        /// The optional action runs after the page's input has been stored, or at once when the
        /// current state is already solved. The connector hook calls this without an action just to
        /// force a save.
        /// </summary>
        public void SaveUserInput(Action actionAfterSaveUserInput = null)
        {
            SaveUserInputAndCallAction(() =>
            {
                actionAfterSaveUserInput?.Invoke();
            });
        }

        /// <summary>
        /// Set by the view. All card updates and save requests are sent as JavaScript through this
        /// delegate. While it is null they are dropped, and a pending save callback then waits for
        /// the next SaveUserInputEvent.
        /// </summary>
        public Action<string> InvokeJsAction { get; set; }
        public ICommand FrageMarkierenCommand { get; set; }
        public ICommand FrageMerkenCommand { get; set; }
        public ICommand FehlerMeldenCommand { get; set; }
        public ICommand HinweisAnzeigenCommand { get; set; }
        public ICommand AntwortHinweisAnzeigenCommand { get; set; }
        public ICommand FragenuebersichtCommand { get; set; }
        public ICommand TheorieAnzeigenCommand { get; set; }
        public ICommand ResolveCommand { get; set; }
        public ICommand SaveUserInputCommand { get; set; }
        public ICommand SelectResultCommand { get; set; }
        public ICommand ResultSelectedCommand { get; set; }
        public ICommand PlayVideoCommand { get; set; }
        public ICommand ShowPictureCommand { get; set; }
        public ICommand ShowFragenListViewCommand { get; set; }
        
        public ICommand ChangeFrageCommand { get; set; }
        public ICommand NextFrageCommand { get; set; }
        public ICommand FrageBeforeCommand { get; set; }
        public ICommand ComboBoxCommand { get; set; }
        public ICommand TextToSpeechCommand { get; set; }
        public ICommand FragenNeuTappedCommand { get; set; }
        public ICommand FragenWiederholungTappedCommand { get; set; }
        public ICommand LernstandTappedCommand { get; set; }
        public ICommand ShowLetzteFrageHinweisCommand { get; set; }
        public ICommand VollbildCommand { get; set; }


        /// <summary>
        /// Binds each command to its handler. Most handlers receive a "frageId_payload" string from
        /// the page. TextToSpeech, PlayVideo, ShowPicture and ChangeFrage take other parameter
        /// shapes and skip the id check.
        /// </summary>
        private void InitCommands()
        {
            FrageMarkierenCommand = new Command(FrageMarkierenEvent);
            FrageMerkenCommand = new Command(FrageMerkenEvent);
            FehlerMeldenCommand = new Command(FehlerMeldenEvent);
            HinweisAnzeigenCommand = new Command(HinweisAnzeigenEvent);
            AntwortHinweisAnzeigenCommand = new Command(AntwortHinweisAnzeigenEvent);
            FragenuebersichtCommand = new Command(FragenuebersichtEvent);
            TheorieAnzeigenCommand = new Command(TheorieAnzeigenEvent);
            SaveUserInputCommand = new Command(SaveUserInputEvent);
            ResolveCommand = new Command(ResolveEvent);
            SelectResultCommand = new Command(SelectResultEvent);
            ResultSelectedCommand = new Command(ResultSelectedEvent);
            PlayVideoCommand = new Command(PlayVideoEvent);
            ShowPictureCommand = new Command(ShowPictureEvent);
            ShowFragenListViewCommand = new Command(ShowFragenListViewEvent);
            ChangeFrageCommand = new Command(ChangeFrageEvent);
            NextFrageCommand = new Command(NextFrageEvent);
            FrageBeforeCommand = new Command(FrageBeforeEvent);
            ComboBoxCommand = new Command(ComboBoxEvent);
            TextToSpeechCommand = new Command(TextToSpeechEvent);
            FragenNeuTappedCommand = new Command(FragenNeuTappedEvent);
            FragenWiederholungTappedCommand = new Command(FragenWiederholungTappedEvent);
            LernstandTappedCommand = new Command(LernstandTappedEvent);
            ShowLetzteFrageHinweisCommand = new Command(ShowLetzteFrageHinweisEvent);
            VollbildCommand = new Command(VollbildEvent);
        }

        /// <summary>
        /// The translation key depends on the count (none, one, several) plus "_Kapitel" when a
        /// filter is active. For several, {0} is replaced by the count still inside braces, so
        /// TextToFormattedString can bold it. Example: 12 turns {0} into {12}, and "12" is shown
        /// bold in blue. The other two popups are hidden first, so only one is visible.
        /// </summary>
        private void FragenNeuTappedEvent(object obj)
        {
            int anzahlUngelernt = Model.AnzahlUngelernteFragen;
            string textpostfix = "";

            if (BueffelnHelper.GetService<IFrageReihenfolgeHandler>().Kapitel != null || BueffelnHelper.GetService<IFrageReihenfolgeHandler>().Unterkapitel != null)
            {
                textpostfix = "_Kapitel";
            }

            string infoText = "";
            if (anzahlUngelernt == 0)
            {
                infoText = BueffelnHelper.Translate("MsgFrageNeu_keineFragen" + textpostfix);
            }
            else if (anzahlUngelernt == 1)
            {
                infoText = BueffelnHelper.Translate("MsgFrageNeu_eineFrage" + textpostfix);
            }
            else
            {
                infoText = BueffelnHelper.Translate("MsgFrageNeu" + textpostfix).Replace("{0}", "{" + anzahlUngelernt.ToString() + "}");
            }
            Model.FrageNeuPopupText = TextToFormattedString(infoText, BueffelnHelper.GetStyle().Blue);

            Model.FrageWiederholenPopupVisible = false;
            Model.LernstandPopupVisible = false;
            Model.FrageNeuPopupVisible = true;

            // Hides the popup after 5000 ms. The visibility change is marshalled back to the main
            // thread because Task.Run continues on a pool thread.
            Task.Run(async () =>
            {
                await Task.Delay(5000);
                Device.BeginInvokeOnMainThread(() =>
                {
                    Model.FrageNeuPopupVisible = false;
                });
            });
        }

        /// <summary>
        /// The percent sign is placed inside the braces, so it is bolded with the number. Example:
        /// a score of 65 puts "65%" into a yellow bold span.
        /// </summary>
        private void LernstandTappedEvent(object obj)
        {
            string textpostfix = "";

            if (BueffelnHelper.GetService<IFrageReihenfolgeHandler>().Kapitel != null || BueffelnHelper.GetService<IFrageReihenfolgeHandler>().Unterkapitel != null)
            {
                textpostfix = "_Kapitel";
            }

            string infoText = BueffelnHelper.Translate("MsgLernstand" + textpostfix).Replace("{0}", "{" + Model.LernstandPercent.ToString() + "%}");
            Model.LernstandPopupText = TextToFormattedString(infoText, BueffelnHelper.GetStyle().Yellow);

            Model.FrageNeuPopupVisible = false;
            Model.FrageWiederholenPopupVisible = false;
            Model.LernstandPopupVisible = true;

            Task.Run(async () =>
            {
                await Task.Delay(5000);
                Device.BeginInvokeOnMainThread(() =>
                {
                    Model.LernstandPopupVisible = false;
                });
            });
        }

        /// <summary>
        /// Unlike the new-questions popup there is no special text for zero or one. The count is
        /// always inserted into the general message, in the red text colour.
        /// </summary>
        private void FragenWiederholungTappedEvent(object obj)
        {
            int anzahlWiederholung = Model.AnzahlWiederholungsfragen;
            string textpostfix = "";

            if (BueffelnHelper.GetService<IFrageReihenfolgeHandler>().Kapitel != null || BueffelnHelper.GetService<IFrageReihenfolgeHandler>().Unterkapitel != null)
            {
                textpostfix = "_Kapitel";
            }

            string infoText = BueffelnHelper.Translate("MsgFrageWiederholung" + textpostfix).Replace("{0}", "{" + anzahlWiederholung.ToString() + "}");
            Model.FrageWiederholenPopupText = TextToFormattedString(infoText, BueffelnHelper.GetStyle().RedText);

            Model.FrageNeuPopupVisible = false;
            Model.LernstandPopupVisible = false;
            Model.FrageWiederholenPopupVisible = true;

            Task.Run(async () =>
            {
                await Task.Delay(5000);
                Device.BeginInvokeOnMainThread(() =>
                {
                    Model.FrageWiederholenPopupVisible = false;
                });
            });
        }

        /// <summary>
        /// Splits at the first "{" and the next "}" into three spans: the plain prefix, the bold
        /// coloured inner text, and the plain rest. The braces themselves are dropped. Example:
        /// "Noch {12} offen" becomes "Noch ", a bold "12" and " offen". Text without both braces
        /// becomes one plain span.
        /// </summary>
        private FormattedString TextToFormattedString(string text, Color textColor)
        {
            FormattedString formattedString = new FormattedString();
            
            if (text.Contains("{") && text.Contains("}"))
            {
                string insertedText = text.Substring(text.IndexOf("{") + 1);
                insertedText = insertedText.Substring(0, insertedText.IndexOf("}"));

                formattedString.Spans.Add(new Span() { Text = text.Substring(0, text.IndexOf("{")), ForegroundColor = BueffelnHelper.GetStyle().DefaultTextColorLight });
                formattedString.Spans.Add(new Span() { Text = insertedText, ForegroundColor = textColor, FontAttributes = FontAttributes.Bold });
                formattedString.Spans.Add(new Span() { Text = text.Substring(text.IndexOf("}") + 1), ForegroundColor = BueffelnHelper.GetStyle().DefaultTextColorLight });
            }
            else
            {
                formattedString.Spans.Add(new Span() { Text = text, ForegroundColor = BueffelnHelper.GetStyle().DefaultTextColorLight });
            }

            return formattedString;
        }

        private void AnswerSelectedEvent(object obj)
        {
            BueffelnHelper.GetService<ISoundHelper>().Play(SoundType.Antwort);
        }

        /// <summary>
        /// The parameter is the whole text to speak, with no frage id prefix. German is always
        /// requested. A LanguageNotInstalledException shows a message naming the missing language,
        /// and other languages leave that name empty. Any other failure is only reported in the
        /// background.
        /// </summary>
        private void TextToSpeechEvent(object obj)
        {
            string speechText = obj.ToString();
            try
            {
                BueffelnHelper.GetService<ITextToSpeech>().Speak(TextToSpeechLanguage.Deutsch, speechText);
            }
            catch (LanguageNotInstalledException lnie)
            {
                string language = "";
                switch (lnie.Language)
                {
                    case TextToSpeechLanguage.Deutsch:
                        language = BueffelnHelper.Translate("Deutsch"); 
                        break;
                    case TextToSpeechLanguage.Englisch:
                        language = BueffelnHelper.Translate("Englisch");
                        break;
                    default:
                        break;
                }


                OverlayHelper.ShowMessagebox(messageBoxType: MessageBoxType.Information, title: BueffelnHelper.Translate("Sprachausgabe"), message: string.Format(BueffelnHelper.Translate("SpracheNichtInstalliert"), language));
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReportBackgroundException(ex, "Fehler in TextToSpeechEvent");
            }
        }

        /// <summary>
        /// Runs on the main thread and does nothing while a next question exists. At the end of the
        /// list the reaction depends on the mode: the exam, search and viewing modes navigate or
        /// prompt, and learning shows a hint.
        /// </summary>
        private void ShowLetzteFrageHinweisEvent(object obj)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (HasNextFrage() == false)
                {
                    if (BueffelnHelper.GetService<IFrageHandler>().Modus == AbfrageModus.Pruefung)
                    {//Gibt es keine weitere Frage im Prüfungsmodus, dann:
                        // During a running exam the user is taken to the next unanswered question
                        // if there is one. Otherwise they are offered to end the exam. After the
                        // exam the menu opens.
                        if (BueffelnHelper.GetService<IPruefungsModusHandler>().IsPruefungRunning)
                        {
                            Frage_Key nextUnbeantworteteFrage = BueffelnHelper.GetService<IFrageReihenfolgeHandler>().GetNextUnbeantworteteFrage_Pruefungsmodus();
                            if (nextUnbeantworteteFrage == null)
                            {
                                ShowMsgPruefungBeenden_AlleFragenBeantwortet();
                            }
                            else
                            {//zur nachsten unbeantworteten Frage springen
                                ChangeFrageEvent(nextUnbeantworteteFrage);
                            }
                        }
                        else
                        {//PruefungsModus ist vorbei => menu aufrufen
                            MenuHelper.ThrowMenuButtonCalledEvent();
                        }
                    }
                    else if (BueffelnHelper.GetService<IFrageHandler>().Modus == AbfrageModus.Suche)
                    {

                        MenuHelper.ThrowMenuItemCalledEvent("SucheView");
                    }
                    else if (BueffelnHelper.GetService<IFrageHandler>().Modus == AbfrageModus.Ansehen)
                    {
                        MenuHelper.ThrowMenuItemCalledEvent("LernenView");
                    }
                    else
                    {
                        // Under Monk_EinmalueberAlles a confirmation tells the user everything was
                        // covered, and closing it triggers the back-button event. Other algorithms
                        // show a short toast, and only when the list holds more than one Frage.
                        if (BueffelnHelper.GetDbSettings().Lernalgorithmus == Lernalgorithmus.Monk_EinmalueberAlles)
                        {
                            string infoTextKey = "";
                            IFrageReihenfolgeHandler flh = BueffelnHelper.GetService<IFrageReihenfolgeHandler>();

                            if (flh.Kapitel != null || flh.Unterkapitel != null)
                            {
                                infoTextKey = "Lernen_Hinweis_ReihenfolgeLernen_AllesGelernt_Kapitel";
                            }
                            else
                            {
                                infoTextKey = "Lernen_Hinweis_ReihenfolgeLernen_AllesGelernt";
                            }
                            Action callbackAfterClosedMsgBox = new Action(() =>
                            {
                                MenuHelper.ThrowBackButtonCalledEvent();
                            });

                            OverlayHelper.ShowMessagebox(MessageBoxType.Confirmation, MenuHelper.GetHeaderContent().HeaderText, BueffelnHelper.Translate(infoTextKey), callbackAfterClosedMsgBox);
                        }
                        else if (BueffelnHelper.GetService<IFrageReihenfolgeHandler>().GetFragen().Count > 1)
                        {
                            RootPage.ShowToast(BueffelnHelper.Translate("letzteFrage"));
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Extension point for derived view models. The base class ignores combo box input.
        /// </summary>
        protected virtual void ComboBoxEvent(object obj)
        {
            //to override
        }

        private void ShowMsgPruefungBeenden_AlleFragenBeantwortet()
        {
            // Only the yes action ends the exam, through the connector, with false as its
            // argument. Declining leaves the exam running.
            OverlayHelper.ShowMessagebox(MessageBoxType.Confirmation, BueffelnHelper.Translate("PruefungBeenden"), BueffelnHelper.Translate("MsgPruefungBeenden_AlleFragenBeantwortet"), yesAction: () =>
            {
                PruefungViewModelConnector.PruefungBeendenAction?.Invoke(false);
            });
        }

        /// <summary>
        /// The sync check comes first, so a stale page first brings Model.FrageState back to the
        /// shown Frage. The page-flip sound and ShowWerbung run even when there is no next question
        /// to move to.
        /// </summary>
        private void NextFrageEvent(object obj)
        {
            CheckFrageStateIsSynchron(obj);

            bool isPruefungRunning = BueffelnHelper.GetService<IPruefungsModusHandler>().IsPruefungRunning;
            // Needs a running exam and no remaining open questions. Together with the
            // hasOffeneFragen flag, this prompt is shown from here only once.
            if (hasOffeneFragen && (BueffelnHelper.GetService<IFrageReihenfolgeHandler>().HasOffeneFragen() == false) && isPruefungRunning)
            {
                hasOffeneFragen = false;
                ShowMsgPruefungBeenden_AlleFragenBeantwortet();
            }

            if (HasNextFrage())
            {
                IFrageReihenfolgeHandler flh = BueffelnHelper.GetService<IFrageReihenfolgeHandler>();
                Tuple<FrageState, NextFrageStatus> nextFrage = flh.GetNextFrage();
                FrageState nextFrageState = nextFrage.Item1;

                if (nextFrageState != null)
                {
                     
                    // After advancing, only the card after the new current one is rendered, into
                    // the div chosen for Quartaer. The hint for the returned status runs even when
                    // the new state was null.
                    Model.FrageState = nextFrageState;

                    FrageState frageStateNext = null;
                    if (HasNextFrage())
                    {
                        frageStateNext = flh.PreviewNextFrage();
                    }

                    SetHtml(KarteEbene.Quartaer, frageStateNext);
                    LoadFooter();
                    SetListViewItemBackgroundInPruefungsmodus(flh.GetFrageKey(nextFrageState, "NextFrageEvent"));
                    FrageViewModelConnector.CurrentFrageUpdate?.Invoke(BueffelnHelper.GetService<IFrageReihenfolgeHandler>().GetFrageKey(nextFrageState, "NextFrageEvent").Nr);
                }
                HinweisAnzeigen(nextFrage.Item2);
            }
            BueffelnHelper.GetService<ISoundHelper>().Play(SoundType.Pageflip);
            OverlayHelper.ShowWerbung();
        }

        /// <summary>
        /// Mirrors NextFrageEvent backwards. It renders the card before the new current one into
        /// the Tertiaer div. It shows no hints, no exam prompt and no ad.
        /// </summary>
        private void FrageBeforeEvent(object obj)
        {
            CheckFrageStateIsSynchron(obj);

            if (HasFrageBefore())
            {
                FrageState frageBefore = BueffelnHelper.GetService<IFrageReihenfolgeHandler>().GetFrageBefore();
                if (frageBefore != null)
                {
                    Model.FrageState = frageBefore;
                    FrageState frageStateBefore = null;
                    if (HasFrageBefore())
                    {
                        frageStateBefore = BueffelnHelper.GetService<IFrageReihenfolgeHandler>().PreviewFrageBefore();
                    }

                    SetHtml(KarteEbene.Tertiaer, frageStateBefore);
                    LoadFooter();
                    SetListViewItemBackgroundInPruefungsmodus(BueffelnHelper.GetService<IFrageReihenfolgeHandler>().GetFrageKey(frageBefore, "FrageBeforeEvent"));
                    FrageViewModelConnector.CurrentFrageUpdate?.Invoke(BueffelnHelper.GetService<IFrageReihenfolgeHandler>().GetFrageKey(frageBefore, "FrageBeforeEvent").Nr);
                }
            }
            BueffelnHelper.GetService<ISoundHelper>().Play(SoundType.Pageflip);
        }

        /// <summary>
        /// Parameters that are not a Frage_Key are ignored. The current input is saved first, which
        /// may wait for the page's save round trip. Only then, on the main thread, is the new state
        /// loaded and the centre, next and previous cards re-rendered.
        /// </summary>
        private void ChangeFrageEvent(object obj)
        {
            if(obj is Frage_Key)
            {
                SaveUserInputAndCallAction(() =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Frage_Key fky = (Frage_Key)obj;
                        FrageState changedFrage = BueffelnHelper.GetService<IFrageReihenfolgeHandler>().GetFrage(fky);

                        if (changedFrage != null)
                        {
                            Model.FrageState = changedFrage;
                            SetHtml(KarteEbene.Primaer, Model.FrageState);

                            FrageState frageStateNext = null;
                            if (HasNextFrage())
                            {
                                frageStateNext = BueffelnHelper.GetService<IFrageReihenfolgeHandler>().PreviewNextFrage();
                            }
                            SetHtml(KarteEbene.Sekundaer, frageStateNext);

                            FrageState frageStateBefore = null;
                            if (HasFrageBefore())
                            {
                                frageStateBefore = BueffelnHelper.GetService<IFrageReihenfolgeHandler>().PreviewFrageBefore();
                            }
                            SetHtml(KarteEbene.Tertiaer, frageStateBefore);
                        }
                        // These two calls run even when GetFrage returned null. In that case the
                        // key is looked up for a null state.
                        SetListViewItemBackgroundInPruefungsmodus(fky);
                        FrageViewModelConnector.CurrentFrageUpdate?.Invoke(BueffelnHelper.GetService<IFrageReihenfolgeHandler>().GetFrageKey(changedFrage, "FrageBeforeEvent").Nr);
                    });
                });
            }
        }

        /// <summary>
        /// Only unsolved states (NichtGeloest or NeueFrage) ask the page for its input. The action
        /// then stays parked until the page calls SaveUserInputCommand. For any other status there
        /// is nothing to save, so the action runs at once and is cleared.
        /// </summary>
        private void SaveUserInputAndCallAction(Action action)
        {
            actionAfterSaveUserInput = action;
            if (Model.FrageState.AbfrageStatus == AbfrageStatus.NichtGeloest || Model.FrageState.AbfrageStatus == AbfrageStatus.NeueFrage)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    InvokeJsAction?.Invoke("saveUserInput();");
                });
            }
            else
            {
                actionAfterSaveUserInput?.Invoke();
                actionAfterSaveUserInput = null;
            }
        }

        /// <summary>
        /// Stores the payload as the current input, then runs and clears any parked callback. In a
        /// running exam the answered count changes only when HasUserInput flips. Example: a first
        /// answer (false to true) sends +1, clearing an answer sends -1, and changing one answer to
        /// another sends nothing. The list icon follows HasUserInput.
        /// </summary>
        protected virtual void SaveUserInputEvent(object obj)
        {
            string result = CheckFrageStateIsSynchron(obj);
            bool hasBeforeUserInput = Model.FrageState.HasUserInput;

            BueffelnHelper.GetService<IFrageStateHandler>().SaveUserInput(Model.FrageState, result);

            actionAfterSaveUserInput?.Invoke();
            actionAfterSaveUserInput = null;

            if (BueffelnHelper.GetService<IFrageHandler>().Modus == AbfrageModus.Pruefung && BueffelnHelper.GetService<IPruefungsModusHandler>().IsPruefungRunning)
            {
                try
                {
                    if (Model.FrageState.HasUserInput != hasBeforeUserInput)
                    {
                        if (Model.FrageState.HasUserInput)
                        {
                            FrageViewModelConnector.SaveUserInput?.Invoke(1);
                        }
                        else
                        {
                            FrageViewModelConnector.SaveUserInput?.Invoke(-1);
                        }
                    }

                    Frage_Key fKey = BueffelnHelper.GetService<IFrageReihenfolgeHandler>().GetFrageKey(Model.FrageState, "SaveUserInputEvent");
                    if (fKey != null)
                    {
                        if (Model.FrageState.HasUserInput)
                        {
                            fKey.FrageBeantwortetIcon = BueffelnHelper.GetService<IEmbeddedResourceHandler>().LoadImageSourceFromConfig("Controls.ic_kreuz.png");
                        }
                        else
                        {
                            fKey.FrageBeantwortetIcon = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.ReportBackgroundException(ex, "Error in FrageViewModel => SaveUserInputEvent");
                }
            }
        }

        /// <summary>
        /// The payload must be exactly "true", compared case-sensitively, to count as correct. Any
        /// other value is recorded as incorrect. The result is recorded through IFrageHandler
        /// before Resolve runs, and then the centre card is redrawn.
        /// </summary>
        protected void ResultSelectedEvent(object obj)
        {
            string result = CheckFrageStateIsSynchron(obj);
            if (result.Equals("true"))
            {
                Model.FrageState.IsCorrect = true;
                BueffelnHelper.GetService<IFrageHandler>().SetCorrectAnswer(Model.FrageState.Frage);
                BueffelnHelper.GetService<ISoundHelper>().Play(SoundType.Richtig);
            }
            else
            {
                Model.FrageState.IsCorrect = false;
                BueffelnHelper.GetService<IFrageHandler>().SetIncorrectAnswer(Model.FrageState.Frage);
                BueffelnHelper.GetService<ISoundHelper>().Play(SoundType.Falsch);
            }
            // writeToScores false keeps the result out of storage at this point.
            BueffelnHelper.GetService<IFrageStateHandler>().Resolve(Model.FrageState, result, writeToScores: false);

            SetHtml(KarteEbene.Primaer, Model.FrageState);
        }

        /// <summary>
        /// Stores the page's input before SelectResult runs, so the selection works on the latest
        /// input. Only the centre card is redrawn.
        /// </summary>
        private void SelectResultEvent(object obj)
        {
            string result = CheckFrageStateIsSynchron(obj);
            BueffelnHelper.GetService<IFrageStateHandler>().SaveUserInput(Model.FrageState, result);
            BueffelnHelper.GetService<IFrageStateHandler>().SelectResult(Model.FrageState);
            SetHtml(KarteEbene.Primaer, Model.FrageState);
        }

        /// <summary>
        /// Unlike ResultSelectedEvent, Resolve runs with its default scoring and decides IsCorrect
        /// itself. The sound is chosen only afterwards from that result.
        /// </summary>
        private void ResolveEvent(object obj)
        {
            string result = CheckFrageStateIsSynchron(obj);
            BueffelnHelper.GetService<IFrageStateHandler>().Resolve(Model.FrageState, result);
            SetHtml(KarteEbene.Primaer, Model.FrageState);
            if (Model.FrageState.IsCorrect)
            {
                BueffelnHelper.GetService<ISoundHelper>().Play(SoundType.Richtig);
            }
            else
            {
                BueffelnHelper.GetService<ISoundHelper>().Play(SoundType.Falsch);
            }
        }

        protected virtual void FehlerMeldenEvent(object obj)
        {
            CheckFrageStateIsSynchron(obj);
            // The overlay reads the Frage from this static property, so it is set before the
            // dialog that can open the overlay.
            FehlerMeldenOverlay.Frage = Model.FrageState.Frage;
            ShowMessageBoxFehlerMelden();
        }

        protected virtual void HinweisAnzeigenEvent(object obj)
        {
            CheckFrageStateIsSynchron(obj);
            ShowMessageBoxHinweis();
        }

        protected virtual void FragenuebersichtEvent(object obj)
        {
            // Only asks the connector to show the menu, after the sync check has brought
            // Model.FrageState in line with the page.
            CheckFrageStateIsSynchron(obj);
            FrageViewModelConnector.ShowMenu?.Invoke();
        }

        /// <summary>
        /// The payload is an answer obj_id. For AntwortAuswahl questions the choices are loaded by
        /// the obj_id of the first Antwort. Other types search Model.FrageState.Antworten directly.
        /// A missing answer is reported and an empty Hinweis shows nothing. Any exception, such as
        /// an empty Antworten list at index 0, is reported instead of propagating.
        /// </summary>
        protected void AntwortHinweisAnzeigenEvent(object obj)
        {
            try
            {
                string antwortId = CheckFrageStateIsSynchron(obj);

                if(Model.FrageState.Frage.Fragentyp == FragenTyp.AntwortAuswahl)
                {
                    var antwortAuswahl = BueffelnHelper.GetService<IAntwortAuswahlAccess>().GetAntwortAuswahl(Model.FrageState.Antworten[0].obj_id).FirstOrDefault(a => a.obj_id == antwortId);
                    if(antwortAuswahl == null)
                    {
                        ExceptionHandler.ReportBackgroundException(new System.Exception("AntwortHinweisAnzeigenEvent: Antwort nicht gefunden!"));
                        return;
                    }
                    else if (string.IsNullOrEmpty(antwortAuswahl.Hinweis) == false)
                    {
                        OverlayHelper.ShowMessagebox(MessageBoxType.Information, title: BueffelnHelper.Translate("Hinweis"), message: BueffelnHelper.Translate(BueffelnHelper.GetService<IBbCodeConverter>().ConvertBBCodeToText(antwortAuswahl.Hinweis)));
                    }
                }
                else
                {
                    var antwortItem = Model.FrageState.Antworten.FirstOrDefault(a => a.obj_id == antwortId);
                    if (antwortItem == null)
                    {
                        ExceptionHandler.ReportBackgroundException(new System.Exception("AntwortHinweisAnzeigenEvent: Antwort nicht gefunden!"));
                        return;
                    }
                    else if (string.IsNullOrEmpty(antwortItem.Hinweis) == false)
                    {
                        OverlayHelper.ShowMessagebox(MessageBoxType.Information, title: BueffelnHelper.Translate("Hinweis"), message: BueffelnHelper.Translate(BueffelnHelper.GetService<IBbCodeConverter>().ConvertBBCodeToText(antwortItem.Hinweis)));
                    }
                }
                
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReportBackgroundException(ex, "Fehler bei AntwortHinweisAnzeigenEvent");
            }
        }

        /// <summary>
        /// A Frage without theorie_id does nothing. The overlay's static header and HTML are filled
        /// before the overlay event is raised on the main thread, so the overlay finds its content
        /// when it opens.
        /// </summary>
        protected void TheorieAnzeigenEvent(object obj)
        {
            try
            {
                CheckFrageStateIsSynchron(obj);
                string theorieId = Model.FrageState.Frage.theorie_id;

                if (string.IsNullOrEmpty(theorieId))
                {
                    return;
                }
                else
                {
                    Theorie theorieItem = BueffelnHelper.GetService<ITheorieAccess>().GetTheorieItem(theorieId);
                    if (theorieItem != null)
                    {
                        WebViewOverlay.MenuHeaderText = BueffelnHelper.Translate("Theorie");
                        WebViewOverlay.Html = BueffelnHelper.GetService<ITheorieToHtml>().GetTheorieInfoHtml(theorieItem, Model.WebViewHeight);
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            OverlayHelper.ThrowShowOverlayCalledEvent("WebViewOverlay");
                        });
                        // The view counts for the theory progress and the web sync.
                        BueffelnHelper.GetService<ITheorieScoreAccess>().InsertTheorieScore(theorieId);
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.ReportBackgroundException(ex, "Fehler bei TheorieAnzeigenEvent");
            }
        }

        /// <summary>
        /// The report overlay is opened only from the message box's callback, not immediately.
        /// </summary>
        protected virtual void ShowMessageBoxFehlerMelden()
        {
            OverlayHelper.ShowMsgBoxWithCheckBox(BueffelnHelper.Translate("FehlerMelden"), BueffelnHelper.Translate("FehlerMeldenHinweis"), () => 
            {
                OverlayHelper.ThrowShowOverlayCalledEvent("FehlerMeldenOverlay");
            });
        }

        /// <summary>
        /// A Hinweis with BBCode is shown as HTML in a WebView message box, and tapped links open
        /// outside the app. The about:blank navigation of the box's own load is ignored. Without
        /// BBCode the Hinweis is shown as plain converted text.
        /// </summary>
        protected virtual void ShowMessageBoxHinweis()
        {
            Frage frage = Model.FrageState.Frage;

            if (BueffelnHelper.GetService<IBbCodeConverter>().ContainsBbCode(frage.Hinweis))
            {
                string message = BueffelnHelper.Translate(BueffelnHelper.GetService<IBbCodeConverter>().ConvertBBCodeToHtml(frage.Hinweis, frage.obj_id));

                OverlayHelper.ShowMessagebox(messageBoxType: MessageBoxType.Information, title: BueffelnHelper.Translate("Hinweis"), message: new MessageBoxWebView(message, (string uri) =>
                {//OnNavigating to uri
                    if (uri.ToLowerInvariant().Contains("about:blank"))
                    {//reload
                        return;
                    }

                    Launcher.OpenAsync(new Uri(uri));
                }));
            }
            else
            {
                OverlayHelper.ShowMessagebox(messageBoxType: MessageBoxType.Information, title: BueffelnHelper.Translate("Hinweis"), message: BueffelnHelper.Translate(BueffelnHelper.GetService<IBbCodeConverter>().ConvertBBCodeToText(frage.Hinweis)));
            }
        }

        /// <summary>
        /// The parameter is "videoId|loopFlag" without a frage id. For example "v1|true" plays
        /// video v1 in a loop, and bool.Parse throws on anything other than true or false in any
        /// casing. Poster and video are embedded as base64 data URIs, which are about 4/3 of the
        /// raw size, so a 3 MB video becomes roughly a 4 MB string before escaping.
        /// </summary>
        private void PlayVideoEvent(object obj)
        {
            string objId = (string)obj;
            bool loop = bool.Parse(objId.Split(new char[] { '|' })[1]);

            Video videoItem = BueffelnHelper.GetService<IVideoAccess>().GetVideo(objId.Split(new char[] { '|' })[0]);
            Bild previewBild = BueffelnHelper.GetService<IBildAccess>().GetVorschauBild(videoItem);
            Datei video = BueffelnHelper.GetService<IDateiAccess>().GetDatei(videoItem.datei_id);

            string videoHtml = "<video " + (loop ? "loop " : "") + "style='max-width:400px;width:100%' poster='data:" + previewBild.ContentType + ";base64," + Convert.ToBase64String(previewBild.Daten) + "' controls autoplay playsinline><source type='" + video.ContentType + "' src='data:" + video.ContentType + ";base64," + Convert.ToBase64String(video.Daten) + "' /></video>";

            ChangeDivContent("#vid_" + objId.Split(new char[] { '|' })[0], videoHtml);
        }

        private void ShowPictureEvent(object obj)
        {
            // The parameter is a Bild id. The image bytes are placed on the overlay's static
            // property before the overlay is raised on the main thread.
            PictureOverlay.ImgData = BueffelnHelper.GetService<IBildAccess>().GetBild((string)obj).Daten;
            Device.BeginInvokeOnMainThread(() =>
            {
                OverlayHelper.ThrowShowOverlayCalledEvent("PictureOverlay");
            });
        }

        private void ShowFragenListViewEvent(object obj)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                OverlayHelper.ThrowShowOverlayCalledEvent("FragenListViewOverlay");
            });
        }

        private void VollbildEvent(object obj)
        {
            // Toggles the stored setting, then passes the new value to the view, which applies the
            // layout.
            BueffelnHelper.GetSettings().FrageVollbild = !BueffelnHelper.GetSettings().FrageVollbild;
            PageView.HandleVollbild(BueffelnHelper.GetSettings().FrageVollbild);
        }

        private void FrageMarkierenEvent(object obj)
        {
            CheckFrageStateIsSynchron(obj);

            // Flipped locally first, and the connector then gets the Frage id with the new value,
            // so listeners and the sound both follow the new state.
            Model.FrageState.IsFrageMarkiert = !Model.FrageState.IsFrageMarkiert;
            FrageViewModelConnector.FrageMarkiert?.Invoke(Model.FrageState.Frage.obj_id, Model.FrageState.IsFrageMarkiert);

            if (Model.FrageState.IsFrageMarkiert)
            {
                BueffelnHelper.GetService<ISoundHelper>().Play(SoundType.Favourite);
            }
            else
            {
                BueffelnHelper.GetService<ISoundHelper>().Play(SoundType.FavouriteRemove);
            }

        }

        private void FrageMerkenEvent(object obj)
        {
            CheckFrageStateIsSynchron(obj);
            // The handler call comes before the local flag is flipped. The flag changes whatever
            // the handler did, and the sound follows the new flag.
            BueffelnHelper.GetService<IFrageHandler>().FrageMerken(Model.FrageState.Frage);

            Model.FrageState.IsFrageGemerkt = !Model.FrageState.IsFrageGemerkt;

            if (Model.FrageState.IsFrageGemerkt)
            {
                BueffelnHelper.GetService<ISoundHelper>().Play(SoundType.Favourite);
            }
            else
            {
                BueffelnHelper.GetService<ISoundHelper>().Play(SoundType.FavouriteRemove);
            }
        }

        /// <summary>
        /// MotivateIfNeeded runs on every card render, so a milestone message can appear after any
        /// move or answer. The level is mapped to a CSS class selector: Tertiaer and Quartaer both
        /// use ".ebene3", Sekundaer uses ".ebene2", and Primaer and unknown levels use the Primaer
        /// enum value. A null state is passed on unchanged for an empty neighbour slot.
        /// </summary>
        protected void SetHtml(KarteEbene ebene, FrageState frageState)
        {
            MotivateIfNeeded();
            KarteHtml karteHtml = BueffelnHelper.GetService<IFrageStateHandler>().GetFrageKarte(frageState);

            string divId;

            switch (ebene)
            {
                case KarteEbene.Tertiaer:     //links
                    divId = string.Format(".ebene{0}", 3);
                    break;
                case KarteEbene.Primaer:      //mitte
                    divId = string.Format(".ebene{0}", (int)KarteEbene.Primaer);
                    break;
                case KarteEbene.Sekundaer:    //rechts
                    divId = string.Format(".ebene{0}", 2);
                    break;
                case KarteEbene.Quartaer:
                    divId = string.Format(".ebene{0}", 3);
                    break;
                default:
                    divId = string.Format(".ebene{0}", (int)KarteEbene.Primaer);
                    break;
            }
            ChangeDivContent(divId, BueffelnHelper.GetService<IFrageHtmlBase>().ConvertKarteToHtml(frageState, karteHtml));
        }

        /// <summary>
        /// Builds a changeDivContent call with both arguments in double quotes. Null HTML clears
        /// the target. The id is inserted without escaping.
        /// </summary>
        private void ChangeDivContent(string id, string html)
        {
            string validHtml = html == null ? "" : html;
            // Backslashes are escaped first; otherwise the backslashes added by the later
            // replacements would be doubled again. Example: a"b'c plus a newline becomes a\"b\'c\n
            // inside the JavaScript literal.
            validHtml = validHtml.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");

            string code = string.Format("changeDivContent(\"{0}\", \"{1}\");", id, validHtml);
            InvokeJsAction?.Invoke(code);
        }

        /// <summary>
        /// Splits the parameter at the first underscore and returns the rest, so frage ids must not
        /// contain "_". A parameter without an underscore makes Substring throw. Example:
        /// "123_true" gives frageId "123" and returns "true". If the id differs from the shown
        /// state, the state is replaced by the last matching one and both neighbour previews are
        /// re-rendered.
        /// </summary>
        protected string CheckFrageStateIsSynchron(object obj)
        {
            string param = obj.ToString();
            string frageId = param.Substring(0, param.IndexOf("_"));
            param = param.Substring(param.IndexOf("_") + 1);
            if (frageId != Model.FrageState.Frage.obj_id)
            {//error: frageState stimmt nicht mit dem angezeigten html überein
                //=> frageState anhand der frage_id suchen.
                frageStateAsyncCounter++;
                if (frageStateAsyncCounter == 15)
                {
                    try
                    {
                        string bkeyReportExFrageStateAsync = "CheckFrageStateIsSynchron";
                        // The IsReported key is kept by IReportedExceptionAccess, so this
                        // diagnostic is sent at most once for that key, not once per instance.
                        if (BueffelnDependencyService.Get<IReportedExceptionAccess>().IsReported(bkeyReportExFrageStateAsync) == false)
                        {
                            string idList = "";
                            try
                            {
                                idList = BueffelnHelper.GetService<IFrageReihenfolgeHandler>().GetFixedFragenListeIds();
                            }
                            catch (Exception exWhatever)
                            {
                                idList = exWhatever.Message;
                            }

                            BueffelnDependencyService.Get<IReportedExceptionAccess>().SetReported(bkeyReportExFrageStateAsync);
                            // The report gives each id's character position in the id list string
                            // and the string's length. A position of -1 means the id does not
                            // occur in it.
                            ExceptionHandler.ReportBackgroundException(new Exception("DebugInfo: CheckFrageStateIsSynchron: frageId stimmt nicht mit FrageState überein!"), string.Format("DebugInfo: CheckFrageStateIsSynchron: frageId stimmt nicht mit FrageState überein! frageId: {0} => {1}/{2} FrageStateFrageId: {3} => {4}/{5}", frageId, idList.IndexOf(frageId), idList.Length, Model.FrageState.Frage.obj_id, idList.IndexOf(Model.FrageState.Frage.obj_id), idList.Length));
                        }
                    }
                    catch (Exception)
                    { }
                }

                Frage_Key fKey = BueffelnHelper.GetService<IFrageReihenfolgeHandler>().GetLastFrageKeyByFrageId(frageId);
                if (fKey != null)
                {
                    FrageState frageState = BueffelnHelper.GetService<IFrageReihenfolgeHandler>().GetFrage(fKey);
                    if (frageState != null)
                    {
                        // Only the neighbour cards are re-rendered, because the centre card the
                        // page reported already belongs to this Frage. If no key is found,
                        // Model.FrageState stays as it was and the calling handler acts on that
                        // state.
                        Model.FrageState = frageState;
                        FrageState frageStateNext = null;
                        if (HasNextFrage())
                        {
                            frageStateNext = BueffelnHelper.GetService<IFrageReihenfolgeHandler>().PreviewNextFrage();
                        }
                        SetHtml(KarteEbene.Sekundaer, frageStateNext);

                        FrageState frageStateBefore = null;
                        if (HasFrageBefore())
                        {
                            frageStateBefore = BueffelnHelper.GetService<IFrageReihenfolgeHandler>().PreviewFrageBefore();
                        }

                        SetHtml(KarteEbene.Tertiaer, frageStateBefore);
                    }
                    else
                    {//fatal error
                        ExceptionHandler.ReportBackgroundException(new Exception("DebugInfo: CheckFrageStateIsSynchron: frageId konnte nicht in der Liste gefunden werden!"));
                    }
                    SetListViewItemBackgroundInPruefungsmodus(fKey);
                }
            }

            return param;
        }
    }
}
