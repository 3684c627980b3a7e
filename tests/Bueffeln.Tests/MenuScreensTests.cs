/*
 * Drives the app's offline menu screens through TestApp the way a user does. Each test first
 * reaches a topic's learning view with LernenMit, which logs in when no sync token is stored,
 * makes the topic active in Meine Gebiete and taps Lernen or Testen. It then opens a menu entry
 * with Menu. Assertions read the rendered tree string, where label texts appear in double quotes,
 * so helpers wrap text with Label before searching. Settings and services are app state shared
 * between tests, so the test that adds a purchase restores the original purchase string in
 * finally.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Bueffeln.Platform;
using Xunit;

namespace Bueffeln.Tests
{
    /// <summary>
    /// The menu's offline screens, reached as a user does: a topic of the
    /// shipped catalogue made active in "Meine Gebiete", its learning view, the header's menu button
    /// and the menu entries.
    /// </summary>
    public class MenuScreensTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so TestApp.Start runs before each one.
        /// </summary>
        public MenuScreensTests()
        {
            TestApp.Start();
        }

        /// <summary>
        /// Quoting makes a search match a whole label only: Label("7 Fragen") finds a label reading
        /// exactly that, not one reading "17 Fragen".
        /// </summary>
        static string Label(string text) => "\"" + text + "\"";

        /// <summary>Whether the topic is listed among the user's areas in "Meine Gebiete" (above "Weitere Themen").</summary>
        static bool InMeinenGebieten(string thema)
        {
            // The tree is read once, so both index lookups work on the same snapshot.
            string tree = TestApp.Tree;
            int weitere = tree.IndexOf(Label("Weitere Themen"));
            // With no "Weitere Themen" heading (index -1), any occurrence counts as listed.
            // Otherwise the topic's first occurrence must come before the heading. Example: topic
            // at 120 and heading at 400 gives true; a topic found only at 500 gives false.
            return tree.Contains(Label(thema)) && (weitere < 0 || tree.IndexOf(Label(thema)) < weitere);
        }

        /// <summary>Taps the bookmark ribbon of the topic's row in "Meine Gebiete".</summary>
        static void TapLesezeichen(string thema)
        {
            // Keeps only the trimmed row markers and label lines, so a row's position can be
            // counted from their order.
            var zeilen = TestApp.Tree.Split('\n').Select(a => a.Trim()).Where(a => a == "MeineGebieteElement" || a.StartsWith("Label ")).ToList();
            // Counts the MeineGebieteElement markers before the topic's label. The label follows
            // its own row's marker, so the first row gives 1: markers at 0 and 3 with the label at
            // 4 give 2. If the label is missing, IndexOf returns -1, Take yields nothing and nr is
            // 0.
            int nr = zeilen.Take(zeilen.IndexOf("Label " + Label(thema))).Count(a => a == "MeineGebieteElement");
            TestApp.Tap("BookmarkView#" + nr);
        }

        /// <summary>
        /// Logged in (the areas sync the learning progress of an account), opens "Meine Gebiete"
        /// (menu), adds the topic to the user's areas if needed, makes it the active topic and taps
        /// the learn button of its info: the topic's learning view.
        /// </summary>
        static void LernenMit(string thema)
        {
            // The user name gets the first 8 hex digits of a new Guid, so each fresh login uses a
            // new account name.
            if (string.IsNullOrEmpty(BueffelnHelper.GetSettings().WebSyncToken))
                TestApp.Login("menue" + Guid.NewGuid().ToString("N").Substring(0, 8), "geheim1");
            TestApp.GoTo("MeineGebieteView");
            // Waits until the catalogue shows the topic; the listed check below reads the tree.
            TestApp.WaitFor(() => TestApp.Tree.Contains(Label(thema)));
            // An unlisted topic is tapped once to add it. The second tap on the now-listed topic
            // brings up its info with the Lernen/Testen buttons.
            if (!InMeinenGebieten(thema))
                TestApp.Tap(thema);
            TestApp.Tap(thema);
            // Waits until either button is usable, then prefers Lernen and falls back to Testen.
            TestApp.WaitFor(() => TestApp.Unlocked("Lernen") || TestApp.Unlocked("Testen"));
            TestApp.Tap(TestApp.Unlocked("Lernen") ? "Lernen" : "Testen");
            // Finishes only when the learning view is current and its header is rendered, because
            // Menu taps that header's button.
            TestApp.WaitFor(() => TestApp.ViewKey == "LernenView" && TestApp.Tree.Contains("MenuHeaderView"));
        }

        /// <summary>The header's menu button, then the menu entry.</summary>
        static void Menu(string eintrag)
        {
            // Opens the menu through the header's first menu button and waits for the menu to
            // render before tapping the entry by its text.
            TestApp.Tap("MenuHeaderView#1");
            TestApp.WaitFor(() => TestApp.Tree.Contains("MenuView"));
            TestApp.Tap(eintrag);
        }

        /// <summary>
        /// The last URI handed to the launcher, or null if nothing was opened. The support-mail and
        /// voucher tests compare it after a tap.
        /// </summary>
        static string ZuletztGeoeffnet => Xamarin.Essentials.Launcher.Opened.LastOrDefault()?.ToString();

        /// <summary>
        /// True when any active-topic record has the id. This is checked in addition to the
        /// settings' AktivesThemaId.
        /// </summary>
        static bool IstAktivesThema(string themaId) => BueffelnHelper.GetService<IAktivesThemaAccess>().GetAktiveThemen().Any(a => a.thema_id == themaId);

        /// <summary>An answer given right in the learning mode, as the question page saves it.</summary>
        static void RichtigBeantwortet(string frageId)
        {
            // Runs through TestApp.Invoke. The mode is set first, so the answer is recorded as one
            // given in the Lernsystem mode.
            TestApp.Invoke(() =>
            {
                BueffelnHelper.GetService<IFrageHandler>().Modus = AbfrageModus.Lernsystem;
                BueffelnHelper.GetService<IFrageHandler>().SetCorrectAnswer(BueffelnHelper.GetService<IFrageAccess>().GetFrage(frageId));
            });
        }

        /// <summary>
        /// The number in the label right after the new-questions icon, or an empty string while
        /// that label is not shown. Callers wait until it is non-empty before comparing it.
        /// </summary>
        static string NeueFragen => Regex.Match(TestApp.Tree, "fragen_neu.png\"\\s+Label \"(\\d+)\"").Groups[1].Value;

        [Fact]
        public void MeineGebiete_ThemaWechselnHinzufuegenUndEntfernen()
        {
            LernenMit("Flaggen");
            Assert.Equal("T-FLAGGEN", BueffelnHelper.GetSettings().AktivesThemaId);
            Assert.True(IstAktivesThema("T-FLAGGEN"));
            Assert.Contains(Label("Flaggen"), TestApp.Tree);

            // Whatever state earlier tests left, Giftschein is taken off the user's areas first,
            // so the add step starts from an unlisted topic.
            Menu("Meine Gebiete");
            TestApp.WaitFor(() => TestApp.Tree.Contains(Label("Giftschein")));
            if (InMeinenGebieten("Giftschein"))
                TapLesezeichen("Giftschein");
            Assert.False(InMeinenGebieten("Giftschein"));

            // Tapping an unlisted topic both lists it and makes it an active topic.
            TestApp.Tap("Giftschein");
            Assert.True(InMeinenGebieten("Giftschein"));
            Assert.True(IstAktivesThema("T-GIFTSCHEIN"));

            // Removing the bookmark drops the topic from the areas and from the active topics.
            TapLesezeichen("Giftschein");
            Assert.False(InMeinenGebieten("Giftschein"));
            Assert.False(IstAktivesThema("T-GIFTSCHEIN"));

            // The current topic stays among the user's areas.
            TapLesezeichen("Flaggen");
            Assert.True(InMeinenGebieten("Flaggen"));
            Assert.True(IstAktivesThema("T-FLAGGEN"));
        }

        [Fact]
        public void Lernen_ProbeanteilOhneVollversionUndWarenkorbOeffnetDieThemaInfo()
        {
            LernenMit("Allgemeinwissen");
            // ProbeProzent 0.5 of the 14 questions; no sample chapter, so both chapters carry the cart.
            Assert.Contains(Label("7 Fragen"), TestApp.Tree);
            // Not quoted, so this also matches "14 Fragen" inside a longer label text.
            Assert.Contains("14 Fragen", TestApp.Tree);
            // Exactly two cart icons, each followed by a Vollversion label: one for each chapter.
            Assert.Equal(2, Regex.Matches(TestApp.Tree, "ic_shoppingcart.png\"\\s+Label \"Vollversion\"").Count);

            // Without the full version, a chapter tap opens the topic info overlay with the price,
            // while the learning view stays current.
            TestApp.Tap("Geografie");
            TestApp.WaitFor(() => TestApp.Tree.Contains(Label("Vollversion für 4,99 €")));
            Assert.Contains("ThemaInfoOverlay", TestApp.Tree);
            Assert.Equal("LernenView", TestApp.ViewKey);
            TestApp.Back();

            // Learning everything in the trial shows the trial header and only the trial share of
            // 7 new questions.
            TestApp.Tap("Alles lernen");
            TestApp.WaitFor(() => TestApp.ViewKey == "FrageView" && NeueFragen != "");
            Assert.Contains(Label(BueffelnHelper.Translate("Probelernen")), TestApp.Tree);
            Assert.Equal("7", NeueFragen);
        }

        [Fact]
        public void Lernen_VollversionKapitelUnterkapitelUndGemerkteFragen()
        {
            var iap = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>();
            // The purchase string is saved so finally can undo the full-version key added below,
            // which would otherwise change what later tests see.
            string gekauft = BueffelnHelper.GetSettings().InAppPurchases;
            try
            {
                // The full version as the store purchase leaves it in the settings.
                iap.AddIAPKeyToSettings(iap.CreateIAPKey("allgemeinwissen"));
                LernenMit("Allgemeinwissen");
                Assert.Contains(Label("14 Fragen"), TestApp.Tree);

                TestApp.Tap("Geografie");
                Assert.Contains(Label(BueffelnHelper.Translate("GanzesKapitelLernen")), TestApp.Tree);
                Assert.Contains(Label("Natur"), TestApp.Tree);
                // The Deutschland sub-chapter row in tree order: its label, the progress diagram,
                // a percentage, then its count of 3 questions.
                Assert.Matches("Label \"Deutschland\"\\s+LernstandDiagramView\\s+CircleDiagramView\\s+Label \"\\d+%\"\\s+Label \"3 Fragen\"", TestApp.Tree);
                Assert.Contains(Label("4 Fragen"), TestApp.Tree);

                TestApp.Tap("Deutschland");
                TestApp.WaitFor(() => TestApp.ViewKey == "FrageView" && NeueFragen != "");
                Assert.Equal("3", NeueFragen);
                string frageId = CurrentStateHandler.CurrentState.CurrentFrageId;
                // The first question must be one of the three Deutschland questions. The web
                // action with the id and a trailing underscore bookmarks it, as the page's script
                // would.
                Assert.Contains(frageId, new[] { "F-ALLG-01", "F-ALLG-02", "F-ALLG-03" });
                TestApp.Web("frageMerkenAction", frageId + "_");
                TestApp.Back();

                // With one bookmarked question, Gemerkte Fragen opens the question view on exactly
                // that question.
                TestApp.Tap("Gemerkte Fragen");
                TestApp.WaitFor(() => TestApp.ViewKey == "FrageView");
                Assert.Contains(Label(BueffelnHelper.Translate("GemerkteFragenLernenHeader")), TestApp.Tree);
                Assert.Equal(frageId, CurrentStateHandler.CurrentState.CurrentFrageId);
                // Taken off the bookmarks, it is no longer learned as a bookmarked question.
                TestApp.Web("frageMerkenAction", frageId + "_");
                TestApp.Back();
                // With no bookmarks left, the tap stays on the learning view and shows the empty
                // notice.
                TestApp.Tap("Gemerkte Fragen");
                Assert.Equal("LernenView", TestApp.ViewKey);
                Assert.Contains(Label(BueffelnHelper.Translate("KeineGemerktenFragen_Headline")), TestApp.Tree);
                TestApp.Back();

                TestApp.Tap("Geografie");
                TestApp.Tap(BueffelnHelper.Translate("GanzesKapitelLernen"));
                TestApp.WaitFor(() => TestApp.ViewKey == "FrageView" && NeueFragen != "");
                // Learning the whole chapter gives all of Geografie's questions: 3 from
                // Deutschland plus 4 from the other sub-chapter makes 7.
                Assert.Equal("7", NeueFragen);
            }
            finally
            {
                BueffelnHelper.GetSettings().InAppPurchases = gekauft;
            }
        }

        [Fact]
        public void Settings_SchalterGespeichertLernstandZuruecksetzenUndSupportMail()
        {
            LernenMit("Flaggen");
            Menu(BueffelnHelper.Translate("SettingsView"));
            // The current sound setting is recorded, so the test works from either state and
            // switches it back at the end.
            bool toene = BueffelnHelper.GetSettings().PlayAppSounds;
            TestApp.Tap("Töne");
            Assert.Equal(!toene, BueffelnHelper.GetSettings().PlayAppSounds);
            // The toggle is written both to the settings and to the Forms application properties.
            Assert.Equal(!toene, Xamarin.Forms.Application.Current.Properties["PlayAppSounds"]);
            // Read back by a new settings page.
            TestApp.Back();
            TestApp.GoTo("SettingsView");
            // A new settings page shows the tick only when sounds are on. The pattern expects the
            // label, its description, the CheckBox and the tick in that order.
            Assert.Equal(!toene, Regex.IsMatch(TestApp.Tree, "Label \"Töne\"\\s+Label \"[^\"]*\"\\s+CheckBox\\s+Label \"✓\""));
            TestApp.Tap("Töne");
            Assert.Equal(toene, BueffelnHelper.GetSettings().PlayAppSounds);

            // Gives the topic a score, so the reset has something to clear.
            RichtigBeantwortet("F-FLAG-1");
            Assert.True(BueffelnHelper.GetService<IThemaAccess>().HasThemaScores("T-FLAGGEN"));
            TestApp.Tap(BueffelnHelper.Translate("Settings_Kategorie_LernstandZuruecksetzen"));
            TestApp.Tap(BueffelnHelper.Translate("LernstandReset"));
            // The reset asks for confirmation first: after LernstandReset the scores are still
            // there until OK is tapped.
            Assert.True(BueffelnHelper.GetService<IThemaAccess>().HasThemaScores("T-FLAGGEN"));
            TestApp.Tap("OK");
            Assert.False(BueffelnHelper.GetService<IThemaAccess>().HasThemaScores("T-FLAGGEN"));
            // The single question's score also drops to zero.
            Assert.Equal(0, BueffelnHelper.GetService<IFrageScoreAccess>().GetFrageScore("F-FLAG-1").Score);

            TestApp.Tap("info@study-app.example");
            // Tapping the support address hands a mailto URI to the launcher.
            Assert.Equal("mailto:info@study-app.example", ZuletztGeoeffnet);
        }

        [Fact]
        public void Settings_LernalgorithmusBerechnetScoresNeuUndGiltJeThema()
        {
            LernenMit("Flaggen");
            RichtigBeantwortet("F-FLAG-1");
            Func<double> score = () => BueffelnHelper.GetService<IFrageScoreAccess>().GetFrageScore("F-FLAG-1").Score;
            // Under the algorithm currently set, the right answer already yields a positive score.
            Assert.True(score() > 0);
            string intensiv = BueffelnHelper.Translate("Settings_Lernalgorithmus_IntensivesLernen");
            string schnell = BueffelnHelper.Translate("Settings_Lernalgorithmus_SchnellesLernen");

            Menu(BueffelnHelper.Translate("SettingsView"));
            TestApp.Tap(BueffelnHelper.Translate("Settings_Kategorie_ThemenspezifischeEinstellungen"));
            // The shown mode name is tapped, then the other mode; Ja confirms that switch, which
            // recomputes the scores.
            TestApp.Tap(intensiv);
            TestApp.Tap(schnell);
            TestApp.Tap("Ja");
            // The scores of the fast mode: none yet for this question.
            TestApp.WaitFor(() => score() == 0);
            Assert.Equal(Lernalgorithmus.Schnell, BueffelnHelper.GetDbSettings().Lernalgorithmus);
            Assert.Equal(0, score());

            // The mode belongs to the topic: another topic shows its own.
            LernenMit("Allgemeinwissen");
            Menu(BueffelnHelper.Translate("SettingsView"));
            TestApp.Tap(BueffelnHelper.Translate("Settings_Kategorie_ThemenspezifischeEinstellungen"));
            // Allgemeinwissen still shows the intensive mode, although Flaggen was just switched
            // to fast.
            Assert.Contains(Label(intensiv), TestApp.Tree);

            LernenMit("Flaggen");
            Menu(BueffelnHelper.Translate("SettingsView"));
            TestApp.Tap(BueffelnHelper.Translate("Settings_Kategorie_ThemenspezifischeEinstellungen"));
            TestApp.Tap(schnell);
            TestApp.Tap(intensiv);
            // Switching back recomputes the scores, and the earlier right answer scores above zero
            // again.
            TestApp.WaitFor(() => score() > 0);
            Assert.Equal(Lernalgorithmus.Intensiv, BueffelnHelper.GetDbSettings().Lernalgorithmus);
            Assert.True(score() > 0);
        }

        [Fact]
        public void Gutschein_ZeigtCodeUndOeffnetDieGutscheinseite()
        {
            LernenMit("Flaggen");
            Menu(BueffelnHelper.Translate("GutscheinView"));
            Assert.Equal("GutscheinView", TestApp.ViewKey);
            Assert.Contains(Label("BUEFFELN2024"), TestApp.Tree);
            TestApp.Tap(BueffelnHelper.Translate("Gutschein3"));
            // The voucher button opens the voucher page with the code as its query parameter.
            Assert.Equal("https://www.voucher-portal.example/?CODE=BUEFFELN2024", ZuletztGeoeffnet);
        }

        [Fact]
        public void Rechtliches_ImpressumDatenschutzAgbAusDenLegalZeilen()
        {
            LernenMit("Flaggen");
            Menu(BueffelnHelper.Translate("LoginView_AGB"));
            Assert.Equal("RechtlichesView", TestApp.ViewKey);
            Assert.Contains("Musterstraße 1", TestApp.Tree);
            // The Datenschutz and AGB tabs each replace the text shown in the same view.
            TestApp.Tap("Datenschutz");
            Assert.Contains("Die App speichert deinen Lernstand auf deinem Gerät.", TestApp.Tree);
            TestApp.Tap("AGB");
            Assert.Contains("Es gilt deutsches Recht.", TestApp.Tree);

            // The overlay from the register form's terms link.
            TestApp.GoTo("StartView");
            TestApp.Tap(BueffelnHelper.Translate("LoginView_Registrieren"));
            TestApp.Tap("AGB und die Datenschutzerklärung");
            // Here the legal text comes up as an overlay over the register form, and back closes
            // it.
            Assert.Contains("RechtlichesViewOverlay", TestApp.Tree);
            Assert.Contains("Musterstraße 1", TestApp.Tree);
            TestApp.Back();
            Assert.DoesNotContain("RechtlichesViewOverlay", TestApp.Tree);
            // Leaves the register form for the login form.
            TestApp.Tap(BueffelnHelper.Translate("RegisterView_HierEinloggen"));
        }

        [Fact]
        public void Bedienungshilfe_ThemenKlappenAufUndZeigenIhrenText()
        {
            LernenMit("Flaggen");
            Menu(BueffelnHelper.Translate("BedienungshilfeView"));
            Assert.Equal("BedienungshilfeView", TestApp.ViewKey);
            // Topics start collapsed. Tapping one shows its text, and tapping another hides the
            // first one's text again.
            Assert.DoesNotContain("bietet einen Überblick", TestApp.Tree);
            TestApp.Tap("Meine Gebiete");
            Assert.Contains("bietet einen Überblick über alle gekauften oder getesteten Gebiete", TestApp.Tree);
            TestApp.Tap("Statistik");
            Assert.DoesNotContain("bietet einen Überblick", TestApp.Tree);
        }
    }
}
