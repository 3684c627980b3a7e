using System.Linq;
using Bueffeln.Connectoren;
using Bueffeln.Platform;
using Xunit;
using Fuehrerschein = Bueffeln.Extensions.Fuehrerscheine;

namespace Bueffeln.Tests
{
    /// <summary>
    /// The extensions of the topic groups, joined through Services.xml /
    /// PluginViews.xml, driven in the running app.
    /// </summary>
    public class ExtensionTests
    {
        public ExtensionTests()
        {
            TestApp.Start();
            // The exam asks the study service, so the user is logged in.
            if (string.IsNullOrEmpty(BueffelnHelper.GetSettings().WebSyncUserName))
                TestApp.Login("erweiterungen", "geheim1");
        }

        /// <summary>
        /// Makes the topic the active one as the user does in Meine Gebiete: a tap adds it to the
        /// user's areas, a tap on it there makes it active.
        /// </summary>
        static void ThemaWaehlen(string bezeichnung, string themaId)
        {
            TestApp.GoTo("MeineGebieteView");
            for (int i = 0; i < 2 && BueffelnHelper.GetSettings().AktivesThemaId != themaId; i++)
                TestApp.Tap(bezeichnung);
            Assert.Equal(themaId, BueffelnHelper.GetSettings().AktivesThemaId);
        }

        /// <summary>
        /// Buys the active topic's full version through its info page; the store stand-in takes
        /// the money only from a test.
        /// </summary>
        static void VollversionKaufen()
        {
            var iap = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>();
            if (iap.IsVollversion())
                return;
            TestApp.GoTo("PruefungsModusView");
            TestApp.Tap("Prüfung starten");
            InAppPurchaseHandler.MarkBought(iap.CreateIAPKey(BueffelnHelper.GetService<IThemaAccess>().GetThema()));
            TestApp.Tap("Vollversion für");
            Assert.True(iap.IsVollversion());
        }

        /// <summary>Starts the exam from the exam page; returns the exam page.</summary>
        static string PruefungStarten()
        {
            VollversionKaufen();
            TestApp.GoTo("PruefungsModusView");
            TestApp.Tap("Prüfung starten");
            // After an earlier exam the app asks whether its result may be replaced.
            if (TestApp.Tree.Contains(BueffelnHelper.Translate("MsgPruefung_StartenUndAltenStandLoeschen")))
                TestApp.Tap("OK");
            Assert.Equal("PruefungView", TestApp.ViewKey);
            return TestApp.Tree;
        }

        /// <summary>
        /// Ends the running exam as the question page does without asking: the app has the page
        /// save its input, the page answers with the shown question (nothing entered).
        /// </summary>
        static void PruefungBeenden()
        {
            var frageId = BueffelnHelper.GetService<IPruefungsModusHandler>().GetPruefungsfragen().First().obj_id;
            TestApp.Invoke(() => PruefungViewModelConnector.PruefungBeendenAction(false));
            TestApp.Web("saveUserInputAction", frageId + "_");
            Assert.False(BueffelnHelper.GetService<IPruefungsModusHandler>().IsPruefungRunning);
        }

        static void KapitelauswahlInOptionen(string eintrag)
        {
            TestApp.GoTo("SettingsView");
            TestApp.Tap("Kapitelauswahl");
            TestApp.Tap(eintrag);
        }

        static string Kapitel()
        {
            TestApp.GoTo("LernenView");
            return TestApp.Tree;
        }

        [Fact]
        public void Amateurfunk_KapitelfilterUndPruefungsbereich()
        {
            ThemaWaehlen("Amateurfunk Klasse A", "T-AFU-A");
            // Class A: the extension of the E licence only, chosen in the options ...
            KapitelauswahlInOptionen("Erweiterung der E-Lizenz");
            Assert.Contains("Technische Kenntnisse Klasse A", Kapitel());
            Assert.DoesNotContain("Betriebliche Kenntnisse", TestApp.Tree);
            // ... and back to the complete set on the topic page.
            TestApp.GoTo("ThemaView");
            TestApp.Tap("Kapitelauswahl");
            TestApp.Tap("Amateurfunk A");
            Assert.Contains("Betriebliche Kenntnisse", Kapitel());

            // The exam area sets what the handler draws: one part of class A is 60 minutes.
            TestApp.GoTo("PruefungsModusView");
            TestApp.Tap("Prüfungbereich:");
            TestApp.Tap("Betriebliche Kenntnisse");
            var pruefung = PruefungStarten();
            Assert.Contains("\"00:59:", pruefung);
            Assert.Contains("0 von 1", pruefung);
            PruefungBeenden();

            // Class E: the whole exam is three parts in 180 minutes.
            ThemaWaehlen("Amateurfunk Klasse E", "T-AFU-E");
            TestApp.GoTo("PruefungsModusView");
            TestApp.Tap("Prüfungbereich:");
            TestApp.Tap("Komplett");
            pruefung = PruefungStarten();
            Assert.Contains("\"02:59:", pruefung);
            Assert.Contains("0 von 3", pruefung);
            PruefungBeenden();
        }

