/*
 * Runs exam mode for the current topic. It draws questions from the topic's settings, keeps them
 * as numbered Frage_Key entries in pruefungsfragen, scores answered question states against
 * topic-wide or per-chapter pass marks, and persists and restores the resulting
 * PruefungAuswertung. LoadNewPruefungsFragen and LoadLastPruefungAuswertung replace
 * pruefungsfragen. GetPruefungsfragen hands out list copies holding the same Frage_Key objects,
 * which SetCurrentPruefungsfrage recolours in place. PruefungAuswerten saves its evaluation
 * together with whatever question list is loaded at that moment.
 */
using Bueffeln.Interfaces;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Webservice;
using Bueffeln.Dtos.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using Bueffeln.Dtos.Gui;
using Xamarin.Forms;

namespace Bueffeln.Logic
{
    public class PruefungsModusHandler : IPruefungsModusHandler
    {
        /// <summary>
        /// Static, so every instance and subclass locks on one monitor; Monitor is re-entrant,
        /// which lets locked methods call GetPruefungsfragen, which locks again.
        /// </summary>
        protected static object _lock = new object();

        public bool IsPruefungRunning { get; set; }

        /// <summary>
        /// Evaluation last built or loaded; LoadLastPruefungAuswertung reuses it only while its
        /// thema_id matches the current topic.
        /// </summary>
        private PruefungAuswertung lastPruefungAuswertung;
        /// <summary>
        /// Current exam question list; it stays null until first loaded, and GetPruefungsfragen
        /// turns that into an empty list.
        /// </summary>
        protected List<Frage_Key> pruefungsfragen;

        public virtual List<Frage_Key> LoadNewPruefungsFragen()
        {
            lock (_lock)
            {
                // The list is replaced, not cleared, so copies already handed out keep the old
                // keys.
                pruefungsfragen = new List<Frage_Key>();

                var tempPruefungsfragen = GetNewPruefungsFragen();

                for (int i = 0; i < tempPruefungsfragen.Count; i++)
                {
                    // Nr is 1-based in draw order: the third drawn question gets Nr 3.
                    var frageKey = new Frage_Key() { obj_id = tempPruefungsfragen[i].obj_id, Nr = i + 1 };
                    SetFrageKeyAusgabeText(frageKey, tempPruefungsfragen[i].Fragentext);
                    pruefungsfragen.Add(frageKey);
                }

                return GetPruefungsfragen();
            }
        }

        public virtual List<Frage_Key> CopyPruefungsfragenToClearReferences()
        {
            lock (_lock)
            {
                // Expects pruefungsfragen to have been set by LoadNewPruefungsFragen or
                // LoadLastPruefungAuswertung, because the loop below reads it without a null
                // check.
                var pruefungsfragen = new List<Frage_Key>();

                foreach (var frage in this.pruefungsfragen)
                {
                    // Kopie erzeugen, damit PruefungAuswertung nicht auf die originalen Fragen verweist
                    var frageCopy = (Frage_Key)frage.Copy();
                    pruefungsfragen.Add(frageCopy);
                }

                // Swapped in under the lock, so later GetPruefungsfragen and
                // SetCurrentPruefungsfrage calls act on the copies only.
                this.pruefungsfragen = pruefungsfragen;

                return GetPruefungsfragen();
            }
        }

        public virtual List<Frage_Key> GetPruefungsfragen()
        {
            lock (_lock)
            {
                if (pruefungsfragen == null)
                {
                    return new List<Frage_Key>();
                }

                // Shallow copy: callers can add or remove entries without touching the shared
                // list, but a change to a Frage_Key shows everywhere.
                return new List<Frage_Key>(pruefungsfragen);
            }
        }

        private void SetFrageKeyAusgabeText(Frage_Key frageKey, string fragenText)
        {
            frageKey.AusgabeText = BueffelnHelper.GetService<IBbCodeConverter>().ConvertBBCodeToText(fragenText).Trim();
        }

