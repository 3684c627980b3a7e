using System;
using System.IO;
using System.Linq;
using System.Threading;
using Bueffeln.Controls;
using Bueffeln.Dtos.Logic;
using Bueffeln.Logic;
using Bueffeln.Platform;
using SQLite;
using Xunit;

namespace Bueffeln.Tests
{
    /// <summary>
    /// The topic catalogue of the study service, a topic's download and
    /// purchase, the topic page, the catalogue update and repair, and the chapter purchase. The
    /// service's topics: "Erste Hilfe" (free) and "Pilzkunde" (paid, chapter "Heilpilze" sold on
    /// its own); the store stand-in answers unpaid.
    /// </summary>
    public class KatalogTests
    {
        const string ErsteHilfe = "17f86ce2-063f-4873-a998-f1d22766eb89";
        const string Pilzkunde = "83258409-9add-495d-b50d-197e70861a60";
        const string PilzkundeKey = "bueffeln.pilzkunde";

        readonly string aktivesThema;

        public KatalogTests()
        {
            TestApp.Start();
            // The catalogue is a signed-in user's (purchases are synced with the account).
            if (string.IsNullOrEmpty(BueffelnHelper.GetSettings().WebSyncToken))
                TestApp.Login("katalogtester", "geheim1");
            aktivesThema = BueffelnHelper.GetSettings().AktivesThemaId;
        }

        static string T(string key) => BueffelnHelper.Translate(key);

        static void WaitForView(string viewKey) => TestApp.WaitFor(() => TestApp.ViewKey == viewKey, viewKey);

        /// <summary>Opens a view as its menu item does, anew when it is already shown.</summary>
        static void Open(string viewKey)
        {
            // The plain topic list: a topic of the ObdaRex area, worked on last, would bring that
            // area's own list.
            TestApp.Invoke(() => BueffelnHelper.Config().ChangeConfigurationThema("T-ALLGEMEIN"));
            if (TestApp.ViewKey == viewKey)
                TestApp.GoTo("BedienungshilfeView");
            TestApp.GoTo(viewKey);
        }

        /// <summary>The lines of the shown chapter list from the chapter's name up to the next chapter.</summary>
        static string Kapitelzeile(string kapitel, string naechstes)
        {
            string tree = TestApp.Tree;
            int start = tree.IndexOf("\"" + kapitel + "\"");
            return tree.Substring(start, tree.IndexOf("\"" + naechstes + "\"") - start);
        }

        /// <summary>Downloads the topic from its entry in the topic catalogue (ThemaInfoView).</summary>
        static void Herunterladen(string themaId, string name)
        {
            if (BueffelnHelper.GetService<IThemaAccess>().IsDbDownloaded(themaId))
                BueffelnHelper.GetService<IThemaAccess>().DeleteFragenkatalog(themaId, false);
            Open("ThemenAuswahlView");
            TestApp.Tap(name);
            // The app's download locks refuse a tap without a word while an earlier download holds
            // them or within a second of the last request: the user taps again when no progress shows.
            Func<bool> begonnen = () => BueffelnHelper.GetService<IThemaAccess>().IsDbDownloaded(themaId) || TestApp.Find<BueffelnProgressBar>()?.IsVisible == true;
            for (int versuch = 0; versuch < 3 && !begonnen(); versuch++)
            {
                TestApp.WaitFor(() => TestApp.Unlocked(T("ThemaView_KostenlosHerunterladen")), "download button");
                TestApp.Tap(T("ThemaView_KostenlosHerunterladen"));
                for (var end = DateTime.UtcNow.AddSeconds(5); !begonnen() && DateTime.UtcNow < end;)
                    Thread.Sleep(100);
            }
            TestApp.WaitFor(() => BueffelnHelper.GetService<IThemaAccess>().IsDbDownloaded(themaId) && TestApp.Find<BueffelnProgressBar>()?.PercentProgress == 100, "download of " + name);
        }