        [Fact]
        public void Bodenseepatent_KapitelauswahlPruefungszeitUndThemen()
        {
            ThemaWaehlen("Bodenseeschifferpatent", "T-BODENSEE");
            // Motorbootschein instead of Segelschein; Hochrhein stays chosen.
            KapitelauswahlInOptionen("Motorbootschein");
            var kapitel = Kapitel();
            Assert.Contains("Allgemeine Fragen", kapitel);
            Assert.Contains("Hochrhein", kapitel);
            Assert.DoesNotContain("Segeln", kapitel);

            TestApp.GoTo("PruefungsModusView");
            Assert.Contains("Prüfungsthemen: Motorbootschein und Hochrheinstrecke", TestApp.Tree);
            // 60 minutes for the Motorbootschein, 15 more for the Hochrhein.
            Assert.Contains("\"01:14:", PruefungStarten());
            PruefungBeenden();
        }

        [Fact]
        public void Fuehrerschein_PunkteKopfzeileUndPruefungstyp()
        {
            ThemaWaehlen("Führerschein Klasse B", "T-KLASSE-B");
            TestApp.GoTo("PruefungsModusView");
            TestApp.Tap("Ersterwerb");
            Assert.Contains("\"Erweiterung\"", TestApp.Tree);
            TestApp.Tap("Erweiterung");
            Assert.Contains("\"Ersterwerb\"", TestApp.Tree);

            // Ersterwerb B: basic questions for 77 points and class questions for 33.
            var pruefung = PruefungStarten();
            var fragen = BueffelnHelper.GetService<IPruefungsModusHandler>().GetPruefungsfragen()
                .Select(a => BueffelnHelper.GetService<IFrageAccess>().GetFrage(a.obj_id)).ToList();
            Assert.Equal(110, fragen.Sum(a => a.Punkte));
            Assert.Equal(33, fragen.Where(a => !a.IsGrundstoff).Sum(a => a.Punkte));
            var erste = fragen.First();
            Assert.Contains($"Nr. 1 [{erste.OrgId}, {erste.Punkte} Pt.]", pruefung);

            // Nothing answered: every point is an error point, the topic's own texts name them.
            PruefungBeenden();
            TestApp.GoTo("PruefungsModusView");
            Assert.Contains("Nicht bestanden", TestApp.Tree);
            Assert.Contains("\"Fehlerpunkte\"", TestApp.Tree);
            Assert.Contains("\"110\"", TestApp.Tree);
        }

        /// <summary>
        /// Draws an exam through the group's handler, answers the questions whose points are listed
        /// in wrongPoints wrong (each entry once) and the rest right, then grades it.
        /// </summary>
        static bool FuehrerscheinPruefung(bool erweiterung, params int[] wrongPoints)
        {
            BueffelnHelper.GetService<ISettingsHandler>().SetAppPropertyValue("IsErweiterungsPruefung", erweiterung);
            var handler = BueffelnHelper.GetService<IPruefungsModusHandler>();
            Assert.IsType<Fuehrerschein.Logic.PruefungsModusHandler>(handler);
            BueffelnHelper.GetService<IFrageHandler>().Modus = AbfrageModus.Exam;
            BueffelnHelper.GetService<IFrageReihenfolgeHandler>().SetFragenListe(handler.LoadNewPruefungsFragen());

            var wrong = wrongPoints.ToList();
            foreach (var state in BueffelnHelper.GetService<IFrageReihenfolgeHandler>().GetFragen())
            {
                var falsch = wrong.Remove(state.Frage.Punkte);
                BueffelnHelper.GetService<IFrageStateHandler>().SaveUserInput(state, state.Frage.obj_id + (falsch ? "-2;" : "-1;"));
            }
            Assert.Empty(wrong);
            return handler.PruefungAuswerten();
        }

        [Fact]
        public void FuehrerscheinPassesByErrorPointsAndFailsOnTwoWrongFivePointQuestions()
        {
            ThemaWaehlen("Führerschein Klasse B", "T-KLASSE-B");
            VollversionKaufen();

            // Ersterwerb B: up to 10 error points pass, one wrong 5-point question is allowed.
            Assert.True(FuehrerscheinPruefung(false));
            Assert.True(FuehrerscheinPruefung(false, 5, 4));
            Assert.True(FuehrerscheinPruefung(false, 4, 3, 3));
            Assert.False(FuehrerscheinPruefung(false, 4, 4, 3));
            // Two wrong 5-point questions fail even within the 10 points.
            Assert.False(FuehrerscheinPruefung(false, 5, 5));
            // Erweiterung B: only 6 error points.
            Assert.True(FuehrerscheinPruefung(true, 3, 3));
            Assert.False(FuehrerscheinPruefung(true, 4, 3));

            var auswertung = BueffelnHelper.GetService<IPruefungsModusHandler>().LoadLastPruefungAuswertung();
            Assert.Equal(7, auswertung.AnzahlFragenRichtig);
            Assert.Equal(6, auswertung.BestandenBei);
            BueffelnHelper.GetService<ISettingsHandler>().SetAppPropertyValue("IsErweiterungsPruefung", false);
        }

        [Fact]
        public void Giftschein_SachkundePruefungszeitUndThemen()
        {
            ThemaWaehlen("Giftschein", "T-GIFTSCHEIN");
            KapitelauswahlInOptionen("Eingeschränkte Sachkunde");
            Assert.DoesNotContain("Schädlingsbekämpfung", Kapitel());
            Assert.Contains("Rechtsvorschriften", TestApp.Tree);

            TestApp.GoTo("PruefungsModusView");
            Assert.Contains("Prüfungsthemen: Eingeschränkte Sachkunde", TestApp.Tree);
            Assert.Contains("\"00:59:", PruefungStarten());
            PruefungBeenden();
        }
    }
}