        public virtual List<Frage_Suchergebnis> GetNewPruefungsFragen()
        {
            var pruefungsfragen = new List<Frage_Suchergebnis>();

            var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema();

            // If PruefungAktiv is anything other than 1, the empty list is returned.
            if (thema.PruefungAktiv == 1)
            {
                if (thema.PruefungKapitelweise == 0)
                {
                    pruefungsfragen.AddRange(BueffelnHelper.GetService<IFrageAccess>().GetPruefungsFragen_Thema(thema.PruefungAnzFragen));
                }
                else
                {
                    // Per-chapter draw: only chapters with IsPruefung == 1 contribute, in
                    // ascending Nr.
                    foreach (var kapitel in BueffelnHelper.GetService<IKapitelAccess>().GetKapitelList().Where(a => a.IsPruefung == 1).OrderBy(a => a.Nr))
                    {
                        pruefungsfragen.AddRange(BueffelnHelper.GetService<IFrageAccess>().GetPruefungsFragen_Kapitel(kapitel));
                    }

                    var i = 0;
                    // Tops up from the topic pool with the missing count and keeps only unseen
                    // obj_ids. Example: 30 wanted and 22 from chapters, so 8 are requested; if 3
                    // repeat, 27 result and the next round requests 3. After 100 rounds the list
                    // may stay short, and a surplus from the chapters is not trimmed.
                    while (thema.PruefungAnzFragen > pruefungsfragen.Count && i < 100)
                    {
                        i++;
                        var missingFragenCount = thema.PruefungAnzFragen - pruefungsfragen.Count;
                        foreach (var item in BueffelnHelper.GetService<IFrageAccess>().GetPruefungsFragen_Thema(missingFragenCount))
                        {
                            if (!pruefungsfragen.Any(a => a.obj_id == item.obj_id))
                            {
                                pruefungsfragen.Add(item);
                            }
                        }
                    }

                }
            }

            foreach (var item in pruefungsfragen)
            {
                item.AusgabeText = BueffelnHelper.GetService<IBbCodeConverter>().ConvertBBCodeToText(item.Fragentext);
            }

            return pruefungsfragen;
        }

