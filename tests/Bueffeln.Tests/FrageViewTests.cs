/*
 * Drives the question page end to end through TestApp, as the page's script and a finger would.
 * Lernen prepares an owned, reset topic, chooses the learning algorithm and taps through the
 * learning overview onto FrageView. It returns a Rueckgabe whose Dispose undoes that setup. Each
 * test then fires page actions with TestApp.Web and taps, and checks the view tree, rows counted
 * with Anzahl, and PlatformInit.Events. Nested using blocks dispose in reverse, so Lernen's
 * teardown runs before any setting saved outside it is put back.
 */
using System;
using System.IO;
using System.Linq;
using Bueffeln.Connectoren;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Gui;
using Bueffeln.Model;
using Bueffeln.Platform;
using SQLite;
using Xunit;

namespace Bueffeln.Tests
{
    /// <summary>
    /// Answering questions and reporting an error on a question: the question page
    /// of the plain topic, opened from the learning overview and worked like the page's script
    /// and a finger do.
    /// </summary>
    public class FrageViewTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so TestApp.Start runs before each test.
        /// </summary>
        public FrageViewTests()
        {
            TestApp.Start();
        }

        /// <summary>The question the page shows (FrageViewModel's model).</summary>
        internal static FrageState Aktuell => FrageModel.CurrentFrageModel.FrageState;

        /// <summary>
        /// The plain topic (every question type) as a learner with its full version learns it:
        /// active, bought in the store, progress reset, the learning algorithm chosen, then "Alles
        /// lernen" on the learning overview. Disposing gives back purchase, algorithm and progress.
        /// </summary>
        internal static IDisposable Lernen(Lernalgorithmus algorithmus)
        {
            // The purchases and the algorithm are saved before anything changes, so the teardown
            // can restore both.
            var settings = BueffelnHelper.GetSettings();
            string kaeufe = settings.InAppPurchases;
            var vorher = BueffelnHelper.GetDbSettings().Lernalgorithmus;
            // Setup and teardown share this lambda, so scores and the milestone value are zero
            // both when the test starts and after it ends.
            Action lernstandZuruecksetzen = () =>
            {
                BueffelnHelper.GetService<IScoreHandler>().ResetScores();
                BueffelnHelper.GetService<IThemaAccess>().SetBereitsMotiviert(BueffelnHelper.GetService<IThemaAccess>().GetThema(), 0);
            };
            TestApp.Invoke(() =>
            {
                // Setting the active topic first matters: the purchase key on the next lines is
                // built from the topic that GetThema returns.
                settings.AktivesThemaId = "T-ALLGEMEIN";
                var iap = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>();
                string key = iap.CreateIAPKey(BueffelnHelper.GetService<IThemaAccess>().GetThema());
                InAppPurchaseHandler.MarkBought(key);
                // Blocking on Result confirms the purchase before learning starts; otherwise the
                // topic would be learned as a trial.
                Assert.True(iap.IsProductPurchasedAsync(key).Result);
                lernstandZuruecksetzen();
                BueffelnHelper.GetDbSettings().Lernalgorithmus = algorithmus;
            });
            TestApp.GoTo("LernenView");
            TestApp.Tap(BueffelnHelper.Translate("allesLernen"));
            // The tap must land on the question page; every later step relies on that.
            Assert.Equal("FrageView", TestApp.ViewKey);
            return new Rueckgabe(() => TestApp.Invoke(() =>
            {
                lernstandZuruecksetzen();
                InAppPurchaseHandler.ResetBought();
                settings.InAppPurchases = kaeufe;
                BueffelnHelper.GetDbSettings().Lernalgorithmus = vorher;
            }));
        }

        /// <summary>
        /// Wraps an Action as an IDisposable, so a using block runs the cleanup even when an
        /// assertion throws.
        /// </summary>
        sealed class Rueckgabe : IDisposable
        {
            readonly Action action;

            public Rueckgabe(Action action) => this.action = action;

            public void Dispose() => action();
        }

        internal static int Anzahl(string sql, params object[] werte)
        {
            // Opens a new connection to the app's database file for each call. It returns the
            // first column of the first row as an int.
            using (var db = new SQLiteConnection(Path.Combine(PlatformInit.AppDataFolder, BueffelnHelper.Config().GetDbName())))
                return db.ExecuteScalar<int>(sql, werte);
        }

