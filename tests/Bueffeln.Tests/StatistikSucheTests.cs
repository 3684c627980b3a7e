/*
 * Tests statistics, search and the search view's lists by driving the running app through TestApp:
 * views are opened with GoTo, tapped, typed into or answered through Web calls, and results are
 * read from the rendered tree or the current view model. Each test runs inside MitThema, which
 * switches to topic T-ALLGEMEIN and clears scores and bookmarks before and after, so answers given
 * in one test do not show up in another. Searches go through Suchen, which waits out the app's
 * search interval before it types. The statistics test first learns answers from search results
 * and only then checks the circle, the bars and the history that those answers produce.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Bueffeln.Menu;
using Bueffeln.Platform;
using Bueffeln.ViewModel;
using Xunit;

namespace Bueffeln.Tests
{
    /// <summary>
    /// Statistics, search and lists on the plain topic's trial part (its
    /// first 7 questions, chapter Geografie), starting without learnt answers and bookmarks.
    /// </summary>
    public class StatistikSucheTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so TestApp.Start is called before every
        /// test.
        /// </summary>
        public StatistikSucheTests()
        {
            TestApp.Start();
        }

        /// <summary>
        /// The text is wrapped in quotes, so it matches a whole quoted label in the tree and not
        /// just part of a longer one.
        /// </summary>
        static bool Shows(string text) => TestApp.Tree.Contains("\"" + text + "\"");

        /// <summary>
        /// Reads the BindingContext through TestApp.Invoke; the result is null when there is no
        /// current view or its context is not a T.
        /// </summary>
        static T ViewModel<T>() where T : class => TestApp.Invoke(() => MenuHelper.GetCurrentView()?.BindingContext as T);

        static void MitThema(Action test)
        {
            // Kept here because the statistics test turns on the full version; the finally block
            // puts it back.
            string vollversionen = BueffelnHelper.GetSettings().Vollversionen;
            TestApp.Invoke(() =>
            {
                // The topic id and the configuration are switched together, and scores and
                // bookmarks are cleared, so every test starts on the trial part with nothing
                // learnt.
                BueffelnHelper.GetSettings().AktivesThemaId = "T-ALLGEMEIN";
                BueffelnHelper.Config().ChangeConfigurationThema("T-ALLGEMEIN");
                BueffelnHelper.GetService<IScoreHandler>().ResetScores();
                BueffelnHelper.GetService<IGemerkteFrageAccess>().ResetGemerkteFragen();
            });
            try
            {
                test();
            }
            finally
            {
                // Runs even when an assertion fails, so answers, bookmarks and the full version
                // never leak into the next test.
                TestApp.Invoke(() =>
                {
                    BueffelnHelper.GetService<IScoreHandler>().ResetScores();
                    BueffelnHelper.GetService<IGemerkteFrageAccess>().ResetGemerkteFragen();
                    BueffelnHelper.GetSettings().Vollversionen = vollversionen;
                });
            }
        }

        /// <summary>
        /// Searches as typed into the search field (the app takes one search a second), waiting
        /// for the count of the results.
        /// </summary>
        static void Suchen(string text, int treffer)
        {
            // 1100 ms is longer than the one second the app waits between searches, so this entry
            // is not dropped.
            Thread.Sleep(1100);
            TestApp.Enter(BueffelnHelper.Translate("SucheView"), text);
            // For example, with treffer 4 it waits for the header "Suchergebnisse (4)" (in the
            // translated wording) and for the progress overlay to be gone.
            TestApp.WaitFor(() => SucheViewModel.LastSucheModel.HeaderText_Suchergebnisse == $"{BueffelnHelper.Translate("Suchergebnisse")} ({treffer})"
                && !TestApp.Tree.Contains("ProgressOverlay"));
        }

        [Fact]
        public void Statistics_SharesWeekBarsPagingAndAQuestionsHistory()
        {
            MitThema(() =>
            {
                // Learnt from a search's list: question 1 right three times, 4 right once, 2 wrong.
                TestApp.GoTo("SucheView");
                // Three rounds of answers, one round per search: the first answers questions 1 and
                // 4 right and 2 wrong, and the other two answer question 1 right again.
                foreach (var antworten in new[] { new[] { "F-ALLG-01_A-ALLG-01-1;", "F-ALLG-04_A-ALLG-04-1;A-ALLG-04-2;A-ALLG-04-3;", "F-ALLG-02_0♠Main♦1♠6" }, new[] { "F-ALLG-01_A-ALLG-01-1;" }, new[] { "F-ALLG-01_A-ALLG-01-1;" } })
                {
                    // A new search runs each round because Back returns to the search view.
                    Suchen("Deutschland", 4);
                    TestApp.Tap("Welche Stadt ist die Hauptstadt Deutschlands?");
                    TestApp.WaitFor(() => TestApp.ViewKey == "FrageView");
                    foreach (var antwort in antworten)
                        TestApp.Web("resolveAction", antwort);
                    TestApp.Back();
                }

                // The circle: one question each right (three times in a row), partly right and wrong of the trial's 7.
                TestApp.GoTo("StatistikView");
                var statistik = ViewModel<StatistikViewModel>().Model;
                // One question's share of the circle; with 7 questions it is 100 / 7, about 14.29
                // percent.
                float anteil = 100f / BueffelnHelper.GetService<IFrageAccess>().GetAnzahlFragen();
                // Three slices of one question each, laid end to end: they start at 0, anteil and
                // 2 * anteil.
                Assert.Equal(new[] { (anteil, 0f), (anteil, anteil), (anteil, 2 * anteil) }, statistik.CircleDiagramParts.Select(a => (a.Percent, a.StartPercent)));

                // The bars: the last 7 days, today 3 right and 1 wrong.
                Assert.Equal(7, statistik.XAxisValues.Count);
                var heute = statistik.XAxisValues.Last();
                // Today's counts follow from the rounds above: question 1 right three times plus
                // question 4 right once gives 4 correct, and question 2 gives 1 incorrect.
                Assert.Equal((DateTime.Today.ToString("dd.MM."), 4, 1), (heute.Label2, heute.Correct, heute.Incorrect));
                // With only this week's data the tree holds no Polygon, so no arrows for paging
                // are drawn.
                Assert.DoesNotContain("Polygon", TestApp.Tree);

                // A day ten days back (as the web sync stores one): the bars go back to the week
                // that starts with it.
                TestApp.Invoke(() => BueffelnHelper.GetService<ITageswertAccess>().SaveTageswert(new Dtos.Tageswert { Savetime = DateTime.Today.AddDays(-10).ToUnixTimestamp(true), Correct = 5, False = 2, Score = 0.1 }));
                // Leaving and opening the view again rebuilds the model, so the day stored ten
                // days back is included.
                TestApp.GoTo("LernenView");
                TestApp.GoTo("StatistikView");
                statistik = ViewModel<StatistikViewModel>().Model;
                Assert.True(statistik.BarLeftButtonVisible);
                Assert.False(statistik.BarRightButtonVisible);
                // The week that starts ten days back ends six days later, so its last bar is the
                // day four days back.
                TestApp.Tap("Polygon#1");
                Assert.Equal(DateTime.Today.AddDays(-4).ToString("dd.MM."), statistik.XAxisValues.Last().Label2);
                // The days after it carry its score.
                Assert.Equal(0.1, statistik.XAxisValues.Last().Score);
                // The stored day's counts show on its own bar.
                Assert.Equal((5, 2), statistik.XAxisValues.Where(a => a.Label2 == DateTime.Today.AddDays(-10).ToString("dd.MM.")).Select(a => (a.Correct, a.Incorrect)).Single());
                Assert.Equal((false, true), (statistik.BarLeftButtonVisible, statistik.BarRightButtonVisible));
                TestApp.Tap("Polygon#1");
                // Paging back to the current week shows today again, with its 4 correct answers.
                Assert.Equal((DateTime.Today.ToString("dd.MM."), 4), (statistik.XAxisValues.Last().Label2, statistik.XAxisValues.Last().Correct));

                // A question's history.
                TestApp.Tap(BueffelnHelper.Translate("FragenStatistikDetailView"));
                Assert.Equal("FragenStatistikDetailView", TestApp.ViewKey);
                TestApp.Tap("Welche Stadt ist die Hauptstadt Deutschlands?");
                Assert.True(Shows("Statistik zur Frage 1"), TestApp.Tree);
                // Splitting on " - richtig" gives one more part than there are matches, so this
                // checks for three right answers to question 1.
                Assert.Equal(3, TestApp.Tree.Split(" - richtig").Length - 1);
                TestApp.Schliessen("ok");
                // Question 2 was answered wrong in the first round.
                TestApp.Tap("Ergänze den Satz.");
                Assert.Contains(" - falsch", TestApp.Tree);
                TestApp.Schliessen("ok");
                TestApp.Back();
                Assert.Equal("StatistikView", TestApp.ViewKey);

                // With the full version: the ImageSwipe question shows its text, not its JSON.
                TestApp.Invoke(() => BueffelnHelper.GetSettings().Vollversionen = "T-ALLGEMEIN");
                // Opened again after the full version is set, so the list is rebuilt.
                TestApp.GoTo("FragenStatistikDetailView");
                Assert.Contains("Label \"Ziehe jedes Tier in seinen Lebensraum: Wasser oben, Wald unten.\"", TestApp.Tree);
            });
        }

        [Fact]
        public void Search_TextNumberTypeListsResetLearnAndCommands()
        {
            MitThema(() =>
            {
                TestApp.GoTo("SucheView");
                Suchen("Hauptstadt", 2);
                Assert.True(Shows("Ordne jedem Land seine Hauptstadt zu: 1 = Paris, 2 = Rom, 3 = Madrid."));
                Suchen("Sachsen-Anhalt", 1);
                Assert.True(Shows("Wähle das richtige Bundesland."));
                // The text after "nr!" selects by number and the text after "typ!" by question
                // type, each giving one result.
                Suchen("nr!6", 1);
                Assert.Contains("\"Tippe auf der Karte auf Italien. \"", TestApp.Tree);
                Suchen("typ!zuordnung", 1);

                // Learnt from the result: answered wrong and bookmarked.
                TestApp.Tap("Ordne jedem Land seine Hauptstadt zu: 1 = Paris, 2 = Rom, 3 = Madrid.");
                TestApp.WaitFor(() => TestApp.ViewKey == "FrageView");
                Assert.True(Shows(BueffelnHelper.Translate("SuchergebnisLernenHeader")));
                // The answer to question 5 counts as wrong, as the count of wrong answers (1)
                // shows below.
                TestApp.Web("resolveAction", "F-ALLG-05_1♠1♠2♦2♠2♠1♦3♠3♠3");
                TestApp.Web("frageMerkenAction", "F-ALLG-05_");
                TestApp.Back();
                Assert.Equal("SucheView", TestApp.ViewKey);
                Assert.True(Shows($"{BueffelnHelper.Translate("FalschBeantworteteFragen")} (1)"));
                Assert.True(Shows($"{BueffelnHelper.Translate("GemerkteFragen")} (1)"));
                // All 7 questions of the trial part count as updated.
                Assert.True(Shows($"{BueffelnHelper.Translate("AktualisierteFragen")} (7)"));

                // A list learnt as a whole: the updated questions.
                TestApp.Tap(BueffelnHelper.Translate("Lernen"));
                Assert.Equal("FrageView", TestApp.ViewKey);
                Assert.True(Shows(BueffelnHelper.Translate("AktualisierteFragenLernenHeader")));
                // Learning the list puts all 7 questions into the order being learnt.
                Assert.Equal(7, BueffelnHelper.GetService<IFrageReihenfolgeHandler>().GetFragen().Count);
                TestApp.Back();

                // Bookmarks reset after asking.
                TestApp.Tap(BueffelnHelper.Translate("Zuruecksetzen"));
                // The reset happens only after the confirmation is answered with "ja".
                TestApp.Schliessen("ja");
                Assert.True(Shows($"{BueffelnHelper.Translate("GemerkteFragen")} (0)"));
                Assert.Empty(BueffelnHelper.GetService<IGemerkteFrageAccess>().GetGemerkteFragen());

                // A developer command instead of a search: the store's products.
                TestApp.Enter(BueffelnHelper.Translate("SucheView"), "dev_showiaps");
                // A command typed into the search field lists the store's products instead of
                // running a search.
                TestApp.WaitFor(() => TestApp.Tree.Contains("bueffeln.allgemeinwissen: nicht gekauft"));
                Assert.Contains("Entry \"[" + BueffelnHelper.Translate("SucheView") + "] \"", TestApp.Tree);
            });
        }

        [Fact]
        public void Search_TestExceptionAsksThenMailsOrSendsTheReportAndTheAppEnds()
        {
            // The search's test command throws on the main thread: the host hands it to UnhandledExceptionHelper, which asks by an alert.
            bool beendet = false;
            // Set when the app asks to quit, which happens after the report is handled.
            Action quit = () => beendet = true;
            PlatformInit.QuitRequested += quit;
            MitThema(() =>
            {
                TestApp.GoTo("SucheView");
                // Each answer to the alert is paired with the folder where its report must appear:
                // sending the report puts it in the app's outbox, and Ok puts it in the web
                // service's errors folder.
                foreach (var (antwort, ordner) in new[] { ("FehlerberichtSenden", Path.Combine(TestApp.AppFolder, "outbox")), ("Ok", Path.Combine(TestApp.Folder, "webservice", "errors")) })
                {
                    Thread.Sleep(1100);
                    TestApp.Enter(BueffelnHelper.Translate("SucheView"), "dev_throwexception");
                    TestApp.WaitFor(() => TestApp.Tree.Contains("AlertDialog\n  Label \"" + BueffelnHelper.Translate("Fehler") + "\""));
                    Assert.Contains("Button \"" + BueffelnHelper.Translate("FehlerberichtSenden") + "\"\n  Button \"" + BueffelnHelper.Translate("Ok") + "\"", TestApp.Tree);
                    // Cleared before each tap, so the wait only sees the quit that follows this
                    // round's answer.
                    beendet = false;
                    TestApp.Tap(BueffelnHelper.Translate(antwort));
                    // Waits until the app has asked to quit and a report file holds the
                    // exception's type and message.
                    TestApp.WaitFor(() => beendet && Directory.Exists(ordner) && Directory.GetFiles(ordner, "*", SearchOption.AllDirectories)
                        .Any(a => File.ReadAllText(a).Contains("IsUnhandledException: True\n\nErrorInformation: \nErrorType: System.InvalidOperationException\nErrorMessage: dev_throwtestexception")));
                }
            });
            PlatformInit.QuitRequested -= quit;
        }
    }
}