        /// <summary>Makes the topic the active one, as choosing it in the app does.</summary>
        static void Aktivieren(string themaId)
        {
            BueffelnHelper.GetSettings().AktivesThemaId = themaId;
            BueffelnHelper.GetService<IConfigurationHandler>().ChangeConfigurationThema(themaId);
        }

        /// <summary>Forgets what the store and the settings know of purchases, and the active topic.</summary>
        void Aufraeumen()
        {
            InAppPurchaseHandler.ResetBought();
            var settings = BueffelnHelper.GetSettings();
            settings.InAppPurchases = string.Join(";", settings.InAppPurchases.Split(';').Where(a => !a.StartsWith(PilzkundeKey)));
            settings.Vollversionen = string.Join(";", settings.Vollversionen.Split(';').Where(a => a != Pilzkunde));
            Aktivieren(aktivesThema);
        }

        [Fact]
        public void TopicCatalogue_ListsTheServiceTopicsAndRetriesOnceTheServiceRuns()
        {
            Open("ThemenAuswahlView");
            Assert.Contains("\"Erste Hilfe\"", TestApp.Tree);
            Assert.Contains("\"Pilzkunde\"", TestApp.Tree);

            // A stopped service counts as no connection: the retry box, no topics.
            TestApp.Service.Stop();
            try
            {
                Open("ThemenAuswahlView");
                Assert.Contains(T("PO_VerbindungsfehlerText"), TestApp.Tree);
                Assert.Contains("\"" + T("Retry") + "\"", TestApp.Tree);
                Assert.DoesNotContain("\"Pilzkunde\"", TestApp.Tree);
            }
            finally
            {
                TestApp.Service.Start(8765, Path.Combine(TestApp.Folder, "webservice"));
            }
            TestApp.Tap(T("Retry"));
            TestApp.WaitFor(() => !TestApp.Tree.Contains("\"" + T("Retry") + "\"") && TestApp.Tree.Contains("\"Pilzkunde\""), "topics after retry");
        }

        [Fact]
        public async System.Threading.Tasks.Task TopicInfoDownloadAndBuy_DownloadedTopicStaysTrialUntilTheStoreOwnsIt()
        {
            try
            {
                // The text file a failed import left is unpacked over anew, not in part: its extra
                // chapter would fail the consistency check.
                File.WriteAllText(Path.Combine(FileHandler.AppDataFolder, Pilzkunde + ".txt"), new string('\n', 100000) + "Kapitel|pk-alt|9|QWx0|false|false|0|0|false|false|true|\n");
                Herunterladen(Pilzkunde, "Pilzkunde");
                Assert.Equal("Fragenkatalog wird eingespielt", TestApp.Find<BueffelnProgressBar>().ProgressText);
                Assert.True(await BueffelnHelper.GetService<IKonsistenzCheckHandler>().IsKonsistentAsync(Pilzkunde));
                Assert.Empty(Directory.GetFiles(FileHandler.AppDataFolder, Pilzkunde + "*"));
                TestApp.WaitFor(() => TestApp.Unlocked(T("ThemaView_Testen")), "trial button");

                // The store answers unpaid: the topic stays a trial.
                TestApp.Tap(string.Format(T("ThemaView_KaufenLabel_Preis"), InAppPurchaseHandler.Price));
                Assert.Contains(InAppPurchaseResult.UserCancel.Message, TestApp.Tree);
                Assert.Contains("store: buy " + PilzkundeKey + " (not paid)", PlatformInit.Events);
                TestApp.Tap(T("Ok"));
                TestApp.Tap(T("ThemaView_Testen"));
                WaitForView("LernenView");
                Assert.Contains("ic_shoppingcart", Kapitelzeile("Giftpilze", "Heilpilze"));

                // Owned in the store, the topic opens in full.
                InAppPurchaseHandler.MarkBought(PilzkundeKey);
                Open("ThemenAuswahlView");
                TestApp.Tap("Pilzkunde");
                TestApp.WaitFor(() => TestApp.Unlocked(T("ThemaView_Lernen")), "learn button");
                Assert.DoesNotContain(InAppPurchaseHandler.Price, TestApp.Tree);
                TestApp.Tap(T("ThemaView_Lernen"));
                WaitForView("LernenView");
                Assert.DoesNotContain("ic_shoppingcart", Kapitelzeile("Giftpilze", "Heilpilze"));
            }
            finally
            {
                Aufraeumen();
            }
        }

