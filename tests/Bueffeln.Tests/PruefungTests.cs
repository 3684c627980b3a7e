using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Bueffeln.Dtos.Database;
using Bueffeln.Platform;
using Xunit;

namespace Bueffeln.Tests
{
    /// <summary>
    /// The exam, its review and results, the rate prompt after a passed exam and
    /// the exam's pass rule and time limit, on the plain topic: its exam draws 4 questions of each
    /// chapter and is passed with 3 right in each chapter (Fragenkatalog.sql).
    /// </summary>
    public class PruefungTests
    {
        const string Thema = "T-ALLGEMEIN";

        /// <summary>
        /// What the exam page's script hands over for each question the exam can draw (Freitext is
        /// never drawn): the right input (one save each) and a wrong one.
        /// </summary>
        static readonly Dictionary<string, (string[] Richtig, string Falsch)> Antworten = new Dictionary<string, (string[], string)>
        {
            ["F-ALLG-01"] = (new[] { "A-ALLG-01-1;" }, "A-ALLG-01-2;"),
            ["F-ALLG-02"] = (new[] { "0♠Rhein♦1♠6" }, "0♠Main♦1♠6"),
            ["F-ALLG-03"] = (new[] { "1♠2♠2♦2♠3♠3" }, "1♠2♠1♦2♠3♠3"),
            ["F-ALLG-04"] = (new[] { "A-ALLG-04-1;A-ALLG-04-2;A-ALLG-04-3;" }, "A-ALLG-04-4;A-ALLG-04-5;"),
            ["F-ALLG-05"] = (new[] { "1♠1♠1♦2♠2♠2♦3♠3♠3" }, "1♠1♠2♦2♠2♠1♦3♠3♠3"),
            ["F-ALLG-06"] = (new[] { "true|A-ALLG-06-1" }, "true|A-ALLG-06-2"),
            ["F-ALLG-07"] = (new[] { "true|A-ALLG-07-1", "true|A-ALLG-07-2", "true|A-ALLG-07-3" }, "true|A-ALLG-07-2"),
            ["F-ALLG-09"] = (new[] { "A-ALLG-09-1;A-ALLG-09-2;A-ALLG-09-3;A-ALLG-09-4" }, "A-ALLG-09-2;A-ALLG-09-1;A-ALLG-09-3;A-ALLG-09-4"),
            ["F-ALLG-10"] = (new[] { "add:A-ALLG-10-1", "add:A-ALLG-10-2" }, "add:A-ALLG-10-3"),
            ["F-ALLG-11"] = ("ELEFANT".Select(c => "add:" + c).ToArray(), "add:X"),
            ["F-ALLG-12"] = (new[] { "A-ALLG-12-1#1#1", "A-ALLG-12-2#2#2" }, "A-ALLG-12-1#1#2"),
            ["F-ALLG-13"] = (new[] { "A-ALLG-13-1;" }, "A-ALLG-13-2;"),
            ["F-ALLG-14"] = (new[] { "A-ALLG-14-1;A-ALLG-14-2;" }, "A-ALLG-14-3;"),
        };

        public PruefungTests()
        {
            TestApp.Start();
        }

        static IPruefungsModusHandler Pruefung => BueffelnHelper.GetService<IPruefungsModusHandler>();

        static Thema AktivesThema => BueffelnHelper.GetService<IThemaAccess>().GetThema();

        static bool Shows(string text) => TestApp.Tree.Contains("\"" + text + "\"");

        static bool Geografie(string frageId) => string.CompareOrdinal(frageId, "F-ALLG-08") < 0;

        /// <summary>
        /// Runs the test logged in (the store's purchases are synced with the account) on the plain
        /// topic without an exam result; bought: the store reports the topic bought and the app has
        /// learnt it.
        /// </summary>
        static void MitThema(bool gekauft, Action test)
        {
            string kaeufe = BueffelnHelper.GetSettings().InAppPurchases;
            try
            {
                TestApp.Login("pruefling", "geheim123");
                seite.Clear();
                TestApp.Invoke(() =>
                {
                    BueffelnHelper.GetSettings().AktivesThemaId = Thema;
                    // As the app's own topic switch does (Meine Gebiete): the topic's info shows this topic.
                    Bueffeln.Connectoren.ThemaViewConnector.ThemaId = Thema;
                    BueffelnHelper.Config().ChangeConfigurationThema(Thema);
                    BueffelnHelper.GetService<IPruefungAuswertungAccess>().DeleteAll();
                    Pruefung.ResetLastPruefungAuswertungCache();
                });
                if (gekauft)
                {
                    var iap = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>();
                    InAppPurchaseHandler.MarkBought(iap.CreateIAPKey(AktivesThema));
                    Assert.True(iap.IsProductPurchasedAsync(iap.CreateIAPKey(AktivesThema)).Result);
                }
                test();
            }
            finally
            {
                // Back to learning, as after the app's start.
                TestApp.Invoke(() =>
                {
                    BueffelnHelper.GetSettings().InAppPurchases = kaeufe;
                    BueffelnHelper.GetService<IFrageHandler>().Modus = AbfrageModus.Lernen;
                });
                InAppPurchaseHandler.ResetBought();
            }
        }

