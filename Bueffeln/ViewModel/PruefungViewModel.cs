/*
 * Runs an exam in progress. The constructor loads the question list, selects the first question
 * and starts the countdown if an exam is running. It also registers callbacks on the static
 * connectors, through which the question view reports progress and marks and asks for the exam to
 * end. StartTimer updates the time text and the bar once per second on a background task. When
 * time runs out, it calls PruefungBeenden(true). PruefungBeenden first saves the current input,
 * then asks the user or ends directly. Ending the exam evaluates it, opens the follow-up view and
 * clears the connector callbacks, all under the lock "PruefungBeenden".
 */
using Bueffeln.Connectoren;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Logic;
using Bueffeln.Menu;
using Bueffeln.Model;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Bueffeln.ViewModel
{
	public class PruefungViewModel
	{

		public PruefungModel Model { get; private set; }

		public PruefungViewModel()
		{
			IPruefungsModusHandler pruefungsModusHandler = BueffelnHelper.GetService<IPruefungsModusHandler>();

			Model = new PruefungModel();
			Model.Pruefungsfragen = new ObservableCollection<Frage_Key>(pruefungsModusHandler.GetPruefungsfragen());
			// With an empty question list, FirstOrDefault leaves the selection null.
			Model.SelectedFrageKey = Model.Pruefungsfragen.FirstOrDefault();

			// In review mode, IsPruefungRunning is false, so no countdown starts.
			if (pruefungsModusHandler.IsPruefungRunning)
			{
				StartTimer(BueffelnHelper.GetService<IPruefungsModusHandler>().GetPruefungsdauer());
			}

			
			// Ends triggered through the connector always count as "time not expired"; the caller
			// only decides whether a message box is shown.
			PruefungViewModelConnector.PruefungBeendenAction = new Action<bool>((messageboxAnzeigen) =>
			{
				PruefungBeenden(false, messageboxAnzeigen);
			});
			FrageViewModelConnector.CurrentFrageUpdate = new Action<int>((Nr) =>
			{
				// For example, question 3 of 30 questions gives "Frage 3 / 30".
				Model.QuestionCounter = $"Frage {Nr} / {Model.Pruefungsfragen.Count}";
			});

			Model.BeantworteteFragenText = $"{Model.AnzahlBeantworteteFragen} von {Model.Pruefungsfragen.Count}";
			FrageViewModelConnector.SaveUserInput = new Action<int>((anzahl) =>
			{
				// The count is cumulative; the callback passes the number of newly answered
				// questions.
				Model.AnzahlBeantworteteFragen = Model.AnzahlBeantworteteFragen + anzahl;
				Model.BeantworteteFragenText = $"{Model.AnzahlBeantworteteFragen} von {Model.Pruefungsfragen.Count}";

				//ProgressBar aktuelan anzeigen:
				Model.BeantworteteFragenProzent = (Model.TimerWidth / Model.Pruefungsfragen.Count) * Model.AnzahlBeantworteteFragen;
			});

			FrageViewModelConnector.FrageMarkiert = new Action<string, bool>((frage_id, markiert) =>
			{
				// frage_id must exist in the list; First throws otherwise.
				var frage = Model.Pruefungsfragen.First(x => x.obj_id == frage_id);
				frage.ActiveListViewItemBackgroundColor = markiert ? BueffelnHelper.GetStyle().Saved : frage.DefaultListViewItemBackgroundColor;
			});
		}

		/// <summary>
		/// The end time is measured from when the timer starts, using the full duration from
		/// GetPruefungsdauer.
		/// </summary>
		private void StartTimer(double minutes)
		{
			Task.Run(() =>
			{
				var pruefungsModus = BueffelnHelper.GetService<IPruefungsModusHandler>();
				var endTime = DateTime.Now.AddMinutes(minutes);
				while ((DateTime.Now < endTime) && pruefungsModus.IsPruefungRunning) //und wir in der Prüfung sind
				{
					Model.Timer = (endTime - DateTime.Now).ToString(@"hh\:mm\:ss");
					// Example: 60 minutes, 15 left and TimerWidth 400 give 400 × 45 / 60 = 300.
					Model.TimerPercentWidth = (Model.TimerWidth * (minutes - (endTime - DateTime.Now).TotalMinutes) / minutes);
					// Wait blocks this thread-pool thread for one second on each tick.
					Task.Delay(TimeSpan.FromSeconds(1)).Wait();
				}

				// If the exam was already ended by hand, the loop just stops and there is no
				// second evaluation.
				if (pruefungsModus.IsPruefungRunning)
				{
					PruefungBeenden(true);
				}
			});
		}

		protected virtual void PruefungBeenden(bool zeitAbgelaufen, bool messageboxAnzeigen = true)
		{
			var pruefungsModus = BueffelnHelper.GetService<IPruefungsModusHandler>();

			if (pruefungsModus.IsPruefungRunning) //Wenn Timer im Hintergrund abläuft wird der Event trotzdem aufgerufen und PruefungBeenden() ein zweites mal ausgeführt
			{
				Action beendenAction = new Action(() =>
				{
					var lockKey = "PruefungBeenden";

					// Only the caller that gets the lock evaluates; the lock is released in the
					// finally block even if evaluation throws.
					if (BueffelnHelper.GetService<ILockHandler>().GetLock(lockKey))
					{
						OverlayHelper.LoadAsync(delegate
						{
							try
							{
								//Damit nach Aktueller frage gespeichert wird:
								FrageViewConnector.FixiereHeaderColor?.Invoke();

								//Ende Prüfungsmodus:
								pruefungsModus.IsPruefungRunning = false;
								//Wenn Auswertung erfolgreich: Rate App anfragen
								if (BueffelnHelper.GetService<IPruefungsModusHandler>().PruefungAuswerten())
								{
									BueffelnHelper.GetService<IGuiRateAppHelper>().RateApp(10);
								}

								Device.BeginInvokeOnMainThread(() =>
								{
									CalledFromConnector.SetCalledFrom("PruefungsModusView", CalledFrom.PruefungsmodusView);
									var pruefungsview = BueffelnHelper.GetService<IGuiBackButtonHelper>().GetPruefungBeendenView();
									MenuHelper.ThrowMenuItemCalledEvent(pruefungsview);
								});

								// Clearing the callbacks stops later connector calls from ending
								// this exam again.
								PruefungViewModelConnector.PruefungBeendenAction = null;
								PruefungViewConnector.ChangeToFrageAction = null;
							}
							finally
							{
								BueffelnHelper.GetService<ILockHandler>().ReleaseLock(lockKey);
							}
						});

					}
				});

				// SaveUserInputAction receives the rest of the flow as a continuation. If no
				// question view has set it, the ?. skips everything and the exam is not ended.
				FrageViewConnector.SaveUserInputAction?.Invoke(() =>
				{
					if (messageboxAnzeigen)
					{
						if (zeitAbgelaufen)
						{
							OverlayHelper.ShowMessagebox(Dtos.Enums.MessageBoxType.Info,
								BueffelnHelper.Translate("PruefungView"), BueffelnHelper.Translate("MsgPruefungBeenden_ZeitAbgelaufen"), beendenAction);
						}
						else
						{

							// The message text depends on whether questions are still unanswered;
							// both boxes run beendenAction on confirmation.
							if (BueffelnHelper.GetService<IFrageReihenfolgeHandler>().HasOffeneFragen())
							{
								OverlayHelper.ShowMessagebox(Dtos.Enums.MessageBoxType.Yes_Cancel,
									BueffelnHelper.Translate("PruefungBeenden"), BueffelnHelper.Translate("MsgPruefungBeenden_UnbeantworteteFragen"), beendenAction);
							}
							else
							{
								OverlayHelper.ShowMessagebox(Dtos.Enums.MessageBoxType.Yes_Cancel,
									BueffelnHelper.Translate("PruefungBeenden"), BueffelnHelper.Translate("MsgPruefungBeenden_NochZeitVorhanden"), beendenAction);
							}
						}
					}
					else { beendenAction(); }
				});
			}
			else //wenn Prüfung nicht läuft, dann gehe zur nächsten View ohne was auszuwerten.
			{
				// No evaluation takes place here; the view only moves on to the follow-up view.
				var pruefungsview = BueffelnHelper.GetService<IGuiBackButtonHelper>().GetPruefungBeendenView();
				MenuHelper.ThrowMenuItemCalledEvent(pruefungsview);
			}
		}
	}
}
