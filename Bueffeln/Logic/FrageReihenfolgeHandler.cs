/*
 * Decides which question the quiz shows next and keeps a short history of the questions served, so
 * the user can step backwards and forwards. fixedFragenListe is the ordered list of keys,
 * fixedFragenListeNextPosition is the cursor into it, and fixedFragenListeContent caches the
 * loaded FrageState for each key. In search, free-text and exam modes the list is fixed up front
 * and the cursor walks it. In Lernsystem mode the list starts empty or nearly so, and each call
 * past its end picks a question from the scored fragenLernumgebung and appends it. StatusSpeichern
 * and StatusLaden persist the open question through app settings, so a session can resume within
 * 30 minutes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Gui;
using Bueffeln.Dtos.Logic;
using Bueffeln.Interfaces;
using Bueffeln.Shared;

namespace Bueffeln.Logic
{
	public class FrageReihenfolgeHandler : IFrageReihenfolgeHandler
	{
		/// <summary>
		/// Static, so one lock is shared by every instance, and only the save, reset and load
		/// methods take it.
		/// </summary>
		private static readonly object _lock = new object();

		/// <summary>
		/// One entry per question in the loaded scope, holding its score, follow-up date and due
		/// flag. The Lernsystem algorithms reorder and pick from this list.
		/// </summary>
		private List<FrageLernumgebung> fragenLernumgebung;

		/// <summary>
		/// Ordered history of served or planned question keys, each paired with the NextFrageStatus
		/// it was produced with.
		/// </summary>
		private List<Tuple<Frage_Key, NextFrageStatus>> fixedFragenListe;
		/// <summary>
		/// Lazily filled cache of loaded states. A key that is missing here has not been loaded
		/// yet, which HasOffeneFragen and the exam helpers treat as unanswered.
		/// </summary>
		private Dictionary<Frage_Key, FrageState> fixedFragenListeContent;
		/// <summary>
		/// Index of the entry the next GetNextFrage call returns. Going back subtracts 2 because
		/// the cursor already sits one past the question on screen.
		/// </summary>
		private int fixedFragenListeNextPosition = 0;

		public Kapitel Kapitel { get; set; }
		public Unterkapitel Unterkapitel { get; set; }
		public bool HasInitData { get; set; }

		/// <summary>
		/// Saves only in Lernsystem mode and only after at least one question was served. Every
		/// exception is swallowed, so a failed save never interrupts the caller.
		/// </summary>
		public void StatusSpeichern()
		{
			lock (_lock)
			{
				try
				{
					if (BueffelnHelper.GetService<IFrageHandler>().Modus == AbfrageModus.Lernsystem && fixedFragenListeNextPosition > 0)
					{
						// The cursor is one past the question on screen, so the question at
						// position minus one is the last one served.
						var letzteFrage = GetFrageState(fixedFragenListe[fixedFragenListeNextPosition - 1].Item1);
						// If that question is already answered, the next one is drawn instead. A
						// restored session then opens on a fresh question rather than the finished
						// one.
						if (letzteFrage.AbfrageStatus == AbfrageStatus.AntwortKorrekt || letzteFrage.AbfrageStatus == AbfrageStatus.AntwortFalsch)
						{
							letzteFrage = GetNextFrage().Item1;
						}

						// The chapter and subchapter ids record the scope, so StatusLaden can
						// rebuild the same question pool. A null id means that scope was not set.
						BueffelnHelper.GetService<ISettingsHandler>().SetAppPropertyValue("offeneFrage_KapitelId", this.Kapitel?.obj_id);
						BueffelnHelper.GetService<ISettingsHandler>().SetAppPropertyValue("offeneFrage_UnterkapitelId", this.Unterkapitel?.obj_id);
						BueffelnHelper.GetService<ISettingsHandler>().SetAppPropertyValue("offeneFrage_FrageId", letzteFrage.Frage.obj_id);
						BueffelnHelper.GetService<ISettingsHandler>().SetAppPropertyValue("offeneFrage_Timestamp", DateTime.Now.ToUnixTimestamp());
					}
				}
				catch (Exception) { }
			}
		}

		/// <summary>
		/// Clears the four saved keys, using null for the ids and 0 for the timestamp. StatusLaden
		/// treats those values as "nothing saved".
		/// </summary>
		public void StatusZuruecksetzen()
		{
			lock (_lock)
			{
				try
				{
					BueffelnHelper.GetService<ISettingsHandler>().SetAppPropertyValue("offeneFrage_KapitelId", null);
					BueffelnHelper.GetService<ISettingsHandler>().SetAppPropertyValue("offeneFrage_UnterkapitelId", null);
					BueffelnHelper.GetService<ISettingsHandler>().SetAppPropertyValue("offeneFrage_FrageId", null);
					BueffelnHelper.GetService<ISettingsHandler>().SetAppPropertyValue("offeneFrage_Timestamp", 0);
				}
				catch (Exception) { }
			}
		}

		/// <summary>
		/// Restores only on a fresh handler whose list has never been set. ClearCache and every
		/// Load or Set method assign the list, so after any of them this method restores nothing.
		/// </summary>
		public void StatusLaden()
		{
			lock (_lock)
			{
				HasInitData = false;
				try
				{
					if (fixedFragenListe == null)
					{
						var kapitelId = (string)BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue("offeneFrage_KapitelId", null);
						var unterkapitelId = (string)BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue("offeneFrage_UnterkapitelId", null);
						var frageId = (string)BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue("offeneFrage_FrageId", null);
						// The timestamp is read as an int Unix time, with 0 when it is missing. A
						// zero or negative value is skipped by the check below.
						var timestamp = (int)BueffelnHelper.GetService<ISettingsHandler>().GetAppPropertyValue("offeneFrage_Timestamp", 0, false);
						if (frageId != null && timestamp > 0)
						{
							// Only a question saved within the last 30 minutes is restored. For
							// example, a save made 45 minutes ago falls before now minus 30
							// minutes and is ignored.
							if (timestamp > DateTime.Now.AddMinutes(-30).ToUnixTimestamp())
							{
								var aktFrageKey = new Frage_Key { obj_id = frageId };
								var frage = BueffelnHelper.GetService<IFrageAccess>().GetFrage(frageId);
								// The subchapter wins over the chapter, and with neither the whole
								// question set is loaded, matching the scope that StatusSpeichern
								// recorded.
								if (unterkapitelId != null)
								{
									var unterkapitel = BueffelnHelper.GetService<IUnterkapitelAccess>().GetUnterkapitel(unterkapitelId);
									LoadFragen(unterkapitel);
								}
								else if (kapitelId != null)
								{
									var kapitel = BueffelnHelper.GetService<IKapitelAccess>().GetKapitel(kapitelId);
									LoadFragen(kapitel);
								}
								else
								{
									LoadFragen();
								}

								if (BueffelnHelper.GetDbSettings().Lernalgorithmus == Lernalgorithmus.Auswendiglernen)
								{
									// In Auswendiglernen the loaded list already holds every
									// question in order, so the cursor simply moves to the saved
									// one. If that question is no longer in the list, the cursor
									// stays at 0.
									var frageKey = fixedFragenListe.FirstOrDefault(a => a.Item1.obj_id == frageId);
									if (frageKey != null)
									{
										fixedFragenListeNextPosition = fixedFragenListe.IndexOf(frageKey);
									}
								}
								else
								{
									// In the other algorithms the rebuilt list is empty, so
									// appending the key at cursor 0 makes GetNextFrage_Lernsystem
									// serve exactly this question first.
									fixedFragenListe.Add(CreateTupleResult(aktFrageKey, NextFrageStatus.Generated)); // Im Lernsystem ist es notwendig, genau die selbe Frage aus der Datenbank zu holen.
								}

								BueffelnHelper.GetService<IFrageHandler>().Modus = AbfrageModus.Lernsystem;
								HasInitData = true;

							}
						}
					}
				}
				catch (Exception) { }
				// Runs whether or not the restore succeeded, so the saved state is used at most
				// once.
				StatusZuruecksetzen();
			}
		}

		/// <summary>
		/// Resets every list, the cursor and the scope to empty. A later StatusLaden on this
		/// instance then no longer restores anything.
		/// </summary>
		public void ClearCache()
		{
			fragenLernumgebung = new List<FrageLernumgebung>();
			fixedFragenListe = new List<Tuple<Frage_Key, NextFrageStatus>>();
			fixedFragenListeContent = new Dictionary<Frage_Key, FrageState>();
			fixedFragenListeNextPosition = 0;
			Kapitel = null;
			Unterkapitel = null;
		}

		/// <summary>
		/// Sets an exact, fixed list of fragen, not random
		/// </summary>
		/// <param name="fragenListe"></param>
		public void SetFragenListe(List<Frage_Key> fragenListe, int startPosition = 0)
		{
			// Every entry gets status Generated and the cache starts empty, so states are loaded
			// on demand by GetFrageState. startPosition is not range-checked here, but
			// HasNextFrage returns false when it is past the end.
			fixedFragenListe = fragenListe.Select(a => new Tuple<Frage_Key, NextFrageStatus>(a, NextFrageStatus.Generated)).ToList();
			fixedFragenListeContent = new Dictionary<Frage_Key, FrageState>();
			fixedFragenListeNextPosition = startPosition;
			Kapitel = null;
			Unterkapitel = null;
		}

		/// <summary>
		/// Sets the Pruefungsergebnisse
		/// </summary>
		/// <param name="fragenListe"></param>
		public void SetPruefungsergebnisse(Dictionary<Frage_Key, FrageState> fragenListe)
		{
			// The given states become the cache directly, so every question counts as loaded and
			// its user input is kept. The list order follows the dictionary's key order.
			fixedFragenListe = fragenListe.Keys.Select(a => new Tuple<Frage_Key, NextFrageStatus>(a, NextFrageStatus.Generated)).ToList();
			fixedFragenListeContent = fragenListe;
			fixedFragenListeNextPosition = 0;
			Kapitel = null;
			Unterkapitel = null;
		}

		/// <summary>
		/// ersteFrageId lets the caller choose the starting question. The chapter and subchapter
		/// overloads always start at the beginning.
		/// </summary>
		public void LoadFragen(string ersteFrageId = null)
		{
			// Hier werden alle Fragen geladen
			var alleFragen = BueffelnHelper.GetService<IFrageAccess>().GetFrageKeyList();
			var fragenScores = BueffelnHelper.GetService<IQueryAccess>().GetFragenScores();
			LoadFragenLernumgebung(alleFragen, fragenScores);

			Kapitel = null;
			Unterkapitel = null;
			// The scope properties are cleared before the list is built, and GetNextFollowUpDate
			// later reads them to choose its query.
			SetFixedFragenListe(alleFragen, ersteFrageId);
		}

		public void LoadFragen(Kapitel kapitel)
		{
			var alleFragen = BueffelnHelper.GetService<IFrageAccess>().GetFrageKeyList(kapitel);
			var fragenScores = BueffelnHelper.GetService<IQueryAccess>().GetFragenScores(kapitel);
			LoadFragenLernumgebung(alleFragen, fragenScores);

			Kapitel = kapitel;
			Unterkapitel = null;
			SetFixedFragenListe(alleFragen);
		}

		public void LoadFragen(Unterkapitel unterkapitel)
		{
			var alleFragen = BueffelnHelper.GetService<IFrageAccess>().GetFrageKeyList(unterkapitel);
			var fragenScores = BueffelnHelper.GetService<IQueryAccess>().GetFragenScores(unterkapitel);
			LoadFragenLernumgebung(alleFragen, fragenScores);

			Kapitel = null;
			Unterkapitel = unterkapitel;
			SetFixedFragenListe(alleFragen);
		}

		/// <summary>
		/// Rebuilds the list for a new scope. Only Auswendiglernen fills it with every question;
		/// the other algorithms leave it empty, or holding just the chosen first question, and
		/// generate the rest on demand.
		/// </summary>
		private void SetFixedFragenListe(List<Frage_Key> alleFragen, string ersteFrageId = null)
		{
			fixedFragenListe = new List<Tuple<Frage_Key, NextFrageStatus>>();
			fixedFragenListeContent = new Dictionary<Frage_Key, FrageState>();
			fixedFragenListeNextPosition = 0;

			if (BueffelnHelper.GetDbSettings().Lernalgorithmus == Lernalgorithmus.Auswendiglernen)
			{
				var frageSuchergebnisse = BueffelnHelper.GetService<IFrageAccess>().GetFragenList();
				// Joins the keys with the full question list by obj_id and sets each key's
				// AusgabeText to its OrgId followed by the question text with BBCode converted to
				// plain text. Keys that have no match in the full list keep their old text.
				foreach (var item in alleFragen.Join(frageSuchergebnisse, f => f.obj_id, fs => fs.obj_id, (f, fs) => new { FrageKey = f, AusgabeText = $"{fs.OrgId} {BueffelnHelper.GetService<IBbCodeConverter>().ConvertBBCodeToText(fs.Fragentext, null, false)}" }))
				{
					item.FrageKey.AusgabeText = item.AusgabeText;
				}

				fixedFragenListe = alleFragen.Select(a => new Tuple<Frage_Key, NextFrageStatus>(a, NextFrageStatus.Generated)).ToList();
				if (!string.IsNullOrEmpty(ersteFrageId))
				{
					var ersteFrageKey = alleFragen.FirstOrDefault(a => a.obj_id == ersteFrageId);
					if (ersteFrageKey != null)
					{
						// If ersteFrageId is not found, the cursor stays at 0.
						this.fixedFragenListeNextPosition = alleFragen.IndexOf(ersteFrageKey);
					}
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(ersteFrageId))
				{
					var ersteFrageKey = alleFragen.FirstOrDefault(a => a.obj_id == ersteFrageId);

					var frageScheduledNr1 = alleFragen.FirstOrDefault(a => a.obj_id == "11e7b128-5333-4a49-8c3d-aff31b14c60a");

					// Only the chosen question is queued. Every later question comes from the
					// Lernsystem algorithms.
					if (ersteFrageKey != null)
					{
						fixedFragenListe.Add(new Tuple<Frage_Key, NextFrageStatus>(ersteFrageKey, NextFrageStatus.Generated));
					}
				}
			}
		}

		/// <summary>
		/// Looks up each question's score by frage_id. A question with no score gets an entry with
		/// only its id, so it keeps the default follow-up date and score.
		/// </summary>
		private void LoadFragenLernumgebung(List<Frage_Key> alleFragen, List<FrageScore> fragenScores)
		{
			// Hier wird das Lernsystem bzw die Wiederholungsstrategie gehandhabt
			fragenLernumgebung = new List<FrageLernumgebung>();
			foreach (var item in alleFragen)
			{
				var fragenScore = fragenScores.Where(a => a.frage_id == item.obj_id).FirstOrDefault();

				var frageLernumgebung = new FrageLernumgebung();
				if (fragenScore != null)
				{
					frageLernumgebung = new FrageLernumgebung { frage_id = item.obj_id, FollowUpDate = fragenScore.FollowUpDate.UnixTimeStampToDateTime(), Score = fragenScore.Score };
				}
				else
				{
					frageLernumgebung = new FrageLernumgebung { frage_id = item.obj_id };
				}
				// The due flag is recomputed from the new follow-up date, because both orderings
				// in GetFragenReihenfolge depend on it.
				frageLernumgebung.SetIsFaellig();
				fragenLernumgebung.Add(frageLernumgebung);
			}

			// An empty result is only logged. GetNextFrage_Lernsystem later returns Error for this
			// case.
			if (fragenLernumgebung.Count == 0)
			{
				// Darf lt Fehlerreports nicht passieren
				CurrentStateHandler.AddDebugInfo($"LoadFragenLernumgebung (fragenLernumgebung.Count == 0, alleFragen.Count = {alleFragen.Count})");
			}
		}

		/// <summary>
		/// Returns a state for every entry in the list, which loads and caches any entry not yet
		/// loaded.
		/// </summary>
		public List<FrageState> GetFragen()
		{
			var result = new List<FrageState>();
			foreach (var frage in fixedFragenListe)
			{
				result.Add(GetFrageState(frage.Item1));
			}
			return result;
		}

		public List<Frage_Key> GetFragenKeys()
		{
			return fixedFragenListe.Select(a => a.Item1).ToList();
		}

		public bool HasOffeneFragen()
		{
			// True if any entry is either not yet loaded or has no user input. An empty list gives
			// false.
			return !fixedFragenListe.All(item => fixedFragenListeContent.ContainsKey(item.Item1) && fixedFragenListeContent[item.Item1].HasUserInput);
		}

		/// <summary>
		/// Keeps the in-memory ordering in sync after an answer is scored. The change is dropped if
		/// the question is not in the current scope or no scope has been loaded yet.
		/// </summary>
		public void UpdateCachedFragenScores(FrageScore fragenScore)
		{
			if (fragenLernumgebung != null)
			{
				var cachedFrage = fragenLernumgebung.FirstOrDefault(a => a.frage_id == fragenScore.frage_id);
				if (cachedFrage != null)
				{
					cachedFrage.FollowUpDate = fragenScore.FollowUpDate.UnixTimeStampToDateTime();
					cachedFrage.Score = fragenScore.Score;
					cachedFrage.SetIsFaellig();
				}
			}
		}

		public FrageState PreviewNextFrage()
		{
			// In Lernsystem mode this can generate and append a new question. Decrementing the
			// cursor afterwards leaves it on that new entry, so the next GetNextFrage returns the
			// same question from the list instead of drawing another one.
			var frage = this.GetNextFrage().Item1;
			// fixedFragenListeNextPosition wird wieder zurückgesetzt, da die Frage aus Vorschaugründen aus der Kartei entnommen wird
			this.fixedFragenListeNextPosition--;
			return frage;
		}

		public Tuple<FrageState, NextFrageStatus> GetNextFrage()
		{
			Tuple<FrageState, NextFrageStatus> result = null;

			// The mode belongs to IFrageHandler, so the same list is walked differently depending
			// on the current mode.
			var modus = BueffelnHelper.GetService<IFrageHandler>().Modus;
			switch (modus)
			{
				case AbfrageModus.Lernsystem:
					result = GetNextFrage_Lernsystem();
					break;
				case AbfrageModus.FragenUndAntworten:
				case AbfrageModus.Freietexteingabe:
					result = GetNextFrage_Suche();
					break;
				case AbfrageModus.Pruefungssimulation:
					result = GetNextFrage_Pruefungsmodus();
					break;
				default:
					ExceptionHandler.ReportBackgroundException(new Exception("DebugInfo: FrageReihenfolgeHander => GetNextFrage => Modus is " + BueffelnHelper.GetService<IFrageHandler>().Modus.ToString()), "");
					// Any unknown mode is reported in the background and gives a null question
					// with status Error instead of throwing.
					result = CreateTupleResult((FrageState)null, NextFrageStatus.Error);
					break;
			}

			// Records the shown question id in the current state, or null when no question was
			// produced, and refreshes the bookmark flag on every returned state.
			CurrentStateHandler.CurrentState.CurrentFrageId = result.Item1?.Frage.obj_id;
			if (result.Item1 != null)
			{
				result.Item1.IsFrageGemerkt = BueffelnHelper.GetService<IGemerkteFrageAccess>().IsFrageGemerkt(result.Item1.Frage);
			}
			return result;
		}

		private Tuple<T, NextFrageStatus> CreateTupleResult<T>(T frage, NextFrageStatus nextFrageStatus)
		{
			return new Tuple<T, NextFrageStatus>(frage, nextFrageStatus);
		}

		/// <summary>
		/// Chapter is checked before subchapter. The Load methods set at most one of them, so only
		/// one can apply.
		/// </summary>
		public DateTime GetNextFollowUpDate()
		{
			DateTime result;
			if (this.Kapitel != null)
			{
				result = BueffelnHelper.GetService<IQueryAccess>().GetNextFollowUpDate(this.Kapitel);
			}
			else if (this.Unterkapitel != null)
			{
				result = BueffelnHelper.GetService<IQueryAccess>().GetNextFollowUpDate(this.Unterkapitel);
			}
			else
			{
				result= BueffelnHelper.GetService<IQueryAccess>().GetNextFollowUpDate();
			}
			return result;
		}

		public bool HasNextFrage()
		{
			// In Lernsystem mode with a generating algorithm, there is always a next question.
			// Otherwise there is one only while the cursor is inside a non-empty fixed list.
			return (BueffelnHelper.GetService<IFrageHandler>().Modus == AbfrageModus.Lernsystem && BueffelnHelper.GetDbSettings().Lernalgorithmus != Lernalgorithmus.Auswendiglernen) || (fixedFragenListe != null && fixedFragenListe.Count > 0 && fixedFragenListeNextPosition < fixedFragenListe.Count);
		}

		private Tuple<FrageState, NextFrageStatus> GetNextFrage_Pruefungsmodus()
		{
			if (this.HasNextFrage())
			{
				return GetNextFrageFromFixedFragenListe();
			}
			else
			{
				// The end of the list gives a null question with status Generated, not Done or
				// Error.
				return CreateTupleResult((FrageState)null, NextFrageStatus.Generated);
			}
		}

		/// <summary>
		/// Baut die Tupels der neuen Frage und des NextFrageStatus auf
		/// </summary>
		/// <returns></returns>
		private Tuple<FrageState, NextFrageStatus> GetNextFrageFromFixedFragenListe()
		{
			// Returns the status stored with the entry, so stepping back through the history shows
			// the status the question was first served with.
			var nextFrage = GetFrageState(fixedFragenListe[fixedFragenListeNextPosition].Item1);
			var nextFrageStatus = fixedFragenListe[fixedFragenListeNextPosition].Item2;
			fixedFragenListeNextPosition++;
			return CreateTupleResult(nextFrage, nextFrageStatus);
		}

		/// <summary>
		/// Returns the earliest entry, in list order, that is either not loaded yet or loaded
		/// without user input. For example, if index 2 is not loaded and index 1 is loaded but
		/// unanswered, index 1 is returned. If everything is answered, it returns null.
		/// </summary>
		public Frage_Key GetNextUnbeantworteteFrage_Pruefungsmodus()
		{
			var geladenUndUnbeantwortetAll = fixedFragenListeContent
				.Where(a => !a.Value.HasUserInput)
				.Select(a => a.Key)
				.ToList();
			var firstGeladenUndUnbeantwortet = fixedFragenListe.Where(a => geladenUndUnbeantwortetAll.Contains(a.Item1)).FirstOrDefault();
			var firstNotLoaded = fixedFragenListe.Where(a => !fixedFragenListeContent.ContainsKey(a.Item1)).FirstOrDefault();
			if (firstNotLoaded == null && firstGeladenUndUnbeantwortet == null)
			{
				return null;
			}
			if (firstNotLoaded == null)
			{
				return firstGeladenUndUnbeantwortet.Item1;
			}
			if (firstGeladenUndUnbeantwortet == null)
			{
				return firstNotLoaded.Item1;
			}

			if (this.fixedFragenListe.IndexOf(firstNotLoaded) > this.fixedFragenListe.IndexOf(firstGeladenUndUnbeantwortet))
			{
				return firstGeladenUndUnbeantwortet.Item1;
			}
			else
			{
				return firstNotLoaded.Item1;
			}
		}

		private Tuple<FrageState, NextFrageStatus> GetNextFrage_Suche()
		{
			if (this.HasNextFrage())
			{
				return GetNextFrageFromFixedFragenListe();
			}
			else
			{
				return CreateTupleResult((FrageState)null, NextFrageStatus.Generated);
			}
		}

		private Tuple<FrageState, NextFrageStatus> GetNextFrage_Lernsystem()
		{
			// History comes first: after stepping back, or after a restore, the remaining entries
			// are replayed before any new question is generated.
			if (fixedFragenListeNextPosition < fixedFragenListe.Count)
			{
				return GetNextFrageFromFixedFragenListe();
			}

			if (fragenLernumgebung.Count == 0)
			{
				// Darf lt Fehlerreports nicht passieren
				CurrentStateHandler.AddDebugInfo($"GetNextFrage_Lernsystem (fragenLernumgebung.Count == 0)");
				return CreateTupleResult((FrageState)null, NextFrageStatus.Error);
			}

			switch (BueffelnHelper.GetDbSettings().Lernalgorithmus)
			{
				case Lernalgorithmus.SchnellesLernen:
					return GetNextFrage_SchnellesLernen();
				case Lernalgorithmus.Auswendiglernen:
					// Auswendiglernen generates nothing, so reaching the end of its full list
					// means the session is finished.
					return new Tuple<FrageState, NextFrageStatus>(null, NextFrageStatus.Done);
				default:
					return GetNextFrage_BueffelnAlgorithmus();
			}
		}

		public List<FrageLernumgebung> GetFragenReihenfolge()
		{
			switch (BueffelnHelper.GetDbSettings().Lernalgorithmus)
			{
				case Lernalgorithmus.SchnellesLernen:
					// Questions whose follow-up date is before year 1900 come first. This includes
					// never-scored questions, which keep the default date. Within each group,
					// lower scores come first.
					return fragenLernumgebung.OrderBy(a => a.FollowUpDate.Year >= 1900 ? 1 : 0).ThenBy(a => a.Score).ToList();
				case Lernalgorithmus.Auswendiglernen:
					return fragenLernumgebung.ToList();
				default:
					// Due questions come first, and then the earliest follow-up date.
					return fragenLernumgebung.OrderByDescending(a => a.IsFaellig).ThenBy(a => a.FollowUpDate).ToList();
			}
		}

		private Tuple<FrageState, NextFrageStatus> GetNextFrage_SchnellesLernen()
		{
			// Shuffling before the stable sort makes ties, such as all unscored questions, come
			// out in random order.
			fragenLernumgebung = fragenLernumgebung.Scramble();
			fragenLernumgebung = GetFragenReihenfolge();

			var frageId = fragenLernumgebung[0].frage_id;
			// Skips the top question if it was the one just served, so the same card is not shown
			// twice in a row, as long as there is an alternative.
			if (fragenLernumgebung.Count > 1 && this.fixedFragenListe.Count > 0 && frageId == fixedFragenListe.Last().Item1.obj_id)
			{
				frageId = fragenLernumgebung[1].frage_id;
			}

			NextFrageStatus status = NextFrageStatus.Error;
			// The status is Due while any question still has a score of exactly 0, and Done once
			// every question has some score.
			if (fragenLernumgebung.Count(a => a.Score == 0) > 0)
			{
				status = NextFrageStatus.Due;
			}
			else
			{
				status = NextFrageStatus.Done;
			}

			var frage = BueffelnHelper.GetService<IFrageStateHandler>().Load(frageId);
			var frageKey = new Frage_Key { obj_id = frageId };
			fixedFragenListe.Add(CreateTupleResult(frageKey, status));
			fixedFragenListeContent.Add(frageKey, frage);

			// Keeps at most ten entries: the oldest is dropped from the list and the cache, so
			// backward navigation reaches at most nine questions back.
			if (fixedFragenListe.Count > 10) // Zehn Fragen vorhalten
			{
				if (fixedFragenListeContent.ContainsKey(fixedFragenListe[0].Item1))
				{
					fixedFragenListeContent.Remove(fixedFragenListe[0].Item1);
				}
				fixedFragenListe.RemoveAt(0);
			}
			// Moving the cursor past the end means the next call generates again, unless the user
			// steps back first.
			fixedFragenListeNextPosition = fixedFragenListe.Count;

			return CreateTupleResult(frage, status);
		}

		private Tuple<FrageState, NextFrageStatus> GetNextFrage_BueffelnAlgorithmus()
		{
			fragenLernumgebung = fragenLernumgebung.Scramble();
			fragenLernumgebung = GetFragenReihenfolge();

			// Counts how many of the leading questions share the first question's follow-up day.
			// This count bounds the random pick, so the choice stays near the top group.
			var faelligerTag = fragenLernumgebung[0].FollowUpDate.Date;
			var count = 1;
			for (int i = 1; i < fragenLernumgebung.Count - 1; i++)
			{
				if (fragenLernumgebung[i].FollowUpDate.Date != faelligerTag)
				{
					break;
				}
				count++;
			}
			var offset = 0.5;

			// Picks an index from a half-normal spread scaled by half the group size. For example,
			// with count 4 and a Gauss value of -1.3, floor(1.3 * 4 * 0.5) gives 2. Small indexes
			// are most likely, and an index past the end falls back to 0.
			var number = (int)Math.Floor(Math.Abs(RndGauss()) * Convert.ToDouble(count) * offset);
			if (number > fragenLernumgebung.Count - 1)
			{
				number = 0;
			}

			var frageId = fragenLernumgebung[number].frage_id;
			// If the pick repeats the question just served, its neighbour is used instead: the
			// next one, or the previous one at the end of the list. A single-question pool repeats
			// unchanged.
			if (this.fixedFragenListe.Count > 0 && frageId == fixedFragenListe.Last().Item1.obj_id)
			{
				if (number < fragenLernumgebung.Count - 1)
				{
					number += 1;
					frageId = fragenLernumgebung[number].frage_id;
				}
				else if (number > 0)
				{
					number -= 1;
					frageId = fragenLernumgebung[number].frage_id;
				}
			}

			NextFrageStatus status = NextFrageStatus.Error;
			// Due while any question is due. Otherwise RepeatAnswer while any score is below 0.99,
			// and Done once every score is at least 0.99.
			if (fragenLernumgebung.Count(a => a.IsFaellig) > 0)
			{
				status = NextFrageStatus.Due;
			}
			else if (fragenLernumgebung.Count(a => a.Score < 0.99) > 0)
			{
				status = NextFrageStatus.RepeatAnswer;
			}
			else
			{
				status = NextFrageStatus.Done;
			}

			var frage = BueffelnHelper.GetService<IFrageStateHandler>().Load(frageId);
			var frageKey = new Frage_Key { obj_id = frageId };
			fixedFragenListe.Add(CreateTupleResult(frageKey, status));
			fixedFragenListeContent.Add(frageKey, frage);

			// The same ten-entry history limit as in GetNextFrage_SchnellesLernen.
			if (fixedFragenListe.Count > 10) // Zehn Fragen vorhalten
			{
				if (fixedFragenListeContent.ContainsKey(fixedFragenListe[0].Item1))
				{
					fixedFragenListeContent.Remove(fixedFragenListe[0].Item1);
				}
				fixedFragenListe.RemoveAt(0);
			}
			fixedFragenListeNextPosition = fixedFragenListe.Count;

			return CreateTupleResult(frage, status);
		}

		/// <summary>
		/// Uses the Box-Muller form, where sqrt(ln(1/U0²)) equals sqrt(-2 ln U0), to return one
		/// standard normal value. The loop rejects a zero draw so the logarithm stays finite.
		/// </summary>
		private double RndGauss()
		{
			var rnd = new System.Random();
			var pi = Math.Atan(1) * 4;
			double U0, U1;
			do
			{
				U0 = rnd.NextDouble();
				U1 = rnd.NextDouble();
			} while (U0 * U1 == 0);
			return Math.Sqrt(Math.Log(1 / (U0 * U0))) * Math.Sin(2 * pi * U1);
		}

		/// <summary>
		/// True only once the question's state has been loaded into the cache, whether by serving
		/// it or by GetFrageState.
		/// </summary>
		public bool IsFrageStateGenerated(Frage_Key frageKey)
		{
			return this.fixedFragenListeContent.ContainsKey(frageKey);
		}

		/// <summary>
		/// Loads the state on first request and caches it, so later calls for the same key return
		/// the same FrageState object. HasFrageKey and GetFrageKey rely on that when they compare
		/// by reference.
		/// </summary>
		private FrageState GetFrageState(Frage_Key frageKey)
		{
			if (this.fixedFragenListeContent.ContainsKey(frageKey))
			{
				return this.fixedFragenListeContent[frageKey];
			}
			else
			{
				var frageState = BueffelnHelper.GetService<IFrageStateHandler>().Load(frageKey.obj_id);
				this.fixedFragenListeContent.Add(frageKey, frageState);
				return frageState;
			}
		}

		public Frage_Key GetLastFrageKeyByFrageId(string frageId)
		{
			// The last match is taken, because in Lernsystem history the same question id can
			// appear more than once.
			var result = this.fixedFragenListe.Where(a => a.Item1.obj_id == frageId).LastOrDefault();
			if (result != null)
			{
				return result.Item1;
			}
			return null;
		}

		public bool HasFrageKey(FrageState fragestate)
		{
			// Compares states with ==, so only a state object obtained from this handler's cache
			// is found.
			return this.fixedFragenListeContent.Any(a => a.Value == fragestate);
		}

		public Frage_Key GetFrageKey(FrageState fragestate, string callingMethod)
		{
			// A reverse lookup from state to key. On a miss it returns null and reports
			// diagnostics once per calling method name, using the reported-exception store so
			// repeat misses stay silent.
			var result = this.fixedFragenListeContent.Where(a => a.Value == fragestate).Select(a => a.Key).FirstOrDefault();
			if (result == null)
			{
				try
				{
					bool keyFound = false;
					try
					{
						keyFound = this.fixedFragenListe.Any(a => a.Item1.obj_id == fragestate.Frage.obj_id);
					}
					catch (Exception) { }

					var methodName = "GetFrageKey_" + callingMethod;
					if (!BueffelnDependencyService.Get<IReportedExceptionAccess>().IsReported(methodName))
					{
						BueffelnDependencyService.Get<IReportedExceptionAccess>().SetReported(methodName);
						ExceptionHandler.ReportBackgroundException(new Exception($"DebugInfo: FrageReihenfolgeHandler.GetFrageKey => frageKey nicht gefunden fixedFragenListe.Count={this.fixedFragenListe.Count}; fixedFragenListeContent.Count={this.fixedFragenListeContent.Count}; keyFound={keyFound}; fragestateIsNull={fragestate == null}; callingMethod={callingMethod}"), "");
					}
				}
				catch (Exception) { }
			}
			return result;
		}

		public bool HasFrageBefore()
		{
			// Needs at least 2, because the question on screen is at position minus one and the
			// previous one is at position minus two.
			return this.fixedFragenListeNextPosition >= 2;
		}

		public FrageState PreviewFrageBefore()
		{
			// GetFrageBefore leaves the cursor just past the previous question, so incrementing it
			// restores it to where it was before the preview.
			var frage = this.GetFrageBefore();
			// fixedFragenListeNextPosition wird wieder zurückgesetzt, da die Frage aus Vorschaugründen aus der Kartei entnommen wird
			this.fixedFragenListeNextPosition++;
			return frage;
		}

		public FrageState GetFrageBefore()
		{
			// Moves back two and then serves the next question. For example, with the cursor at 5
			// (index 4 on screen), it returns index 3 and leaves the cursor at 4. The cursor is
			// clamped at 0.
			this.fixedFragenListeNextPosition -= 2;
			this.fixedFragenListeNextPosition = this.fixedFragenListeNextPosition < 0 ? 0 : this.fixedFragenListeNextPosition;
			return this.GetNextFrage().Item1;
		}

		public void ResetFragenListeNextPosition()
		{
			this.fixedFragenListeNextPosition = 0;
		}

		public FrageState GetFrage(Frage_Key frageKey)
		{
			// Matches keys with ==. A key not found is appended as a Generated entry, so jumping
			// to any question also adds it to the history.
			var tuple = this.fixedFragenListe.Where(a => a.Item1 == frageKey).FirstOrDefault();
			if (tuple == null)
			{
				tuple = CreateTupleResult(frageKey, NextFrageStatus.Generated);
				this.fixedFragenListe.Add(tuple);
			}
			this.fixedFragenListeNextPosition = this.fixedFragenListe.IndexOf(tuple);
			// The index always lies inside the list here, so the cursor ends one past the
			// requested question, just as if GetNextFrage had served it.
			this.fixedFragenListeNextPosition = this.fixedFragenListeNextPosition < this.fixedFragenListe.Count ? this.fixedFragenListeNextPosition + 1 : this.fixedFragenListeNextPosition;
			return this.GetFrageState(frageKey);
		}

		/// <summary>
		/// Returns the live list rather than a copy, so a caller's changes affect the next question
		/// choice.
		/// </summary>
		public List<FrageLernumgebung> GetFragenLernumgebungForDebugHelper()
		{
			return this.fragenLernumgebung;
		}

		public string GetFixedFragenListeIds()
		{
			// Joins every id in list order with semicolons, including repeats.
			return string.Join(";", fixedFragenListe.Select(a => a.Item1.obj_id));
		}
	}
}
