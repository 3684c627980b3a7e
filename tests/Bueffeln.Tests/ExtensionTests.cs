using System;
using System.IO;
using System.Linq;
using Bueffeln.Platform;
using Xunit;
using Fuehrerschein = Bueffeln.Extensions.Fuehrerscheine;

namespace Bueffeln.Tests
{
    /// <summary>
    /// The extensions of the topic groups, joined through Services.xml / PluginViews.xml.
    /// </summary>
    public class ExtensionTests
    {
        static void StartApp()
        {
            TestApp.Start();
        }

        static void SetActiveThema(string themaId)
        {
            BueffelnHelper.GetSettings().AktivesThemaId = themaId;
            BueffelnHelper.GetService<IThemaAccess>().GetThema();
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
            StartApp();
            string aktivesThema = BueffelnHelper.GetSettings().AktivesThemaId;
            try
            {
                Fuehrerschein_Pruefungen();
            }
            finally
            {
                // The app is shared with the other tests: back to learning the topic shown before.
                BueffelnHelper.GetService<IFrageHandler>().Modus = AbfrageModus.Normal;
                InAppPurchaseHandler.ResetBought();
                SetActiveThema(aktivesThema);
            }
        }

        static void Fuehrerschein_Pruefungen()
        {
            SetActiveThema("T-KLASSE-B");
            // The exam is for the full version: the topic bought in the store, as the app learns it.
            var iap = BueffelnHelper.GetService<IInAppPurchaseLogicHandler>();
            var key = iap.CreateIAPKey(BueffelnHelper.GetService<IThemaAccess>().GetThema());
            InAppPurchaseHandler.MarkBought(key);
            Assert.True(iap.IsProductPurchasedAsync(key).Result);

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
        }
    }
}