        [Fact]
        public void TopicPage_FullVersionAndRestoreAnswerUnpaidUntilTheStoreOwnsTheTopic()
        {
            try
            {
                if (!BueffelnHelper.GetService<IThemaAccess>().IsDbDownloaded(Pilzkunde))
                    Herunterladen(Pilzkunde, "Pilzkunde");
                Aktivieren(Pilzkunde);
                Open("ThemaView");
                string preis = string.Format(T("ThemaView_KaufenLabel_Preis"), InAppPurchaseHandler.Price);
                Assert.Contains(preis, TestApp.Tree);
                Assert.Contains("\"" + T("ThemaView_Testen") + "\"", TestApp.Tree);

                TestApp.Tap(preis);
                Assert.Contains(InAppPurchaseResult.UserCancel.Message, TestApp.Tree);
                TestApp.Tap(T("Ok"));

                TestApp.Tap(T("ThemaView_Kauf_wiederherstellen"));
                Assert.Contains(T("ThemaView_KaufKeineWiederherstellung"), TestApp.Tree);
                TestApp.Tap(T("nein"));

                InAppPurchaseHandler.MarkBought(PilzkundeKey);
                // The restore's lock refuses a second tap within a second.
                Thread.Sleep(1100);
                TestApp.Tap(T("ThemaView_Kauf_wiederherstellen"));
                TestApp.WaitFor(() => TestApp.Tree.Contains(T("ThemaView_KaufenLabel_Gekauft")), "restored purchase");
                Assert.Contains("\"" + T("ThemaView_Lernen") + "\"", TestApp.Tree);
                Assert.True(BueffelnHelper.GetService<IInAppPurchaseLogicHandler>().IsVollversion(BueffelnHelper.GetService<IThemaAccess>().GetThema(Pilzkunde)));
            }
            finally
            {
                Aufraeumen();
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task CatalogueUpdateAndRepair_ChangedQuestionIsUpdatedFoundInTheBackgroundAndRepairLoadsAnew()
        {
            const string frage = "Frage|eh-f2|" + ErsteHilfe + "|eh-k1||2|{0}||||Die fünf W-Fragen.|||true|1|true|false|EH-2|0|1|eh-t1";
            const string seedText = "Was gehört an den Anfang jedes Notrufs?";
            TWert Spalte<TWert>(string spalte, string frageId)
            {
                using (var db = new SQLiteConnection(BueffelnHelper.GetService<ISQLite>().GetLocation()))
                    return db.ExecuteScalar<TWert>("SELECT " + spalte + " FROM Frage WHERE obj_id = ?", frageId);
            }
            string Fragentext() => Spalte<string>("Fragentext", "eh-f2");
            int AktualisiertAm(string frageId) => Spalte<int>("FrageAktualisiertAm", frageId);
            var handler = BueffelnHelper.GetService<IFragenkatalogAktualisierenHandler>();
            try
            {
                Herunterladen(ErsteHilfe, "Erste Hilfe");
                Aktivieren(ErsteHilfe);
                Open("FragenkatalogAktualisierenView");
                Assert.Contains(T("MsgFragenkatalogAktualisieren_KeinUpdate"), TestApp.Tree);

                TestApp.Service.SetRow(ErsteHilfe, string.Format(frage, "Womit beginnt jeder Notruf?"));
                // A new picture marks its question as updated, as the changed question is.
                TestApp.Service.SetRow(ErsteHilfe, "Bild|eh-b1|eh-f1||0|image/png|notruf.png|||" + Convert.ToBase64String(new byte[] { 1 }));
                Open("FragenkatalogAktualisierenView");
                Assert.Contains("1 " + T("Frage"), TestApp.Tree);
                TestApp.Tap(T("GuiFragenkatalogAktualisierenHandler"));
                TestApp.WaitFor(() => TestApp.Tree.Contains(T("MsgFragenkatalogAktualisieren_UpdateErfolgreich")), "update");
                Assert.Equal("Womit beginnt jeder Notruf?", Fragentext());
                Assert.Equal(AktualisiertAm("eh-f2"), AktualisiertAm("eh-f1"));
                Assert.False(await handler.HasUpdateAsync());

                // The check the app runs at its start finds the next change (after the news). The
                // service's dates have whole seconds: the change comes a second after the update.
                Thread.Sleep(1100);
                TestApp.Service.SetRow(ErsteHilfe, string.Format(frage, seedText));
                var settings = BueffelnHelper.GetSettings();
                settings.LastUpdateCheck = DateTime.Now.AddHours(-3);
                settings.AutomatischesFragenUpdate = true;
                settings.LetzteNewsNr = (await BueffelnHelper.GetService<INewsHandler>().GetNewsAsync())?.Nr ?? settings.LetzteNewsNr;
                Open("LernenView");
                TestApp.Invoke(App.CheckFragenkatalogUpdate);
                TestApp.WaitFor(() => TestApp.Tree.Contains(T("MsgFragenkatalogAktualisieren_UpdateVorhanden")), "update message");
                TestApp.Tap(T("Ok"));
                WaitForView("FragenkatalogAktualisierenView");

                // Repair deletes the topic's catalogue and offers its download again.
                TestApp.Tap(T("FragenkatalogAktualisieren_RepairDatabaseButton"));
                TestApp.Tap(T("ja"));
                WaitForView("ThemenAuswahlView");
                Assert.False(BueffelnHelper.GetService<IThemaAccess>().IsDbDownloaded(ErsteHilfe));
                TestApp.WaitFor(() => TestApp.Unlocked(T("ThemaView_KostenlosHerunterladen")), "download offered again");
                TestApp.Tap(T("ThemaView_KostenlosHerunterladen"));
                TestApp.WaitFor(() => BueffelnHelper.GetService<IThemaAccess>().IsDbDownloaded(ErsteHilfe), "download after repair");
                Assert.Equal(seedText, Fragentext());
            }
            finally
            {
                TestApp.Service.SetRow(ErsteHilfe, string.Format(frage, seedText));
                TestApp.Service.DeleteRow(ErsteHilfe, "Bild", "eh-b1");
                Aufraeumen();
            }
        }

        [Fact]
        public void ChapterPurchase_ShowsPriceAndDescriptionAndStaysLockedUnpaid()
        {
            try
            {
                if (!BueffelnHelper.GetService<IThemaAccess>().IsDbDownloaded(Pilzkunde))
                    Herunterladen(Pilzkunde, "Pilzkunde");
                Aktivieren(Pilzkunde);
                Open("LernenView");
                TestApp.Tap("Heilpilze");
                WaitForView("KapitelKaufView");
                Assert.Contains("Hiermit kaufst du das Kapitel 'Heilpilze'. Dieses Kapitel hat 1 Fragen.", TestApp.Tree);

                TestApp.Tap("Für " + InAppPurchaseHandler.Price + " Kaufen");
                Assert.Contains(InAppPurchaseResult.UserCancel.Message, TestApp.Tree);
                Assert.Contains("store: buy " + PilzkundeKey + ".heilpilze (not paid)", PlatformInit.Events);
                var kapitel = BueffelnHelper.GetService<IKapitelAccess>().GetFullKapitelList().Single(a => a.obj_id == "pk-k3");
                Assert.False(BueffelnHelper.GetService<IKapitelIapHandler>().IsFreeOrPurchased(kapitel));
            }
            finally
            {
                Aufraeumen();
            }
        }
    }
}