        /// <summary>The start button takes one tap a second.</summary>
        static void StartTippen()
        {
            Thread.Sleep(1100);
            TestApp.Tap("Prüfung starten");
        }

        /// <summary>Starts an exam from the exam mode page, replacing the last result.</summary>
        static List<Frage_Key> Starten()
        {
            TestApp.GoTo("PruefungsModusView");
            StartTippen();
            if (Shows(BueffelnHelper.Translate("MsgPruefung_StartenUndAltenStandLoeschen")))
                TestApp.Schliessen("ok");
            TestApp.WaitFor(() => TestApp.ViewKey == "PruefungView");
            return Pruefung.GetPruefungsfragen();
        }

        /// <summary>The input each question shows on the exam page.</summary>
        static readonly Dictionary<string, string> seite = new Dictionary<string, string>();

        /// <summary>Answers a question as the exam page's script hands the input over.</summary>
        static void Beantworten(string frageId, bool richtig)
        {
            var daten = richtig ? Antworten[frageId].Richtig : new[] { Antworten[frageId].Falsch };
            foreach (var eingabe in daten)
                TestApp.Web("saveUserInputAction", frageId + "_" + eingabe);
            // The per-tap types are saved on each tap; the page's input of them is empty.
            seite[frageId] = Regex.IsMatch(daten[0], "^(true|false)\\||#|^add:") ? "" : daten[0];
        }

        /// <summary>The page answers the app's call of saveUserInput() with the input of the question it shows.</summary>
        static void SeiteSpeichert(string frageId)
        {
            TestApp.Web("saveUserInputAction", frageId + "_" + seite.GetValueOrDefault(frageId, ""));
        }

        /// <summary>
        /// Answers every question in turn, the given ones wrong, and finishes on the last question
        /// with "all answered"; back on the exam mode page.
        /// </summary>
        static void AllesBeantwortenUndBeenden(List<Frage_Key> fragen, params string[] falsch)
        {
            foreach (var frage in fragen)
                Beantworten(frage.obj_id, !falsch.Contains(frage.obj_id));
            TestApp.Web("showLetzteFrageHinweis", fragen.Last().obj_id + "_");
            Assert.True(Shows(BueffelnHelper.Translate("MsgPruefungBeenden_AlleFragenBeantwortet")), TestApp.Tree);
            TestApp.Schliessen("ja");
            SeiteSpeichert(fragen.Last().obj_id);
            TestApp.WaitFor(() => TestApp.ViewKey == "PruefungsModusView" && Shows(BueffelnHelper.Translate("Pruefungsmodus_BestandenBei")));
        }

        static string[] Natur(List<Frage_Key> fragen, int anzahl) => fragen.Select(a => a.obj_id).Where(a => !Geografie(a)).Take(anzahl).ToArray();

