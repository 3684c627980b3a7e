/*
 * Prepares the exam-mode start page. Init fills the model from the topic's exam description and
 * the last evaluation. Without an evaluation, it checks whether the rounded learning score reaches
 * the start threshold. Starting requires the full version and that threshold, takes a lock, and
 * asks first if an earlier result exists. It then loads the questions, switches to exam mode,
 * marks the exam as running and opens PruefungView. CheckQuestions reopens the last evaluated
 * questions, colored by correctness. CheckCheptors opens the chapter results. Both act only once
 * an evaluation exists.
 */
using Bueffeln.Connectoren;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Webservice;
using Bueffeln.Logic;
using Bueffeln.Menu;
using Bueffeln.Model;
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Bueffeln.ViewModel
{
	public class PruefungsModusViewModel
	{

		public PruefungsModusModel Model { get; private set; }

		public PruefungsModusViewModel()
		{
			// Init must run first because it creates Model. These methods are virtual and are
			// called from the constructor, so overrides run before a derived constructor body.
			Init();
			InitCommands();
			InitPruefungsauswahl();
		}


		#region Commands
		public ICommand StartCommand { get; set; }
		public ICommand CheckQuestionsCommand { get; set; }
		public ICommand CheckCheptorsCommand { get; set; }
		public ICommand PruefungsauswahlButtonCommand { get; set; }
		public ICommand InfoTextMehrCommand { get; set; }
		protected virtual void Init()
		{
			Model = new PruefungsModusModel();

			var themaAccess = BueffelnHelper.GetService<IThemaAccess>();
			var thema = themaAccess.GetThema();

			// With a description, the text starts truncated to two lines and the "more" button is
			// shown. Without one, the gap is reported and InfoText stays unset.
			if (!string.IsNullOrEmpty(thema.PruefungBeschreibung))
			{
				Model.InfoText = BueffelnHelper.GetService<IBbCodeConverter>().ToPruefungsmodusInfoText(thema.PruefungBeschreibung);

				Model.InfoTextMaxLines = 2;
				Model.InfoTextLineBreakMode = LineBreakMode.TailTruncation;
				Model.InfoTextMehrVisible = true;
			}
			else
			{
				ExceptionHandler.ReportBackgroundException(new Exception("Pruefungsmodus Beschreibung fehlt"), $"Pruefungsmodus Beschreibung fehlt: {thema.Bezeichnung}");
			}

			var letztePruefungAuswertung = BueffelnHelper.GetService<IPruefungsModusHandler>().LoadLastPruefungAuswertung();

			if (letztePruefungAuswertung != null)
			{
				// An existing evaluation enables the result button and picks green or red by
				// Bestanden.
				Model.IsErgebnisVisible = true;
				Model.ErgebnisColor = letztePruefungAuswertung.Bestanden ? BueffelnHelper.GetStyle().BueffelnButton_Green : BueffelnHelper.GetStyle().BueffelnButton_Red;
				Model.ErgebnisText = letztePruefungAuswertung.Bestanden ? BueffelnHelper.Translate("PruefungBestanden") : BueffelnHelper.Translate("PruefungNichtBestanden");
				Model.ErgebnisButtonEnabled = true;
				Model.PruefungAuswertung = letztePruefungAuswertung;
			}
			else
			{
				Model.IsErgebnisVisible = false;
				Model.ErgebnisColor = BueffelnHelper.GetStyle().BueffelnButton_Gray;

				var queryAccess = BueffelnHelper.GetService<IQueryAccess>();
				double Lernstand = queryAccess.GetScore().Score;
				// Math.Round rounds half to even, so 79.5 becomes 80 and meets a threshold of 80.
				Lernstand = Math.Round(Lernstand);

				if (Lernstand >= thema.PruefungAbLernstand)
				{
					Model.ErgebnisText = BueffelnHelper.Translate("PruefungNichtGestartet");
				}
				else
				{
					Model.ErgebnisText = BueffelnHelper.Translate("PruefungNichtFreigeschaltet");
				}

				Model.ErgebnisButtonEnabled = false;
			}
		}
		protected virtual void InitPruefungsauswahl()
		{
			Model.KapittelauswahlBeschreibungHeight = 0;
			Model.PruefungsauswahlButtonColor = BueffelnHelper.GetStyle().BueffelnButton_Gray;
			Model.PruefungsauswahlButtonTextColor = Color.White;
			Model.PruefungsauswahlSelectedItem = "Standard";
		}
		protected virtual void InitCommands()
		{
			StartCommand = new Command(StartEvent);
			CheckQuestionsCommand = new Command(CheckQuestions);
			CheckCheptorsCommand = new Command(CheckCheptors);
			InfoTextMehrCommand = new Command(InfoTextMehrEvent);
		}

		/// <summary>
		/// Expands the info text: word wrapping replaces tail truncation, and the "more" button is
		/// hidden.
		/// </summary>
		private void InfoTextMehrEvent(object obj)
		{
			Model.InfoTextMaxLines = 0;
			Model.InfoTextLineBreakMode = LineBreakMode.WordWrap;
			Model.InfoTextMehrVisible = false;
		}

		private void CheckCheptors(object obj)
		{
			//Button erst aktiv, wenn bereits eine Prüfung stattgefunden hat.
			if (!Model.IsErgebnisVisible) { return; }

			// The origin is set before navigating, so the result view knows it was opened from
			// exam mode.
			CalledFromConnector.SetCalledFrom("PruefungsModusView", CalledFrom.PruefungsmodusView);
			MenuHelper.ThrowMenuItemCalledEvent("PruefungErgebnisView");
		}

		private void CheckQuestions(object obj)
		{
			//Button erst aktiv, wenn bereits eine Prüfung stattgefunden hat.
			if (!Model.IsErgebnisVisible) { return; }

			// Builds a review of the last exam inside a lock, so repeated taps do not run it
			// twice.
			BueffelnHelper.GetService<ILockHandler>().RunInLock("AusgewerteteFragenAnsehenEvent", new Action(() =>
			{
				//Damit nicht in die DB gespeichert wird
				BueffelnHelper.GetService<IFrageHandler>().Modus = AbfrageModus.Exam;

				IPruefungsModusHandler pruefungsModusHandler = BueffelnHelper.GetService<IPruefungsModusHandler>();
				// With the exam marked as not running, PruefungView starts no countdown.
				pruefungsModusHandler.IsPruefungRunning = false;

				// This relies on IsErgebnisVisible, which Init sets only when a stored evaluation
				// existed.
				var pruefungsfragenState = pruefungsModusHandler.LoadLastPruefungAuswertung().Fragen;
				System.Collections.Generic.Dictionary<Dtos.Database.Frage_Key, Dtos.Gui.FrageState> pruefungsfragen = new System.Collections.Generic.Dictionary<Dtos.Database.Frage_Key, Dtos.Gui.FrageState>();

				//Referenz für Prüfungsfragen entfernen, damit Reihenfolge nicht verändert wird.
				pruefungsModusHandler.CopyPruefungsfragenToClearReferences();

				// Questions without a stored state are skipped. Both branches hide the answered
				// icon; only the color differs. Add throws if the same key occurs twice.
				foreach (var item in pruefungsModusHandler.GetPruefungsfragen())
				{
					var frage = pruefungsfragenState.Where(a => a.Frage.obj_id == item.obj_id).FirstOrDefault();

					if (frage == null) { continue; }

					if (frage.IsCorrect)
					{
						item.QuestionResultColor = BueffelnHelper.GetStyle().Frage_RichtigBeantwortet;
						item.IsFrageBeantwortetIconVisible = false;
					}
					else
					{
						item.QuestionResultColor = BueffelnHelper.GetStyle().Frage_FalschBeantwortet;
						item.IsFrageBeantwortetIconVisible = false;
					}
					pruefungsfragen.Add(item, frage);
				}
				BueffelnHelper.GetService<IFrageReihenfolgeHandler>().SetPruefungsergebnisse(pruefungsfragen);

				MenuHelper.ThrowMenuItemCalledEvent("PruefungView");
			}));
		}

		private void StartEvent(object obj)
		{

			var inAppPurchaseLogic = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>();

			//Nur Vollversion kann die Prüfung starten
			if (!inAppPurchaseLogic.IsVollversion())
			{
				// Without the full version, the topic info overlay is shown instead of starting
				// the exam.
				OverlayHelper.ThrowShowOverlayCalledEvent("ThemaInfoOverlay");
				return;
			}

			var themaAccess = BueffelnHelper.GetService<IThemaAccess>();
			var thema = themaAccess.GetThema();

			// The threshold is checked only when it is above 0. Example: with a threshold of 80, a
			// score of 79.4 rounds to 79 and shows the warning.
			if (thema.PruefungAbLernstand > 0)
			{
				var queryAccess = BueffelnHelper.GetService<IQueryAccess>();
				double Lernstand = queryAccess.GetScore().Score;
				Lernstand = Math.Round(Lernstand);

				if (thema.PruefungAbLernstand > Lernstand)
				{
					OverlayHelper.ShowMessagebox(MessageBoxType.Warning, "Hinweis", $"Die Prüfung darf erst ab einem Lernstand von {thema.PruefungAbLernstand}% gestartet werden.");
					return;
				}
			}

			var pruefungsModusHandler = BueffelnHelper.GetService<IPruefungsModusHandler>();
			var lockKeyEvent = "PruefungsmodusStartEvent";
			var lockHandler = BueffelnHelper.GetService<ILockHandler>();

			//Damit Event nur ein mal ausgeführt wird
			if (lockHandler.GetLock(lockKeyEvent))
			{
				// If writing the timestamp throws, the debug entry is written without it.
				try
				{
					CurrentStateHandler.AddDebugInfo("StartEvent() " + DateTime.Now.ToFormattedString("HH:mm:ss.fff"));
				}
				catch (Exception)
				{
					CurrentStateHandler.AddDebugInfo("StartEvent()");
				}
				// Takes a second lock for the actual start. The finally block releases both this
				// lock and the event lock, on success, on throw and on the early return.
				Action startenUndLetzteLrstanddatenImportierenAction = new Action(() =>
				{
					var lockKeyAction = "PruefungsmodusStartAction";

					if (lockHandler.GetLock(lockKeyAction))
					{
						OverlayHelper.LoadAsync(delegate
						{
							try
							{
								CurrentStateHandler.AddDebugInfo("Before LoadNewPruefungsFragen");
								var pruefungsfragen = pruefungsModusHandler.LoadNewPruefungsFragen();
								CurrentStateHandler.AddDebugInfo("After LoadNewPruefungsFragen");

								// With no questions, a message is shown and the start stops; the
								// finally block still frees both locks.
								if (pruefungsfragen.Count <= 0)
								{
									OverlayHelper.ShowMessagebox(Dtos.Enums.MessageBoxType.Info,
										BueffelnHelper.Translate("PruefungsModusView"), BueffelnHelper.Translate("MsgPruefung_KeineFragen"));
									return;
								}

								CurrentStateHandler.AddDebugInfo("Before LoadNewPruefungsFragen");
								pruefungsfragen = pruefungsModusHandler.LoadNewPruefungsFragen();
								CurrentStateHandler.AddDebugInfo("After LoadNewPruefungsFragen");

								// The exam is marked as running before navigating, so the
								// PruefungView constructor starts the countdown.
								BueffelnHelper.GetService<IFrageHandler>().Modus = AbfrageModus.Exam;
								CurrentStateHandler.AddDebugInfo("SetFragenListe");
								BueffelnHelper.GetService<IFrageReihenfolgeHandler>().SetFragenListe(pruefungsfragen);
								BueffelnHelper.GetService<IPruefungsModusHandler>().IsPruefungRunning = true;
								CurrentStateHandler.AddDebugInfo("PruefungView");
								MenuHelper.ThrowMenuItemCalledEvent("PruefungView");
							}
							finally
							{
								lockHandler.ReleaseLock(lockKeyAction);
								lockHandler.ReleaseLock(lockKeyEvent);
							}
						});

					}
				});

				// With an earlier result, the user must confirm first. Cancel frees only the event
				// lock, since the action lock was never taken.
				if (Model.IsErgebnisVisible)
				{
					CurrentStateHandler.AddDebugInfo("MsgPruefung_StartenUndAltenStandLoeschen");
					//1. Fall: neue Prüfung starten
					OverlayHelper.ShowMessagebox(MessageBoxType.Yes_Cancel,
						BueffelnHelper.Translate("PruefungsModusView"),
						BueffelnHelper.Translate("MsgPruefung_StartenUndAltenStandLoeschen"),
						yesAction: startenUndLetzteLrstanddatenImportierenAction,
						cancelAction: new Action(() => lockHandler.ReleaseLock(lockKeyEvent)));
				}
				else
				{
					CurrentStateHandler.AddDebugInfo("Prüfung StartEvent");
					// Without an earlier result, the start runs at once, with no question asked.
					startenUndLetzteLrstanddatenImportierenAction();
				}
			}
		}
		#endregion Commands
	}
}