        [Fact]
        public void AnsweringQuestions_ScoredOnceHelpsOpenBarCountsMilestoneAndListJumps()
        {
            BueffelnHelper.GetSettings().VorlesefunktionEnabled = true;
            // Read-aloud is switched on before learning starts and switched off by this Rueckgabe
            // after Lernen's teardown has run.
            using (new Rueckgabe(() => BueffelnHelper.GetSettings().VorlesefunktionEnabled = false))
            using (Lernen(Lernalgorithmus.Reihenfolge))
            {
                // In order mode the first question comes first; the study bar counts 14 new ones.
                Assert.Equal("F-ALLG-01", Aktuell.Frage.obj_id);
                // Matched against the tree's text form, which quotes a label's text.
                Assert.Contains("Label \"14\"", TestApp.Tree);
                Assert.Contains("textToSpeechAction", FrageViewConnector.GetCurrentWebView().Html);
                TestApp.Web("textToSpeechAction", "Welche Stadt ist die Hauptstadt Deutschlands?");
                Assert.Contains("speak German: Welche Stadt ist die Hauptstadt Deutschlands?", PlatformInit.Events);

                // The argument is question id, underscore, answer id; question-level actions leave
                // the answer part empty.
                TestApp.Web("openHinweisBox", "F-ALLG-01_");
                Assert.Contains("Seit 1990 ist sie wieder Hauptstadt.", TestApp.Tree);
                TestApp.Tap("OK");
                // Here the answer part names the answer whose hint is opened.
                TestApp.Web("openAntwortHinweisBox", "F-ALLG-01_A-ALLG-01-2");
                Assert.Contains("Bonn war bis 1990 Sitz der Bundesregierung.", TestApp.Tree);
                TestApp.Tap("OK");
                TestApp.Web("openTheorie", "F-ALLG-01_");
                Assert.Contains("WebViewOverlay", TestApp.Tree);
                Assert.Contains("Eine Hauptstadt ist der Sitz der Regierung", TestApp.Tree);
                TestApp.Back();

                // Full screen hides the header; a second tap brings it back.
                TestApp.Web("vollbild", "F-ALLG-01_");
                Assert.DoesNotContain("MenuHeaderView", TestApp.Tree);
                TestApp.Web("vollbild", "F-ALLG-01_");
                Assert.Contains("MenuHeaderView", TestApp.Tree);

                // The bookmark toggles (marking is offered in the exam only).
                Assert.DoesNotContain("fragemarkieren(this)", FrageViewConnector.GetCurrentWebView().Html);
                TestApp.Web("frageMerkenAction", "F-ALLG-01_");
                Assert.True(BueffelnHelper.GetService<IGemerkteFrageAccess>().IsFrageGemerkt(Aktuell.Frage));
                TestApp.Web("frageMerkenAction", "F-ALLG-01_");
                Assert.False(BueffelnHelper.GetService<IGemerkteFrageAccess>().IsFrageGemerkt(Aktuell.Frage));

                // One answer gives one score, one question score and today's value.
                FragenTypenTests.Beantworten(true);
                Assert.True(Aktuell.IsCorrect);
                Assert.Equal(1, Anzahl("SELECT COUNT(*) FROM Scores WHERE frage_id = 'F-ALLG-01'"));
                Assert.Equal(1, Anzahl("SELECT COUNT(*) FROM FrageScore WHERE frage_id = 'F-ALLG-01'"));
                // The progress was reset in Lernen, so the single right answer is today's only
                // correct value.
                Assert.Equal(1, Anzahl("SELECT SUM(correct) FROM Tageswerte"));

                TestApp.Web("nextFrage", "F-ALLG-01_");
                Assert.Equal("F-ALLG-02", Aktuell.Frage.obj_id);
                // Once the first question has been answered, the new-question count drops from 14
                // to 13.
                Assert.Contains("Label \"13\"", TestApp.Tree);
                TestApp.Web("frageBefore", "F-ALLG-02_");
                Assert.Equal("F-ALLG-01", Aktuell.Frage.obj_id);
                // Going back shows the answered question as resolved, not as a fresh question.
                Assert.Equal(AbfrageStatus.Resolved, Aktuell.AbfrageStatus);

                // From an open question the list jumps once the page has saved its input.
                TestApp.Web("nextFrage", "F-ALLG-01_");
                TestApp.Tap("Menu.MenuButton_list.png");
                TestApp.Tap("6 Tippe auf der Karte");
                // The list tap does not jump yet: the app first asks the page to save its input,
                // and this event must be the latest one.
                Assert.Equal("page: saveUserInput();", PlatformInit.Events.Last());
                TestApp.Web("saveUserInputAction", "F-ALLG-02_0♠♦1♠");
                // The jump happens only once saveUserInputAction delivers the input.
                Assert.Equal("F-ALLG-06", Aktuell.Frage.obj_id);
                TestApp.Web("showPictureAction", "B-ALLG-06");
                Assert.Contains("PictureOverlay", TestApp.Tree);
                TestApp.Back();

                // Right answers until the learning progress reaches 20 %: the first milestone.
                for (int i = 0; i < 5 && !TestApp.Tree.Contains("Es geht los"); i++)
                {
                    FragenTypenTests.Beantworten(true);
                    TestApp.Web("nextFrage", Aktuell.Frage.obj_id + "_");
                }
                Assert.Contains("Es geht los", TestApp.Tree);
                // The box's text row has the room the box was sized for: its text is not cut.
                var box = TestApp.Find<Bueffeln.Overlays.MessageBoxOverlay>();
                // TestApp.Invoke hands back the value computed on the UI side.
                var textView = TestApp.Invoke(() => TestApp.Descendants(box).OfType<Xamarin.Forms.ScrollView>().Single());
                // The failure message carries both heights.
                Assert.True(textView.Height >= ((Xamarin.Forms.View)textView.Content).Height, textView.Height + " < " + ((Xamarin.Forms.View)textView.Content).Height);
                // The milestone is kept on the topic as 20, replacing the 0 Lernen set.
                Assert.Equal(20.0, BueffelnHelper.GetService<IThemaAccess>().GetThema().BereitsMotiviert);
                TestApp.Tap("OK");
                // Later boxes come without the milestone's confetti.
                TestApp.Web("fehlerMeldenAction", Aktuell.Frage.obj_id + "_");
                Assert.DoesNotContain("bueffelnconfetti", TestApp.Tree);
                // Closing with cancel leaves the page as the next test expects it.
                TestApp.Schliessen("abbrechen");
            }
        }