        [Fact]
        public void Exam_StartRulesJumpListAndTheThreeWaysToFinish()
        {
            MitThema(false, () =>
            {
                TestApp.GoTo("PruefungsModusView");
                Assert.True(Shows(AktivesThema.PruefungBeschreibung));
                Assert.True(Shows(BueffelnHelper.Translate("PruefungNichtGestartet")));

                // Only the full version starts the exam: the topic's info with its purchase button.
                StartTippen();
                Assert.True(TestApp.Tree.Contains("ThemaInfoOverlay"), TestApp.Tree);
                Assert.True(Shows("Vollversion für " + InAppPurchaseHandler.Price), TestApp.Tree);
                TestApp.Back();

                // Bought in the store: the topic's info learns it from the store.
                var iap = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>();
                InAppPurchaseHandler.MarkBought(iap.CreateIAPKey(AktivesThema));
                StartTippen();
                TestApp.WaitFor(() => iap.IsVollversion());
                TestApp.Back();

                // A topic may ask for a learning level first.
                try
                {
                    AktivesThema.PruefungAbLernstand = 50;
                    StartTippen();
                    Assert.True(Shows("Die Prüfung darf erst ab einem Lernstand von 50% gestartet werden."), TestApp.Tree);
                    TestApp.Schliessen("ok");
                }
                finally
                {
                    AktivesThema.PruefungAbLernstand = 0;
                }

                // The exam: 4 questions drawn from each chapter, 15 minutes, nothing answered yet.
                var fragen = Starten();
                Assert.Equal(new[] { 4, 4 }, new[] { fragen.Count(a => Geografie(a.obj_id)), fragen.Count(a => !Geografie(a.obj_id)) });
                Assert.Equal(Enumerable.Range(1, 8), fragen.Select(a => a.Nr));
                Assert.Matches("\"00:1[45]:\\d\\d\"", TestApp.Tree);
                Assert.True(Shows("0 von 8"));

                // The jump list: from the answered first question to the third.
                Beantworten(fragen[0].obj_id, true);
                Assert.True(Shows("1 von 8"));
                TestApp.Web("fragenuebersicht", fragen[0].obj_id + "_");
                Assert.Contains("PruefungFragenView", TestApp.Tree);
                TestApp.Tap(fragen[2].AusgabeText);
                SeiteSpeichert(fragen[0].obj_id);
                Assert.Equal(BueffelnHelper.GetStyle().Blue, fragen[2].ListViewItemBackgroundColor);
                Assert.NotEqual(BueffelnHelper.GetStyle().Blue, fragen[0].ListViewItemBackgroundColor);

                // Finished by the last question: 6 of 8 right, but only 2 in one chapter.
                AllesBeantwortenUndBeenden(fragen, Natur(fragen, 2));
                var ergebnis = Pruefung.LoadLastPruefungAuswertung();
                Assert.Equal((8, 6, 6, false), (ergebnis.AnzahlFragen, ergebnis.BestandenBei, ergebnis.AnzahlFragenRichtig, ergebnis.Bestanden));
                Assert.True(Shows(BueffelnHelper.Translate("PruefungNichtBestanden")));
                Assert.False(Pruefung.IsPruefungRunning);

                // A new exam replaces the result only when confirmed.
                StartTippen();
                TestApp.Schliessen("abbrechen");
                Assert.Equal("PruefungsModusView", TestApp.ViewKey);
                fragen = Starten();

                // Finished by back, with questions left open.
                Beantworten(fragen[0].obj_id, true);
                TestApp.Back();
                SeiteSpeichert(fragen[0].obj_id);
                Assert.True(Shows(BueffelnHelper.Translate("MsgPruefungBeenden_UnbeantworteteFragen")), TestApp.Tree);
                TestApp.Schliessen("ok");
                TestApp.WaitFor(() => TestApp.ViewKey == "PruefungsModusView");
                Assert.NotEqual(ergebnis.obj_id, Pruefung.LoadLastPruefungAuswertung().obj_id);
                Assert.False(Pruefung.LoadLastPruefungAuswertung().Bestanden);
            });
        }