        public virtual bool PruefungAuswerten()
        {
            var pruefungAuswertung = new PruefungAuswertung();
            var fragenStates = BueffelnHelper.GetService<IFrageReihenfolgeHandler>().GetFragen();
            var richtigProKapitel = new Dictionary<string, int>();

            foreach (var state in fragenStates)
            {
                // Each saved answer is resolved before its IsCorrect is read.
                BueffelnHelper.GetService<IFrageStateHandler>().ResolveSavedInput(state, true);
                // Questions without a chapter are grouped under their topic id. Each group gets a
                // 0 entry when first seen, so groups with no correct answer still appear.
                var key = string.IsNullOrEmpty(state.Frage.kapitel_id) ? state.Frage.thema_id : state.Frage.kapitel_id;
                if (!richtigProKapitel.ContainsKey(key))
                {
                    richtigProKapitel.Add(key, 0);
                }

                if (state.IsCorrect)
                {
                    richtigProKapitel[key]++;
                }
            }

            var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema();

            pruefungAuswertung.AnzahlFragen = fragenStates.Count;
            pruefungAuswertung.AnzahlFragenRichtig = richtigProKapitel.Select(a => a.Value).Sum();
            pruefungAuswertung.BestandenBei = 0;
            pruefungAuswertung.Fragen = fragenStates;

            var themaBestandenBei = GetThemaBestandenBei();

            if (!IsPruefungAuswertungKapitelweise())
            {
                // Topic-wide: a single item with KapitelNr 0 covers all states and passes when the
                // correct answers reach the topic threshold.
                pruefungAuswertung.BestandenBei = themaBestandenBei;

                var richtigBeantwortetGesamt = richtigProKapitel.Select(a => a.Value).Sum();

                var auswertungItem = new PruefungAuswertungItem()
                {
                    AnzahlFragen = fragenStates.Count,
                    BestandenBei = themaBestandenBei,
                    Name = thema.Bezeichnung,
                    KapitelNr = 0,
                    RichtigBeantwortet = richtigBeantwortetGesamt,
                    Bestanden = themaBestandenBei <= richtigBeantwortetGesamt
                };

                SetHeaderColor(auswertungItem);

                pruefungAuswertung.Auswertung.Add(auswertungItem);
            }
            else
            {
                var kapitelList = BueffelnHelper.GetService<IKapitelAccess>().GetKapitelList();
                // Chapter thresholds by chapter obj_id. A group key that is not found, such as a
                // topic id, gets threshold 0 and always passes.
                var kapitelBestandenBei = GetKapitelBestandenBei();

                foreach (var kapitelId in richtigProKapitel.Keys)
                {
                    var kapitel = kapitelList.Where(a => a.obj_id == kapitelId).FirstOrDefault();

                    var kapitelBestandenBeiValue = kapitelBestandenBei.ContainsKey(kapitelId) ? kapitelBestandenBei[kapitelId] : 0;

                    // The overall BestandenBei becomes the sum of the chapter thresholds; two
                    // chapters needing 5 each give 10.
                    pruefungAuswertung.BestandenBei += kapitelBestandenBeiValue;

                    var auswertungItem = new PruefungAuswertungItem()
                    {
                        AnzahlFragen = fragenStates.Where(a => a.Frage.kapitel_id == kapitelId).Count(),
                        BestandenBei = kapitelBestandenBeiValue,
                        Name = kapitel?.Bezeichnung ?? "",
                        KapitelNr = kapitel?.Nr ?? 0,
                        RichtigBeantwortet = richtigProKapitel[kapitelId],
                        Bestanden = kapitelBestandenBeiValue <= richtigProKapitel[kapitelId]
                    };

                    SetHeaderColor(auswertungItem);

                    pruefungAuswertung.Auswertung.Add(auswertungItem);
                }
            }

            // The exam passes only if every item passes; one item below its threshold fails the
            // whole exam.
            pruefungAuswertung.Bestanden = true;
            foreach (var item in pruefungAuswertung.Auswertung)
            {
                if (item.BestandenBei > item.RichtigBeantwortet)
                {
                    pruefungAuswertung.Bestanden = false;
                }
            }

            // This only applies when the chapter thresholds add up to less than the topic
            // threshold, because the topic-wide path already set the two equal. Example: chapters
            // need 5 + 5 = 10 and the topic needs 14; with each chapter passed, 15 correct passes
            // and 13 fails.
            if (themaBestandenBei > pruefungAuswertung.BestandenBei)
            {
                pruefungAuswertung.BestandenBei = themaBestandenBei;

                if (pruefungAuswertung.Bestanden)
                {
                    pruefungAuswertung.Bestanden = pruefungAuswertung.AnzahlFragenRichtig >= pruefungAuswertung.BestandenBei;
                }
            }

            // Caches and persists before returning, so LoadLastPruefungAuswertung then returns
            // this result without reading storage.
            SetLastPruefungAuswertung(pruefungAuswertung);

            return pruefungAuswertung.Bestanden;
        }

        public virtual int GetThemaBestandenBei()
        {
            var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema();
            var fragenStates = BueffelnHelper.GetService<IFrageReihenfolgeHandler>().GetFragen();

            // A nonzero PruefungKorrekt is an absolute count and takes precedence over the
            // percentage.
            if (thema.PruefungKorrekt != 0)
            {
                return thema.PruefungKorrekt;
            }

            // The percentage is taken of the states from IFrageReihenfolgeHandler, not of
            // PruefungAnzFragen, and Math.Round rounds midpoints to even. So 30 states at 60% give
            // 18, and 25 at 50% give 12.5, which rounds to 12.
            return (int)Math.Round((double)fragenStates.Count * thema.PruefungKorrektProz / 100d);
        }

        public virtual Dictionary<string, int> GetKapitelBestandenBei()
        {
            var result = new Dictionary<string, int>();

            var kapitelList = BueffelnHelper.GetService<IKapitelAccess>().GetKapitelList();

            foreach (var kapitel in kapitelList)
            {
                // Each chapter's PruefungKorrekt is taken as an absolute count; a repeated obj_id
                // would make Dictionary.Add throw.
                result.Add(kapitel.obj_id, kapitel.PruefungKorrekt);
            }

            return result;
        }

        public virtual bool IsPruefungAuswertungKapitelweise()
        {
            var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema();
            var kapitelList = BueffelnHelper.GetService<IKapitelAccess>().GetKapitelList();
            if (thema.PruefungKapitelweise == 1)
            {
                // Per-chapter scoring needs the per-chapter flag and chapter thresholds summing
                // above 0; if all thresholds are 0, a chapter-drawn exam is scored topic-wide.
                return kapitelList.Sum(a => a.PruefungKorrekt) > 0;
            }

            return false;
        }