        [Fact]
        public void Reminder_AgreedSchedulesTheNotificationForTheNextRepetitionInMinutes()
        {
            var settings = BueffelnHelper.GetService<ISettingsHandler>();
            int vorher = settings.GetAppPropertyValue("RequestPushNotification", 0);
            // The request flag is set to 0 before learning and put back to its saved value at the
            // end.
            settings.SetAppPropertyValue("RequestPushNotification", 0);
            using (new Rueckgabe(() => settings.SetAppPropertyValue("RequestPushNotification", vorher)))
            using (Lernen(Lernalgorithmus.BueffelnAlgorithmus))
            {
                // Every question answered right: no new nor repeat question is left.
                for (int i = 0; i < 30 && !TestApp.Tree.Contains("Erinnern ans weiterlernen"); i++)
                {
                    FragenTypenTests.Beantworten(true);
                    TestApp.Web("nextFrage", Aktuell.Frage.obj_id + "_");
                }
                // Taken just before agreeing; the cast truncates, so 1439.7 minutes becomes 1439.
                int minuten = TestApp.Invoke(() => (int)BueffelnHelper.GetService<IFrageReihenfolgeHandler>().GetNextFollowUpDate().Subtract(DateTime.Now).TotalMinutes);
                TestApp.Tap("Ja");
                // The whole time until then (a day ahead), not only its minutes part.
                TestApp.WaitFor(() => PlatformInit.Events.Any(a => a.StartsWith($"notification in {minuten} min") || a.StartsWith($"notification in {minuten + 1} min")), minuten.ToString());
                // Any boxes still open are closed so the next test starts on a bare page.
                while (TestApp.Tree.Contains("MessageBoxOverlay"))
                    TestApp.Back();
            }
        }

        [Fact]
        public void ReportAnError_TextAndScreenshotGoToTheMailWithTheQuestion()
        {
            using (Lernen(Lernalgorithmus.Reihenfolge))
            {
                string outbox = MailHandler.OutboxFolder;
                // Only folders added during the test are counted; a missing outbox counts as zero.
                int vorher = Directory.Exists(outbox) ? Directory.GetDirectories(outbox).Length : 0;

                TestApp.Web("fehlerMeldenAction", "F-ALLG-01_");
                // The check box must be ticked before OK opens the report overlay.
                TestApp.Tap("CheckBox#1");
                TestApp.Tap("OK");
                Assert.Contains("FehlerMeldenOverlay", TestApp.Tree);
                // Too short a text is refused.
                TestApp.Tap(BueffelnHelper.Translate("FMO_Senden"));
                // An empty text is refused with a title box, and the overlay stays open.
                Assert.Contains(BueffelnHelper.Translate("FMO_MsgTextZuKurz_Title"), TestApp.Tree);
                TestApp.Tap("OK");

                TestApp.Enter(BueffelnHelper.Translate("FMO_ScreenshotAnhaengen"), "Bonn fehlt als frühere Hauptstadt.");
                // The switch adds the screenshot that the Attachment line later shows.
                TestApp.Tap("BueffelnSwitch#1");
                TestApp.Tap(BueffelnHelper.Translate("FMO_Senden"));

                // The folders are sorted by name, and the last one is taken as the new mail.
                var mails = Directory.GetDirectories(outbox).OrderBy(a => a).ToList();
                Assert.Equal(vorher + 1, mails.Count);
                string mail = File.ReadAllText(Path.Combine(mails.Last(), "mail.txt"));
                Assert.Contains("To: info@study-app.example", mail);
                // The mail names the question by its number and quotes its text along with the
                // user's words.
                Assert.Contains("die Frage Nr. 1", mail);
                Assert.Contains("Welche Stadt ist die Hauptstadt Deutschlands?", mail);
                Assert.Contains("Bonn fehlt als frühere Hauptstadt.", mail);
                Assert.Contains("Attachment: screenshot-", mail);
                // A successful send closes the overlay.
                Assert.DoesNotContain("FehlerMeldenOverlay", TestApp.Tree);
            }
        }
    }
}
