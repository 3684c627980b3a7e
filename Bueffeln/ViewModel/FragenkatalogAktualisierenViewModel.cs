/*
 * Drives the screen that checks for and installs updates to the active topic's question catalogue,
 * and in container apps also offers a database repair. The constructor builds the topic caption
 * and starts CheckForUpdates, which queries the web service and sets the model's info text, button
 * text, colour and enabled state. ActionButtonPressedEvent takes the lock under lockKey and then
 * does one of three things: runs UpdateAsync in the background with progress reported to the
 * model, opens LernenView, or checks again. RepairDatabaseEvent, after a yes/no confirmation,
 * deletes the topic's catalogue and returns the user to topic selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bueffeln;
using Bueffeln.Controls;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Exceptions;
using Bueffeln.Menu;
using Bueffeln.Model;
using Bueffeln.Views;

namespace Bueffeln.ViewModel
{
    public class FragenkatalogAktualisierenViewModel

    {
        /// <summary>
        /// Kept so the menu header can be switched to Exit while an update runs and back to Default
        /// afterwards.
        /// </summary>
        private FragenkatalogAktualisierenView view;

        public FragenkatalogAktualisierenModel Model { get; private set; }

        public ICommand RepairDatabaseCommand { get; set; }
        public ICommand ActionButtonPressedCommand { get; set; }

        public bool LargeUpdate { get; set; }

        /// <summary>
        /// Lock key shared by the action button, the update task and CheckForUpdates; the path that
        /// finishes the work releases it.
        /// </summary>
        private string lockKey = "FragenkatalogAktualisierenEvent";

        public FragenkatalogAktualisierenViewModel(FragenkatalogAktualisierenView view)
        {
            this.view = view;
            this.ActionButtonPressedCommand = new Xamarin.Forms.Command(ActionButtonPressedEvent);
            this.RepairDatabaseCommand = new Xamarin.Forms.Command(RepairDatabaseEvent);

            this.Model = new FragenkatalogAktualisierenModel();

			this.Model.UpdateButtonText = BueffelnHelper.Translate("SucheUpdates");
			// The repair button and its info label are shown only in container apps.
			if (BueffelnHelper.Config().IsContainerApp())
            {
                this.Model.ShowRepairButton = true;
                this.Model.ShowRepairButtonInfoLabel = true;
            }

            // formatierter Text
            var formattedString = new Xamarin.Forms.FormattedString();
            // The caption reads "Thema: " followed by the topic name in the rounded-button colour.
            formattedString.Spans.Add(BueffelnHelper.CreateSpan(Fonts.DefaultFontSize, "Thema: ", false));

            var span = BueffelnHelper.CreateSpan(Fonts.DefaultFontSize, BueffelnHelper.GetService<IThemaAccess>(true).GetThema().Bezeichnung, false);
            span.ForegroundColor = BueffelnHelper.GetStyle().RoundedButtonBackgroundColor;

            formattedString.Spans.Add(span);
            this.Model.ThemaText = formattedString;

            this.CheckForUpdates();
        }

        /// <summary>
        /// Leaves the model in one of five states: no connection (red text, button disabled); an
        /// update with its changelog; an update whose changelog fetch failed; a container update
        /// only; or nothing to update.
        /// </summary>
        private void CheckForUpdates()
        {
			OverlayHelper.LoadAsync(async () =>
            {
                try
                {
                    if (BueffelnHelper.GetService<IWebServiceAccess>(true).ConnectionPossible())
                    {
                        this.Model.ConnectionPossible = true;

                        // ConnectionPossible is set before the update query, so if the query
                        // throws, the next button press goes to LernenView rather than rechecking.
                        this.Model.UpdateAvailable = await BueffelnHelper.GetService<IFragenkatalogAktualisierenHandler>(true).HasUpdateAsync();

                        if (this.Model.UpdateAvailable)
                        {
                            var ausgabe = await BueffelnHelper.GetService<IFragenkatalogAktualisierenHandler>(true).GetChangeLogAsync();
                            if (string.IsNullOrEmpty(ausgabe.ErrorMessage))
                            {
                                this.Model.InfoTextColor = BueffelnHelper.GetStyle().DefaultTextColor;
                                this.Model.UpdateButtonEnabled = true;
                                this.Model.UpdateButtonText = BueffelnHelper.Translate("GuiFragenkatalogAktualisierenHandler");

                                this.SetUpdateText(ausgabe.Changelogs, 0);

                                this.SetIosInfoLabelVisible();
                            }
                            else
                            {
                                this.SetInfoText(ausgabe.ErrorMessage);

                                this.Model.InfoTextColor = BueffelnHelper.GetStyle().DefaultTextColor;
                                this.Model.UpdateButtonEnabled = true;
                                // UpdateAvailable is cleared when the changelog fails, so the next
                                // press with "schliessen" goes to LernenView instead of starting
                                // an update.
                                this.Model.UpdateAvailable = false;
                                this.Model.UpdateButtonText = BueffelnHelper.Translate("schliessen");
                            }
                        }
                        else if(this.Model.ContainerUpdateAvailable)
                        {
                            this.Model.InfoTextColor = BueffelnHelper.GetStyle().DefaultTextColor;
                            this.Model.UpdateButtonEnabled = true;
                            this.Model.UpdateButtonText = BueffelnHelper.Translate("GuiFragenkatalogAktualisierenHandler");

                            // An empty changelog gives an empty count line and no large-update
                            // note, so only the title is shown.
                            this.SetUpdateText(new List<Bueffeln.Dtos.Webservice.WebServiceChangeLogResultItem>(), 0);

                            this.SetIosInfoLabelVisible();
                        }
                        else
                        {
                            this.Model.InfoTextColor = BueffelnHelper.GetStyle().DefaultTextColor;
                            this.Model.UpdateButtonEnabled = true;
                            this.SetInfoText(BueffelnHelper.Translate("MsgFragenkatalogAktualisieren_KeinUpdate"));
                            this.Model.UpdateButtonText = BueffelnHelper.Translate("schliessen");
                        }
                    }
                    else
                    {
                        this.Model.InfoTextColor = BueffelnHelper.GetStyle().BueffelnButton_Red;
                        this.Model.ConnectionPossible = false;
                        // The button stays disabled while there is no connection, even though its
                        // text names the update action.
                        this.Model.UpdateButtonEnabled = false;
                        this.SetInfoText(BueffelnHelper.Translate("MsgVerbindungUnmoeglich"));
                        this.Model.UpdateButtonText = BueffelnHelper.Translate("GuiFragenkatalogAktualisierenHandler");
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex, BueffelnHelper.Translate("MsgFragenkatalogAktualisieren_Fehler"));
                }
                finally
                {
					// Runs whether the check succeeds or throws, so a recheck started from
					// ActionButtonPressedEvent frees lockKey when it ends.
					BueffelnHelper.GetService<ILockHandler>(true).ReleaseLock(lockKey);
				}
            });
        }

        private void SetIosInfoLabelVisible()
        {
			if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
            {
                this.Model.IosInfoLabelVisible = true;
            }
        }

        /// <summary>
        /// Counts the changelog entries by ObjType and writes a one-line summary with singular or
        /// plural translated labels under the translated title. For example, 3 "Frage" entries and
        /// 1 "Bild" entry give "3 Fragen, 1 Mediendatei".
        /// </summary>
        private void SetUpdateText(List<Bueffeln.Dtos.Webservice.WebServiceChangeLogResultItem> changeLog, int newThemenCount)
		{
			int fragenCount = 0;
			int antwortCount = 0;
			int bilder = 0;
			int videos = 0;
			int sonstiges = 0;

			foreach (var item in changeLog)
			{
				string objType = item.ObjType;
				// "AntwortAuswahl" counts as an answer, "Datei" counts with the videos, and any
				// other type is counted as a description text.
				switch (objType)
				{
					case "Frage":
						fragenCount += 1;
						break;
					case "Antwort":
						antwortCount += 1;
						break;
					case "AntwortAuswahl":
						antwortCount += 1;
						break;
					case "Bild":
						bilder += 1;
						break;
					case "Video":
						videos += 1;
						break;
					case "Datei":
						videos += 1;
						break;
					default:
						sonstiges += 1;
						break;
				}
			}

			List<string> itemTextList = new List<string>();
			// Images and videos are shown together as media files.
			var mediaCount = bilder + videos;

			// A category with a count of zero is left out of the summary altogether.
			if (newThemenCount != 0)
				itemTextList.Add(newThemenCount + " " + (newThemenCount == 1 ? BueffelnHelper.Translate("Thema") : BueffelnHelper.Translate("Themen")));

			if (fragenCount != 0)
				itemTextList.Add(fragenCount + " " + (fragenCount == 1 ? BueffelnHelper.Translate("Frage") : BueffelnHelper.Translate("Fragen")));

			if (antwortCount != 0)
				itemTextList.Add(antwortCount + " " + (antwortCount == 1 ? BueffelnHelper.Translate("Antwort") : BueffelnHelper.Translate("Antworten")));

			if (mediaCount != 0)
				itemTextList.Add(mediaCount + " " + (mediaCount == 1 ? BueffelnHelper.Translate("Mediendatei") : BueffelnHelper.Translate("Mediendateien")));

			if (sonstiges != 0)
				itemTextList.Add(sonstiges + " " + (sonstiges == 1 ? BueffelnHelper.Translate("Beschreibungstext") : BueffelnHelper.Translate("Beschreibungstexte")));

			string listString = string.Join(", ", itemTextList);

			// The formatted text is built and assigned on the main thread because callers run
			// inside background work.
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
				// formatierter Text
				var formattedString = new Xamarin.Forms.FormattedString();
				formattedString.Spans.Add(BueffelnHelper.CreateSpan(Fonts.DefaultFontSize, BueffelnHelper.Translate("AktualisierungenAuflistung_Title") + "\n", false));

				var span = BueffelnHelper.CreateSpan(Fonts.DefaultFontSize, listString, false);
				span.ForegroundColor = BueffelnHelper.GetStyle().RoundedButtonBackgroundColor;

				formattedString.Spans.Add(span);

				// The large-update note is added when there are new topics, any video or file,
				// more than 5 images, or more than 20 entries in total; 21 question entries alone
				// trigger it. It is never added on desktop.
				if (newThemenCount > 0 || videos > 0 || bilder > 5 || changeLog.Count > 20)
				{
					if (Xamarin.Forms.Device.Idiom != Xamarin.Forms.TargetIdiom.Desktop)
					{
						formattedString.Spans.Add(BueffelnHelper.CreateSpan(Fonts.DefaultFontSize, BueffelnHelper.Translate("YugeUpdate"), false));
					}
				}

				this.Model.InfoText = formattedString;
			});
		}

        /// <summary>
        /// Returns at once if lockKey is already held, so a press during a running update or check
        /// does nothing.
        /// </summary>
        private void ActionButtonPressedEvent(object obj)
        {
			ILockHandler lockHandler = BueffelnHelper.GetService<ILockHandler>(true);
			var LockSuccess = lockHandler.GetLock(lockKey);
			if (!LockSuccess)
			{
				return;
			}

			if (this.Model.UpdateAvailable || this.Model.ContainerUpdateAvailable)
            {
                this.Model.ProgressBarVisible = true;
                this.Model.PercentProgress = 0;
                this.Model.ProgressText = "";

                // The header offers Exit while the update runs, and the finally block below
                // restores it.
                this.view.GetMenuHeaderContent().MenuType = MenuType.Exit;

                System.Threading.Tasks.Task.Run(async () =>
                {
                    try
                    {
                        // Progress may be reported off the main thread, so each report is passed
                        // to the main thread before the model changes.
                        Action<double, string> progressCallback = (percent, info) =>
                        {
                            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                            {
                                this.Model.PercentProgress = percent;
                                this.Model.ProgressText = info;
                            });
                        };

                        await BueffelnHelper.GetService<IFragenkatalogAktualisierenHandler>(true).UpdateAsync(progressCallback);

						// The menu is reloaded only if a reload action is set, so the menu can
						// reflect the new catalogue.
						MenuHelper.ReloadMenu?.Invoke();

						this.Model.ConnectionPossible = true;

                        this.Model.ProgressText = BueffelnHelper.Translate("MsgFragenkatalogAktualisieren_UpdateErfolgreich");
                        this.Model.UpdateButtonText = BueffelnHelper.Translate("schliessen");

						// After a container update the user is asked about new topics; answering
						// yes marks the topic selection as called from an update and opens it.
						if (this.Model.ContainerUpdateAvailable)
						{
                            Action callback = () => {
                                Bueffeln.Connectoren.CalledFromConnector.SetCalledFrom("ThemenAuswahlView", CalledFrom.Update);
                                Bueffeln.Menu.MenuHelper.ThrowMenuItemCalledEvent("ThemenAuswahlView");
                            };
                            var msgKey = "MsgNeueThemen";
                            OverlayHelper.ShowMessagebox(MessageBoxType.YesNo, BueffelnHelper.Translate("Info"), BueffelnHelper.Translate(msgKey), callback);
                        }

						if (BueffelnHelper.Config().IsContainerApp())
						{
							this.Model.ShowRepairButtonInfoLabel = false;
							this.Model.HasErrorOnUpdate = false;
						}
						this.Model.IosInfoLabelVisible = false;
					}
                    catch (Exception ex)
                    {
                        if (ex is ConnectionNotPossibleException)
                        {
                            OverlayHelper.ShowMessagebox(MessageBoxType.Information, BueffelnHelper.Translate("Fehler"), BueffelnHelper.Translate("ERRConnectionNotPossible"));
                        }
                        else if (ex is WebServiceException)
                        {
                            ExceptionHandler.HandleException(ex, BueffelnHelper.Translate("MsgFragenkatalogAktualisieren_Fehler") + ": " + ex.Message);
                        }
                        else
                        {
                            var exceptionText = ex.ToString();
                            // Network failures are recognised by matching the full exception text,
                            // which includes inner exceptions, against known German and English
                            // messages.
                            if (exceptionText.Contains("Es besteht anscheinend keine Verbindung zum Internet") ||
                                exceptionText.Contains("Zeitüberschreitung bei der Anforderung") ||
                                exceptionText.Contains("Die Netzwerkverbindung wurde unterbrochen") ||
                                exceptionText.Contains("Die Software hat einen Verbindungsabbruch verursacht") ||
                                exceptionText.Contains("No such host is known") ||
                                exceptionText.Contains("Network is unreachable") ||
                                exceptionText.Contains("Connection timed out") ||
                                exceptionText.Contains("No route to host"))
                            {
                                OverlayHelper.ShowMessagebox(MessageBoxType.Information, BueffelnHelper.Translate("Fehler"), BueffelnHelper.Translate("FragenkatalogAktualisieren_Verbindungsfehler"));
                            }
                            else if (exceptionText.Contains("System.InvalidOperationException: Sequence contains no elements"))
                            {
                                // "Sequence contains no elements" is shown as a failure to apply
                                // the update and is also reported in the background.
                                OverlayHelper.ShowMessagebox(MessageBoxType.Information, BueffelnHelper.Translate("Fehler"), BueffelnHelper.Translate("FragenkatalogAktualisieren_FehlerBeimEinspielen"));

                                ExceptionHandler.ReportBackgroundException(ex, "FragenkatalogAktualisieren_FehlerBeimEinspielen");
                            }

							else if (exceptionText.Contains("Der Vorgang konnte nicht abgeschlossen werden. Die Software hat einen Verbindungsabbruch verursacht"))
							{
								OverlayHelper.ShowMessagebox(MessageBoxType.Information, BueffelnHelper.Translate("Fehler"), BueffelnHelper.Translate("FragenkatalogAktualisieren_FehlerBeimLadenVerbindungsabbruch"));
							}

							else
                                ExceptionHandler.HandleException(ex, BueffelnHelper.Translate("MsgFragenkatalogAktualisieren_Fehler"));
                        }

                        // After any failure both update flags are cleared in finally and
                        // ConnectionPossible is false, so the retry button runs CheckForUpdates.
                        this.Model.ConnectionPossible = false;
                        this.Model.ProgressBarVisible = false;
                        this.SetInfoText(BueffelnHelper.Translate("ERROR_OnlineUpdate"));
                        this.Model.UpdateButtonText = BueffelnHelper.Translate("ErneutVersuchen");
						if (BueffelnHelper.Config().IsContainerApp())
						{
							this.Model.ShowRepairButtonInfoLabel = false;
							this.Model.HasErrorOnUpdate = true;
						}
					}
                    finally
					{
						// Runs after success and failure alike: it restores the header, clears
						// both update flags so the next press does not update again, and frees
						// lockKey.
						view.GetMenuHeaderContent().MenuType = MenuType.Default;
						this.Model.UpdateAvailable = false;
						this.Model.IsActionButtonLocked = false;
						this.Model.ContainerUpdateAvailable = false;
						BueffelnHelper.GetService<ILockHandler>(true).ReleaseLock(lockKey);
					}
                });

                // Returns while still holding the lock; the background task's finally releases it.
                return;
            }

            // With no update pending, a connected state closes to LernenView and frees the lock
            // here. Otherwise the press starts a recheck, whose finally frees the lock.
            if (this.Model.ConnectionPossible)
            {
                Bueffeln.Menu.MenuHelper.ThrowMenuItemCalledEvent("LernenView");

                lockHandler.ReleaseLock(lockKey);
			}
			else
			{
				CheckForUpdates();
			}
        }

        private void SetInfoText(string text)
        {
            // Replaces the info text with a single plain span, on the main thread.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                var formattedString = new Xamarin.Forms.FormattedString();
                formattedString.Spans.Add(BueffelnHelper.CreateSpan(Fonts.DefaultFontSize, text, false));
                this.Model.InfoText = formattedString;
            });
        }

        private void SetInfoTextWithTranslationKey(string key)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                // The language handler supplies the formatting for the translated text, instead of
                // a single plain span.
                this.Model.InfoText = BueffelnHelper.GetService<ILanguageHandler>(true).TranslateFormatted(key, Fonts.DefaultFontSize);
            });
        }


        /// <summary>
        /// RepairDatabaseButton wurde gedrückt
        /// </summary>
        /// <param name="obj"></param>
        protected virtual void RepairDatabaseEvent(object obj)
        {
            // Yes deletes the active topic's catalogue under its own lock, clears the active
            // topic, and opens topic selection with the info overlay for that topic, so the
            // catalogue can be loaded again.
            Action yesCallback = () =>
            {
                BueffelnHelper.GetService<ILockHandler>(true).RunInLock("RepairDatabaseEvent", () =>
               {
				   // The id is read before AktivesThemaId is cleared below, and is passed on to
				   // the topic info overlay.
				   var thema_id = BueffelnHelper.GetService<IThemaAccess>(true).GetThema().obj_id;

				   // Fragendatenbank für das Thema löschen
				   BueffelnHelper.GetService<IThemaAccess>(true).DeleteFragenkatalog(thema_id, false);

				   // Auf die ThemenAuswahl umschalten, das gelöschte Frageketalog muss neu geladen werden
				   Bueffeln.Menu.MenuHelper.ThrowMenuItemCalledEvent("ThemenAuswahlView");

			       // Marks topic selection as reached through a repair, so that view can tell this
			       // case from a normal visit.
			       Bueffeln.Connectoren.CalledFromConnector.SetCalledFrom("ThemenAuswahlView", CalledFrom.RepairDatabase);

				   BueffelnHelper.GetSettings().AktivesThemaId = null;

				   Bueffeln.Connectoren.ThemaViewConnector.ThemaId = thema_id;
				   Bueffeln.Overlays.ThemaInfoOverlay.ShowHeader = true;
				   OverlayHelper.ThrowShowOverlayCalledEvent("ThemaInfoOverlay");
			   });
            };

            Action noCallback = () =>
            {
                // No unlocks the repair button after half a second; returning false makes the
                // timer fire only once.
                Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(0.5), () =>
                {
                    this.Model.LockRepairButton = false;
                    return false; // true = Repeat again, false = Stop the timer
                });
            };

            OverlayHelper.ShowMessagebox(MessageBoxType.YesNo, BueffelnHelper.Translate("FragenkatalogAktualisieren_RepairDatabaseButton"), BueffelnHelper.Translate("FragenkatalogAktualisieren_RepairDatabaseConfirmMessage"), yesCallback, noCallback);
        }

    }
}