        protected void SetLastPruefungAuswertung(PruefungAuswertung pruefungAuswertung)
        {
            lastPruefungAuswertung = pruefungAuswertung;
            // Stores whatever question list is loaded, or an empty one if none is.
            BueffelnHelper.GetService<IPruefungAuswertungAccess>().Save(lastPruefungAuswertung, GetPruefungsfragen());
        }

        public void ResetLastPruefungAuswertungCache()
        {
            // Makes the next LoadLastPruefungAuswertung read from storage even for the same topic.
            lastPruefungAuswertung = null;
        }

        protected void SetHeaderColor(PruefungAuswertungItem auswertungItem)
        {
            if (auswertungItem.Bestanden)
            {
                auswertungItem.HeaderColor = BueffelnHelper.GetStyle().Frage_RichtigBeantwortet;
            }
            else
            {
                auswertungItem.HeaderColor = BueffelnHelper.GetStyle().Frage_FalschBeantwortet;
            }
        }

        public virtual bool ThemaHatPruefung()
        {
            var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema();
            return thema.PruefungAktiv == 1;
        }

        public virtual int GetPruefungsdauer()
        {
            var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema();
            return thema.PruefungDauer;
        }

        public virtual void SetCurrentPruefungsfrage(Frage_Key frageKey)
        {
            if (frageKey == null)
            {
                // Quelle des Fehlers: App wird beendet, Prüfung ist noch am Laufen
                ExceptionHandler.ReportBackgroundException(new Exception("DebugInfo: PruefungsModusHandler.SetCurrentPruefungsfrage => frageKey ist NULL"));
                return;
            }

            // Every shared key is reset to its default colours before the given key is
            // highlighted; this reaches the shared keys because the list copy holds the same
            // Frage_Key objects.
            foreach (var item in GetPruefungsfragen())
            {
                item.ListViewItemBackgroundColor = item.ActiveListViewItemBackgroundColor;
                item.ListViewItemTextColor = Color.Black;
            }

            frageKey.ListViewItemBackgroundColor = BueffelnHelper.GetStyle().Blue;
            frageKey.ListViewItemTextColor = Color.White;
        }

        public virtual PruefungAuswertung LoadLastPruefungAuswertung()
        {
            var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema();

            // This cache check runs outside the lock; a reload happens only when there is no cache
            // or it belongs to another topic.
            if (lastPruefungAuswertung == null || lastPruefungAuswertung.thema_id != thema.obj_id)
            {
                try
                {
                    lock (_lock)
                    {
                        lastPruefungAuswertung = BueffelnHelper.GetService<IPruefungAuswertungAccess>().Load();
                        if (lastPruefungAuswertung != null)
                        {
                            foreach (var item in lastPruefungAuswertung.Auswertung)
                            {
                                SetHeaderColor(item);
                            }

                            // Rebuilds the shared question list from the saved answers, keeping
                            // each answer's saved Nr instead of renumbering.
                            pruefungsfragen = new List<Frage_Key>();

                            foreach (var antwort in lastPruefungAuswertung.Antworten)
                            {
                                var fragenState = BueffelnHelper.GetService<IFrageStateHandler>().Load(antwort.frage_id);
                                // Writes each saved answer back into its freshly loaded state,
                                // then resolves it.
                                BueffelnHelper.GetService<IFrageStateHandler>().SaveUserInput(fragenState, antwort.ResolveParams);
                                BueffelnHelper.GetService<IFrageStateHandler>().ResolveSavedInput(fragenState, false);

                                lastPruefungAuswertung.Fragen.Add(fragenState);

                                var frageKey = new Frage_Key() { obj_id = fragenState.Frage.obj_id, Nr = antwort.Nr };
                                SetFrageKeyAusgabeText(frageKey, fragenState.Frage.Fragentext);
                                pruefungsfragen.Add(frageKey);
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Errors are reported, not thrown; the method then returns whatever
                    // lastPruefungAuswertung holds, which may be null or only partly rebuilt.
                    ExceptionHandler.ReportBackgroundException(exc, "Fehler beim Laden der Prüfungsauswertung aus der Datenbank");
                }
            }

            return lastPruefungAuswertung;
        }
    }
}