        [Fact]
        public void ExamReview_ReadOnlyQuestionsWithMarksAndResultsPerChapter()
        {
            MitThema(true, () =>
            {
                // Geography all right, nature only once: failed in nature.
                var fragen = Starten();
                var falsch = Natur(fragen, 3);
                AllesBeantwortenUndBeenden(fragen, falsch);

                // The questions: the list with a right/wrong mark each, no timer, nothing can be changed.
                TestApp.Tap(BueffelnHelper.Translate("FragenAnsehen"));
                TestApp.WaitFor(() => TestApp.ViewKey == "PruefungView" && TestApp.Tree.Contains("PruefungFragenView"));
                Assert.DoesNotMatch("\"00:\\d\\d:\\d\\d\"", TestApp.Tree);
                var liste = Pruefung.GetPruefungsfragen();
                Assert.Equal(fragen.Select(a => a.obj_id), liste.Select(a => a.obj_id));
                Assert.All(liste, a => Assert.Equal(falsch.Contains(a.obj_id) ? BueffelnHelper.GetStyle().Frage_FalschBeantwortet : BueffelnHelper.GetStyle().Frage_RichtigBeantwortet, a.QuestionResultColor));
                TestApp.Tap(liste[4].AusgabeText);
                Assert.DoesNotContain("PruefungFragenView", TestApp.Tree);
                Beantworten(falsch[0], true);
                Assert.False(BueffelnHelper.GetService<IFrageReihenfolgeHandler>().GetFrage(liste.First(a => a.obj_id == falsch[0])).IsCorrect);
                TestApp.Back();
                Assert.Contains("PruefungFragenView", TestApp.Tree);
                TestApp.Back();
                Assert.Equal("PruefungsModusView", TestApp.ViewKey);

                // The results per chapter: questions, needed and right answers, passed or not.
                TestApp.Tap("Kapitelauswertung");
                Assert.Equal("PruefungErgebnisView", TestApp.ViewKey);
                var ergebnisse = TestApp.Invoke(() => ((Bueffeln.ViewModel.PruefungErgebnisViewModel)Bueffeln.Menu.MenuHelper.GetCurrentView().BindingContext).Model.Pruefungsergebnisse.ToList());
                Assert.Equal(new[] { ("Geografie", 4, 3, 4, true), ("Natur", 4, 3, 1, false) },
                    ergebnisse.Select(a => (a.Name, a.AnzahlFragen, a.BestandenBei, a.RichtigBeantwortet, a.Bestanden)));
                Assert.Equal(BueffelnHelper.GetStyle().Frage_FalschBeantwortet, ergebnisse[1].HeaderColor);
                Assert.True(Shows("Natur"));
                TestApp.Back();
                Assert.Equal("PruefungsModusView", TestApp.ViewKey);

                // Loaded again from the database, as after a new start: all questions, and the
                // stored answers count as nothing learnt.
                double lernstand = BueffelnHelper.GetService<IQueryAccess>().GetScore().Score;
                Pruefung.ResetLastPruefungAuswertungCache();
                TestApp.GoTo("LernenView");
                TestApp.GoTo("PruefungsModusView");
                Assert.True(Shows(BueffelnHelper.Translate("PruefungNichtBestanden")));
                Assert.Equal(fragen.Select(a => (a.obj_id, a.Nr)), Pruefung.GetPruefungsfragen().Select(a => (a.obj_id, a.Nr)));
                Assert.Equal(lernstand, BueffelnHelper.GetService<IQueryAccess>().GetScore().Score);
            });
        }

        /// <summary>
        /// An exam drawn and graded by the topic's handler, the given numbers of questions of each
        /// chapter answered wrong (the first ones of the chapter), the rest right.
        /// </summary>
        static PruefungAuswertung Auswerten(int falschGeografie, int falschNatur)
        {
            BueffelnHelper.GetService<IFrageHandler>().Modus = AbfrageModus.Exam;
            BueffelnHelper.GetService<IFrageReihenfolgeHandler>().SetFragenListe(Pruefung.LoadNewPruefungsFragen());
            var states = BueffelnHelper.GetService<IFrageReihenfolgeHandler>().GetFragen();
            var falsch = states.Where(a => Geografie(a.Frage.obj_id)).Take(falschGeografie).Concat(states.Where(a => !Geografie(a.Frage.obj_id)).Take(falschNatur)).ToList();
            foreach (var state in states)
                foreach (var daten in falsch.Contains(state) ? new[] { Antworten[state.Frage.obj_id].Falsch } : Antworten[state.Frage.obj_id].Richtig)
                    BueffelnHelper.GetService<IFrageStateHandler>().SaveUserInput(state, daten);
            bool bestanden = Pruefung.PruefungAuswerten();
            var auswertung = Pruefung.LoadLastPruefungAuswertung();
            Assert.Equal(bestanden, auswertung.Bestanden);
            return auswertung;
        }

        [Fact]
        public void ExamPassRule_EachChapterItsShareAndTheTopicItsOwn()
        {
            MitThema(true, () =>
            {
                // By chapter: 3 of 4 right in each one.
                var auswertung = Auswerten(1, 1);
                Assert.True(auswertung.Bestanden);
                Assert.Equal((8, 6, 6), (auswertung.AnzahlFragen, auswertung.BestandenBei, auswertung.AnzahlFragenRichtig));
                Assert.Equal(new[] { true, true }, auswertung.Auswertung.OrderBy(a => a.KapitelNr).Select(a => a.Bestanden));
                Assert.False(Auswerten(0, 2).Bestanden);

                var thema = AktivesThema;
                try
                {
                    // A fixed number of right answers for the topic counts on top of the chapters.
                    thema.PruefungKorrekt = 7;
                    auswertung = Auswerten(1, 1);
                    Assert.False(auswertung.Bestanden);
                    Assert.Equal(7, auswertung.BestandenBei);
                    Assert.True(Auswerten(0, 1).Bestanden);

                    // Over the whole topic: 75 % of the 8 questions, however they fall.
                    thema.PruefungKorrekt = 0;
                    thema.PruefungKapitelweise = 0;
                    auswertung = Auswerten(2, 0);
                    Assert.True(auswertung.Bestanden);
                    Assert.Equal((thema.Bezeichnung, 8, 6), (auswertung.Auswertung.Single().Name, auswertung.Auswertung.Single().AnzahlFragen, auswertung.BestandenBei));
                    Assert.False(Auswerten(2, 1).Bestanden);
                }
                finally
                {
                    thema.PruefungKorrekt = 0;
                    thema.PruefungKapitelweise = 1;
                }
            });
        }

        [Fact]
        public void ExamTimeLimit_TheTopicsMinutesRunOutAndTheExamIsGraded()
        {
            MitThema(true, () =>
            {
                var thema = AktivesThema;
                try
                {
                    thema.PruefungDauer = 1;
                    var fragen = Starten();
                    Assert.Matches("\"00:00:[45]\\d\"", TestApp.Tree);
                    Beantworten(fragen[0].obj_id, true);

                    // At the end of the minute the page is asked for its input, then told.
                    string zeitAbgelaufen = BueffelnHelper.Translate("MsgPruefungBeenden_ZeitAbgelaufen");
                    for (int sekunde = 0; sekunde < 80 && !Shows(zeitAbgelaufen); sekunde++)
                    {
                        Thread.Sleep(1000);
                        if (sekunde > 50)
                            SeiteSpeichert(fragen[0].obj_id);
                    }
                    Assert.True(Shows(zeitAbgelaufen), TestApp.Tree);
                    TestApp.Schliessen("ok");
                    TestApp.WaitFor(() => TestApp.ViewKey == "PruefungsModusView");
                    Assert.False(Pruefung.IsPruefungRunning);
                    Assert.True(Shows(BueffelnHelper.Translate("PruefungNichtBestanden")));
                    Assert.Equal(8, Pruefung.LoadLastPruefungAuswertung().AnzahlFragen);
                }
                finally
                {
                    thema.PruefungDauer = 15;
                }
            });
        }

        [Fact]
        public void RateApp_AfterAPassedExamYesNoAndLaterAreKept()
        {
            var properties = Xamarin.Forms.Application.Current.Properties;
            string titel = BueffelnHelper.Translate("RA_Title"), storeSeite = "rate app: store page opened";
            MitThema(true, () =>
            {
                try
                {
                    TestApp.Invoke(() => properties.Remove("RateApp"));
                    AllesBeantwortenUndBeenden(Starten());
                    Assert.True(Shows(BueffelnHelper.Translate("PruefungBestanden")));

                    // Some seconds after a passed exam: later.
                    TestApp.WaitFor(() => Shows(titel), seconds: 20);
                    TestApp.Schliessen("RA_Button_RemindLater");
                    Assert.Equal("RemindLater", properties["RateApp"]);

                    // Asked again: no thanks, and then never again.
                    TestApp.Invoke(() => BueffelnHelper.GetService<IGuiRateAppHelper>().RateApp());
                    TestApp.Schliessen("RA_Button_DontRate");
                    Assert.Equal("No", properties["RateApp"]);
                    TestApp.Invoke(() => BueffelnHelper.GetService<IGuiRateAppHelper>().RateApp());
                    Assert.False(Shows(titel));
                    Assert.DoesNotContain(storeSeite, PlatformInit.Events);

                    // Yes opens the store page; asked once.
                    TestApp.Invoke(() => properties.Remove("RateApp"));
                    TestApp.Invoke(() => BueffelnHelper.GetService<IGuiRateAppHelper>().RateApp());
                    TestApp.Schliessen("RA_Button_RateApp");
                    Assert.Contains(storeSeite, PlatformInit.Events);
                    Assert.Equal("No", properties["RateApp"]);
                }
                finally
                {
                    TestApp.Invoke(() => properties.Remove("RateApp"));
                }
            });
        }
    }
}
